using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Versioning;
using System.Threading;

namespace DeviceClasses
{
    /// <summary>
    /// Adapter for Maxim MAXADC_RTD demo board.
    /// </summary>
    [SupportedOSPlatform("windows")]
    public class MaxadcRtdThermometer : Device, IThermometer
    {
        HidInterface hid;

        /// <summary>
        /// Finds one or more connected MAXADC_RTD boards.
        /// </summary>
        /// <returns>An array of MaxadcRtdThermometer objects for connected boards.</returns>
        public static MaxadcRtdThermometer[] FindDevices()
        {
            List<MaxadcRtdThermometer> devices = new List<MaxadcRtdThermometer>();
            foreach (string path in HidInterface.FindInterfaces(0x0B6A, 0x2BCD))
                devices.Add(new MaxadcRtdThermometer(path));
            return devices.ToArray();
        }


        /// <summary>
        /// Shared response buffer that every command reads into, 64 bytes at a time.
        /// </summary>
        byte[] inBuffer = new byte[64];

        public MaxadcRtdThermometer(string devicePath)
        {
            hid = new HidInterface(devicePath);
        }

        byte[] adcPowerDown = new byte[] { 0x03, 0x57, 0x01, 0x88, 0x09 };           // power down ADC
        byte[] adcPowerUp = new byte[] { 0x03, 0x57, 0x01, 0x90, 0x00 };             // power up ADC
        byte[] ctrl1Write = new byte[] { 0x04, 0x57, 0x02, 0xC2, 0x46};             // Control1 write: bias on, clock=4.92MHz, ADC mode=Standby
        byte[] ctrl3Write = new byte[] { 0x04, 0x57, 0x02, 0xC6, 0x18};             // Control3 write: RTD on
        byte[] startConv10sps = new byte[] { 0x03, 0x57, 0x01, 0x83, 0x00 };         // Start Convert 10sps
        byte[] readData = new byte[] { 0x03, 0x52, 0x02, 0xC9, 0x00 };               // Read Conversion Data Register
        
        /// <summary>
        /// Connect to the thermometer and power up the sensor.
        /// </summary>
        public override void Open()
        {
            // Reopening closes first, so the setup sequence always runs on a fresh connection.
            if (IsOpen)
                Close();
            hid.Open();
            // Powering down and then up puts the ADC in a known state before the control registers
            // are written.
            WriteCommand(adcPowerDown);         // power down ADC
            WriteCommand(adcPowerUp);           // Power up ADC
            Thread.Sleep(300);                  // min delay is 192ms.
            WriteCommand(ctrl1Write);           // Control1 write
            WriteCommand(ctrl3Write);           // Control3 write
            // One conversion at open makes a communication failure show up in Open. The value is
            // discarded.
            float t = ActualTemperature;        // Now read the temperature.
        }

        /// <summary>
        /// Disconnect from the thermometer.
        /// </summary>
        public override void Close()
        {
            hid.Close();
        }

        /// <summary>
        /// IsOpen is true if a connection to the thermometer is open.
        /// </summary>
        public override bool IsOpen { get { return hid.IsOpen; } }

        /// <summary>
        /// Operating system defined string to identify the instrument and interface.
        /// </summary>
        public override string DevicePath { get { return hid.DevicePath; } }

        /// <summary>
        /// The model name of the device.
        /// </summary>
        public override string DeviceName { get { return "MAXADC-RTD"; } }

        /// <summary>
        /// The name of the manufacturer of the device and interface.
        /// </summary>
        public override string Manufacturer { get { return "Maxim"; } }

        /// <summary>
        /// Serial number of the device.
        /// </summary>
        public override string SerialNumber { get { return ""; } }

        public virtual float ActualTemperature
        {
            get
            {
                if (!IsOpen) throw new InvalidOperationException("Device is closed.");

                WriteCommand(startConv10sps);       // Begin conversion.
                Thread.Sleep(110);                  // Max conversion time is 100ms.
                // The 16-bit count is scaled to 0 to 3.3 V. For example, 32768 gives about 1.65 V.
                float vo = ReadWord(readData) / 65535.0f * 3.3f;  // convert to voltage
                // Divider with 27 kΩ: r = 27k × vo / (3.3 − vo). 1.65 V gives 27 kΩ, a zero
                // reading gives 0, and full scale gives infinity.
                float r = 27e3f / (3.3f / vo - 1.0f);       // compute sensor resistance, Ω
                r /= 10f;   // convert to a PT-1000 thermometer

                // compute temperature using polynomial fit
                return -247.29f + r * (2.3992f + r * (0.00063962f + 1.0241E-6f * r));
            }
        }

        ///<summary>
        /// Executes a command that expects a 1-byte return code.
        /// Throws an exception if the return code is not 2.
        /// </summary>
        private void WriteCommand(byte[] cmd)
        {
            // Every command is followed by a 64-byte read, with the status in byte 0.
            hid.Write(cmd, cmd.Length);                 // send command
            hid.Read(inBuffer, 64);                     // read response
            byte resp = inBuffer[0];                    // get response
            if (resp != 2)
                throw new CommunicationException("Unexpected return code " + resp + ".");
        }

        ///<summary>
        /// Executes a command that expects 1 byte of return code, and two more bytes of data.
        /// Throws an exception if the return code is not 4.
        /// </summary>
        private ushort ReadWord(byte[] cmd)
        {
            hid.Write(cmd, cmd.Length);                 // send command
            hid.Read(inBuffer, 64);                     // read response
            byte resp = inBuffer[0];                    // get response
            if (resp != 4)
                throw new CommunicationException("Unexpected return code " + resp + ".");
            // The data word is in bytes 3 and 4, high byte first. Bytes 1 and 2 are not used.
            ushort val = (ushort)(inBuffer[3] * 256 + inBuffer[4]);    // return value
            return val;
        }
    }
}
