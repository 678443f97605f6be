using System;
using System.Linq;
using System.Text;
using ZennoRix.Communication;
using ZennoRix.Devices;
using ZennoRix.THC;

namespace ZennoRix.Features
{
  /// <summary>
  /// Activates a feature of a device with a code; the device judges the code
  /// </summary>
  public static class FeatureActivator
  {
    public static bool activate(DevDescr device, string code)
    {
      // Devices other than IP devices are rejected.
      IPDevDescr ip = device as IPDevDescr;
      CommUDP udp = new CommUDP();
      if (ip == null || !udp.open(ip.Address.ToString(), THCControl.Port))
        return false;
      try
      {
        udp.set_read_timeout(1000);
        // The request is tag, serial, then the code's ASCII bytes: code "AB12" makes a 12-byte
        // packet. Non-ASCII characters are sent as '?'.
        byte[] request = THCControl.Packet("THCf", device.Serial).Concat(Encoding.ASCII.GetBytes(code)).ToArray();
        byte[] answer = udp.send_and_read(request);
        // The answer is 9 bytes: 4 tag, 4 serial, 1 status, where 1 means accepted.
        return answer.Length == 9 && Encoding.ASCII.GetString(answer, 0, 4) == "THCf" && answer[8] == 1;
      }
      catch (CommException)
      {
        return false;
      }
      finally
      {
        udp.close();
      }
    }
  }
}
