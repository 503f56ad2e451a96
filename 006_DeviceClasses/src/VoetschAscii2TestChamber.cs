/*
 * Controls a climate test chamber over a serial line using a text protocol. Each command is "$", a
 * two-digit address and a one-letter code, ended by a carriage return, and each reply is one line.
 * ReadValues polls the full status record with 'I' and caches the target temperature, the actual
 * temperature, the control flag and the trailing flags. WriteValues sends these back with 'E'.
 * Getters that need fresh data call ReadValues, which goes to the device at most once per 200 ms,
 * while setters write at once. Open must succeed first, because writes reuse the flags captured by
 * a read.
 */
using System;
using System.Globalization;
using System.Collections.Generic;


namespace DeviceClasses
{
    /// <summary>
    /// 'ascii2' interface described here:
    /// https://www.voetsch.de/fileadmin/user_upload/dokumente/Englisch/TI-0-19-E.pdf
    /// </summary>
    public class VoetschAscii2TestChamber : Device, ITemperatureController, IThermometer
    {
        #region private fields
        private SerialPortInterface port;
        private int address;
        private float actualTemperature;
        private float targetTemperature;
        private bool temperatureControlEnabled;
        private int lastReadTick;
        /// <summary>
        /// The tail of the last good status reply, from index 72, copied back unchanged in every
        /// write.
        /// </summary>
        private string remainingFlags;
        #endregion

        #region public static methods
        /// <summary>
        /// Creates one instance per serial port found, without opening or probing it, so an entry
        /// may not be a test chamber at all.
        /// </summary>
        public static VoetschAscii2TestChamber[] FindDevices()
        {
            var testChambers = new List<VoetschAscii2TestChamber>();

            foreach (string portName in SerialPortInterface.FindInterfaces())
            {
                testChambers.Add(new VoetschAscii2TestChamber(portName));
            }

            return testChambers.ToArray();
        }
        #endregion

        #region private fields
        private string deviceName = "";
        private string manufacturer = "";
        private string serialNumber = "";

		private byte[] buffer = new byte[3];
        #endregion



		/// <param name="devicePath"></param>
        public VoetschAscii2TestChamber(string devicePath)
        {
            // Only paths starting with "COM" are accepted; any other path throws before a port is
            // created.
            if (!devicePath.StartsWith("COM"))
            {
                throw new Exception("Invalid DevicePath.");
            }

            port = new VoetschSerialPortInterface(devicePath);
            port.BaudRate = 9600;
            // Replies end with a carriage return, so ReadLine splits on "\r".
            port.NewLine = "\r";

            deviceName = "Test Chamber on " + port.DevicePath;
            manufacturer = "Vötsch";

            // A fixed range from -40 to 130, set once here; the get-only properties cannot change
            // later.
            MinTemperature = -40;
            MaxTemperature = 130;
        }



		public override void Open()
        {
            port.Open();

            // Back-dating lastReadTick by 1000 ms gets past the 200 ms throttle, so the first
            // ReadValues really queries the device.
            lastReadTick = Environment.TickCount - 1000;
            try
            {
                ReadValues();
            }
            catch
            {
                // A failed first read closes the port again, so it is not left open and locked.
                port.Close();
                throw;
            }
        }
        public override void Close()
        {
            port.Close();
        }
        public override bool IsOpen
        {
            get { return port.IsOpen; }
        }

        public override string DevicePath
        {
            get { return port.DevicePath; }
        }
		public override string DeviceName
        {
            get { return deviceName; }
        }
        public override string Manufacturer
        {
            get { return manufacturer; }
        }
        public override string SerialNumber
        {
            get { return serialNumber; }
        }



		public virtual float ActualTemperature
        {
            get
            {
                ReadValues();
                return actualTemperature;
            }
        }
		/// <summary>
		/// The setter writes the whole record at once, including the cached control flag and
		/// trailing flags.
		/// </summary>
		public virtual float TargetTemperature
        {
            get { return targetTemperature; }
            set
            {
                targetTemperature = value;
                WriteValues();
            }
        }
		public virtual float MinTemperature
        {
            get;
        }
		public virtual float MaxTemperature
        {
            get;
        }

		public virtual bool TemperatureControlEnabled
        {
            get { return temperatureControlEnabled; }
            set
            {
                temperatureControlEnabled = value;
                WriteValues();
            }
        }

		/// <summary>
		/// True within 0.25 °C. For example, target 60.0 and actual 59.8 differ by 0.2, which gives
		/// true; an actual of 59.7 gives false.
		/// </summary>
		public virtual bool TargetTemperatureReached
        {
            get
            {
                ReadValues();
                return (Math.Abs(targetTemperature - actualTemperature) < 0.25);
            }
        }



		private void ReadValues()
        {
			// this is to avoid dong multipe reads per second, which would stall the testchamber in most cases
			if (Environment.TickCount - lastReadTick < 200)
                return;

            string reply = ReadString('I');
            // The reply must be exactly 86 characters long. Otherwise the call throws and the
            // cached values stay as they were.
            if (reply.Length != 86)
            {
                throw new CommunicationException(reply.Length + " instead of 86 bytes received.");
            }

            // A '1' at index 72 marks a chamber error. The error text is fetched with 'F' and
            // acknowledged with 'Q', then the call throws. lastReadTick is not updated, so the
            // next call queries the device again.
            if (reply[72] == '1')
            {
                string error = ReadString('F');

                // acknowledge error
                WriteString('Q', "");

                throw new Exception("Test chamber error: " + error);
            }

            // Fields sit at fixed columns: target at 0–5, actual at 7–12, and the control flag at
            // 71.
            targetTemperature = float.Parse(reply.Substring(0, 6), CultureInfo.InvariantCulture);
            actualTemperature = float.Parse(reply.Substring(7, 6), CultureInfo.InvariantCulture);
            temperatureControlEnabled = (reply[71] == '1');
            remainingFlags = reply.Substring(72);
            lastReadTick = Environment.TickCount;
        }
		private void WriteValues()
        {
            string payload;

            // Both formats give six characters: -12.5 becomes "-012.5" and 25 becomes "0025.0".
            if (targetTemperature < 0)
            {
                payload = targetTemperature.ToString("000.0", CultureInfo.InvariantCulture);
            }
            else
            {
                payload = targetTemperature.ToString("0000.0", CultureInfo.InvariantCulture);
            }

            payload += " 0000.0 0000.0 0000.0 0000.0 0"; // other parameters
            payload += (temperatureControlEnabled ? "1" : "0");
            // If no read has succeeded, this is null, and string concatenation then adds nothing.
            payload += remainingFlags;

            WriteString('E', payload);
        }
        private string ReadString(char cmd)
        {
            // For example, address 1 and command 'I' send "$01I".
            port.WriteLine("$" + address.ToString("00") + "" + cmd);
			return port.ReadLine();
        }
        private void WriteString(char cmd, string str)
        {
            // A payload, if any, follows the command letter after one space. Any reply other than
            // "0" throws CommunicationException.
            port.WriteLine("$" + address.ToString("00") + "" + cmd + (string.IsNullOrEmpty(str) ? "" : " " + str));
            string reply = port.ReadLine();
			if (reply != "0")
			{
				throw new CommunicationException("Invalid reply " + reply + " from device.");
			}

            // Back-dating forces the next ReadValues to query the device instead of returning
            // values cached before this write.
            lastReadTick = Environment.TickCount - 1000;
        }
    }
}
