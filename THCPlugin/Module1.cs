using System.IO;
using System.Reflection;
using ZennoRix.Devices;

namespace THCPlugin
{
  public static class Module1
  {
    /// <summary>
    /// Major number of the THC firmware this plug-in works with
    /// </summary>
    public const uint SupportedMajor = 3;

    /// <summary>
    /// Is the device's firmware one this plug-in supports (an application, not a boot-loader)
    /// </summary>
    public static bool VerProper(IPDevDescr d)
    {
      // The top byte of VerInt is the major number: 0x03010200 >> 24 = 3. A device in boot-loader
      // mode never qualifies.
      return !d.BLMode && (d.VerInt >> 24) == SupportedMajor;
    }

    /// <summary>
    /// The firmware image that ships beside the plug-in (where it was installed, even when the host shadow-copies it)
    /// </summary>
    public static byte[] GetFlashImage(IPDevDescr d)
    {
      // CodeBase is the install location, where Location would give the shadow copy. LocalPath
      // turns the file URI into a path.
      string plugin = new System.Uri(Assembly.GetExecutingAssembly().CodeBase).LocalPath;
      // A missing file throws here, and DoUpload reports it.
      return File.ReadAllBytes(Path.Combine(Path.GetDirectoryName(plugin), "THCFirmware.bin"));
    }
  }
}
