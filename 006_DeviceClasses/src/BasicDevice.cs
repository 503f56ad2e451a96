using System;
using System.Text;

namespace DeviceClasses
{
	/// <summary>
	/// Base class for a device that supports a simple COMMAND-REPLY protocol based on
	/// the GalsafenLink protocol, with support for numeric and string registers.
	/// </summary>
	public class BasicDevice : Device, IGalsafenLinkProtocol
	{
		/// <summary>
		/// Interface used to communicate with the device.
		/// </summary>
		private CommunicationInterface port;

		/// <summary>
		/// The name of the device.
		/// </summary>
		private string deviceName = "";

		/// <summary>
		/// The manufacturer of the device.
		/// </summary>
		private string manufacturer = "";

		/// <summary>
		/// The serial number of the device.
		/// </summary>
		private string serialNumber = "";

		/// <summary>
		/// General-use reply buffer, big enough for most replies.
		/// </summary>
		public byte[] replyBuffer = new byte[20000];

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="devicePath">Interface path to the device.</param>
		public BasicDevice(string devicePath)
		{
			// Any path starting with "COM" is treated as a serial port; every other path goes to
			// WinUSB.
			if (devicePath.StartsWith("COM"))
			{
				port = new GalsafenLinkUartInterface(devicePath);
				deviceName = "Device on " + port.DevicePath;
			}
			else
			{
				// Manufacturer, product and serial number are read only for USB; serial devices
				// keep empty strings and a name built from the port path.
				port = new WinUsbInterface(devicePath);
				manufacturer = ((WinUsbInterface)port).Manufacturer;
				deviceName = ((WinUsbInterface)port).Product;
				serialNumber = ((WinUsbInterface)port).SerialNumber;
			}
		}

		/// <summary>
		/// Constructor for UART interface.
		/// </summary>
		/// <param name="devicePath">Interface path to the device.</param>
		/// <param name="baudRate">Baud rate for communicating via UART.</param>
		public BasicDevice(string devicePath, int baudRate) : this(devicePath)
		{
			// On a USB path the baud rate is silently ignored.
			if (port is GalsafenLinkUartInterface)
			{
				((GalsafenLinkUartInterface)port).BaudRate = baudRate;
			}
		}

		/// <summary>
		/// Connects to a device via its communication interface.
		/// </summary>
		public override void Open()
		{
			port.Open();
		}

		/// <summary>
		/// Disconnects from the device.
		/// </summary>
		public override void Close()
		{
			port.Close();
		}

		/// <summary>
		/// True if currently connected to the device.
		/// </summary>
		public override bool IsOpen
		{
			get
			{
				return port.IsOpen;
			}
		}

		/// <summary>
		/// Returns the path to the device used to identify it.
		/// </summary>
		public override string DevicePath
		{
			get
			{
				return port.DevicePath;
			}
		}

		/// <summary>
		/// Returns the name of the device.
		/// </summary>
		public override string DeviceName
		{
			get
			{
				return deviceName;
			}
		}

		/// <summary>
		/// Returns the manufacturer of the device.
		/// </summary>
		public override string Manufacturer
		{
			get
			{
				return manufacturer;
			}
		}

		/// <summary>
		/// Returns the serial number of the device.
		/// </summary>
		public override string SerialNumber
		{
			get
			{
				return serialNumber;
			}
		}

		/// <summary>
		/// Sends a message to the device and waits for a reply.
		/// </summary>
		/// <param name="sendMessage">Message to send.</param>
		/// <param name="replyBuffer">Buffer to hold the reply.</param>
		/// <returns>Length of the reply.</returns>
		/// <exception cref="Exception">Some communication error occurred.</exception>
		public int SendReceiveMessage(byte[] sendMessage, byte[] replyBuffer)
		{
			// send the message
			if (port == null || !port.IsOpen)
			{
				throw new Exception("Interface is closed.");
			}
			port.Write(sendMessage, sendMessage.Length);

			// receive the reply
			int n = port.Read(replyBuffer, replyBuffer.Length);
			// Every reply starts with a 4-byte little-endian status code, so anything shorter
			// cannot be checked.
			if (n < 4)
			{
				throw new Exception("Not enough bytes received.");
			}

			// check for reply code ERROR_OK
			int error = BitConverter.ToInt32(replyBuffer, 0);
			// A nonzero status throws, so callers only ever see a successful reply.
			if (error != 0)
			{
				throw new Exception("Error code " + error + " received.");
			}
			return n;
		}

		/// <summary>
		/// Sends a read string command to the device and returns the reply.
		/// </summary>
		/// <param name="commandCode">Register code to read.</param>
		/// <returns>The value of the register as a string.</returns>
		/// <exception cref="Exception">Read operation failed.</exception>
		public string ReadString(int commandCode)
		{
			// send the command and get the reply
			int n = SendReceiveMessage(new byte[] { (byte)(commandCode & 0xFF), (byte)(commandCode >> 8), 0, 0 }, replyBuffer);

			// interpret the reply; read a C# string, delimited by a NUL if possible
			int end = Array.IndexOf(replyBuffer, (byte)0, 4, n - 4);
			// With no NUL, everything from byte 4 to the end of the reply is decoded.
			if (end < 0) end = n;
			return Encoding.ASCII.GetString(replyBuffer, 4, end - 4);
		}

		/// <summary>
		/// Sends a read integer command to the device and returns the reply.
		/// </summary>
		/// <param name="commandCode">Register code to read.</param>
		/// <returns>The value of the register as a 32-bit integer.</returns>
		/// <exception cref="Exception">Read operation failed.</exception>
		public int ReadInt(int commandCode)
		{
			// send the command and get the reply
			SendReceiveMessage(new byte[] { (byte)(commandCode & 0xFF), (byte)(commandCode >> 8), 0, 0 }, replyBuffer);

			// interpret the reply, just a 32-bit integer
			return BitConverter.ToInt32(replyBuffer, 4);
		}

		/// <summary>
		/// Sends a write integer command to the device.
		/// </summary>
		/// <param name="commandCode">Register code to write.</param>
		/// <param name="value">Value to write.</param>
		/// <exception cref="Exception">Write operation failed.</exception>
		public void WriteInt(int commandCode, int value)
		{
			// An 8-byte frame: 4-byte command header, then the value little-endian. 0x01020304
			// gives 04 03 02 01 in bytes 4..7.
			byte[] cmdbuf = new byte[] { (byte)(commandCode & 0xFF), (byte)(commandCode >> 8), 0, 0, 0, 0, 0, 0 };
			cmdbuf[4] = (byte)(value & 0xFF);
			cmdbuf[5] = (byte)(value >> 8);
			cmdbuf[6] = (byte)(value >> 16);
			cmdbuf[7] = (byte)(value >> 24);

			// send the command and get the reply
			SendReceiveMessage(cmdbuf, replyBuffer);
		}
	}
}
