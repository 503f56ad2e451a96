using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Ports;
using Microsoft.Win32;

namespace DeviceClasses
{
    /// <summary>
    /// Communication interface over a serial port (RS-232, or a virtual COM port of a USB device).
    /// </summary>
    public class SerialPortInterface : CommunicationInterface
    {
        /// <summary>
        /// Names of all serial ports of this computer.
        /// </summary>
        public static string[] FindInterfaces()
        {
            return SerialPort.GetPortNames();
        }

        /// <summary>
        /// Names of the present virtual COM ports of the USB devices with the given vendor and
        /// product id, as Windows records them under Enum\USB in the registry.
        /// </summary>
        public static string[] FindInterfaces(int vid, int pid)
        {
            var ports = new List<string>();
            var present = new List<string>(SerialPort.GetPortNames());
            using (RegistryKey usb = Registry.LocalMachine.OpenSubKey(
                $@"SYSTEM\CurrentControlSet\Enum\USB\VID_{vid:X4}&PID_{pid:X4}"))
            {
                if (usb == null) return ports.ToArray();
                foreach (string instance in usb.GetSubKeyNames())
                {
                    using (RegistryKey dp = usb.OpenSubKey(instance + @"\Device Parameters"))
                    {
                        if (dp?.GetValue("PortName") is string name && present.Contains(name) && !ports.Contains(name))
                            ports.Add(name);
                    }
                }
            }
            return ports.ToArray();
        }

        /// <summary>
        /// Whether the port exists and is not in use by another program.
        /// </summary>
        public static bool PortIsAvailable(string portName)
        {
            try
            {
                using (var sp = new SerialPort(portName))
                {
                    sp.Open();
                    sp.Close();
                }
                return true;
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException || ex is ArgumentException)
            {
                return false;
            }
        }

        protected SerialPort port;
        private SerialError? lastError;

        public SerialPortInterface(string devicePath)
        {
            port = new SerialPort(devicePath);
            port.ReadTimeout = 1000;
            port.WriteTimeout = 1000;
            port.ErrorReceived += (s, e) => lastError = e.EventType;
        }

        public int BaudRate
        {
            get { return port.BaudRate; }
            set { port.BaudRate = value; }
        }

        /// <summary>
        /// Read and write timeout in ms.
        /// </summary>
        public int Timeout
        {
            get { return port.ReadTimeout; }
            set { port.ReadTimeout = port.WriteTimeout = value; }
        }

        public int BytesToRead => port.BytesToRead;

        public override string DevicePath => port.PortName;

        public override bool IsOpen => port.IsOpen;

        public override void Open()
        {
            lastError = null;
            port.Open();
        }

        public override void Close()
        {
            if (port.IsOpen) port.Close();
        }

        public override void Write(byte[] buffer, int count)
        {
            checkLastError();
            port.Write(buffer, 0, count);
        }

        /// <summary>
        /// Waits until count bytes are received, or until no byte arrives within the timeout.
        /// </summary>
        /// <returns>Number of bytes received.</returns>
        public override int Read(byte[] buffer, int count)
        {
            int n = 0;
            try
            {
                while (n < count)
                    n += port.Read(buffer, n, count - n);
            }
            catch (TimeoutException) { }
            return n;
        }

        /// <summary>
        /// Throws if the port has reported a line error (framing, parity, overrun) since the last
        /// check.
        /// </summary>
        protected void checkLastError()
        {
            if (lastError == null) return;
            var err = lastError;
            lastError = null;
            throw new CommunicationException("Serial port error: " + err + ".");
        }
    }
}
