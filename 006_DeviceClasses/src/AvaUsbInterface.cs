using System;

namespace DeviceClasses
{
	/// <summary>
	/// WinUSB interface for AvaSpec devices, adding a read with a very short
	/// timeout so that an aborted block read does not incorrectly time out.
	/// </summary>
	public class AvaUsbInterface : WinUsbInterface
	{
		public AvaUsbInterface(String DevicePath) : base(DevicePath) { }

		/// <summary>
		/// Attempts to read a data block from the device using a 5 ms timeout.
		/// The user-selected timeout is restored afterwards. Returns -1 (error)
		/// if the read fails. Otherwise, returns however many bytes were read.
		/// </summary>
		/// <param name="buffer">Receives the bytes read from the port.</param>
		/// <param name="count">The maximum number of bytes to read.</param>
		/// <returns>The number of bytes read, or -1 on failure.</returns>
		public virtual int TryRead5ms(byte[] buffer, int count)
		{
			// if this is an AvaSpec-USB2 device, we need to set the
			// read timeout down to 5 ms so that we don't incorrectly
			// time-out on a read method call with an aborted block
			// read.
			UInt32 t = 5;
			// The short timeout has to be in place before the read; otherwise the read waits the
			// full user timeout on an aborted block read.
			if (!WinUsb_SetPipePolicy(winUsbHandle, inPipe, Convert.ToUInt32(POLICY_TYPE.PIPE_TRANSFER_TIMEOUT), 4, ref t))
			{
				throw new Exception("Cannot set WinUSB timeout.");
			}

			UInt32 dsize;
			bool ret = WinUsb_ReadPipe(winUsbHandle, inPipe, buffer, (UInt32)count, out dsize, IntPtr.Zero);

			// but MUST immediately set it back up to the user-selected timeout
			t = pipeTimeout;
			// This runs even when the read failed, so the pipe never keeps the 5 ms timeout; a
			// throw here surfaces before the -1 return.
			if (!WinUsb_SetPipePolicy(winUsbHandle, inPipe, Convert.ToUInt32(POLICY_TYPE.PIPE_TRANSFER_TIMEOUT), 4, ref t))
			{
				throw new Exception("Cannot set WinUSB timeout.");
			}

			// Zero bytes read with a successful call returns 0, not -1.
			if (ret == false) return -1;
			return (int)(dsize);
		}
	}
}
