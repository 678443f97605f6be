/*
 * Flashes a firmware image to a device in the background. The work runs in a fixed order: open the
 * transport, send a write-prepare packet, stream the image in chunks of up to 1024 bytes, then
 * send a start command. Each packet goes through SendPacket, which retries writes and reads and
 * turns the protocol's parsed reply into a FlashResult. The outcome is reported once through
 * _Completed, and the transport is closed when the background call finishes.
 */
using System;
using ZennoRix.Devices;
using ZennoRix.Flashers;
using FlasherClient;

namespace Flashing
{
	partial class FlasherDriver : IFlasher
	{
		/// <summary>
		/// Устройство, прошиваемое в данный момент
		/// </summary>
		private DevDescr _Dev;

		/// <summary>
		/// Транспорт
		/// </summary>
		private readonly TransportBase _Transport;

		/// <summary>
		/// Builds the packets and parses the replies; SendPacket reads the command byte from a
		/// different position when this is a FlashProtocol.
		/// </summary>
		private readonly FlasherBase _Protocol;

		/// <summary>
		/// Called with (total length, bytes left) before each chunk, and once more with 0 at the
		/// end.
		/// </summary>
		private FlasherProgress _Progress;

		private FlasherCompleted _Completed;

		/// <summary>
		/// Конструктор
		/// </summary>
		/// <param name="device">Устройство, которое прошивается</param>
		/// <param name="transport">Транспорт</param>
		/// <param name="protocol">Протокол обмена с устройством</param>
		public FlasherDriver(DevDescr device, TransportBase transport, FlasherBase protocol)
		{
			_Dev = device;
			_Transport = transport;
			_Protocol = protocol;
		}

		/// <summary>
		/// Выполнить прошивку
		/// </summary>
		/// <param name="body">Образ прошивки</param>
		public void Program(byte[] body)
		{
			ExecuteCallback execute = DoProgram;

			// DoProgram runs on a thread-pool thread through delegate BeginInvoke.
			// OnProgramCompleted runs after it returns, so the transport is closed on both success
			// and failure.
			execute.BeginInvoke(body, OnProgramCompleted, null);
		}

		// Обработка запросов
		private bool DoProgram(byte[] body)
		{
			bool success = false;
			FlashResult result = FlashResult.FE_SUCCESS;

			try
			{
				if (!_Transport.TryOpen())
					ThrowError(ResourceLookup.ResourceLookup.GetString(0));

				result = PrepareWrite();

				if (result != FlashResult.FE_SUCCESS)
				{
					RaiseCompleted(result, ResourceLookup.ResourceLookup.GetString(0));

					success = false;
				}
				else
				{
					result = WriteBody(body);

					if (result != FlashResult.FE_SUCCESS)
					{
						RaiseCompleted(result, ResourceLookup.ResourceLookup.GetString(84));

						success = false;
					}
					else
					{
						result = StartFirmware();

						// A missing answer to the start command counts as success.
						if (result == FlashResult.FE_NO_ANSWER)
						{
							result = FlashResult.FE_SUCCESS;
						}

						RaiseCompleted(result);
						success = result == FlashResult.FE_SUCCESS;
					}
				}
			}
			catch (Exception ex)
			{
				// Keeps the code of the step that failed, if one was set; otherwise reports
				// FE_UNKNOWN.
				FlashResult error = result != FlashResult.FE_SUCCESS ? result : FlashResult.FE_UNKNOWN;

				RaiseCompleted(error, ex.Message);

				success = false;
			}

			return success;
		}

		// Обработка завершения (сброс транспорта)
		private void OnProgramCompleted(IAsyncResult asyncResult)
		{
			_Transport.Close();
		}

		// Подготовка устройства к записи
		private FlashResult PrepareWrite()
		{
			uint? offset = null;

			try
			{
				return SendPacket(_Protocol.BuildWritePreparePacket(_Dev), ref offset);
			}
			catch (NoAnswerException)
			{
				// A first NoAnswerException gets one more try; a second one is not caught here.
				return SendPacket(_Protocol.BuildWritePreparePacket(_Dev), ref offset);
			}
			catch (Exception ex)
			{
				FlashResult result = FlashResult.FE_WRITE_PREP_FAILED;
				ThrowError(ex.Message);
				return result;
			}
		}

		// Запуск устройства после записи
		private FlashResult StartFirmware()
		{
			uint? offset = null;

			try
			{
				return SendPacket(_Protocol.BuildStartPacket(_Dev), ref offset);
			}
			catch (NoAnswerException)
			{
				return FlashResult.FE_NO_ANSWER;
			}
		}

		// Запись данных блоками по 1024 байта
		private FlashResult WriteBody(byte[] body)
		{
			int left;
			uint? offset;
			byte[] packet = null;
			FlashResult result;
			int size;

			left = body.Length;
			offset = 0;

			while (left > 0)
			{
				if (_Progress != null)
				{
					_Progress(body.Length, left);
				}

				size = left > 1024 ? 1024 : left;
				// The last argument marks the final chunk. For a 2500-byte image with the device
				// acknowledging each chunk in full, the sizes are 1024, 1024 and 452, and only the
				// third chunk is flagged.
				packet = _Protocol.BuildDataPacket(_Dev, body, offset.Value, size, size == left);
				result = SendPacket(packet, ref offset);

				if (result != FlashResult.FE_SUCCESS)
					return result;

				// The position comes from the device's reported next_offset, not from adding size,
				// so the device controls how far the write moves on.
				left = (int)(body.Length - offset.Value);
			}

			if (_Progress != null)
			{
				_Progress(body.Length, 0);
			}

			return FlashResult.FE_SUCCESS;
		}

		// Отправка пакета и ожидание ответа устройства
		private FlashResult SendPacket(byte[] packet, ref uint? nextOffset)
		{
			int sendAttempts;
			int readAttempts;
			int received;
			int timeout;
			FlashResult result;
			FlashCommand command;
			byte[] answer;
			object response;
			ResultWrite written;

			sendAttempts = 3;
			result = FlashResult.FE_SUCCESS;

			if (_Protocol is FlashProtocol)
			{
				// Used for both the reply timeout and ParseResponse.
				command = (FlashCommand)packet[6];
			}
			else
			{
				command = (FlashCommand)packet[0];
			}

			while (true)
			{
				_Transport.Write(packet);
				readAttempts = 5;

				do
				{
					// NAND writes wait up to 8000 ms per read; everything else waits 2000 ms.
					timeout = _Dev.MediaType == DevMediaType.NAND && command == FlashCommand.Write ? 8000 : 2000;

					answer = _Transport.ReadPacket(timeout);
					received = answer == null ? 0 : answer.Length;

					if (received > 0)
					{
						response = _Protocol.ParseResponse(_Dev, command, answer);

						if (response is FlashResult)
						{
							result = (FlashResult)response;

							// Ends the reads so the packet is sent again.
							if (result == FlashResult.FE_WRONG_CMD_RESPONSE)
								break;
						}
						else
						{
							result = FlashResult.FE_SUCCESS;

							// Only WriteBody passes a non-null offset; the prepare and start calls
							// leave it null.
							if (nextOffset.HasValue)
							{
								written = response as ResultWrite;

								if (written != null)
								{
									nextOffset = written.next_offset;
								}
							}

							// Setting this to 0 ends the read loop after a good reply.
							received = 0;
						}
					}
				}
				while (received > 0 && readAttempts-- > 0);

				// sendAttempts starts at 3 and the check comes before the decrement, so a packet
				// is sent at most four times.
				if (sendAttempts-- <= 0 || result == FlashResult.FE_SUCCESS)
					break;
			}

			return result;
		}

		private void ThrowError(string message)
		{
			throw new FlasherException(message);
		}

		private void RaiseCompleted(FlashResult result, string message = null)
		{
			if (_Completed != null)
			{
				_Completed(_Dev, result == FlashResult.FE_SUCCESS, message);
			}
		}
	}
}
