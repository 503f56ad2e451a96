/*
 * Drives RGB laser light sources found among FTDI devices using a line-based text protocol: each
 * command is one line, and each reply starts with a one-digit return code, a separator and an
 * optional payload. FindDevices filters the FTDI list by ID and description prefix. Open
 * handshakes, identifies the device and caches its limits, feature letters and settings. Status,
 * versions, operating time and temperature queries go to the device on each access. Setters write
 * through WriteString, which throws on a nonzero code, and update the cache only after success.
 */
using System;
using System.IO.Ports;
using System.Collections.Generic;
using System.Threading;
using System.Globalization;

namespace DeviceClasses
{
    public class RgbLaser : LightSource, ITemperatureController, IThermometer
    {

        /// <summary>
        /// Values match the return-code digit and the index into ErrorString.
        /// </summary>
        public enum ReturnCode
        {
            CommandSuccess = 0,
            CommandInvalid = 1,
            ParameterError = 2,
            Value_Invalid = 3,
            Code_Invalid = 4,
            Device_Locked = 5,
            Function_Not_Supported = 6,
            Com_Time_Out = 7,
            Value_Not_Available = 8
        }

        /// <summary>
        /// Indexed by the return-code digit in ReadReply and ActualTemperature; codes past the end
        /// are reported as unknown.
        /// </summary>
        public static string[] ErrorString =
            { "Success", "Invalid command", "Parameter error", "Invalid value", "Invalid code", "Device locked",
                "Function not supported", "Communication time out", "Value not available" };

        /// <summary>
        /// Open throws when the firmware version reported by "DO", parsed as a number, is below
        /// this.
        /// </summary>
        protected const float minFirmwareVersionRequired = 1.01f;

        private string ftdiSerialNo;
        protected CommunicationInterface port;
        protected float maxOutputPower;
        private float wavelength;
        private bool enabled;
        private float outputPower;
        private ModulationModes modulationMode;
        private float targetTemperature;
        protected bool canSetTargetTemperature;
        /// <summary>
        /// Limits and default come from the device in Open; the device stores the target as an
        /// offset from defaultTemperature.
        /// </summary>
        protected float minTemperature, maxTemperature, defaultTemperature;

        /// <summary>
        /// Compared with the ID of each FTDI device in FindDevices.
        /// </summary>
        private static int[] VendorProductIDs = { 0x04036014, 0x04036001 };
        /// <summary>
        /// Matched by ordinal prefix, so any description starting with one of these is accepted.
        /// </summary>
        private static string[] Descriptions = new string[] { "NovaPro", "MiniLas", "NANO 250", "NANO 100", "LightBox",
             "Lambda Beam", "Lambda Mini"};

        public static RgbLaser[] FindDevices()
        {
            List<RgbLaser> deviceList = new List<RgbLaser>();
            foreach (FtdiDllInterface.FT_DEVICE_INFO_NODE deviceInfo in FtdiDllInterface.GetDeviceList())
            {
                foreach (int pid in VendorProductIDs)
                {
                    if (deviceInfo.ID == pid)
                    {
                        foreach (string s in Descriptions)
                        {
                            // The break stops at the first matching prefix, so a device is added
                            // only once per matching ID.
                            if (deviceInfo.Description.StartsWith(s, StringComparison.Ordinal))
                            {
                                deviceList.Add(new RgbLaser(deviceInfo.SerialNumber, deviceInfo.Description));
                                break;
                            }
                        }
                    }
                }
            }
            return deviceList.ToArray();
        }

        private string deviceName = "";
        private string manufacturer = "";
        private string serialNumber = "";
        private string outputPowerUnit = "mW";
        /// <summary>
        /// One slot per ModulationModes value, indexed by (int)mode, which works only while the
        /// enum values run from 0 upward without gaps.
        /// </summary>
        protected bool[] modulationModeAvailable = new bool[Enum.GetValues(typeof(ModulationModes)).Length];
        private string modelID = "";
        private string featureDescription = "";

        public RgbLaser(string ftdiSerialNo, string modelName)
            : base()
        {
            port = new FtdiDllInterface(ftdiSerialNo);
            this.ftdiSerialNo = ftdiSerialNo;
            // Drops the first two characters and then leading zeros: "AB000123" becomes "123".
            // Numbers of two characters or fewer leave the serial empty until Open reads one.
            if (ftdiSerialNo.Length > 2)
                serialNumber = ftdiSerialNo.Substring(2).TrimStart(new char[] { '0' });
            deviceName = modelName;
        }

        /// <summary>
        /// The FTDI serial number of the device.
        /// </summary>
        public string FtdiSerialNo
        {
            get
            {
                return ftdiSerialNo;
            }
        }

        public override void Open()
        {
            // Closing first makes a repeated Open restart the handshake on a fresh connection.
            Close();
            (port as FtdiDllInterface).BaudRate = 57600;
            port.Open();
            try
            {
                port.WriteLine("?");
                // The returned characters at the beginning are sometimes jibberish. We just
                // try reading twice, if the returned string was not "SYNCHRONIZE".
                if (port.ReadLine() != "SYNCHRONIZE") port.ReadLine();
                // The OK acknowledgement gets the same one-line tolerance; a second unexpected
                // line is not checked further.
                port.WriteLine("SYNCHRONIZE");
                if (port.ReadLine() != "OK") port.ReadLine();
                WriteString("INIT", "");
                manufacturer = ReadString("DM");
                // Known spellings of the maker are normalized; any other reply is kept as sent.
                if (manufacturer == "RGB LASERSYSTEME" || manufacturer == "RGB LASERSYSTEMS")
                    manufacturer = "RGB Lasersystems";
                else if (manufacturer == "RGB PHOTONICS")
                    manufacturer = "RGB Photonics";
                string serial = ReadString("DS");
                // A reply starting with character 0xFF keeps the serial derived from the FTDI
                // number.
                if (serial[0] != 0xff)
                    serialNumber = serial;
                // A name passed in from FindDevices is kept; only an empty name is replaced by the
                // device's own type string.
                if (deviceName == "")
                    deviceName = ReadString("DT");
                wavelength = ReadFloat("DW");
                modelID = ReadString("DI");
                if (modelID == "ID0107")
                    outputPowerUnit = "";
                // Each SoftwareVersion access queries "DO" again; "1.11" parses to 1.11 and
                // passes, "1.00" throws, and the catch below closes the port.
                if (float.Parse(SoftwareVersion, NumberFormatInfo.InvariantInfo) < minFirmwareVersionRequired)
                    throw new Exception("The firmware version " + SoftwareVersion + " is too old for this driver. Please update your device.");
                enabled = (ReadInt("O") == 1);
                outputPower = ReadFloat("P");
                maxOutputPower = ReadFloat("LP");
                defaultTemperature = ReadFloat("TD");
                minTemperature = ReadFloat("LTN");
                maxTemperature = ReadFloat("LTP");
                string s = ReadString("DF");
                // s holds the feature letters; a target can be set only with the 'T' feature and a
                // non-empty range, e.g. LTN 20 and LTP 30.
                canSetTargetTemperature = (s.IndexOf('T') >= 0) && maxTemperature > minTemperature;
                if (canSetTargetTemperature)
                    targetTemperature = ReadFloat("TO") + defaultTemperature;
                foreach (ModulationModes mode in Enum.GetValues(typeof(ModulationModes)))
                    modulationModeAvailable[(int)mode] = false;
                // Constant mode is always available; the external modes need feature 'M' or
                // firmware "1.11", and combined mode also needs 'A'.
                modulationModeAvailable[(int)ModulationModes.InternalConstant] = true;
                if ((s.IndexOf('M') >= 0) || (SoftwareVersion == "1.11"))
                {
                    modulationModeAvailable[(int)ModulationModes.ExternalDigital] = true;
                    modulationModeAvailable[(int)ModulationModes.ExternalAnalog] = true;
                    if (s.IndexOf('A') >= 0)
                        modulationModeAvailable[(int)ModulationModes.ExternalCombined] = true;
                }
                // A reported 'S' mode is switched to constant before the mode is read again and
                // mapped.
                if (ReadString("M")[0] == 'S')
                    WriteString("M", "C");
                char modeChar = ReadString("M")[0];
                switch (modeChar)
                {
                    case 'C':
                        modulationMode = ModulationModes.InternalConstant;
                        break;
                    case 'A':
                        modulationMode = ModulationModes.ExternalAnalog;
                        break;
                    case 'T':
                        modulationMode = ModulationModes.ExternalDigital;
                        break;
                    case 'M':
                        modulationMode = ModulationModes.ExternalCombined;
                        break;
                    default:
                        throw new InvalidOperationException("Unknown modulation mode '" + modeChar + "' returned by device.");
                }
                featureDescription = "";
                if (s.IndexOf('R') >= 0) featureDescription += "Round beam, ";
                if (s.IndexOf('L') >= 0) featureDescription += "Wavelock, ";
                if (s.IndexOf('E') >= 0) featureDescription += "ECDL laser, ";
                if (s.IndexOf('W') >= 0) featureDescription += "Water-cooled, ";
                if (s.IndexOf('B') >= 0) featureDescription += "Multi-mode beam, ";
                if (s.IndexOf('S') >= 0) featureDescription += "Customized, ";
                if (s.IndexOf('M') >= 0) featureDescription += "External modulation, ";
                if (s.IndexOf('A') >= 0) featureDescription += "Combined mode modulation, ";
                if (s.IndexOf('C') >= 0) featureDescription += "Active temperature control, ";
                if (s.IndexOf('F') >= 0) featureDescription += "Electronic function generator, ";
                if (s.IndexOf('H') >= 0) featureDescription += "High speed TTL modulation, ";
                if (s.IndexOf('I') >= 0) featureDescription += "Variable input levels, ";
                if (s.IndexOf('D') >= 0) featureDescription += "Control mode changeable, ";
                if (s.IndexOf('O') >= 0) featureDescription += "Power offset variable, ";
                // Removes the trailing ", " left by the last feature added.
                if (featureDescription != "")
                    featureDescription = featureDescription.Substring(0, featureDescription.Length - 2);
            }
            catch
            {
                // Any failure during identification closes the port and rethrows, so a failed Open
                // leaves the device closed.
                Close();
                throw;
            }
        }

        public override void Close()
        {
            if (!IsOpen) return;
            try
            {
                // A failing BYE is ignored so the port still gets closed.
                port.WriteLine("BYE");
            }
            catch
            { }
            port.Close();
        }

        public virtual void OpenForDebug()
        {
            try
            {
                Open();
            }
            catch
            {
                // Open has already closed the port on failure; this reopens it raw, without
                // handshake or cached settings, so commands can be sent by hand.
                lock (port)
                {
                    port.Open();
                }
            }
        }

        public override bool IsOpen
        {
            get
            {
                return port.IsOpen;
            }
        }

        public override string DevicePath
        {
            get
            {
                return "FTDI " + port.DevicePath;
            }
        }

        public override string DeviceName
        {
            get
            {
                return deviceName;
            }
        }

        public override string Manufacturer
        {
            get
            {
                return manufacturer;
            }
        }

        public override string SerialNumber
        {
            get
            {
                return serialNumber;
            }
        }

        public override string OutputPowerUnit
        {
            get
            {
                return outputPowerUnit;
            }
        }

        public override float MaxOutputPower
        {
            get
            {
                return maxOutputPower;
            }
        }

        public override float Wavelength
        {
            get
            {
                return wavelength;
            }
        }

        public override bool Enabled
        {
            get
            {
                return enabled;
            }
            set
            {
                // Writes "O=1" or "O=0"; the cache changes only if the device accepts.
                WriteInt("O", Convert.ToInt32(value));
                enabled = value;
            }
        }

        public override TimeSpan TotalOperatingTime
        {
            get
            {
                // The reply is "hours:minutes", e.g. "123:45" becomes 123 h 45 min; a reply
                // without a colon or with non-numeric parts yields zero.
                string s = ReadString("R");
                try
                {
                    int colon = s.IndexOf(':');
                    return new TimeSpan(int.Parse(s.Substring(0, colon), CultureInfo.InvariantCulture),
                        int.Parse(s.Substring(colon + 1), CultureInfo.InvariantCulture), 0);
                }
                catch
                {
                    return TimeSpan.Zero;
                }
            }
        }

        public virtual LightSourceStatusFlags Status
        {
            get
            {
                // Only the low four status bits are used; status 0 while enabled means the laser
                // is waiting to turn on, and no other flag is reported then.
                int status = ReadInt("S") & 0x0F;
                if ((status == 0) && enabled) return LightSourceStatusFlags.TurnOnDelay;
                LightSourceStatusFlags flags = 0;
                // Disabled comes from the cached enabled field, not from the device.
                if (enabled == false) flags |= LightSourceStatusFlags.Disabled;
                if ((status & 2) != 0) flags |= LightSourceStatusFlags.KeyswitchOpen;
                if ((status & 4) != 0) flags |= LightSourceStatusFlags.InterlockOpen;
                if ((status & 8) != 0)
                {
                    // Error bit 1 takes precedence over bit 2; otherwise, including when no error
                    // bit is set, the generic Error flag is used.
                    int errorBits = ReadInt("E");
                    if ((errorBits & 1) != 0) flags |= LightSourceStatusFlags.TemperaureTooHigh;
                    else if ((errorBits & 2) != 0) flags |= LightSourceStatusFlags.TemperatureTooLow;
                    else flags |= LightSourceStatusFlags.Error;
                }
                return flags;
            }
        }

        public override float OutputPower
        {
            get
            {
                return outputPower;
            }
            set
            {
                // The range is 0 to MaxOutputPower inclusive; the value is sent with one decimal,
                // so 12.34 goes out as "12.3" while 12.34 is cached.
                if (value > MaxOutputPower || value < 0)
                    throw new ArgumentOutOfRangeException("Output power out of range");
                WriteFloat("P", value);
                outputPower = value;
            }
        }

        public virtual ModulationModes ModulationMode
        {
            get
            {
                return modulationMode;
            }
            set
            {
                // Modes not enabled by Open's feature check are rejected before anything is sent.
                if (!modulationModeAvailable[(int)value])
                    throw new ArgumentException("Modulation mode not supported by device.");
                char c;
                // The same letters that Open maps back when reading the mode.
                switch (value)
                {
                    case ModulationModes.InternalConstant:
                        c = 'C';
                        break;
                    case ModulationModes.ExternalAnalog:
                        c = 'A';
                        break;
                    case ModulationModes.ExternalDigital:
                        c = 'T';
                        break;
                    case ModulationModes.ExternalCombined:
                        c = 'M';
                        break;
                    default:
                        throw new ArgumentException("Invalid modulation mode value.");
                }
                WriteString("M", c.ToString());
                modulationMode = value;
            }
        }

        public virtual bool ModulationModeAvailable(ModulationModes mode)
        {
            return modulationModeAvailable[(int)mode];
        }

        public virtual float ActualTemperature
        {
            get
            {
                int returnCode;
                // Uses the overload that returns the code instead of throwing, so code 8 can be
                // explained by the device's error bits.
                float temp = ReadFloat("T", out returnCode);
                if (returnCode == 0) return temp;
                else if (returnCode == 8)
                {
                    string s = OperationErrorString;
                    // With no error bits set, code 8 falls through to the generic exception below.
                    if (s != "") throw new InvalidOperationException(s);
                }
                // Codes beyond ErrorString are reported by number.
                throw new Exception(returnCode < ErrorString.Length ? ErrorString[returnCode] :
                    "Unknown error " + returnCode + ".");
            }
        }

        /// <summary>
        /// Desired temperature of the laser.
        /// </summary>
        public virtual float TargetTemperature
        {
            get
            {
                return targetTemperature;
            }
            set
            {
                if (!canSetTargetTemperature)
                    throw new InvalidOperationException("Cannot set target temperature");
                // Bounds are inclusive; the device gets the offset from the default, e.g. 27.5
                // with default 25 sends "TO=2.5".
                if (value > maxTemperature || value < minTemperature)
                    throw new ArgumentOutOfRangeException("Temperature value out of range");
                WriteFloat("TO", value - defaultTemperature);
                targetTemperature = value;
                // The event fires only after the device has accepted the value.
                OnTargetTemperatureChanged();
            }
        }

        /// <summary>
        /// True if the laser is at its target temperature. It may still be
        /// within the temperature window specified by MinTemperature and
        /// MaxTemperature, even when TargetTemperatureReached is false.
        /// </summary>
        public virtual bool TargetTemperatureReached
        {
            get
            {
                // Bit 0x10 of the status word, which Status masks off.
                return (ReadInt("S") & 0x10) != 0;
            }
        }

        public virtual bool CanSetTargetTemperature
        {
            get
            {
                return canSetTargetTemperature;
            }
        }

        /// <summary>
        /// Raised when the target temperature has been changed.
        /// </summary>
        public event EventHandler TargetTemperatureChanged;


        /// <summary>
        /// Raises the TargetTemperatureChanged event.
        /// </summary>
        protected virtual void OnTargetTemperatureChanged()
        {
            if (TargetTemperatureChanged != null) TargetTemperatureChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// The lower end of the valid range for TargetTemperature.
        /// </summary>
        public virtual float MinTemperature
        {
            get
            {
                return minTemperature;
            }
        }


        /// <summary>
        /// The upper end of the valid range for TargetTemperature.
        /// </summary>
        public virtual float MaxTemperature
        {
            get
            {
                return maxTemperature;
            }
        }

        public virtual float DefaultTemperature
        {
            get
            {
                return defaultTemperature;
            }
        }

        public virtual bool TemperatureControlEnabled
        {
            get
            {
                // Always reports control as on; the setter ignores its value.
                return true;
            }
            // ReSharper disable ValueParameterNotUsed
            set
            // ReSharper restore ValueParameterNotUsed
            {
            }
        }

        public virtual string HardwareVersion
        {
            get
            {
                // Queried from the device on every access, unlike the identity fields cached in
                // Open.
                return ReadString("DH");
            }
        }

        public virtual string SoftwareVersion
        {
            get
            {
                return ReadString("DO");
            }
        }

        public virtual string ModelID
        {
            get
            {
                return modelID;
            }
        }

        public string FeatureDescription
        {
            get
            {
                return featureDescription;
            }
        }

        public string OperationErrorString
        {
            get
            {
                string s = "";
                // Each set bit adds a phrase: 5 gives "laser head temperature too high,
                // temperature sensor cable broken". Bit 128 costs an extra "IE" query for the
                // internal error code.
                ushort error = (ushort)ReadInt("E");
                if ((error & 1) == 1) s += "laser head temperature too high, ";
                if ((error & 2) == 2) s += "laser head temperature too low, ";
                if ((error & 4) == 4) s += "temperature sensor cable broken, ";
                if ((error & 8) == 8) s += "temperature sensor shortened, ";
                if ((error & 16) == 16) s += "laser driver temperature too high, ";
                if ((error & 32) == 32) s += "TEC controller temperature too high, ";
                if ((error & 64) == 64) s += "laser current too high, ";
                if ((error & 128) == 128) s += "fatal internal error " + ReadString("IE") + ", ";
                if (s == "") return "";
                // Removes the trailing ", ".
                return s.Substring(0, s.Length - 2);
            }
        }

        public virtual void StartIspBootloader(string password)
        {
            // Reads the reply so a rejected request throws, then pauses 50 ms and closes the port;
            // the instance has to be opened again before further use.
            port.WriteLine("UPDATE=" + password);
            ReadReply();
            Thread.Sleep(50);
            port.Close();
        }

        protected virtual float ReadFloat(string command)
        {
            // Parsed with the invariant culture, so a decimal point is expected whatever the local
            // number format.
            return float.Parse(ReadString(command), CultureInfo.InvariantCulture);
        }

        protected virtual float ReadFloat(string command, out int returnCode)
        {
            string reply = ReadString(command, out returnCode);
            // An empty payload yields NaN instead of a parse error.
            if (reply == "") return Single.NaN;
            return float.Parse(reply, CultureInfo.InvariantCulture);
        }

        protected virtual int ReadInt(string command)
        {
            string reply = ReadString(command);
            // A reply whose second character is 'x', e.g. "0x1F", is read as hexadecimal (31);
            // anything else as decimal.
            if (reply.Length > 2 && reply[1] == 'x')
                return Convert.ToInt32(reply, 16);
            else
                return Convert.ToInt32(reply, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Write a command to communicate with the device and get the return string.
        /// The read command is recognized by the trailing question mark ("?")
        /// It returns the string sent by the device after the return code.
        /// </summary>
        /// <param name="command"></param>
        public virtual string ReadString(string command)
        {
            // The trailing "?" marks a query; ReadReply throws on a nonzero return code and
            // returns the payload.
            port.WriteLine(command + "?");
            return ReadReply();
        }

        public virtual string ReadString(string command, out int returnCode)
        {
            port.WriteLine(command + "?");
            string reply = port.ReadLine();
            if (reply == "") throw new CommunicationException("No reply from device.");
            // The return code is the first character read as a digit; the payload starts at index
            // 2 after a separator, so "0 25.3" gives code 0 and "25.3", and replies of two
            // characters or fewer give an empty payload.
            returnCode = reply[0] - '0';
            if (reply.Length > 2)
                return reply.Substring(2);
            else
                return "";
        }

        protected virtual void WriteFloat(string command, float value)
        {
            // One decimal in invariant format: 3.14 is sent as "3.1" and 2.96 as "3.0".
            WriteString(command, value.ToString("0.0", NumberFormatInfo.InvariantInfo));
        }

        protected virtual void WriteInt(string command, int value)
        {
            WriteString(command, value.ToString(CultureInfo.InvariantCulture));
        }

        public virtual void WriteString(string command, string value)
        {
            // An empty value sends the bare command, as Open does with "INIT"; otherwise the line
            // is "command=value".
            if (string.IsNullOrEmpty(value))
                port.WriteLine(command);
            else
                port.WriteLine(command + "=" + value);
            string reply = ReadReply();
            // A write is acknowledged by a return code with no payload; any payload is treated as
            // a protocol error.
            if (!string.IsNullOrEmpty(reply))
                throw new CommunicationException("Unexpected reply from device: '" + reply + "'");
        }

        protected virtual string ReadReply()
        {
            string reply = port.ReadLine();
            // An empty line is reported as a missing reply before the code character is read.
            if (reply == "") throw new CommunicationException("No reply from device.");
            int returnCode = reply[0] - '0';
            // Nonzero codes throw with the matching ErrorString text, e.g. a reply starting with
            // '5' gives "Device locked"; codes 9 and above name the raw character.
            if (returnCode != 0)
                throw new Exception(returnCode < ErrorString.Length ? ErrorString[returnCode] :
                    "Unknown error '" + reply[0] + "'");
            if (reply.Length > 2)
                return reply.Substring(2);
            else
                return "";
        }

    }
}
