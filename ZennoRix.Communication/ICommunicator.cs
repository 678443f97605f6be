namespace ZennoRix.Communication
{
	/// <summary>
	/// Common interface of the communicators (UDP, USB, FTDI)
	/// </summary>
	public interface ICommunicator
	{
		/// <summary>
		/// Implemented by CommUDP, CommUSB and CommFTDI. For UDP and USB, a null from
		/// IPacketChecker.parse makes read() throw CommInvalidAnswerException.
		/// </summary>
		void close();
		void set_read_timeout(int a_to_ms);
		void set_write_timeout(int a_to_ms);
		void set_pack_checker(IPacketChecker a_checker);
		void send(byte[] a_packet);
		byte[] read();
		void flush();
		byte[] send_and_read(byte[] a_packet);
	}

	/// <summary>
	/// Prepares packets before sending and checks the received ones (null when the answer is not valid)
	/// </summary>
	public interface IPacketChecker
	{
		byte[] prepare(byte[] a_packet);
		byte[] parse(byte[] a_packet);
	}
}
