/*
 * Talks to a USB device through LibUsbDotNet by finding it by vendor id, product id and serial,
 * then sending and reading packets on endpoint 2. The device, reader, writer, timeouts and
 * optional packet checker are shared state: open fills them, close clears them, and send and read
 * need a successful open first. The checker, when set, wraps each outgoing packet and unwraps each
 * answer.
 */
using System;
using LibUsbDotNet;
using LibUsbDotNet.Main;

namespace ZennoRix.Communication {
	public class CommUSB : ICommunicator {
		private UsbDevice device;
		private UsbEndpointReader reader;
		private UsbEndpointWriter writer;
		private IPacketChecker packetChecker;
		private bool isConnected;
		private int readTimeout;
		private int writeTimeout;

		public bool connected {
			get { return isConnected; }
		}

		public static UsbRegDeviceList search(ushort a_vid, ushort a_pid) {
			return UsbDevice.AllDevices.FindAll(new UsbDeviceFinder(a_vid, a_pid));
		}

		public bool open(ushort a_vid, ushort a_pid, string a_serial) {
			IUsbDevice iUsbDevice = null;
			bool opened;

			// Any earlier connection is released first, so reopening does not leave an interface
			// claimed.
			close();
			try {
				this.device = UsbDevice.OpenUsbDevice(new UsbDeviceFinder(a_vid, a_pid, a_serial)) as UsbDevice;
				if (this.device == null) {
					opened = false;
				} else {
					iUsbDevice = this.device as IUsbDevice;
					if (iUsbDevice != null) {
						// Only devices that expose IUsbDevice get configuration 1 selected and
						// interface 0 claimed; others are used as opened.
						iUsbDevice.SetConfiguration(1);
						iUsbDevice.ClaimInterface(0);
					}

					this.reader = this.device.OpenEndpointReader(ReadEndpointID.Ep02);
					this.writer = this.device.OpenEndpointWriter(WriteEndpointID.Ep02);
					this.isConnected = true;
					opened = true;
				}
			} catch (Exception) {
				// A failure part way, such as while opening an endpoint, undoes whatever was
				// already opened.
				close();
				opened = false;
			}

			return opened;
		}

		public void close() {
			// With no device, only the connected flag is cleared, so repeated calls do nothing
			// more.
			if (this.device != null) {
				if (this.device.IsOpen) {
					IUsbDevice iUsbDevice = this.device as IUsbDevice;

					if (iUsbDevice != null) {
						iUsbDevice.ReleaseInterface(0);
					}

					this.device.Close();
				}

				this.device = null;
				this.writer = null;
				this.reader = null;
			}

			this.isConnected = false;
		}

		public void set_read_timeout(int a_to_ms) {
			this.readTimeout = a_to_ms;
		}

		public void set_write_timeout(int a_to_ms) {
			this.writeTimeout = a_to_ms;
		}

		public void set_pack_checker(IPacketChecker a_checker) {
			this.packetChecker = a_checker;
		}

		public void send(byte[] a_packet) {
			byte[] packet;
			ErrorCode err = ErrorCode.Success;
			int tries;
			int transferred;

			try {
				if (this.device == null || !this.device.IsOpen) {
					throw new CommClosedException();
				}

				if (this.packetChecker != null) {
					packet = this.packetChecker.prepare(a_packet);
				} else {
					packet = a_packet;
				}

				// Up to three write attempts are made, and the last error code decides whether the
				// send fails.
				for (tries = 0; tries < 3; tries++) {
					err = this.writer.Write(packet, this.writeTimeout, out transferred);
					if (err == ErrorCode.Success) {
						break;
					}
				}

				if (err != ErrorCode.Success) {
					throw new CommRutimeErrException();
				}
			} catch (CommException ex) {
				// Any CommException here closes the connection before being rethrown, so connected
				// becomes false.
				close();
				throw ex;
			}
		}

		public byte[] read() {
			byte[] answer;
			int received;
			ErrorCode errorCode;

			// Unlike send, a closed connection yields null here rather than an exception.
			if (this.device == null || !this.device.IsOpen) {
				return null;
			}

			// One read takes at most 1000 bytes, and the buffer is then trimmed to the received
			// count: 12 bytes received gives a 12-byte array.
			answer = new byte[1000];
			errorCode = this.reader.Read(answer, this.readTimeout, out received);
			if (errorCode != ErrorCode.Success || received <= 0) {
				throw new CommTimeoutException();
			}

			Array.Resize(ref answer, received);
			if (this.packetChecker != null) {
				answer = this.packetChecker.parse(answer);
			}

			// A null from the checker's parse is reported as an invalid answer.
			if (answer == null) {
				throw new CommInvalidAnswerException();
			}

			return answer;
		}

		public void flush() {
			if (this.reader != null) {
				this.reader.ReadFlush();
			}
		}

		public byte[] send_and_read(byte[] a_packet) {
			this.send(a_packet);
			return this.read();
		}

		public CommUSB() {
			// Both timeouts start at -1 until the setters change them.
			writeTimeout = -1;
			readTimeout = -1;
		}
	}
}
