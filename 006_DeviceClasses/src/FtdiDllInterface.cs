/*
 * Talks to an FTDI USB serial converter through the native D2XX library, called by P/Invoke.
 * GetDeviceList lists attached chips without opening them; an instance then opens one by serial
 * number, and Open sets the baud rate, 8N1 framing and timeouts and purges both buffers before any
 * data moves. The native handle is the only open state, and zero means closed. Each native status
 * passes through check, which turns anything but FT_OK into a CommunicationException.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;

namespace DeviceClasses
{
    /// <summary>
    /// Communication interface for FTDI USB serial converters through the FTDI D2XX driver
    /// library (ftd2xx). Where the library is missing, no device is listed and opening fails.
    /// </summary>
    public class FtdiDllInterface : CommunicationInterface
    {
        /// <summary>
        /// One entry of the FTDI device list.
        /// </summary>
        public class FT_DEVICE_INFO_NODE
        {
            /// <summary>
            /// Vendor id in the high and product id in the low 16 bits.
            /// </summary>
            public uint ID;
            public string Description;
            public string SerialNumber;
        }

        /// <summary>
        /// Lists the FTDI devices attached; empty if the D2XX library is not installed.
        /// </summary>
        public static FT_DEVICE_INFO_NODE[] GetDeviceList()
        {
            var list = new List<FT_DEVICE_INFO_NODE>();
            try
            {
                uint num = 0;
                // If the list cannot be built, an empty array is returned instead of an error.
                if (FT_CreateDeviceInfoList(ref num) != FT_OK) return list.ToArray();
                for (uint i = 0; i < num; i++)
                {
                    byte[] sn = new byte[16], descr = new byte[64];
                    // A device whose details cannot be read is skipped, so the result may hold
                    // fewer entries than num; flags, type, location and handle are discarded.
                    if (FT_GetDeviceInfoDetail(i, out _, out _, out uint id, out _, sn, descr, out _) != FT_OK) continue;
                    list.Add(new FT_DEVICE_INFO_NODE { ID = id, SerialNumber = cString(sn), Description = cString(descr) });
                }
            }
            catch (DllNotFoundException) { }
            catch (EntryPointNotFoundException) { }
            // Either exception arises on the first call into the library, before any entry is
            // added, so the array is then empty.
            return list.ToArray();
        }

        private static string cString(byte[] b)
        {
            // Text ends at the first zero byte: bytes 0x41 0x42 0x00 give "AB"; without a zero the
            // whole buffer is used.
            int n = Array.IndexOf(b, (byte)0);
            return Encoding.ASCII.GetString(b, 0, n < 0 ? b.Length : n);
        }

        private readonly string serialNumber;
        private IntPtr handle = IntPtr.Zero;
        /// <summary>
        /// Baud rate and timeout (ms) take effect at Open; 9600 applies unless BaudRate is set
        /// first.
        /// </summary>
        private int baudRate = 9600;
        private uint timeout = 1000;

        /// <param name="serialNumber">FTDI serial number of the device to open.</param>
        public FtdiDllInterface(string serialNumber)
        {
            this.serialNumber = serialNumber;
        }

        public int BaudRate
        {
            get { return baudRate; }
            set
            {
                // The device is changed before the field, so a failing call throws and leaves the
                // stored rate as it was; while closed, the value is only kept for the next Open.
                if (IsOpen) check(FT_SetBaudRate(handle, (uint)value), "set baud rate");
                baudRate = value;
            }
        }

        public int BytesToRead
        {
            get
            {
                check(FT_GetQueueStatus(handle, out uint n), "read queue status");
                return (int)n;
            }
        }

        public override string DevicePath => serialNumber;

        public override bool IsOpen => handle != IntPtr.Zero;

        public override void Open()
        {
            if (IsOpen) return;
            check(FT_OpenEx(serialNumber, FT_OPEN_BY_SERIAL_NUMBER, out IntPtr h), "open device " + serialNumber);
            // The handle is stored before configuration so that Close in the catch below can
            // release it.
            handle = h;
            try
            {
                check(FT_SetBaudRate(handle, (uint)baudRate), "set baud rate");
                // Word length 8, stop bits 0 and parity 0 select eight data bits, one stop bit and
                // no parity.
                check(FT_SetDataCharacteristics(handle, 8, 0, 0), "set 8N1");
                check(FT_SetTimeouts(handle, timeout, timeout), "set timeouts");
                // Drops bytes left in the driver's receive and transmit buffers, so earlier
                // traffic is not read as a reply.
                check(FT_Purge(handle, FT_PURGE_RX | FT_PURGE_TX), "purge");
            }
            catch
            {
                // Closing resets the handle to zero, so IsOpen turns false and Open can be tried
                // again.
                Close();
                throw;
            }
        }

        public override void Close()
        {
            if (!IsOpen) return;
            FT_Close(handle);
            handle = IntPtr.Zero;
        }

        public override void Write(byte[] buffer, int count)
        {
            check(FT_Write(handle, buffer, (uint)count, out uint n), "write");
            // Fewer bytes written than asked means the write timeout ran out.
            if (n != count) throw new CommunicationException("FTDI write timed out.");
        }

        /// <summary>
        /// Waits until count bytes are received or the timeout has passed.
        /// </summary>
        /// <returns>Number of bytes received.</returns>
        public override int Read(byte[] buffer, int count)
        {
            // Reaching the timeout is not an error here: fewer bytes, possibly none, are returned,
            // and callers must compare the count.
            check(FT_Read(handle, buffer, (uint)count, out uint n), "read");
            return (int)n;
        }

        private static void check(uint status, string what)
        {
            // Example: status 3 while opening device "A1" gives "FTDI: cannot open device A1
            // (status 3)."
            if (status != FT_OK) throw new CommunicationException($"FTDI: cannot {what} (status {status}).");
        }

        const uint FT_OK = 0, FT_OPEN_BY_SERIAL_NUMBER = 1, FT_PURGE_RX = 1, FT_PURGE_TX = 2;

        /// <summary>
        /// The library is loaded at the first call; a missing library throws DllNotFoundException,
        /// which only GetDeviceList catches.
        /// </summary>
        [DllImport("ftd2xx")]
        static extern uint FT_CreateDeviceInfoList(ref uint numDevs);
        [DllImport("ftd2xx")]
        static extern uint FT_GetDeviceInfoDetail(uint index, out uint flags, out uint type, out uint id, out uint locId, byte[] serialNumber, byte[] description, out IntPtr ftHandle);
        [DllImport("ftd2xx")]
        static extern uint FT_OpenEx(string serialNumber, uint flags, out IntPtr ftHandle);
        [DllImport("ftd2xx")]
        static extern uint FT_Close(IntPtr ftHandle);
        [DllImport("ftd2xx")]
        static extern uint FT_SetBaudRate(IntPtr ftHandle, uint baudRate);
        [DllImport("ftd2xx")]
        static extern uint FT_SetDataCharacteristics(IntPtr ftHandle, byte wordLength, byte stopBits, byte parity);
        [DllImport("ftd2xx")]
        static extern uint FT_SetTimeouts(IntPtr ftHandle, uint readTimeout, uint writeTimeout);
        [DllImport("ftd2xx")]
        static extern uint FT_Purge(IntPtr ftHandle, uint mask);
        [DllImport("ftd2xx")]
        static extern uint FT_GetQueueStatus(IntPtr ftHandle, out uint rxBytes);
        [DllImport("ftd2xx")]
        static extern uint FT_Write(IntPtr ftHandle, byte[] buffer, uint bytesToWrite, out uint bytesWritten);
        [DllImport("ftd2xx")]
        static extern uint FT_Read(IntPtr ftHandle, byte[] buffer, uint bytesToRead, out uint bytesReturned);
    }
}
