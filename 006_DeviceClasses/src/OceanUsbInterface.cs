using System.Security;
using Microsoft.Win32.SafeHandles;
namespace DeviceClasses
{
    /// <summary>
    /// WinUSB communication interface for Ocean spectrometers.
    /// WinUSB is the preferred driver for OOI spectrometers.
    /// </summary>
    class OceanUsbInterface : WinUsbInterface
    {
        public OceanUsbInterface(string devicePath) : base(devicePath)
        {

        }
        // Try reading with timout. Will return actual data size or -1 on failure.
        public virtual int TryRead(byte[] buffer, int count, byte pipe, uint timeout)
        {
            // The timeout is set per call, so it also applies to any later read on the same pipe.
            if (!WinUsb_SetPipePolicy(winUsbHandle, pipe, Convert.ToUInt32(POLICY_TYPE.PIPE_TRANSFER_TIMEOUT), 4, ref timeout))
            {
                throw new Exception("Cannot set WinUSB pipe timeout.");
            }
            // A failed or timed-out read gives -1, which never equals a requested count, so
            // callers retry.
            if (!WinUsb_ReadPipe(winUsbHandle, pipe, buffer, (uint)count, out uint n, IntPtr.Zero))
            {
                return -1;
            }
            return (int)n;
        }

        // Includes flushing inpipes
        public override void Purge()
        {
            base.Purge();
            // 0x82 and 0x86 are the spectrum in-pipes; flushing them drops half-read spectra.
            WinUsb_FlushPipe(winUsbHandle, 0x82);
            WinUsb_FlushPipe(winUsbHandle, 0x86);
        }
    }
}
