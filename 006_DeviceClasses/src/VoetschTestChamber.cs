/*
 * Controls a temperature chamber over a serial port using CR-terminated ASCII commands framed as
 * "$", a two-digit address and a command letter. Reads send 'I' and parse a fixed 86-character
 * status line into the setpoint, the actual temperature and an enable flag, and keep the tail of
 * the line in remainingFlags. Writes send 'E' with a rebuilt status line and expect the reply "0".
 * Results of reads are cached for 200 ms through lastReadTick. Open and every write set
 * lastReadTick back so that the next read goes to the device.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace DeviceClasses
{
    public class VoetschTestChamber: Device, ITemperatureController, IThermometer
    {
        private string deviceName = "", manufacturer = "", serialNumber = "";

        private SerialPortInterface port;
        private int address;

        private float actualTemperature;
        private float targetTemperature;
        private bool temperatureControlEnabled;

        /// <summary>
        /// Environment.TickCount of the last successful status read, used as the 200 ms cache
        /// stamp.
        /// </summary>
        private int lastReadTick;

        /// <summary>
        /// Characters from index 72 to the end of the last status reply, echoed back unchanged by
        /// WriteValues; this is null until the first read.
        /// </summary>
        private string remainingFlags;

        private byte[] buffer = new byte[3];

        public static VoetschTestChamber[] FindDevices()
        {
            List<VoetschTestChamber> list = new List<VoetschTestChamber>();
            foreach (string devicePath in SerialPortInterface.FindInterfaces())
                list.Add(new VoetschTestChamber(devicePath));
            return list.ToArray();
        }

        public VoetschTestChamber(string devicePath)
        {
            // A path such as "COM3" is accepted, while any path not starting with "COM" throws
            // before a port object exists.
            if(!devicePath.StartsWith("COM"))
                throw new Exception("Invalid DevicePath.");

            port = new VoetschSerialPortInterface(devicePath);
            port.BaudRate = 9600;
            port.NewLine = "\r";

            this.deviceName = "Test Chamber on " + this.port.DevicePath;
            this.manufacturer = "Vötsch";

            this.MinTemperature = -40;
            this.MaxTemperature = 130;
        }

        public override void Open()
        {
            this.port.Open();
            // Backdating by 1000 ms defeats the 200 ms cache, so ReadValues really queries the
            // chamber.
            this.lastReadTick = Environment.TickCount - 1000;
            try
            {
                ReadValues();
            }
            catch
            {
                // A failed first read closes the port again, so it is not left open and locked.
                this.port.Close();
                throw;
            }
        }

        public override void Close()
        {
            this.port.Close();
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
            get { return this.deviceName; }
        }

        public override string Manufacturer
        {
            get { return this.manufacturer; }
        }

        public override string SerialNumber
        {
            get { return this.serialNumber; }
        }

        /// <summary>
        /// Reading this property may cause serial traffic and may throw, because it refreshes
        /// through ReadValues.
        /// </summary>
        public virtual float ActualTemperature
        {
            get
            {
                ReadValues();
                return actualTemperature;
            }
        }

        public virtual float TargetTemperature
        {
            get
            {
                return targetTemperature;
            }
            set
            {
                // Setting this sends the value at once. A later read replaces it with the setpoint
                // the device reports.
                this.targetTemperature = value;
                WriteValues();
            }
        }

        public virtual float MinTemperature { get; }

        public virtual float MaxTemperature { get; }

        public virtual bool TemperatureControlEnabled
        {
            get
            {
                return temperatureControlEnabled;
            }
            set
            {
                this.temperatureControlEnabled = value;
                WriteValues();
            }
        }

        public virtual bool TargetTemperatureReached
        {
            get
            {
                ReadValues(); // get updated temperature

                // For example, a target of 25.0 counts as reached for actual readings strictly
                // between 24.75 and 25.25.
                return Math.Abs(this.targetTemperature - this.actualTemperature) < 0.250;
            }
        }

        private void ReadValues()
        {
            // A call within 200 ms of the last read returns the cached values without touching the
            // port.
            if (Environment.TickCount - lastReadTick < 200)
                return;

            var reply = ReadString('I');

            if (reply.Length != 86)
                throw new CommunicationException(reply.Length + " instead of 86 bytes received.");

            // When the character at index 72 is '1', the 'F' reply is fetched as error text and
            // 'Q' is sent before throwing; cached values and lastReadTick stay unchanged.
            if (reply[72] == '1')
            {
                var error = ReadString('F');
                WriteString('Q', "");
                throw new Exception("Test chamber error: " + error);
            }

            // Fields are fixed-width: the setpoint occupies columns 0–5, then a separator, then
            // the actual temperature in columns 7–12.
            targetTemperature = float.Parse(reply.Substring(0, 6), CultureInfo.InvariantCulture);
            actualTemperature = float.Parse(reply.Substring(7, 6), CultureInfo.InvariantCulture);
            temperatureControlEnabled = (reply[71] == '1');
            remainingFlags = reply.Substring(72);

            lastReadTick = Environment.TickCount;
        }

        private void WriteValues()
        {
            string payload;
            // Both formats give six characters: 25 becomes "0025.0" and -5.5 becomes "-005.5",
            // matching the width that ReadValues parses.
            if(targetTemperature < 0)
                payload = targetTemperature.ToString("000.0", CultureInfo.InvariantCulture);
            else
                payload = targetTemperature.ToString("0000.0", CultureInfo.InvariantCulture);

            payload += " 0000.0 0000.0 0000.0 0000.0 0";
            payload += temperatureControlEnabled ? "1" : "0";
            // Appending null adds nothing, so a write before any read sends no flag tail.
            payload += remainingFlags;

            WriteString('E', payload);
        }

        private string ReadString(char cmd)
        {
            // For example, address 0 with cmd 'I' sends "$00I".
            port.WriteLine(string.Concat("$", address.ToString("00"), cmd.ToString()));

            return port.ReadLine();
        }

        private void WriteString(char cmd, string str)
        {
            port.WriteLine(string.Concat("$", address.ToString("00"), cmd.ToString(), string.IsNullOrEmpty(str) ? "" : (" " + str)));

            var reply = port.ReadLine();

            if (reply != "0")
                throw new CommunicationException("Invalid reply " + reply + " from device.");

            // Backdating forces the next ReadValues to fetch fresh values after the change.
            lastReadTick = Environment.TickCount -1000;
        }
    }

    internal class VoetschSerialPortInterface : SerialPortInterface
    {
        public VoetschSerialPortInterface(string devicePath) : base(devicePath)
        {
        }

        /// <summary>
        /// Every reply goes through this method, including the "0" acknowledgement. After each line
        /// it reads and discards three more bytes, waiting until they arrive.
        /// </summary>
        public override string ReadLine()
        {
            var line = base.ReadLine();

            port.ReadByte();
            port.ReadByte();
            port.ReadByte();

            return line;
        }
    }
}
