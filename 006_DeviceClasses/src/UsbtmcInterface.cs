/*
 * Wraps a WinUSB device handle found through a fixed device interface GUID, providing blocking
 * bulk reads and writes. Write and Read pass IntPtr.Zero as the overlapped argument, so each call
 * waits until the pipe transfer finishes.
 */
using System;

namespace DeviceClasses
{
    public class UsbtmcInterface : WinUsbInterface, IUsbInterface
    {
        private static Guid deviceInterfaceGuid = new Guid("{6FBAF928-E1B2-4185-919D-757C284FCE65}");

        public static string[] FindInterfaces()
        {
            return FindInterfaces(deviceInterfaceGuid);
        }

        public UsbtmcInterface(string devicePath): base(devicePath)
        {

        }

        public override void Open()
        {
            base.Open();
        }

        public override void Write(byte[] buffer, int count)
        {
            uint actuallyWritten;
            // The byte count is cast to uint, so count must not be negative; a failure returned by
            // WinUSB becomes a CommunicationException.
            bool res = WinUsb_WritePipe(winUsbHandle, this.outPipe, buffer, (uint)count, out actuallyWritten, IntPtr.Zero);
            if (!res)
                throw new CommunicationException("USB write failed.");
        }

        public override int Read(byte[] buffer, int count)
        {
            uint actuallyRead;

            bool res = WinUsb_ReadPipe(winUsbHandle, this.inPipe, buffer, (uint)count, out actuallyRead, IntPtr.Zero);
            if (!res)
                throw new CommunicationException("USB read failed.");
            // This can be fewer bytes than count, so callers must use the returned length.
            return (int)actuallyRead;
        }
    }
}
