/*
 * Drives a climate chamber over a serial port at 9600 baud. One-character commands go out through
 * SendCommand, and fixed-length binary replies come back through port.Read. Open switches the
 * indication mode, reads a 6-byte status block and a 12-byte value block, and seeds the cached
 * target, range and control flag from them. Later temperature reads go through readValues, which
 * refreshes the shared 12-byte reply buffer at most once per 200 ms. All writes share
 * previousCmdTick, so consecutive commands and data blocks are spaced at least 200 ms apart.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace DeviceClasses
{
    /// <summary>
    /// Class to access a HeraeusVoetsch SBC or VMT climate (or environmental) chamber via the serial port. Operation of the 
    /// device via serial port must be activated (key "A" on the device).
    /// </summary>
    public class HeraeusVoetschSbcTestChamber : Device, ITemperatureController, IThermometer
    {
        private SerialPortInterface port;
        /// <summary>
        /// Minimum gap in milliseconds between writes, and also the window in which readValues
        /// reuses the last reply instead of querying again.
        /// </summary>
        private const int commandProcessingDelay = 200;
        /// <summary>
        /// Each device has a one digit address, starting with 0. If it has never been set,
        /// it is usually 0.
        /// </summary>
        private int address;
        private string deviceName;

        /// <summary>
        /// Returns an array of all devices found on the system.
        /// </summary>
        public static HeraeusVoetschSbcTestChamber[] FindDevices()
        {
            List<HeraeusVoetschSbcTestChamber> deviceList = new List<HeraeusVoetschSbcTestChamber>();
            foreach (string devicePath in SerialPortInterface.FindInterfaces())
            {
                deviceList.Add(new HeraeusVoetschSbcTestChamber(devicePath));
            }
            return deviceList.ToArray();
        }

        /// <summary>
        /// Creates an instance.
        /// </summary>
        /// <param name="devicePath"></param>
        public HeraeusVoetschSbcTestChamber(string devicePath)
        {
            // Only names starting with "COM" are accepted; anything else throws before a port
            // object is created.
            if (!devicePath.StartsWith("COM"))
                throw new Exception("Invalid DevicePath.");
            port = new SerialPortInterface(devicePath);
            port.BaudRate = 9600;
            port.Timeout = 500;
            deviceName = "VMT Test Chamber on " + port.DevicePath;
        }

        public override void Open()
        {
            port.Open();
            // Setting both ticks a second back lets the first SendCommand go out without waiting
            // and makes the readValues call below actually query the device instead of skipping.
            previousCmdTick = Environment.TickCount - 1000;
            lastReadTick = Environment.TickCount - 1000;
            // Switch to element indication, that is, indicate actual temperature
            SendCommand('B');
            // Get full status info to initialize this instance
            readStatus();
            // Get numerical values and initialize this instance
            readValues();
            // Reply layout used here and in StatusString: bytes 0-1 target, 3-4 elapsed time, 5-6
            // actual, 7-8 lower and 9-10 upper limit, each low byte first, and byte 11 status bits
            // with bit 0 the control flag. The top two bits of byte 1 are masked off before the
            // target is decoded.
            targetTemperature = decodeTemperature(reply[0], (byte)(reply[1] & 0x3f));
            temperatureControlEnabled = (reply[11] & 1) != 0;
            minTemperature = decodeTemperature(reply[7], reply[8]);
            maxTemperature = decodeTemperature(reply[9], reply[10]);
        }

        public override void Close()
        {
            if (IsOpen)
            {
                try
                {
                    // With control off, the same 'M' command the setter uses to switch control off
                    // is sent again; any error is swallowed so the port still gets closed.
                    if (!temperatureControlEnabled)
                        SendCommand('M');
                }
                catch
                {

                }
            }
            port.Close();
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
                return port.DevicePath;
            }
        }

        public override string DeviceName
        {
            get
            {
                return deviceName;
            }
        }

        string manufacturer = "Heraeus Vötsch";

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
                return "";
            }
        }

        public virtual float ActualTemperature
        {
            get
            {
                // May return the value from a read made less than 200 ms ago.
                readValues();
                return actualTemperature;
            }
        }

        private float actualTemperature;

        public virtual float TargetTemperature
        {
            get
            {
                return targetTemperature;
            }
            set
            {
                targetTemperature = value;
                // Sends target, lower and upper limit together, so limits changed through
                // MinTemperature or MaxTemperature only reach the device here.
                WriteValues();
            }
        }

        private float targetTemperature;

        public virtual float MinTemperature
        {
            get
            {
                return minTemperature;
            }
            set
            {
                // Only the cached field changes; the device sees it on the next TargetTemperature
                // write.
                minTemperature = value;
            }
        }

        public virtual float MaxTemperature
        {
            get
            {
                return maxTemperature;
            }
            set
            {
                maxTemperature = value;
            }
        }

        private float minTemperature = -40;
        private float maxTemperature = 180;

        public virtual bool TemperatureControlEnabled
        {
            get
            {
                return temperatureControlEnabled;
            }
            set
            {
                // No command is sent when the state is unchanged; otherwise 'L' turns control on
                // and 'M' off, and the cache is updated only after the write returns.
                if (temperatureControlEnabled == value)
                    return;
                if (value)
                    SendCommand('L');
                else
                    SendCommand('M');
                temperatureControlEnabled = value;
            }
        }

        private bool temperatureControlEnabled;

        public virtual bool TargetTemperatureReached
        {
            get
            {
                readValues();
                // Compares against the cached target, not the one in the reply: target 25.0 and
                // actual 24.8 differ by 0.2 and count as reached, while 24.7 differs by 0.3 and
                // does not.
                return Math.Abs(targetTemperature - actualTemperature) < 0.25;
            }
        }

        private byte[] reply = new byte[12];
        private int lastReadTick;

        private void readValues()
        {
            // Skipping the query keeps reply and actualTemperature from the previous read.
            if (Environment.TickCount - lastReadTick < commandProcessingDelay) return;
            SendCommand('J');
            // 'J' answers with 12 bytes, stored in the shared reply buffer that Open and
            // StatusString decode.
            port.Read(reply, 12);
            actualTemperature = decodeTemperature(reply[5], reply[6]);
            lastReadTick = Environment.TickCount;
        }

        private void WriteValues()
        {
            byte[] buffer = new byte[7];
            // Inverse of decodeTemperature: 25.0 gives 250 + 999 = 1249, sent as low byte 225 and
            // high byte 4; -40 gives 599, bytes 87 and 2. Byte 2 stays zero between the target and
            // the limits.
            int encoded = Convert.ToInt32(targetTemperature * 10) + 999;
            buffer[0] = (byte)(encoded % 256);
            buffer[1] = (byte)(encoded / 256);
            buffer[2] = 0;
            encoded = Convert.ToInt32(minTemperature * 10) + 999;
            buffer[3] = (byte)(encoded % 256);
            buffer[4] = (byte)(encoded / 256);
            encoded = Convert.ToInt32(maxTemperature * 10) + 999;
            buffer[5] = (byte)(encoded % 256);
            buffer[6] = (byte)(encoded / 256);
            // The 7-byte block follows 'I' as a separate write, so SendBytes waits another 200 ms
            // after the command.
            SendCommand('I');
            SendBytes(buffer);
        }

        private void readStatus()
        {
            SendCommand('?');
            byte[] buffer = new byte[6];
            port.Read(buffer, 6);
            actualTemperature = decodeTemperature(buffer[0], buffer[1]);
            // Bytes 4 and 5 are printed as decimal numbers, e.g. 12 and 3 give "VMT 12/3 on COM1".
            deviceName = "VMT " + buffer[4] + "/" + buffer[5] + " on " + port.DevicePath;
        }

        public string StatusString()
        {
            // Decodes the shared reply, which may be up to 200 ms old when readValues skips the
            // query.
            readValues();
            return "Target temperature: " + decodeTemperature(reply[0], (byte)(reply[1] & 0x3f)).ToString("0.0") + Environment.NewLine
                + "Actual temperature: " + decodeTemperature(reply[5], reply[6]).ToString("0.0") + Environment.NewLine
                + "Elapsed time: " + decodeTime(reply[3], reply[4]).ToString() + " min" + Environment.NewLine
                + "Range: " + decodeTemperature(reply[7], reply[8]).ToString("0.0") + " to " + decodeTemperature(reply[9], reply[10]).ToString("0.0") + Environment.NewLine
                + "Status: " + reply[11] + ", Regelung " + ((reply[11] & 0x01) == 0 ? "off" : "on") + ", Kühlung "
                + ((reply[11] & 0x02) == 0 ? "disabled" : "enabled") + ", Heizung "
                + ((reply[11] & 0x04) == 0 ? "not active" : "active") + ", Entfeuchtung "
                + ((reply[11] & 0x08) == 0 ? "off" : "on") + Environment.NewLine
                + "Geraten: Bit4 " + ((reply[11] & 0x10) == 0 ? "off" : "on") + ", Bit5 "
                + ((reply[11] & 0x20) == 0 ? "off" : "on") + ", Kompressor "
                + ((reply[11] & 0x40) == 0 ? "not active" : "active") + ", Bit7 "
                + ((reply[11] & 0x80) == 0 ? "off" : "on") + Environment.NewLine
                + displayBits(reply);
        }

        private string displayBits(byte[] bytes)
        {
            StringBuilder sb = new StringBuilder();
            foreach (var b in bytes)
            {
                // Each byte becomes one line in hex and 8-digit binary, e.g. 5 gives "05
                // 00000101".
                sb.AppendLine(b.ToString("X2") + " " + Convert.ToString(b, 2).PadLeft(8, '0'));
            }
            return sb.ToString();
        }

        private float decodeTemperature(byte loByte, byte hiByte)
        {
            // Little-endian 16-bit value minus 999, in tenths: bytes 225 and 4 give 1249, so (1249
            // - 999) / 10 = 25.0.
            return ((loByte + (hiByte << 8)) - 999) / 10.0f;
        }

        private float decodeTime(byte loByte, byte hiByte)
        {
            // Raw little-endian 16-bit count, e.g. bytes 30 and 1 give 286; StatusString shows it
            // as minutes.
            return loByte + (hiByte << 8);
        }

        /// <summary>
        /// Tick of the last write, shared by SendCommand and SendBytes so both keep the same gap.
        /// </summary>
        int previousCmdTick;

        private void SendCommand(char cmd)
        {
            // Polls in 20 ms sleeps until 200 ms have passed since the last write, so a call can
            // block for up to about that long.
            while (Environment.TickCount - previousCmdTick < commandProcessingDelay)
            {
                System.Threading.Thread.Sleep(20);
                continue;
            }
            port.Write((byte)cmd);
            previousCmdTick = Environment.TickCount;
        }

        private void SendBytes(byte[] bytes)
        {
            while (Environment.TickCount - previousCmdTick < commandProcessingDelay)
            {
                System.Threading.Thread.Sleep(20);
                continue;
            }
            port.Write(bytes, bytes.Length);
            previousCmdTick = Environment.TickCount;
        }


    }
}
