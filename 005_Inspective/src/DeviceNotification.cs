using System;
using System.Runtime.InteropServices;

namespace Inspective
{
	/// <summary>
	/// Registers a window for the Windows device-change messages (WM_DEVICECHANGE) of all device
	/// interfaces, so the main window learns when a spectrometer is plugged in or removed. Other
	/// systems send no such messages: there Register does nothing.
	/// </summary>
	public class DeviceNotification
	{
		public const int DBT_DEVTYP_DEVICEINTERFACE = 5;
		private const int DEVICE_NOTIFY_WINDOW_HANDLE = 0;
		private const int DEVICE_NOTIFY_ALL_INTERFACE_CLASSES = 4;

		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
		public struct DEV_BROADCAST_DEVICEINTERFACE
		{
			public int size;
			public int devicetype;
			public int reserved;
			public Guid classguid;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 255)]
			public string name;
		}

		[DllImport("user32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
		private static extern IntPtr RegisterDeviceNotification(IntPtr recipient, IntPtr notificationFilter, int flags);

		public void Register(IntPtr hwnd)
		{
			if (Environment.OSVersion.Platform != PlatformID.Win32NT)
				return;

			DEV_BROADCAST_DEVICEINTERFACE filter = new DEV_BROADCAST_DEVICEINTERFACE();
			filter.size = Marshal.SizeOf(filter);
			filter.devicetype = DBT_DEVTYP_DEVICEINTERFACE;
			IntPtr buffer = Marshal.AllocHGlobal(filter.size);
			try
			{
				Marshal.StructureToPtr(filter, buffer, false);
				RegisterDeviceNotification(hwnd, buffer, DEVICE_NOTIFY_WINDOW_HANDLE | DEVICE_NOTIFY_ALL_INTERFACE_CLASSES);
			}
			finally
			{
				Marshal.FreeHGlobal(buffer);
			}
		}
	}
}
