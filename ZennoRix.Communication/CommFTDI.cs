/*
 * Wraps the native FTD2XX.dll driver as a byte-level communicator for a single FTDI device chosen
 * by serial string. open() closes any earlier handle, opens the device, sets timeouts, latency and
 * USB parameters, and purges it; send() and read() then move bytes through two unmanaged buffers
 * owned by the instance. Every native call on a handle runs under one static lock, so all
 * instances take turns. When open(), flush() or send() fail with CommException they close the
 * handle, and callers must open() again before further I/O.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace ZennoRix.Communication
{
    /// <summary>
    /// Communicator implementation based on FTDI
    /// </summary>
    public class CommFTDI : ICommunicator
    {
        /// <summary>
        /// Unmanaged staging buffers of 3000 bytes each, allocated in the constructor and freed
        /// only by the finalizer; send() copies into the write buffer and read() copies out of the
        /// read buffer.
        /// </summary>
        private IntPtr m_read_buffer;
        private IntPtr m_write_buffer;
        /// <summary>
        /// Native device handle, where 0 means closed; send(), flush(), read() and
        /// get_rx_queue_status() test it before touching the device.
        /// </summary>
        private UInt32 m_handle = 0;
        /// <summary>
        /// Byte count for the next read(); it stays set after read(uint), so a bare read() repeats
        /// the last requested size, and it is 0 before any sized read.
        /// </summary>
        private UInt32 m_to_read = 0;
        private bool m_connected = false;

        /// <summary>
        /// Static, so it is shared by every CommFTDI instance and serializes native calls across
        /// all devices. Monitor locks are re-entrant, which lets open() call close() and flush()
        /// while already holding it.
        /// </summary>
        private static Object m_handle_lock;

        /// <summary>
        /// Структура описывает ошибку, которая сообщяется разной функциями FTDI библиотеки.
        /// </summary>
        public class EFTDIException : System.Exception
        {
            private FT_STATUS m_status;
            public FT_STATUS FTCode
            {
                get { return m_status; }
            }

            public string FTCodeStr
            {
                get
                {
                    // Maps each status to a Russian message; any value outside these cases falls
                    // through to null.
                    switch (m_status)
                    {
                        case FT_STATUS.FT_DEVICE_NOT_FOUND: return "Устройство не найдено";
                        case FT_STATUS.FT_DEVICE_NOT_OPENED: return "Устройство не открыто";
                        case FT_STATUS.FT_DEVICE_NOT_OPENED_FOR_ERASE: return "Устройство не открыто для очистки";
                        case FT_STATUS.FT_DEVICE_NOT_OPENED_FOR_WRITE: return "Устройство не открыто для записи";
                        case FT_STATUS.FT_EEPROM_ERASE_FAILED: return "Ошибка очистки EEPROM";
                        case FT_STATUS.FT_EEPROM_NOT_PRESENT: return "EEPROM не обнаружен";
                        case FT_STATUS.FT_EEPROM_NOT_PROGRAMMED: return "EEPROM не программирован";
                        case FT_STATUS.FT_EEPROM_READ_FAILED: return "Ошибка чтения EEPROM";
                        case FT_STATUS.FT_EEPROM_WRITE_FAILED: return "Ошибка записи EEPROM";
                        case FT_STATUS.FT_FAILED_TO_WRITE_DEVICE: return "Ошибка записи устройства";
                        case FT_STATUS.FT_INSUFFICIENT_RESOURCES: return "Недостаточно ресурсов";
                        case FT_STATUS.FT_INVALID_ARGS: return "Неверные аргументы";
                        case FT_STATUS.FT_INVALID_BAUD_RATE: return "Неверная скорость";
                        case FT_STATUS.FT_INVALID_HANDLE: return "Неверный хэндл";
                        case FT_STATUS.FT_INVALID_PARAMETER: return "Неверный параметр";
                        case FT_STATUS.FT_IO_ERROR: return "Ошибка ввода/вывода";
                        case FT_STATUS.FT_OK: return "ОК";
                        case FT_STATUS.FT_OTHER_ERROR: return "Другая ошибка";
                    }

                    return null;
                }
            }

            public EFTDIException()
                : base()
            {
            }
        }

        /// <summary>
        /// Members take their declaration positions (FT_OK = 0 up to FT_OTHER_ERROR = 17), and the
        /// native return codes are compared against these numbers.
        /// </summary>
        public enum FT_STATUS
        {
            FT_OK,
            FT_INVALID_HANDLE,
            FT_DEVICE_NOT_FOUND,
            FT_DEVICE_NOT_OPENED,
            FT_IO_ERROR,
            FT_INSUFFICIENT_RESOURCES,
            FT_INVALID_PARAMETER,
            FT_INVALID_BAUD_RATE,
            FT_DEVICE_NOT_OPENED_FOR_ERASE,
            FT_DEVICE_NOT_OPENED_FOR_WRITE,
            FT_FAILED_TO_WRITE_DEVICE,
            FT_EEPROM_READ_FAILED,
            FT_EEPROM_WRITE_FAILED,
            FT_EEPROM_ERASE_FAILED,
            FT_EEPROM_NOT_PRESENT,
            FT_EEPROM_NOT_PROGRAMMED,
            FT_INVALID_ARGS,
            FT_OTHER_ERROR
        };


        /// <summary>
        /// Handles are passed as UInt32 and statuses are returned as FT_STATUS; each wrapper below
        /// checks for FT_OK itself.
        /// </summary>
        [DllImport("FTD2XX.dll")]
        public static extern FT_STATUS FT_OpenEx(IntPtr ppName, UInt32 Flags, ref UInt32 ftHandle);
        [DllImport("FTD2XX.dll")]
        public static extern FT_STATUS FT_GetDeviceInfoDetail(UInt32 dwIndex, ref UInt32 lpdwFlags,
            ref UInt32 lpdwType, ref UInt32 lpdwID, ref UInt32 lpdwLocId, 
            IntPtr lpSerialNumber, IntPtr lpDescription, ref UInt32 ftHandle);
        [DllImport("FTD2XX.dll")]
        public static extern FT_STATUS FT_GetQueueStatus (UInt32 ftHandle,ref UInt32 dwRxBytes);
        [DllImport("FTD2XX.dll")]        
        public static extern FT_STATUS FT_SetTimeouts (UInt32 ftHandle, UInt32 ReadTimeout, UInt32 WriteTimeout);
        [DllImport("FTD2XX.dll")]        
        public static extern FT_STATUS FT_SetLatencyTimer (UInt32 ftHandle,Byte ucLatency);
        [DllImport("FTD2XX.dll")]        
        public static extern FT_STATUS FT_SetUSBParameters(UInt32 ftHandle, UInt32 ulInTransferSize, UInt32 ulOutTransferSize);
        [DllImport("FTD2XX.dll")]
        public static extern FT_STATUS FT_CreateDeviceInfoList(ref UInt32 lpdwNumDevs);
        [DllImport("FTD2XX.dll")]
        public static extern FT_STATUS FT_Open(UInt32 uiPort, ref UInt32 ftHandle);
        [DllImport("FTD2XX.dll")]
        public static extern FT_STATUS FT_Close(UInt32 ftHandle);
        [DllImport("FTD2XX.dll")]
        public static extern FT_STATUS FT_Read(UInt32 ftHandle, IntPtr lpBuffer, UInt32 dwBytesToRead, ref UInt32 lpdwBytesReturned);
        [DllImport("FTD2XX.dll")]
        public static extern FT_STATUS FT_Write(UInt32 ftHandle, IntPtr lpBuffer, UInt32 dwBytesToRead, ref UInt32 lpdwBytesWritten);
        [DllImport("FTD2XX.dll")]        
        public static extern FT_STATUS FT_SetDataCharacteristics (UInt32 ftHandle,Byte uWordLength,Byte uStopBits,Byte uParity);
        [DllImport("FTD2XX.dll")]        
        public static extern FT_STATUS FT_SetFlowControl (UInt32 ftHandle,char usFlowControl,Byte uXon,Byte uXoff);
        [DllImport("FTD2XX.dll")]        
        public static extern FT_STATUS FT_GetModemStatus (UInt32 ftHandle, ref UInt32 lpdwModemStatus);
        [DllImport("FTD2XX.dll")]        
        public static extern FT_STATUS FT_Purge (UInt32 ftHandle,UInt32 dwMask);
        [DllImport("FTD2XX.dll")]        
        public static extern FT_STATUS FT_GetStatus (UInt32 ftHandle, ref UInt32 lpdwAmountInRxQueue, ref UInt32 lpdwAmountInTxQueue, ref UInt32 lpdwEventStatus);
        [DllImport("FTD2XX.dll")]        
        public static extern FT_STATUS FT_ResetDevice (UInt32 ftHandle);
        [DllImport("FTD2XX.dll")]        
        public static extern FT_STATUS FT_SetDivisor(UInt32 ftHandle , char usDivisor);

        /// <summary>
        /// Creates the shared lock once, before any instance or static member is used.
        /// </summary>
        static CommFTDI()
        {
            m_handle_lock = new Object();
        }

        public UInt32 Handle
        {
            get { return m_handle; }
        }

        public bool Connected
        {
            get { return m_connected; }
        }

        public CommFTDI()
        {
            const int write_buffer_size = 3000;
            const int read_buffer_size = 3000;
            // AllocHGlobal memory is not managed by the garbage collector, so the finalizer must
            // release both blocks.
            m_read_buffer = System.Runtime.InteropServices.Marshal.AllocHGlobal(read_buffer_size);
            m_write_buffer = System.Runtime.InteropServices.Marshal.AllocHGlobal(write_buffer_size);
            m_handle = 0;
            m_connected = false;
        }

        /// <summary>
        /// Frees only the two staging buffers; the native handle is released only through close().
        /// </summary>
        ~CommFTDI()
        {
            System.Runtime.InteropServices.Marshal.FreeHGlobal(m_read_buffer);
            System.Runtime.InteropServices.Marshal.FreeHGlobal(m_write_buffer);
        }

        /// <summary>
        /// Returns true when a handle was obtained and configured, and false when FT_OpenEx fails.
        /// A CommException thrown while configuring the device closes it and is rethrown.
        /// </summary>
        public bool open(string serial_str)
        {
            lock (m_handle_lock)
            {
                // Drops any handle this instance already holds, so a second open() cannot leave
                // the earlier device open.
                close();
                // Appends a terminator because the native call reads a C string. Encoding.ASCII
                // turns non-ASCII characters into '?', so the serial must be plain ASCII.
                string tmp = serial_str + '\0';
                IntPtr p_serial = System.Runtime.InteropServices.Marshal.AllocHGlobal(tmp.Length + 1);
                Encoding encoding = Encoding.ASCII;
                Byte[] string_in_bytes = encoding.GetBytes(tmp);
                System.Runtime.InteropServices.Marshal.Copy(string_in_bytes, 0, p_serial, string_in_bytes.Length);

                UInt32 handle = 0;
                FT_STATUS status;
                // The temporary string buffer is freed right after the call, since the driver
                // needs it only while opening.
                status = FT_OpenEx(p_serial, (UInt32)1 + (UInt32)0x40000000, ref handle);
                System.Runtime.InteropServices.Marshal.FreeHGlobal(p_serial);
                if (status == FT_STATUS.FT_OK)
                {
                    try
                    {
                        m_handle = handle;
                        // Sets read and write timeouts to 15 ms and 50 ms, then a 2 ms latency
                        // timer, and finally the USB transfer parameters.
                        if ((status = FT_SetTimeouts(this.m_handle, 15, 50)) != FT_STATUS.FT_OK) throw new CommException(String.Format("FT_GetQueueStatus failed with {0} code", status));
                        if ((status = FT_SetLatencyTimer(this.m_handle, 2)) != FT_STATUS.FT_OK) throw new CommException(String.Format("FT_GetQueueStatus failed with {0} code", status));
                        if ((status = FT_SetUSBParameters(this.m_handle, 0, 0)) != FT_STATUS.FT_OK) throw new CommException(String.Format("FT_GetQueueStatus failed with {0} code", status));
                        // Runs while the lock is still held, which works because the lock is
                        // re-entrant.
                        this.flush();
                    }
                    catch (CommException ex)
                    {
                        close();
                        throw ex;
                    }
                }

                // Connected follows m_handle. A failed FT_OpenEx leaves m_handle as close() set
                // it, so the method reports false.
                if (m_handle != 0)
                {
                    m_connected = true;
                    return true;
                }
                else
                {
                    m_connected = false;
                    return false;
                }
            }
        }

        /// <summary>
        /// Can be called many times; with no handle it only clears m_connected.
        /// </summary>
        public void close()
        {
            lock (m_handle_lock)
            {
                if (m_handle != 0)
                {
                    // The handle is zeroed only when FT_Close succeeds.
                    if (FT_Close(m_handle) == FT_STATUS.FT_OK)
                    {
                        m_handle = 0;
                    }
                }

                m_connected = false;
            }
        }

        /// <summary>
        /// Purges the device with mask 1. On failure it closes the connection before throwing, so
        /// the caller must reopen.
        /// </summary>
        public void flush()
        {
            FT_STATUS status;
            // Checked before taking the lock, so a closed instance fails with CommClosedException
            // and never calls the driver.
            if (m_handle == 0) throw new CommClosedException();
            lock (m_handle_lock)
            {
                if ((status = FT_Purge(m_handle, 1)) != FT_STATUS.FT_OK) 
                {
                    this.close();
                    throw new CommException(String.Format("FT_Purge failed with {0} code", status)); 
                }
            }
        }

        /// <summary>
        /// Writes the whole packet in one FT_Write. A bad status or a short write raises
        /// CommException, which closes the connection and is rethrown.
        /// </summary>
        public void send(byte[] a_packet)
        {
            FT_STATUS status;
            try
            {
                if (m_handle == 0) throw new CommClosedException();
                // The packet is copied into the fixed 3000-byte write buffer, and only the
                // FT_Write call itself runs under the lock.
                System.Runtime.InteropServices.Marshal.Copy(a_packet, 0, m_write_buffer, a_packet.Length);
                uint written = 0;
                lock (m_handle_lock)
                {
                    if ((status = FT_Write(m_handle, m_write_buffer, (UInt32)a_packet.Length, ref written)) != FT_STATUS.FT_OK)
                        throw new CommException(String.Format("FT_Write failed with {0} code", status));
                }

                // A partial write counts as a failure. For example, 8 bytes written of a 10-byte
                // packet throws, the catch closes the handle, and any unsent bytes are lost.
                if (written != a_packet.Length)
                {
                    throw new CommException(String.Format("FT_Write failed with {0} code", status));
                }
            }
            catch (CommException ex)
            {
                this.close();
                throw ex;
            }
        }

        /// <summary>
        /// Stores aSize so that later parameterless read() calls keep asking for the same amount.
        /// </summary>
        public byte[] read(uint aSize)
        {
            m_to_read = aSize;
            return read();
        }

        /// <summary>
        /// Non-blocking: it reads only when the whole requested amount is already queued, and
        /// otherwise returns null. Example: after read(10), a queue of 4 bytes returns null, while
        /// a queue of 12 returns exactly 10 bytes and leaves 2 for later.
        /// </summary>
        public byte[] read() 
        {
            // get_rx_queue_status() returns 0 both for a closed handle and for a failed status
            // query, so either case yields null whenever m_to_read is above 0. With m_to_read at 0
            // the test always passes on an open handle.
            if (m_handle != 0 && this.get_rx_queue_status() >= m_to_read)
            {
                UInt32 rx_queue_status = 0;
                FT_STATUS status;
                lock (m_handle_lock)
                {
                    status = FT_Read(m_handle, m_read_buffer, m_to_read, ref rx_queue_status);
                }
                // Unlike send(), this failure does not close the handle; CommRutimeErrException
                // goes to the caller while the connection stays open.
                if (status != FT_STATUS.FT_OK || rx_queue_status != m_to_read)
                {
                    throw new CommRutimeErrException();
                }
                else
                {
                    // A fresh managed array is returned on each call, so callers never share the
                    // instance's unmanaged read buffer.
                    Byte[] result = new Byte[rx_queue_status];
                    System.Runtime.InteropServices.Marshal.Copy(m_read_buffer, result, 0, (int)rx_queue_status);
                    return result;
                }
            }
            return null;
        }

        /// <summary>
        /// Reports how many bytes are waiting in the receive queue via FT_GetStatus; the transmit
        /// count and event status are discarded.
        /// </summary>
        UInt32 get_rx_queue_status()
        {
            if (m_handle != 0)
            {
                UInt32 amount_in_rx_queue = 0;
                UInt32 amount_in_tx_queue = 0;
                UInt32 event_status = 0;
                lock (m_handle_lock)
                {
                    FT_STATUS status = CommFTDI.FT_GetStatus(m_handle, ref amount_in_rx_queue, ref amount_in_tx_queue, ref event_status);

                    // A failed query is reported as an empty queue, not as an error.
                    if (status != FT_STATUS.FT_OK)
                    {
                        return 0;
                    }
                }

                return amount_in_rx_queue;
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Запрос списка последовательных портов
        /// </summary>
        /// <returns>Массив строк с именами подключенных устройств</returns>
        public string [] GetPorts()
        {
            string[] ret;
            int ret_size = 0;
            FT_STATUS status;
            UInt32 num_devices = 0;
            UInt32 devices_index;
            IntPtr p_serial_buffer;
            IntPtr p_description_buffer;

            UInt32 Flags = 0;
            UInt32 Type = 0;
            UInt32 Id = 0;
            UInt32 LocId = 0;
            UInt32 ftHandleTemp = 0;

            try
            {
                lock (m_handle_lock)
                {
                    if ((status = CommFTDI.FT_CreateDeviceInfoList(ref num_devices)) != FT_STATUS.FT_OK)
                        throw new CommException("Can't get port list");
                    // Sized for every device found; entries are filled only for matching devices,
                    // and the array is shrunk afterwards.
                    ret = new string[num_devices];
                    for (devices_index = 0; devices_index < num_devices; ++devices_index)
                    {
                        // Fresh 64-byte buffers per device receive the serial number and the
                        // description, and both are freed before the next index.
                        p_serial_buffer = Marshal.AllocHGlobal(64);
                        p_description_buffer = Marshal.AllocHGlobal(64);
                        Id = 0;
                        Type = 0;
                        Flags = 0;
                        LocId = 0;
                        ftHandleTemp = 0;

                        status = FT_GetDeviceInfoDetail(devices_index, ref Flags, ref Type,
                            ref Id, ref LocId, p_serial_buffer, p_description_buffer, ref ftHandleTemp);

                        // Keeps only devices whose Id has 0x8960 in its low 16 bits, and stores
                        // the serial read from the buffer as an ANSI C string.
                        if (status == FT_STATUS.FT_OK && (Id & 0xffff) == 0x8960)
                            ret[ret_size++] = Marshal.PtrToStringAnsi(p_serial_buffer);

                        Marshal.FreeHGlobal(p_description_buffer);
                        Marshal.FreeHGlobal(p_serial_buffer);

                        // Checked after freeing the buffers, so a failing index releases its
                        // memory before the exception ends the scan.
                        if (status != FT_STATUS.FT_OK)
                            throw new CommException("Can't get port list");
                    }
                }
                // Example: with 3 devices of which 2 match, the 3-slot array is trimmed to 2
                // serials.
                Array.Resize(ref ret, ret_size);
            }
            catch
            {
                // Any failure during the scan closes this instance's connection and yields an
                // empty array, not an exception.
                close();
                ret = new string[0];
            }
            return ret;
        }

        public void set_read_timeout(int a_to_ms)
        {
        }

        public void set_write_timeout(int a_to_ms)
        {
        }


        public void set_pack_checker(IPacketChecker a_checker)
        {
        }

        public byte[] send_and_read(byte[] a_packet)
        {
            return null;
        }
    }
}
