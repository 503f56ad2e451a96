using System.Collections.Generic;
using System.Linq;
using System.Text;
using System;
using System.Runtime.InteropServices;
using System.IO.Ports;

#pragma warning disable CS1591

namespace DeviceClasses
{
    public interface IAutoExposure
    {
        bool AutoExposure { get; set; }
        float AutoExposureTime { get; set; }
    }

    public interface ICalibrationSpectra
    {
        bool SubtractDark { get; set; }

        SpectrIntensityUnits IntensityUnit { get; set; }

        void TakeDarkSpectrum();

        void TakeReferenceSpectrum();
    }

    public interface IThermometer
    {
        float ActualTemperature { get; }
    }

    public interface ITemperatureController : IThermometer
    {
        float TargetTemperature { get; set; }

        float MinTemperature { get; }

        float MaxTemperature { get; }

        bool TemperatureControlEnabled { get; set; }

        bool TargetTemperatureReached { get; }
    }

    public interface IUsbInterface
    {
        string Product { get; }

        string Manufacturer { get; }

        string SerialNumber { get; }
    }

    public interface IGalsafenLinkProtocol
    {
        string ReadString(int commandCode);

        int ReadInt(int commandCode);

        int SendReceiveMessage(byte[] sendMessage, byte[] replyBuffer);

        void Close();
    }

    /// <summary>
    /// Interface for GalsafenLink-Platform spectrometers via USB or RS-232/485.
    /// </summary>
    public class GalsafenLinkSpectrometer : Spectrometer, IGalsafenLinkProtocol, IAutoExposure, ICalibrationSpectra
    {
        #region STATIC ZIOLINK USB DEVICE DETECTION
        /// <summary>
        /// GUID of the GalsafenLink WinUSB Driver.
        /// </summary>
        static Guid DeviceInterfaceGuid = new Guid("{34EC51E0-5052-462B-A5A7-5DC0AF784A71}");

        public static GalsafenLinkSpectrometer[] FindDevices()
        {
            var list = new List<GalsafenLinkSpectrometer>();
            string[] paths = WinUsbInterface.FindInterfaces();
            try
            {
                foreach (var path in paths)
                {
                    // Only USB paths with vendor 354f and a product id starting with 01 are taken;
                    // product 0103 is skipped as the laser type.
                    if (path.StartsWith(@"\\?\usb#vid_354f&pid_01") &&
                        !path.StartsWith(@"\\?\usb#vid_354f&pid_0103")) // our USB device, but no laser type
                    {
                        var zldev = new GalsafenLinkSpectrometer(path);
                        // A device whose USB interface reports it as unavailable is left out of
                        // the result.
                        if (zldev.IsAvailable)
                            list.Add(zldev);
                    }
                }
            }
            catch (Exception) { }
            return list.ToArray();
        }
        #endregion

        protected enum Cmd
        {
            // basic commands:
            Reset = 0x00,
            StandBy = 0x01,

            StartExposure = 0x04,
            CancelExposure = 0x05,

            GetExposureTime = 0x1000,
            SetExposureTime = 0x1100,

            GetMinExposureTime = 0x1200,
            GetMaxExposureTime = 0x1300,
            GetAveraging = 0x1001,
            SetAveraging = 0x1101,
            GetMaxAveraging = 0x1301,
            GetSensorGain = 0x100D,
            SetSensorGain = 0x110D,
            GetMaxSensorGain = 0x130D,

            // device info:
            GetDeviceID = 0x2000,
            GetSerialNumber = 0x2001,
            GetManufacturer = 0x2002,
            GetModelName = 0x2003,
            GetHardwareVersion = 0x2004,
            GetSoftwareVersion = 0x2005,
            GetPixelCount = 0x2007,

            // status info:
            GetStatus = 0x3000,
            GetTemperature = 0x3001,
            GetSysTick = 0x3003,

            // dynamic data:
            GetSpectrum = 0x4000,
            GetWavelengths = 0x4001,
            GetWavelengthCoefficients = 0x4005,

            // user data:
            GetUserData = 0x4003,
            SetUserData = 0x4103,

            // Trigger:
            GetTriggerInConfiguration = 0x1004,
            SetTriggerInConfiguration = 0x1104,
            GetTriggerInDelay = 0x1005,
            SetTriggerInDelay = 0x1105, // in us
            MinTriggerInDelay = 0x1205,
            MaxTriggerInDelay = 0x1305,
            GetTriggerInEnable = 0x1006,
            SetTriggerInEnable = 0x1106,

            GetTurnOffLeds = 0x1008,
            SetTurnOffLeds = 0x1108,
        }

        protected enum ExtendedCmd
        {
            // basic commands:
            TakeDarkSpectrum = 0x06,
            TakeReferenceSpectrum = 0x07,
            RestoreFactoryDarkSpectrum = 0x08,
            RestoreFactorySensitivityCal = 0x09,
            GetAllAvailableSpectra = 0x0A,
            RestoreFactoryDevProps = 0x0B,

            SaveFactoryDevProps = 0xFC,

            EnterBootloader = 0xFF,

            GetAutoExposureTime = 0x100A,
            SetAutoExposureTime = 0x110A, // in us
            GetMinAutoExposureTime = 0x120A,
            GetAutoExposureEnable = 0x1009,
            SetAutoExposureEnable = 0x1109,

            GetSubtractDark = 0x100E, // not in EEPROM, always off after boot
            SetSubtractDark = 0x110E,
            GetIntensityUnit = 0x100F,
            SetIntensityUnit = 0x110F,

            GetWavelengthCoeff0 = 0x201C,

            GetUserDataMaxSize = 0x2014,

            GetSupplyVoltage = 0x3008,

            GetDateTime = 0X4005,
            SetDateTime = 0X4105,

            GetOffsetSpectrum = 0x4006, // low gain automatically even with high sensor gain, to minimize offset due to pixel bias change
            SetOffsetSpectrum = 0x4106, // dark reference spectrum is usually the equivalent with high sensor gain

            GetTestZeroLengthPacket = 0x400F,
            SetTestZeroLengthPacket = 0x410F,

            GetAuxVoltageEnable = 0x1002,
            SetAuxVoltageEnable = 0x1102,
        }

        /// <summary>
        /// Type of calibration spectra.
        /// </summary>
        public enum CalibrSpectra
        {
            OffsetSpectrum_LowGain = 0,
            OffsetSpectrum_HighGain = 1, // used internally, not accessible by command
            PRNUSpectrum = 2,
            FactoryDark = 3,
            FactorySensCal = 4,
            DarkSpectrum = 5,
            SensitivityCal = 6,
            RefSpectrum = 7,
            ReflectionStandard = 8,
            EvalSpectrum0 = 9,
        }

        private enum DeviceType
        {
            Unknown = -1,
            Default = 0,
        };

        /// <summary>
        /// Trigger mode.
        /// </summary>
        public enum TriggerModes
        {
            /// <summary>
            /// Free-running mode. Measurement is started by software; 
            /// both constant sampling clock and exposure time count from trigger end.
            /// </summary>
            FreeRunningTriggerEnd = 0,
            /// <summary>
            /// Free-running mode. Measurement is started by software; 
            /// both constant sampling clock and exposure time count from trigger start.
            /// </summary>
            FreeRunningTriggerStart = 1,
            /// <summary>
            /// Hardware trigger mode. Measurement is started by external trigger signal;
            /// start and end of exposure depend on trigger edge setting and TriggerEnable setting.
            /// </summary>
            HardwareTrigger = 2,
        };

        /// <summary>
        /// Trigger edge selection.
        /// </summary>
        public enum TriggerEdges
        {
            RisingEdge = 0,
            FallingEdge = 1,
        };

        /// <summary>
        /// Communications channel.
        /// </summary>
        protected CommunicationInterface port;

        /// <summary>
        /// The number of pixels. Determines the length of all spectra.
        /// </summary>
        protected int pixelCount;
        /// <summary>
        /// The pixel wavelengths in nm (static calibration).
        /// </summary>
        protected float[] wavelengths;

        protected Version softwareVersion;

        protected bool autoExposure;
        protected float autoExposureTime = 0.2f;
        private float minAutoExposureTime;
        protected float exposureTime;
        protected float minExposureTime;
        protected float maxExposureTime;

        protected int averaging = 1;
        protected int maxAveraging = 1;

        protected int sensorGain;
        protected int maxSensorGain;

        protected bool subtractDark;
        protected SpectrIntensityUnits intensityUnit;

        private int[] toNewTriggerInConf = new int[] { 0x04, 0x00, 0x05, 0x01, 0x06, 0x02, 0x06, 0x02 };
        private int[] toOldTriggerInConf = new int[] { 0x01, 0x03, 0x07, 0x05, 0x00, 0x02, 0x06, 0x06 };

        protected int triggerInConf;

        DateTime date0 = new DateTime(1970, 1, 1);

        Version minFirmwareDateTime = new Version(4, 0, 7, 1);
        Version minFirmwareCalibrSpectra = new Version(4, 1, 3, 0);
        Version minFirmwareNewTriggering = new Version(4, 1, 7, 0);
        protected Version minFirmwareSensorGain = new Version(4, 2, 7, 0);
        Version minFirmwareEvalSpectrum0 = new Version(4, 3, 1, 2);
        Version minFirmwareFactoryDevProps = new Version(4, 4, 1, 0);
        Version minFirmwareTriggerEachSpectrum = new Version(4, 4, 1, 3);
        protected bool triggerEachSpectrumInAvgCycle;

        private int[] devPID = new int[] { 0x200 };

        DateTime nextTimeUpdate = DateTime.MinValue;

        const int SpectrumHeaderNameMaxLength = 24;
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        struct SpectrumHeader
        {
            public uint ExposureTime; // in us
            public uint Averaging;
            public uint Time;  // since midnight, 0.1 ms resolution
            public uint Date; // days since Jan 1, 1970
            public float LoadLevel; // 0..1, value of ADCount corresponding to the saturated ADC code
            public float SensorTemperature; // deg C
            // 24
            public ushort PixelCount;
            /// <summary>
            /// Set to 0.
            /// </summary>
            public byte DataFormat;
            /// <summary>
            /// Set to 0.
            /// </summary>
            public byte VersionNumber;
            public ushort ExposureSettings; // bits 1, 2: subtract dark, divide by auto exposure time dependent response
            // 30
            public ushort AppliedProcessing;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = SpectrumHeaderNameMaxLength)]
            /// <summary>
            /// String attached to spectrum.
            /// </summary>
            public string Name;
            // 56
            public float DarkAvg;
            public float ReadoutNoise;
            // 64
            // float data go here
        }

        public GalsafenLinkSpectrometer(string devicePath)
        {
            // A path starting with "COM" selects the serial line; the USB descriptor strings are
            // then unknown until Open reads them from the device.
            if (devicePath.StartsWith("COM"))
            {
                port = new GalsafenLinkUartInterface(devicePath);
                deviceName = "Spectrometer via UART on " + port.DevicePath;
                return;
            }

            port = new WinUsbInterface(devicePath);
            var usbPort = port as WinUsbInterface;
            IsAvailable = usbPort.IsAvailable;
            manufacturer = usbPort.Manufacturer;
            deviceName = usbPort.Product;
            serialNumber = usbPort.SerialNumber;
        }

        public GalsafenLinkSpectrometer(string devicePath, int baudRate)
            : this(devicePath)
        {
            // The baud rate is applied only for the serial interface; for USB it is ignored.
            if (port is GalsafenLinkUartInterface uartPort)
                uartPort.BaudRate = baudRate;
        }

        #region PROPERTIES

        /// <summary>
        /// Return true if connection is valid.
        /// </summary>
        /// <remarks>
        /// After a communication error, the device is discarded and this could change to false.
        /// </remarks>
        public bool IsAvailable { get; }

        /// <summary>
        /// Open the USB interface.
        /// </summary>
        public override void Open()
        {
            // Reopening first closes, so the device gets a StandBy before the Reset below.
            if (IsOpen) Close();

            port.Open();

            try
            {
                // Reset comes first so all following reads see the device defaults; the firmware
                // version is read next because later steps branch on it.
                Write((int)Cmd.Reset);

                softwareVersion = ReadVersion((int)Cmd.GetSoftwareVersion);

                if (port is GalsafenLinkUartInterface)
                {
                    manufacturer = ReadString((int)Cmd.GetManufacturer);
                    deviceName = ReadString((int)Cmd.GetModelName);
                    serialNumber = ReadString((int)Cmd.GetSerialNumber);
                }

                pixelCount = ReadInt((int)Cmd.GetPixelCount);

                // The coefficients are read from consecutive command codes, starting at
                // GetWavelengthCoeff0.
                const int numCoeff = 4; // max. 4th order polynomial
                float[] wlCoeff = new float[numCoeff];
                for (int i = 0; i < numCoeff; i++)
                    wlCoeff[i] = ReadFloat((int)ExtendedCmd.GetWavelengthCoeff0 + i);
                // wavelengths is sized from PixelCount, which returns pixelCount as set just
                // above.
                wavelengths = new float[PixelCount];
                for (int i = 0; i < pixelCount; i++)
                    wavelengths[i] = wlCoeff[0] + (wlCoeff[1] + (wlCoeff[2] + wlCoeff[3] * i) * i) * i;

                // The device reports times in microseconds; they are stored in seconds, so 10000
                // becomes 0.01 s.
                minExposureTime = (float)ReadInt((int)Cmd.GetMinExposureTime) * 1e-6f;
                // The maximum is rounded down to whole seconds, so 2500000 us becomes 2 s.
                maxExposureTime = (float)Math.Floor(ReadInt((int)Cmd.GetMaxExposureTime) * 1e-6f);
                exposureTime = (float)ReadInt((int)Cmd.GetExposureTime) * 1e-6f;
                maxAveraging = ReadInt((int)Cmd.GetMaxAveraging);
                averaging = ReadInt((int)Cmd.GetAveraging);
                // Older firmware has no sensor gain commands, and both gain values are left at 0.
                if (softwareVersion >= minFirmwareSensorGain)
                {
                    maxSensorGain = ReadInt((int)Cmd.GetMaxSensorGain);
                    sensorGain = ReadInt((int)Cmd.GetSensorGain);
                }

                autoExposure = ReadInt((int)ExtendedCmd.GetAutoExposureEnable) != 0;
                autoExposureTime = (float)ReadInt((int)ExtendedCmd.GetAutoExposureTime) * 1e-6f;
                minAutoExposureTime = (float)ReadInt((int)ExtendedCmd.GetMinAutoExposureTime) * 1e-6f;
                subtractDark = ReadInt((int)ExtendedCmd.GetSubtractDark) != 0;
                intensityUnit = (SpectrIntensityUnits)ReadInt((int)ExtendedCmd.GetIntensityUnit);

                triggerInConf = ReadInt((int)Cmd.GetTriggerInConfiguration);

                // The clock must be set after the firmware version is known, because
                // UpdateTimeInDevice checks it.
                UpdateTimeInDevice();

                float supplyV = ReadFloat((int)ExtendedCmd.GetSupplyVoltage);
                // Outside 4.3 to 5.6 V the open fails; the catch below closes the port before
                // rethrowing.
                if (supplyV < 4.3)
                    throw new Exception($"Supply voltage is too low ({supplyV.ToString("0.00")} V).");
                if (supplyV > 5.6)
                    throw new Exception($"Supply voltage is too high ({supplyV.ToString("0.00")} V).");
            }
            catch
            {
                // Any failure during setup leaves the port closed, so IsOpen stays false.
                port.Close();
                throw;
            }
        }

        /// <summary>
        /// Close the USB interface.
        /// </summary>
        public override void Close()
        {
            if (port.IsOpen)
            {
                try
                {
                    // StandBy is best effort; the port is closed even if the device does not
                    // answer.
                    Write((int)Cmd.StandBy);
                }
                catch (Exception) { }
                port.Close();
            }
        }

        /// <summary>
        /// Get open flag of device.
        /// </summary>
        public override bool IsOpen
        {
            get { return port.IsOpen; }
        }

        /// <summary>
        /// Get the device path.
        /// </summary>
        public override string DevicePath => port.DevicePath;

        string deviceName = "";
        /// <summary>
        /// Get the device name.
        /// </summary>
        public override string DeviceName => deviceName;

        string manufacturer = "";
        /// <summary>
        /// Get the device manufacturer.
        /// </summary>
        public override string Manufacturer => manufacturer;

        string serialNumber = "";
        /// <summary>
        /// Get serial number of device.
        /// </summary>
        public override string SerialNumber => serialNumber;

        /// <summary>
        /// Actual device temperature.
        /// </summary>
        /// <remarks>
        /// Intended for monitoring only.
        /// </remarks>
        public override float ActualTemperature => ReadFloat((int)Cmd.GetTemperature);

        /// <summary>
        /// Get number of pixels in array.
        /// </summary>
        public override int PixelCount => pixelCount;

        /// <summary>
        /// Pixel wavelengths in nm.
        /// </summary>
        public override float[] Wavelengths => wavelengths;

        /// <summary>
        /// Device firmware version.
        /// </summary>
        public virtual Version SoftwareVersion => softwareVersion;
        /// <summary>
        /// This is read from the device on every access, unlike SoftwareVersion, which is cached at
        /// Open.
        /// </summary>
        public virtual Version HardwareVersion => ReadVersion((int)Cmd.GetHardwareVersion);

        public virtual bool AutoExposure
        {
            get
            {
                return autoExposure;
            }
            set
            {
                // The device is written first, so a rejected value leaves the cached flag
                // unchanged.
                WriteInt((int)ExtendedCmd.SetAutoExposureEnable, value ? 1 : 0);
                autoExposure = value;
            }
        }

        public virtual float AutoExposureTime
        {
            get
            {
                return autoExposureTime;
            }
            set
            {
                float autoExposureTime = value;
                // Values below the device minimum are raised to it before sending, and the getter
                // returns the value sent.
                if (autoExposureTime < minAutoExposureTime)
                    autoExposureTime = minAutoExposureTime;
                // Seconds are sent as whole microseconds; Convert.ToUInt32 rounds and throws on
                // negative input.
                WriteInt((int)ExtendedCmd.SetAutoExposureTime, (int)Convert.ToUInt32(autoExposureTime * 1e6f));
                this.autoExposureTime = autoExposureTime;
            }
        }
        /// <summary>
        /// Exposure time per sample in s.
        /// </summary>
        /// <remarks>
        /// In autoexposure mode, this is the maximum possible exposure time.
        /// </remarks>
        public override float ExposureTime
        {
            get
            {
                return exposureTime;
            }
            set
            {
                // For example, 0.0015 s is sent as 1500 us; a negative value throws before
                // anything is sent.
                WriteInt((int)Cmd.SetExposureTime, (int)Convert.ToUInt32(value * 1e6f));
                exposureTime = value;
            }
        }

        /// <summary>
        /// The minimum exposure time.
        /// </summary>
        public override float MinExposureTime => minExposureTime;

        /// <summary>
        /// The maximum exposure time.
        /// </summary>
        public override float MaxExposureTime => maxExposureTime;

        /// <summary>
        /// Number of exposures to be averaged.
        /// </summary>
        /// <remarks>
        /// In autoexposure mode, this is ignored and the largest possible averaging is taken.
        /// </remarks>
        public override int Averaging
        {
            get
            {
                return averaging;
            }
            set
            {
                // Writing the same averaging again sends nothing.
                if (value != averaging)
                {
                    WriteInt((int)Cmd.SetAveraging, value);
                    averaging = value;
                }
            }
        }

        /// <summary>
        /// The maximum averaging number.
        /// </summary>
        public override int MaxAveraging => maxAveraging;

        public override int SensorGain
        {
            get
            {
                return sensorGain;
            }
            set
            {
                WriteInt((int)Cmd.SetSensorGain, value);
                sensorGain = value;
            }
        }

        public override int MaxSensorGain => maxSensorGain;

        /// <summary>
        /// Start a measurement using the current settings.
        /// </summary>
        /// <param name="NumSpectra">Number of spectra to take.</param>
        public override void StartExposure(int NumSpectra)
        {
            // The clock is updated before starting so the spectrum header gets a current time
            // stamp.
            UpdateTimeInDevice();
            WriteInt((int)Cmd.StartExposure, NumSpectra);
        }

        /// <summary>
        /// Take a dark spectrum with the current settings.
        /// </summary>
        public virtual void TakeDarkSpectrum()
        {
            UpdateTimeInDevice();
            Write((int)ExtendedCmd.TakeDarkSpectrum);
        }

        /// <summary>
        /// Take a reference spectrum with the current settings.
        /// </summary>
        public virtual void TakeReferenceSpectrum()
        {
            UpdateTimeInDevice();
            Write((int)ExtendedCmd.TakeReferenceSpectrum);
        }

        private void UpdateTimeInDevice()
        {
            // Firmware older than minFirmwareDateTime has no date/time command, so nothing is
            // sent.
            if (softwareVersion >= minFirmwareDateTime)
            {
                var nowDate = DateTime.Now;
                // The clock is sent at most once a minute; calls in between send nothing.
                if (nowDate > nextTimeUpdate)
                {
                    // The unit is 0.1 ms, as in SpectrumHeader.Time; for example, 12:00:00 gives
                    // 432000000, which still fits in an int.
                    int timeSinceMidnight = (int)(nowDate.TimeOfDay.TotalMilliseconds * 10);
                    // This counts days since date0 (1 January 1970), the same epoch as
                    // SpectrumHeader.Date.
                    int daysSince1970 = (int)(nowDate.Date - date0).TotalDays;
                    WriteTwoInts((int)ExtendedCmd.SetDateTime, timeSinceMidnight, daysSince1970);
                    nextTimeUpdate = nowDate + TimeSpan.FromMinutes(1);
                }
            }
        }

        /// <summary>
        /// Cancel a measurement.
        /// </summary>
        public override void CancelExposure()
        {
            Write((int)Cmd.CancelExposure);
            // In autoexposure mode the device picks averaging and exposure time itself, so the
            // cached values are reloaded from it.
            if (autoExposure)
            {
                averaging = ReadInt((int)Cmd.GetAveraging);
                exposureTime = (float)ReadInt((int)Cmd.GetExposureTime) * 1e-6f;
            }
        }
        #endregion

        #region GET DEVICE DATA

        public override SpectrStatus GetStatus(out int AvailableSpectra)
        {
            if (!IsOpen)
            {
                AvailableSpectra = 0;
                return SpectrStatus.NotConnected;
            }

            int status = ReadInt((int)Cmd.GetStatus);
            // The status word packs the state in bits 0..7 and the spectrum count in bits 8..23.
            AvailableSpectra = ((status >> 8) & 0xFFFF);
            status &= 0xFF;
            // After masking with 0xFF the status can never be negative, so this throw is never
            // reached.
            if (status < 0) throw new Exception($"Device status {status} indicates an error.");
            return (SpectrStatus)status;
        }

        public override SpectrStatus GetStatus() => GetStatus(out _);

        public override SpectrumData GetSpectrumData()
        {
            // ReadBulk leaves the reply in replyBuffer, which the next command overwrites, so it
            // is converted before any other call.
            int len = ReadBulk((int)Cmd.GetSpectrum);
            var spd = ConvertSpectrumFromDevice(replyBuffer, len);

            // update exposure parameters
            if (autoExposure)
            {
                averaging = ReadInt((int)Cmd.GetAveraging);
                exposureTime = (float)ReadInt((int)Cmd.GetExposureTime) * 1e-6f;
            }

            return spd;
        }

        /// <summary>
        /// Read all available spectra from device.
        /// </summary>
        /// <returns>List of measured spectra with additional measurement information.</returns>
        public virtual SpectrumData[] GetAllSpectrumData()
        {
            // This single command returns the count, and then each spectrum arrives as its own
            // packet read straight from the port.
            int status = ReadInt((int)ExtendedCmd.GetAllAvailableSpectra);
            int numspec = ((status >> 8) & 0xFFFF);
            status &= 0xFF;
            if (status < 0) throw new Exception($"Device status {status} indicates an error.");

            var spds = new SpectrumData[numspec];
            for (int i = 0; i < numspec; i++)
            {
                // The raw port read skips the error check in SendReceiveMessage.
                int len = port.Read(replyBuffer, replyBuffer.Length);
                spds[i] = ConvertSpectrumFromDevice(replyBuffer, len);
            }

            // update exposure parameters
            if (autoExposure && numspec > 0)
            {
                averaging = ReadInt((int)Cmd.GetAveraging);
                exposureTime = (float)ReadInt((int)Cmd.GetExposureTime) * 1e-6f;
            }

            return spds;
        }
        #endregion

        #region SET DEVICE DATA

        protected byte[] ConvertSpectrumToDevice(SpectrumData spd)
        {
            // The output is a 64-byte SpectrumHeader followed by 4 bytes per pixel.
            var message = new byte[64 + spd.PixelCount * 4];

            SpectrumHeader spdHeader;

            spdHeader.ExposureTime = Convert.ToUInt32(spd.ExposureTime * 1e6f);
            spdHeader.Averaging = (uint)spd.Averaging;
            spdHeader.LoadLevel = spd.LoadLevel;
            spdHeader.SensorTemperature = spd.SensorTemperature;

            spdHeader.PixelCount = (ushort)spd.PixelCount;
            spdHeader.DataFormat = 0;
            spdHeader.VersionNumber = 0;
            spdHeader.ExposureSettings = (ushort)spd.ExposureSettings;
            spdHeader.AppliedProcessing = (ushort)spd.AppliedProcessing;
            spdHeader.DarkAvg = spd.DarkAvg;
            spdHeader.ReadoutNoise = spd.ReadoutNoise;
            // Name, unit and sample are joined with NUL separators into one field; for example,
            // "A", "Counts" and "S1" give "A\0Counts\0S1".
            string nameStr = spd.Name + "\0" + spd.IntensityUnit + "\0" + spd.Sample;
            // The string is cut to 23 characters so the added terminator fits in the 24-byte
            // field.
            if (nameStr.Length > SpectrumHeaderNameMaxLength - 1)
                nameStr = nameStr.Substring(0, SpectrumHeaderNameMaxLength - 1);
            spdHeader.Name = nameStr + "\0";
            // A time stamp at or before 1970 is stored as zero time and date.
            if (spd.TimeStamp > date0)
            {
                spdHeader.Time = (uint)(spd.TimeStamp.TimeOfDay.TotalMilliseconds * 10);
                spdHeader.Date = (uint)(spd.TimeStamp.Date - date0).TotalDays;
            }
            else
            {
                spdHeader.Time = 0;
                spdHeader.Date = 0;
            }

            GCHandle ghandle = GCHandle.Alloc(message, GCHandleType.Pinned);
            // The header is written into the pinned array, so its layout must match the 64-byte
            // firmware header exactly.
            Marshal.StructureToPtr(spdHeader, ghandle.AddrOfPinnedObject(), true);
            ghandle.Free();
            // Mono's marshaller ends the name at its first NUL, so the joined field is copied as bytes.
            Encoding.ASCII.GetBytes(spdHeader.Name, 0, spdHeader.Name.Length, message, (int)Marshal.OffsetOf(typeof(SpectrumHeader), "Name"));

            // Values must hold at least PixelCount floats, or BlockCopy throws.
            Buffer.BlockCopy(spd.Values, 0, message, 64, spd.PixelCount * 4);

            return message;
        }

        /// <summary>
        /// Reads a spectrum from a device reply: the 4-byte status word, then the SpectrumHeader and
        /// the float values as ConvertSpectrumToDevice lays them out.
        /// </summary>
        /// <param name="buf">The reply received from the device.</param>
        /// <param name="len">Number of bytes received.</param>
        protected SpectrumData ConvertSpectrumFromDevice(byte[] buf, int len)
        {
            if (len < 4 + 64)
                throw new CommunicationException($"Spectrum reply too short ({len} bytes).");
            GCHandle ghandle = GCHandle.Alloc(buf, GCHandleType.Pinned);
            SpectrumHeader spdHeader;
            try
            {
                spdHeader = (SpectrumHeader)Marshal.PtrToStructure(ghandle.AddrOfPinnedObject() + 4, typeof(SpectrumHeader));
            }
            finally { ghandle.Free(); }
            if (len < 4 + 64 + spdHeader.PixelCount * 4)
                throw new CommunicationException($"Spectrum reply too short ({len} bytes for {spdHeader.PixelCount} pixels).");

            var spd = new SpectrumData();
            spd.ExposureTime = spdHeader.ExposureTime * 1e-6f;
            spd.Averaging = (int)spdHeader.Averaging;
            spd.TimeStamp = date0.AddDays(spdHeader.Date).AddMilliseconds(spdHeader.Time * 0.1);
            spd.LoadLevel = spdHeader.LoadLevel;
            spd.SensorTemperature = spdHeader.SensorTemperature;
            spd.ExposureSettings = spdHeader.ExposureSettings;
            spd.AppliedProcessing = (SpectrumData.ProcessingValues)spdHeader.AppliedProcessing;
            spd.DarkAvg = spdHeader.DarkAvg;
            spd.ReadoutNoise = spdHeader.ReadoutNoise;
            // The name field holds name, unit and sample separated by NULs, which the marshaller
            // would cut at the first one, so it is read from the bytes.
            int nameOffs = 4 + (int)Marshal.OffsetOf(typeof(SpectrumHeader), "Name");
            string[] names = Encoding.ASCII.GetString(buf, nameOffs, SpectrumHeaderNameMaxLength).TrimEnd('\0').Split('\0');
            spd.Name = names[0];
            spd.IntensityUnit = names.Length > 1 ? names[1] : "";
            spd.Sample = names.Length > 2 ? names[2] : "";

            spd.Values = new float[spdHeader.PixelCount];
            Buffer.BlockCopy(buf, 4 + 64, spd.Values, 0, spdHeader.PixelCount * 4);
            return spd;
        }
        #endregion

        #region READ DEVICE MEMORY
        public override float[] GetSpectrum() => GetSpectrumData().Values;

        /// <summary>
        /// Read a stored spectrum from device.
        /// </summary>
        /// <param name="index">Type of calibration spectrum. </param>
        /// <remarks>
        /// Type of calibration spectrum.
        /// </remarks>
        /// <returns>The spectrum data if available, otherwise null.</returns>
        public virtual SpectrumData ReadCalibrSpectrum(CalibrSpectra index)
        {
            if (softwareVersion < minFirmwareCalibrSpectra)
                throw new NotSupportedException("Currently not supported by the device. Please update the firmware.");
            // EvalSpectrum0 needs newer firmware than the other stored spectra.
            if (softwareVersion < minFirmwareEvalSpectrum0 && index == CalibrSpectra.EvalSpectrum0)
                throw new NotSupportedException("Currently not supported by the device. Please update the firmware.");
            if (softwareVersion < minFirmwareSensorGain)
            {
                // Before sensor gain support the firmware had no high-gain offset or PRNU slots,
                // so indexes above PRNU move down by 2; for example, DarkSpectrum (5) becomes 3.
                if (index > CalibrSpectra.PRNUSpectrum)
                    index -= 2;
                else if (index != CalibrSpectra.OffsetSpectrum_LowGain)
                    throw new NotSupportedException("Currently not supported by the device. Please update the firmware.");
            }

            // Stored spectra use consecutive command codes, starting at GetOffsetSpectrum for
            // index 0.
            int len = ReadBulk((int)ExtendedCmd.GetOffsetSpectrum + (int)index);
            // A reply of only the 4-byte status word means nothing is stored in that slot.
            if (len == 4) return null;

            SpectrumData spd = ConvertSpectrumFromDevice(replyBuffer, len);
            return spd;
        }

        public virtual void WriteCalibrSpectrum(CalibrSpectra index, SpectrumData spd, int passcode)
        {
            // Whether a passcode is needed is decided from the index before any old-firmware
            // remapping; indexes up through FactorySensCal need one.
            bool hasPasscode = (index <= CalibrSpectra.FactorySensCal);
            if (softwareVersion < minFirmwareCalibrSpectra)
                throw new NotSupportedException("Currently not supported by the device. Please update the firmware.");
            if (softwareVersion < minFirmwareEvalSpectrum0 && index == CalibrSpectra.EvalSpectrum0)
                throw new NotSupportedException("Currently not supported by the device. Please update the firmware.");
            if (softwareVersion < minFirmwareSensorGain)
            {
                if (index > CalibrSpectra.PRNUSpectrum)
                    index -= 2;
                else if (index != CalibrSpectra.OffsetSpectrum_LowGain)
                    throw new NotSupportedException("Currently not supported by the device. Please update the firmware.");
            }

            // A null spectrum is sent as an empty payload.
            byte[] dataToDevice = spd == null ? new byte[0] : ConvertSpectrumToDevice(spd);
            if (hasPasscode)
                WriteBulk((int)ExtendedCmd.SetOffsetSpectrum + (int)index, passcode, dataToDevice);
            else
                WriteBulk((int)ExtendedCmd.SetOffsetSpectrum + (int)index, dataToDevice);
        }

        public virtual void RestoreFactoryCalibration(CalibrSpectra index)
        {
            // Only the dark and sensitivity spectra have a factory copy; any other index throws.
            if (index == CalibrSpectra.DarkSpectrum)
                Write((int)ExtendedCmd.RestoreFactoryDarkSpectrum);
            else if (index == CalibrSpectra.SensitivityCal)
                Write((int)ExtendedCmd.RestoreFactorySensitivityCal);
            else throw new ArgumentException();
        }

        /// <summary>
        /// Restore factory device properties in device RAM, without changing device EEPROM.
        /// </summary>
        public virtual void RestoreFactoryDeviceProperties()
        {
            if (softwareVersion < minFirmwareFactoryDevProps)
                throw new NotSupportedException("Currently not supported by the device. Please update the firmware.");
            Write((int)ExtendedCmd.RestoreFactoryDevProps);
        }

        /// <summary>
        /// Save current device properties to EEPROM.
        /// </summary>
        public virtual void SaveFactoryDeviceProperties()
        {
            if (softwareVersion < minFirmwareFactoryDevProps)
                throw new NotSupportedException("Currently not supported by the device. Please update the firmware.");
            Write((int)ExtendedCmd.SaveFactoryDevProps);
        }

        /// <summary>
        /// Read user data from device.
        /// </summary>
        /// <returns>The data stored in device memory as byte array.</returns>
        /// <exception cref="InvalidOperationException">Exception if there is no data stored in device memory.</exception>
        public virtual byte[] ReadUserData()
        {
            // The first 4 reply bytes are the status word, so they are not counted in the data
            // length.
            int len = ReadBulk((int)Cmd.GetUserData) - 4;
            if (len == 0)
                throw new InvalidOperationException("No user data stored in device.");
            var res = new byte[len];
            Array.Copy(replyBuffer, 4, res, 0, len);
            return res;
        }
        #endregion

        #region WRITE DEVICE MEMORY

        /// <summary>
        /// Write user data to device.
        /// </summary>
        /// <param name="data">The data to write as byte array.</param>
        public virtual void WriteUserData(byte[] data)
        {
            // The maximum size is read from the device on every write, which costs an extra round
            // trip.
            int maxlen = ReadInt((int)ExtendedCmd.GetUserDataMaxSize);
            if (data.Length > maxlen) throw new ArgumentException($"User data exceeds the maximum size of {maxlen} bytes.");
            WriteBulk((int)Cmd.SetUserData, data);
        }
        #endregion

        #region ADVANCED PROPERTIES

        /// <summary>
        /// Specify whether the spectrum should be corrected with a dark spectrum.
        /// </summary>
        /// <remarks>
        /// With AutoExposure enabled, the exposure time is shortened as much as possible to accomodate the dark spectrum substraction.
        /// </remarks>
        public virtual bool SubtractDark
        {
            get { return subtractDark; }
            set
            {
                WriteInt((int)ExtendedCmd.SetSubtractDark, value ? 1 : 0);
                subtractDark = value;
            }
        }

        /// <summary>
        /// Set/get intensity unit of the output spectra.
        /// </summary>
        /// <remarks>
        /// Counts are ADC counts / current exposure time and averaging, photorate is counts * calibration factor. 
        /// Irradiance uses current distance setting, set to 1 by default at power-on; 
        /// radiance also requires integration sphere port area.
        /// </remarks>
        public virtual SpectrIntensityUnits IntensityUnit
        {
            get { return intensityUnit; }
            set
            {
                WriteInt((int)ExtendedCmd.SetIntensityUnit, (int)value);
                intensityUnit = value;
            }
        }

        /// <summary>
        /// Set/get whether LEDs are on the spectrometer cover.
        /// </summary>
        public virtual bool TurnOffLeds
        {
            get
            {
                return ReadInt((int)Cmd.GetTurnOffLeds) != 0;
            }
            set
            {
                WriteInt((int)Cmd.SetTurnOffLeds, value ? 1 : 0);
            }
        }

        public virtual int AuxVoltageEnable
        {
            get
            {
                return ReadInt((int)ExtendedCmd.GetAuxVoltageEnable);
            }
            set
            {
                WriteInt((int)ExtendedCmd.SetAuxVoltageEnable, value);
            }
        }

        public virtual TriggerModes TriggerMode
        {
            get 
            {
                if (softwareVersion < minFirmwareNewTriggering)
                {
                    // Old firmware encodes hardware triggering as bits 1 and 2 both set; anything
                    // else reads as free running.
                    if ((triggerInConf & 0x06) != 0x06) return TriggerModes.FreeRunningTriggerEnd;
                    else return TriggerModes.HardwareTrigger;
                }
                else return (TriggerModes)(triggerInConf & 0x0F);
            }
            set 
            {
                // Only the low four bits hold the mode; the flag (bit 4) and edge bits above them are kept.
                int configuration = triggerInConf & ~0x0F;
                if (softwareVersion < minFirmwareNewTriggering)
                    configuration |= (value == TriggerModes.HardwareTrigger) ? 0x06 : 0x00;
                else configuration |= (int)value;
                WriteInt((int)Cmd.SetTriggerInConfiguration, configuration);
                triggerInConf = configuration;
            }
        }
        public virtual TriggerEdges TriggerEdge 
        {
            get 
            {
                if (softwareVersion < minFirmwareNewTriggering) return TriggerEdges.RisingEdge;
                else return (TriggerEdges)((triggerInConf >> 8) & 0xFF);
            }
            set 
            {
                // Old firmware has no edge setting, so the write is silently ignored.
                if (softwareVersion < minFirmwareNewTriggering) return;
                int configuration = triggerInConf & ~0xFF00;
                configuration |= (int)value << 8;
                WriteInt((int)Cmd.SetTriggerInConfiguration, configuration);
                triggerInConf = configuration;
            }
        }
        public virtual bool TriggerEachSpectrumInAvgCycle
        {
            get 
            {
                if (softwareVersion < minFirmwareTriggerEachSpectrum) return false;
                return (triggerInConf & (1 << 4)) != 0; 
            }
            set
            {
                // On older firmware, both reading and writing the per-spectrum flag (bit 4) are
                // ignored.
                if (softwareVersion < minFirmwareTriggerEachSpectrum) return;
                // The cache is changed before the write, so a rejected write leaves it out of step
                // with the device.
                if (value) triggerInConf |= 1 << 4;
                else triggerInConf &= ~(1 << 4);
                WriteInt((int)Cmd.SetTriggerInConfiguration, triggerInConf);
            }
        }

        public bool UseExternalTrigger
        {
            get
            { return ReadInt((int)Cmd.GetTriggerInEnable) != 0; }
            set
            {
                WriteInt((int)Cmd.SetTriggerInEnable, value ? 1 : 0);
            }
        }

        public float TriggerDelay
        {
            // The delay is treated as unsigned microseconds, so values above int.MaxValue still
            // read correctly.
            get { return (float)(uint)ReadInt((int)Cmd.GetTriggerInDelay) * 1e-6f; }
            set { WriteInt((int)Cmd.SetTriggerInDelay, (int)Convert.ToUInt32(value * 1e6f)); }
        }
        /// <summary>
        /// The maximum is capped at 4294966272 us before converting to seconds.
        /// </summary>
        public float MaxTriggerDelay { get { return (float)Math.Min((uint)ReadInt((int)Cmd.MaxTriggerInDelay), 4294966272u) * 1e-6f; } }
        public float MinTriggerDelay { get { return (float)(uint)ReadInt((int)Cmd.MinTriggerInDelay) * 1e-6f; } }
        #endregion

        #region PLATFORM INVOKE
        /// <summary>
        /// Send command that requires only one message without storage.
        /// </summary>
        /// <param name="cmd">Command.</param>
        protected void Write(int cmd)
        {
            byte[] message = new byte[4];
            // Only the low 16 bits of the command are sent; bytes 2 and 3 stay zero.
            message[0] = (byte)cmd;
            message[1] = (byte)(cmd >> 8);
            SendReceiveMessage(message, replyBuffer);
        }

        /// <summary>
        /// Write one integer parameter to the USB device.
        /// </summary>
        /// <param name="cmd">Parameter selection code.</param>
        /// <param name="value">Integer value to set.</param>
        public void WriteInt(int cmd, int value)
        {
            byte[] message = new byte[8];
            CopyIntToByteArray(cmd, message, 0);
            CopyIntToByteArray(value, message, 4);
            SendReceiveMessage(message, replyBuffer);
        }

        public void WriteTwoInts(int cmd, int value1, int value2)
        {
            byte[] message = new byte[12];
            CopyIntToByteArray(cmd, message, 0);
            CopyIntToByteArray(value1, message, 4);
            CopyIntToByteArray(value2, message, 8);
            SendReceiveMessage(message, replyBuffer);
        }

        /// <summary>
        /// Write one float parameter to the USB device.
        /// </summary>
        /// <param name="cmd">Parameter selection code.</param>
        /// <param name="value">Float value to set.</param>
        private void WriteFloat(int cmd, float value)
        {
            byte[] message = new byte[8];
            CopyIntToByteArray(cmd, message, 0);
            Buffer.BlockCopy(BitConverter.GetBytes(value), 0, message, 4, 4);
            SendReceiveMessage(message, replyBuffer);
        }

        public string ReadString(int cmd)
        {
            byte[] message = new byte[4];
            message[0] = (byte)cmd;
            message[1] = (byte)(cmd >> 8);
            int n = SendReceiveMessage(message, replyBuffer);
            // The string starts after the 4-byte status word and ends at the first NUL; with no
            // NUL, it runs to the end of the reply.
            int end = Array.IndexOf(replyBuffer, (byte)'\0', 4, n - 4);
            if (end < 0) end = n;
            return Encoding.ASCII.GetString(replyBuffer, 4, end - 4);
        }

        /// <summary>
        /// Read one integer parameter from the device.
        /// </summary>
        /// <param name="cmd">Parameter selection code.</param>
        /// <returns>The value read.</returns>
        public int ReadInt(int cmd)
        {
            byte[] message = new byte[4];
            message[0] = (byte)cmd;
            message[1] = (byte)(cmd >> 8);
            SendReceiveMessage(message, replyBuffer);
            return BitConverter.ToInt32(replyBuffer, 4);
        }

        /// <summary>
        /// Read one float parameter from the device.
        /// </summary>
        /// <param name="cmd">Parameter selection code.</param>
        /// <returns>The value read.</returns>
        protected float ReadFloat(int cmd)
        {
            byte[] message = new byte[4];
            message[0] = (byte)cmd;
            message[1] = (byte)(cmd >> 8);
            SendReceiveMessage(message, replyBuffer);
            return BitConverter.ToSingle(replyBuffer, 4);
        }

        protected Version ReadVersion(int cmd)
        {
            byte[] message = new byte[4];
            message[0] = (byte)cmd;
            message[1] = (byte)(cmd >> 8);
            SendReceiveMessage(message, replyBuffer);
            // Byte 7 is the major part and byte 4 the revision, so the bytes are taken in reverse
            // order.
            return new Version(replyBuffer[7], replyBuffer[6], replyBuffer[5], replyBuffer[4]);
        }

        protected int ReadBulk(int cmd)
        {
            byte[] message = new byte[4];
            message[0] = (byte)cmd;
            message[1] = (byte)(cmd >> 8);
            return SendReceiveMessage(message, replyBuffer);
        }

        protected int ReadBulk(int cmd, int page)
        {
            byte[] message = new byte[8];
            CopyIntToByteArray(cmd, message, 0);
            CopyIntToByteArray(page, message, 4);
            return SendReceiveMessage(message, replyBuffer);
        }

        protected void WriteBulk(int cmd, byte[] data)
        {
            byte[] message = new byte[data.Length + 4];
            CopyIntToByteArray(cmd, message, 0);
            Array.Copy(data, 0, message, 4, data.Length);
            SendReceiveMessage(message, replyBuffer);
        }

        protected void WriteBulk(int cmd, int param, byte[] data)
        {
            byte[] message = new byte[data.Length + 8];
            CopyIntToByteArray(cmd, message, 0);
            CopyIntToByteArray(param, message, 4);
            Array.Copy(data, 0, message, 8, data.Length);
            SendReceiveMessage(message, replyBuffer);
        }

        protected void CopyIntToByteArray(int integer, byte[] array, int byteOffset)
        {
            // Values are written little-endian, matching how BitConverter reads replies on this
            // platform.
            array[byteOffset++] = (byte)integer;
            array[byteOffset++] = (byte)(integer >> 8);
            array[byteOffset++] = (byte)(integer >> 16);
            array[byteOffset] = (byte)(integer >> 24);
        }

        /// <summary>
        /// Send a message, get a reply from the USB device and check the reply for errors.
        /// </summary>
        /// <param name="sendMessage">Byte array containing the requested command and optionally the data to transmit.</param>
        /// <param name="replyBuffer">Byte array to store the response received from the device.</param>
        /// <returns>The number of bytes received from the device.</returns>
        /// <exception cref="Exception">Throws an exception if the interface is not open or invalid parameters are sent.</exception>
        public virtual int SendReceiveMessage(byte[] sendMessage, byte[] replyBuffer)
        {
            if (port == null || !port.IsOpen)
                throw new Exception("Interface is closed.");

            port.Write(sendMessage, sendMessage.Length);
            int nReceived = port.Read(replyBuffer, replyBuffer.Length);
            if (nReceived == 0)
                throw new CommunicationException("No reply from device.");
            if (nReceived < 4)
                throw new CommunicationException("Not enough bytes received from device.");
            int errcode = BitConverter.ToInt32(replyBuffer, 0);
            // The low byte holds no error; any nonzero higher bits are an error class that is
            // turned into an exception.
            if ((errcode >> 8) != 0)
            {
                string exSuffix = $" (cmd:{BitConverter.ToInt32(sendMessage, 0).ToString("X4")} err:{errcode.ToString("X4")}).";
                switch (errcode >> 8)
                {
                    case 1: throw new ArgumentException("Unknown command code" + exSuffix);
                    case 2: throw new ArgumentException("Invalid parameter sent to device" + exSuffix);
                    case 4: throw new InvalidOperationException("This operation is currently not allowed" + exSuffix);
                    case 5: throw new NotSupportedException("The device does not support this operation" + exSuffix);
                    case 6: throw new ArgumentException("Invalid passcode for this operation" + exSuffix);
                    case 7: throw new CommunicationException("A communication error occurred" + exSuffix);
                    case 8: throw new Exception("Internal error received from device" + exSuffix);
                    // Code 0x0A01 means a checksum error; any other 0x0A code means the memory is
                    // empty.
                    case 0x0A: throw new Exception($"Cannot read from device memory ({((errcode == 0x0A01) ? "checksum error" : "is empty")}).");
                    case 0x0B: throw new Exception("Spectrum processing error: " 
                        + (((errcode & 0xFF) < ProcErrMessages.Length) ? ProcErrMessages[errcode & 0xFF] : exSuffix));
                    default: throw new Exception("Error code 0x" + errcode.ToString("X4") + " received from device" + exSuffix);
                }
            }

            // after command 0x02 or entering the bootloader, make sure the connection in use can no longer be used (e.g. for GetAllSpectra)
            if (sendMessage[0] == 0x02 || sendMessage[0] == (int)ExtendedCmd.EnterBootloader)
                if(sendMessage[1] == 0 && sendMessage[2] == 0 && sendMessage[3] == 0)
                    port.Close();

            return nReceived;
        }

        /// <summary>
        /// All replies share this buffer, including long ones such as spectra and user data, so a
        /// reply is only valid until the next command.
        /// </summary>
        protected byte[] replyBuffer = new byte[16492];
        string[] ProcErrMessages = new string[] {
            "",
            "Pixel count mismatch",
            "Dark spectrum missing",
            "Reference spectrum missing",
            "Sensitivity calibration missing",
        };
        #endregion
    }

    public enum DeviceSettingsType
    {
        Parameters = 1,
        DeviceProperties = 2,
        MeasuredValues = 3,
    }

    public class GalsafenLinkUartInterface : SerialPortInterface
    {
        public GalsafenLinkUartInterface(string devicePath)
            : base(devicePath)
        { }

        public override void Open()
        {
            base.Open();
            port.DiscardInBuffer();
            port.DiscardOutBuffer();
        }

        public override int Read(byte[] buffer, int count)
        {
            // Every serial reply starts with an 8-byte header: an interface error word, then the
            // payload length.
            int nReceived = base.Read(header, 8);
            if (nReceived != 8) throw new CommunicationException($"Only {nReceived} instead of 8 bytes received.");
            int ifaceErr = BitConverter.ToInt32(header, 0);
            if (ifaceErr != 0) throw new CommunicationException($"Interface error code 0x{ifaceErr.ToString("X4")} received.");
            int pktLen = BitConverter.ToInt32(header, 4);
            // A payload longer than the caller's buffer is cut down, and the extra bytes stay
            // unread in the port.
            if (pktLen > count) pktLen = count;
            nReceived = base.Read(buffer, pktLen);
            return nReceived;
        }

        /// <summary>
        /// Every serial write is framed with this 4-byte prefix, followed by the payload length,
        /// then the payload.
        /// </summary>
        byte[] ifaceCmd_Write = new byte[] { 0x02, 0xF1, 0x00, 0x00 };
        byte[] header = new byte[8];
        public override void Write(byte[] buffer, int count)
        {
            checkLastError();
            port.Write(ifaceCmd_Write, 0, 4);
            port.Write(BitConverter.GetBytes(count), 0, 4);
            port.Write(buffer, 0, count);
        }
    }
}
