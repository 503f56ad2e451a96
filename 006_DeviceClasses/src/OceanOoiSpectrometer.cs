using System.Timers;
using System.Security;
using Microsoft.Win32.SafeHandles;
using System.Runtime.InteropServices;
using System.IO.Ports;

namespace DeviceClasses
{
    /// <summary>
    /// Communication with Ocean Optics spectrometers (OOI protocol)
    /// USB2000, USB2000+, USB4000
    /// </summary>
    /// <remarks>
    /// This class uses WinUsbInterface to communicate with the device.
    /// First use FindDevices() to get a list of probed instances
    /// then Open() the instance.
    /// </remarks>
    public class OceanOoiSpectrometer : ClassicArraySpectrometer, ICalibrationSpectra
    {
        /// <summary>
        /// Searches system for available Ocean Optics spectrometer devices of type OOI.
        /// </summary>
        /// <returns>
        /// Array of probed OceanOoiSpectrometer objects, one per physical device found.
        /// </returns>
        /// <remarks>
        /// After finding device, use Open().
        /// </remarks>
        public static OceanOoiSpectrometer[] FindDevices()
        {
            // Each match is constructed straight away, so every candidate path gets opened to read
            // its serial number before the list is returned.
            var devices = new List<OceanOoiSpectrometer>();
            string[] devicePaths = WinUsbInterface.FindInterfaces(DeviceInterfaceGuid);
            foreach (string path in devicePaths)
            {
                int vid, pid;
                WinUsbInterface.GetVidPidFromDevicePath(path, out vid, out pid);
                if (vid == 0x2457)
                {
                    // Devices whose PID is missing from devPID are still accepted anywhere in
                    // 0x1000..0x2000, but their devType comes out as Unknown, so no pixel count or
                    // pipe settings are assigned for them.
                    if (Array.IndexOf(devPID, pid) >= 0 || (pid >= 0x1000 && pid <= 0x2000))
                    {
                        OceanOoiSpectrometer spec = new OceanOoiSpectrometer(path);
                        // Paths that do not report themselves as available are dropped, so an
                        // empty array means no usable unit rather than an error.
                        if (spec.IsAvailable) { devices.Add(spec); }
                    }
                }
            }
            return devices.ToArray();
        }

        private OceanUsbInterface usb;
        private enum DeviceType
        {
            Unknown = -1,
            USB2000 = 0,        // USB2000
            USB2000plus = 1,    // USB2000 plus (HR1, QE65000 Series)
            USB4000 = 2,        // USB4000, HR2000+
            HR4000_HR2000 = 3,  // HR4000, HR2000
            Jaz = 4,            // Jaz
            NIRQuest512 = 5,    // NIRQuest512
            NIRQuest256 = 6,    // NIRQuest256
            QE5000 = 7,         // QE Pro
            Torus = 8,          // Torus
            FlameNIR = 9,       // FlameNIR
            Apex = 10,           // Apex
            SAS = 11,           // Spectrometer Array System
            Maya = 12,          // Maya
            MayaLSL = 13        // Maya LSL
        }
        // device type
        private DeviceType devType;

        // Inpipe
        const byte inPipe2 = 0x82;
        const byte inPipe6 = 0x86;

        private const int sleeptime = 10;

        /// <summary>
        /// Spectrometer device name
        /// </summary>
        private string deviceName;
        public override string DeviceName => deviceName;

        /// <summary>
        /// Spectrometer device Manufacturer
        /// </summary>
        private string manufacturer;
        public override string Manufacturer => manufacturer;

        /// <summary>
        /// Spectrometer serial number
        /// </summary>
        private string serialNumber;
        public override string SerialNumber => serialNumber;

        /// <summary>
        /// Get latest temperatur without making a request if the temperatur is simultaniously acquired.
        /// </summary>
        public override float ActualTemperature
        {
            get
            {
                // The USB2000 gets no temperature query; -300 is returned as a value that can
                // never be a real reading.
                if (devType == DeviceType.USB2000)  return -300f;
                // TryEnter never blocks. While a spectrum read holds the lock, the last cached
                // value is returned instead of waiting up to several exposure times.
                if (Monitor.TryEnter(usb))
                {
                    try
                    {
                        byte[] spiReply = ReadBytes(Cmd.ReadPCBTemperature);
                        // Two little-endian bytes scaled by 0.003906 (about 1/256): bytes
                        // 0x00,0x19 give 6400 * 0.003906 ≈ 25.0.
                        lastTemperature = 0.003906f * (spiReply[1] + 256 * spiReply[2]);
                    }
                    finally { Monitor.Exit(usb); }
                }
                return lastTemperature;
            }
        }
        private float lastTemperature;

        /// <summary>
        /// True if USB2000 fails to respond to some commands
        /// </summary>
        private bool useDelayCommand;

        /// <summary>
        /// True if next command should be delayed
        /// </summary>
        private bool delayCommand;

        /// <summary>
        /// Time for next command in ms since some point
        /// </summary>
        private int delayCommandTick;

        // Number of data points
        private int numDataValues;

        // Nonlinearity correction coefficients
        private float[] nonlinCoeff;

        // Command and reply buffer
        private byte[] buffer = new byte[512];

        // Buffers for physically reading the spectrum
        private byte[] specBufferEP6;
        private byte[] specBufferEP2;
        private byte[] specBufferSyncPacket = new byte[1];

        /// <summary>
        /// Packets per spectrum for USB4000, number of data packets for USB2000
        /// </summary>
        private int packetsPerSpectrum;

        private bool usbHighSpeed;

        // Number of bytes for physically reading the spectrum
        private int numBytesEP6;            // USB4000 only
        private int numBytesEP2;

        private Exception exposureTaskException;

        /// <summary>
        /// CancellationTokenSource to control spectrum-taking thread
        /// </summary>
        private CancellationTokenSource cts;

        // Control commands
        private int triggerMode;
        private bool lampEnable;

        public OceanOoiSpectrometer(string devicePath)
        {

            usb = new OceanUsbInterface(devicePath);

            IsAvailable = usb.IsAvailable;
            manufacturer = "Ocean Optics";
            deviceName = usb.Product;
            maxAveraging = 65535;

            // Set specs according to the specific device type.
            devType = (DeviceType)Array.IndexOf(devPID, usb.PID);
            switch (devType)
            {
                case DeviceType.USB2000:
                    numDataValues = 2048;
                    pixelCount = 2048;
                    minExposureTime = 0.003f;
                    maxExposureTime = 30.0f;
                    // Only the USB2000 overrides the pipes; its replies and spectrum both come
                    // through 0x87/0x02.
                    usb.InPipe = 0x87;
                    usb.OutPipe = 0x02;
                    fixedOffset = 228;
                    break;
                case DeviceType.USB2000plus:
                    numDataValues = 2048;
                    firstDarkPixel = 2;
                    numDarkPixels = 16;
                    firstSpectrumPixel = 20;
                    // 20 leading non-spectral values are cut: 2048 - 20 = 2028 pixels, and
                    // wavelength index j starts at firstSpectrumPixel.
                    pixelCount = numDataValues - 20;        // 2028;
                    minExposureTime = 0.001f;
                    maxExposureTime = 65.535f;
                    fixedOffset = 59;
                    break;
                case DeviceType.USB4000:
                    numDataValues = 3840;
                    firstDarkPixel = 5;
                    numDarkPixels = 13;
                    firstSpectrumPixel = 21;
                    // 3840 - 192 = 3648 usable pixels, starting at data value 21.
                    pixelCount = numDataValues - 192;  // 3648
                    minExposureTime = 0.0038f;
                    maxExposureTime = 10.0f;
                    break;
            }
            useDelayCommand = true;

            // Open the device to get serial number, but don't configure spectrum-taking
            if (IsAvailable)
            {
                if (deviceName.StartsWith("Ocean Optics ")) { deviceName = deviceName.Substring(13); }
                int iv = usb.Manufacturer.IndexOf(' ');
                // The text after the first space of the manufacturer string is parsed as a
                // version; if it is not a valid version string, the constructor throws.
                if (iv >= 0) { softwareVersion = new Version(usb.Manufacturer.Substring(iv)); }

                // The device is opened only long enough to read slot 0 (the serial number), then
                // closed, so probing leaves no handle open.
                usb.Open();
                try { serialNumber = ReadString(Cmd.QueryInformation, 0); }
                finally { usb.Close(); }
            }
        }

        /// <summary>
        /// Is device available?
        /// </summary>
        public bool IsAvailable { get; }

        /// <summary>
        /// Open connection to spectrometer
        /// </summary>
        public override void Open()
        {
            lock (usb)
            {
                usb.Open();
                // Purge also flushes both bulk in-pipes, so stale spectrum data from an earlier
                // session cannot be taken for command replies.
                usb.Purge();
            }

            try
            {
                Write(Cmd.InitializeDevice);

                // Read wavelength coefficients
                float[] wlCoeff = new float[4];
                for (int i = 0; i < 4; i++)
                {
                    string s = ReadString(Cmd.QueryInformation, (byte)(i + 1));
                    // The invariant culture keeps the decimal point stored on the device parseable
                    // under any locale.
                    wlCoeff[i] = float.Parse(s, System.Globalization.NumberFormatInfo.InvariantInfo);
                }

                // Set wavelength table based on device type
                wavelengths = new float[pixelCount];
                for (int i = 0; i < pixelCount; i++)
                {
                    int j = i + firstSpectrumPixel;
                    // Third-order polynomial in Horner form over the raw pixel index j, not the
                    // array index i. For example, with c = {200, 0.5, 0, 0} and j = 20, the
                    // wavelength is 210.
                    wavelengths[i] = wlCoeff[0] + (wlCoeff[1] + (wlCoeff[2] + wlCoeff[3] * j) * j) * j;
                }

                // Read nonlinearity coefficients
                int numNonlinCoefficients = int.Parse(ReadString(Cmd.QueryInformation, 0x0e)) + 1;
                nonlinCoeff = new float[numNonlinCoefficients];
                for (int i = 0; i < numNonlinCoefficients; i++)
                {
                    nonlinCoeff[i] = float.Parse(ReadString(Cmd.QueryInformation, (byte)(i + 0x06)),
                        System.Globalization.NumberFormatInfo.InvariantInfo);
                }

                // Read device status
                byte[] results = ReadBytes(Cmd.QueryStatus);

                if (devType == DeviceType.USB2000)
                {
                    // USB2000 status has a big-endian millisecond count at bytes 2..3, e.g.
                    // 0x00,0x64 gives 100 ms, which is 0.1 s.
                    exposureTime = (results[2] * 256 + results[3]) * 0.001f;
                    lampEnable = (results[4] != 0);
                    triggerMode = results[5];
                    packetsPerSpectrum = 64;
                    usbHighSpeed = false;
                    saturationLevel = 4095;
                }
                else
                {
                    // The other devices send a little-endian microsecond count at bytes 2..5.
                    exposureTime = BitConverter.ToUInt32(results, 2) * 0.000001f;
                    lampEnable = (results[6] != 0);
                    triggerMode = results[7];
                    packetsPerSpectrum = results[9];
                    usbHighSpeed = results[14] == 0x80;
                    byte[] buffer = ReadBytes(Cmd.QueryInformation, 17);
                    // Autonulling slot 17 carries the saturation level little-endian at bytes
                    // 6..7.
                    saturationLevel = buffer[6] + 256 * buffer[7];
                }
                // Recording the time the device already has stops UpdateExposureTimeInDevice from
                // resending it.
                exposureTimeInDevice = exposureTime;

                // Calculate the read length of the spectrum. 
                // Compute the points to read from each of the hardware end points, specBufferEP2 always has data but specBufferEP6 is empty unless USB4000 runs at high speed
                if ((devType == DeviceType.USB4000) && usbHighSpeed)
                {
                    numBytesEP6 = 2048;                         // first endpoint always returns 2048 bytes for USB4000
                    // At high speed the first 4 packets (2048 bytes) come through EP6 and the rest
                    // through EP2. For example, 15 packets give (15 - 4) * 512 = 5632 bytes, and
                    // 2048 + 5632 = 7680 bytes = 3840 values.
                    numBytesEP2 = (packetsPerSpectrum - 4) * 512;
                }
                else if (usbHighSpeed)
                {
                    numBytesEP6 = 0;
                    numBytesEP2 = (packetsPerSpectrum) * 512;
                }
                else
                {
                    numBytesEP6 = 0;
                    // Full-speed packets are 64 bytes, so the USB2000's 64 packets give 4096 bytes
                    // = 2048 values.
                    numBytesEP2 = (packetsPerSpectrum) * 64;
                }
                specBufferEP6 = new byte[numBytesEP6];
                specBufferEP2 = new byte[numBytesEP2];

                // Allocate array to hold raw spectrum
                rawspecbuffer = new int[numDataValues];

                // Read temperature
                _ = ActualTemperature;

                // Empty the queue from any old spectra
                lock (spdQueue) { spdQueue.Clear(); }

                // First cancel any ongoing exposure.  If the spectrometer is already initialized
                // and sending data, reinitializing will cause the USB throughput to drop to zero.
                CancelExposure();
            }
            catch
            {
                // Any failure during initialisation closes the handle so that a later Open starts
                // fresh; the exception is then rethrown unchanged.
                lock (usb) { usb.Close(); }
                throw;
            }
        }

        /// <summary>
        /// Close spectrometer connection
        /// </summary>
        public override void Close()
        {
            try
            {
                // Exceptions from cancelling are swallowed so that the handle is always closed.
                CancelExposure();
            }
            catch (Exception)
            {
            }   // If exposure is being canceled by user, proceed to close connection.
            lock (usb)
            {
                usb.Close();
            }
        }

        /// <summary>
        /// Check if device connection is open
        /// </summary>
        public override bool IsOpen => usb.IsOpen;

        /// <summary>
        /// Returns device path
        /// </summary>
        public override string DevicePath => usb.DevicePath;

        /// <summary>
        /// Read settings from spectrometer.
        /// </summary>
        /// <returns>List of setting names and values</returns>
        public override DeviceSettingsItem[] DeviceSettings
        {
            get
            {
                var settings = new List<DeviceSettingsItem>();

                // Serial number
                string str = ReadString(Cmd.QueryInformation, 0x00);
                settings.Add(new DeviceSettingsItem("Serial number", str));

                // Stray
                str = ReadString(Cmd.QueryInformation, 0x05);
                settings.Add(new DeviceSettingsItem("Stray light constant", str));

                // Configuration string 1
                str = ReadString(Cmd.QueryInformation, 0x0f);
                settings.Add(new DeviceSettingsItem("Configuration string 1", str));
                if (str.Length >= 10)
                {
                    settings.Add(new DeviceSettingsItem("   Grating no.", str[0].ToString() + str[1].ToString()));
                    settings.Add(new DeviceSettingsItem("   Filter wavelength", str[3].ToString() + str[4].ToString() + str[5].ToString()));
                    settings.Add(new DeviceSettingsItem("   Slit size", str[7].ToString() + str[8].ToString() + str[9].ToString()));
                }

                // Configuration string 2
                str = ReadString(Cmd.QueryInformation, 0x10);
                settings.Add(new DeviceSettingsItem("Configuration string 2", str));
                if (str.Length >= 3)
                {
                    settings.Add(new DeviceSettingsItem("   Array coating", str[0].ToString()));
                    settings.Add(new DeviceSettingsItem("   Array wavelength", str[1].ToString()));
                    settings.Add(new DeviceSettingsItem("   L2 lens", str[2].ToString()));
                    if (str.Length >= 5)
                    {
                        settings.Add(new DeviceSettingsItem("   CPLD version", str[4].ToString()));
                    }
                }

                // Detect plugins
                Write(Cmd.DetectPlugIns);
                // The device is given time to finish plug-in detection before it is queried.
                System.Threading.Thread.Sleep(200);

                // Number of plugins
                settings.Add(new DeviceSettingsItem("Number of plugins", BitConverter.ToString(ReadBytes(Cmd.QueryNumPluginsPresent))));

                // Plugin IDs 
                byte[] buffer = ReadBytes(Cmd.QueryPluginIdentifiers);
                settings.Add(new DeviceSettingsItem("Plugin identifiers", BitConverter.ToString(buffer)));

                // Status
                buffer = ReadBytes(Cmd.QueryStatus);
                settings.Add(new DeviceSettingsItem("Status", BitConverter.ToString(buffer)));
                // Anything shorter than 9 bytes is shown only as a hex dump, although the
                // non-USB2000 branch reads up to byte 14.
                if (buffer.Length >= 9)
                {
                    // USB2000 reports integration time in ms as a big-endian 16-bit value,
                    // the other devices in µs as a 32-bit value.
                    if (devType == DeviceType.USB2000)
                    {
                        settings.Add(new DeviceSettingsItem("   Number of pixels", (buffer[0] * 256 + buffer[1]).ToString()));
                        settings.Add(new DeviceSettingsItem("   Integration time", (buffer[2] * 256 + buffer[3]).ToString() + " ms"));
                        // 4: strobe/lamp enable
                        // 5: trigger mode
                        settings.Add(new DeviceSettingsItem("   Lamp enable", buffer[4].ToString()));
                        settings.Add(new DeviceSettingsItem("   Trigger mode", buffer[5].ToString()));
                    }
                    else
                    {
                        settings.Add(new DeviceSettingsItem("   Number of pixels", BitConverter.ToUInt16(buffer, 0).ToString()));
                        settings.Add(new DeviceSettingsItem("   Integration time", BitConverter.ToUInt32(buffer, 2).ToString() + " µs"));
                        // 6: strobe/lamp enable
                        // 7: trigger mode
                        // 9: number of packets for spectrum (*512 bytes)
                        settings.Add(new DeviceSettingsItem("   Lamp enable", buffer[6].ToString()));
                        settings.Add(new DeviceSettingsItem("   Trigger mode", buffer[7].ToString()));
                        settings.Add(new DeviceSettingsItem("   Packets per spectrum", buffer[9].ToString()));
                        settings.Add(new DeviceSettingsItem("   USB speed", buffer[14] == 0x80 ? "High speed" : "Full speed"));
                    }
                }

                if (devType != DeviceType.USB2000)
                {
                    // Startup baud rate
                    settings.Add(new DeviceSettingsItem("Startup baud rate", ReadString(Cmd.QueryInformation, 0x12)));

                    // Offset and saturation
                    buffer = ReadBytes(Cmd.QueryInformation, 17);
                    settings.Add(new DeviceSettingsItem("Autonulling information", BitConverter.ToString(buffer)));
                    if (buffer.Length >= 8)
                    {
                        settings.Add(new DeviceSettingsItem("   Offset control", BitConverter.ToUInt16(buffer, 2).ToString()));
                        settings.Add(new DeviceSettingsItem("   Offset value", BitConverter.ToUInt16(buffer, 4).ToString()));
                        settings.Add(new DeviceSettingsItem("   Saturation level", BitConverter.ToUInt16(buffer, 6).ToString()));
                    }

                    // Read registers
                    buffer = ReadBytes(Cmd.ReadRegisterInformation, 0x00);      // Register 00
                    // Register 0 holds a divider of a 48 MHz base clock; a value of 4 shows 12
                    // MHz.
                    settings.Add(new DeviceSettingsItem("Master clock", (48.0f / (buffer[1] + 256 * buffer[2])).ToString() + " MHz"));

                    buffer = ReadBytes(Cmd.ReadRegisterInformation, 0x04);	// Register 04
                    settings.Add(new DeviceSettingsItem("FPGA firmware version",
                        (buffer[2] >> 4).ToString() + "." + (buffer[2] & 0x0F).ToString() + (buffer[1] >> 4).ToString() + "." + (buffer[1] & 0x0F).ToString()));

                    // Dump all registers
                    for (int n = 0; n < 0x81; n += 4)
                    {
                        buffer = ReadBytes(Cmd.ReadRegisterInformation, (byte)n);
                        settings.Add(new DeviceSettingsItem("Register 0x" + n.ToString("X2") + " / " + buffer[0].ToString("X2"),
                            "0x" + (buffer[1] + 256 * buffer[2]).ToString("X4") + " / " + (buffer[1] + 256 * buffer[2]).ToString()));
                    }
                }

                return settings.ToArray();
            }
        }

        /// <summary>
        /// USB command to set integration time
        /// </summary>
        protected override void UpdateExposureTimeInDevice()
        {
            if (exposureTime != exposureTimeInDevice)
            {
                if (devType == DeviceType.USB2000)
                {
                    // For USB2000, set integration time in milliseconds as a uint16.
                    Write(Cmd.SetIntegrationTime, (ushort)(exposureTime * 1000));
                }
                else
                {
                    // For USB4000, set integration time in microseconds as a uint32.
                    Write(Cmd.SetIntegrationTime, (uint)(exposureTime * 1000000f));
                }
                exposureTimeInDevice = exposureTime;
                if (useDelayCommand)
                {
                    delayCommand = true;
                    // Commands are held back for the new exposure plus 5% and 100 ms, so 0.2 s
                    // gives 100 + 210 = 310 ms after now.
                    delayCommandTick = Environment.TickCount + 100 + (int)(exposureTimeInDevice * 1050);
                }
                // The spectrum already in progress still uses the old integration time.
                skipNextSpectrum = true;    // Integration time has changed on device, ignore spectrum that is being received.
            }
        }

        #region Spectrum acquisition

        /// <summary>
        /// Start taking spectra, continued.
        /// </summary>
        /// <param name="NumSpectra">Number of spectra (-1 = 'infinite')</param>
        public override void StartExposure(int NumSpectra)
        {
            CancelExposure();
            ExposureType = ExposureTypes.Normal;
            startExposureContinued(NumSpectra);
        }

        /// <summary>
        /// Take a spectrum with the shutter closed.
        /// </summary>
        public virtual void TakeDarkSpectrum()
        {
            // A running exposure is cancelled first, as in StartExposure, so that neither the lamp
            // nor the type of a spectrum already in progress is changed.
            CancelExposure();
            ExposureType = ExposureTypes.DarkSpectrum;
            if (GetStatus(out int _) == SpectrStatus.Idle)
            {
                startExposureContinued(1);
            }
        }

        /// <summary>
        /// Take a spectrum with the lamp delivering reference light.
        /// </summary>
        public virtual void TakeReferenceSpectrum()
        {
            CancelExposure();
            ExposureType = ExposureTypes.ReferenceSpectrum;
            if (GetStatus(out int _) == SpectrStatus.Idle)
            {
                startExposureContinued(1);
            }
        }

        /// <summary>
        /// Start a new background thread for spectrum acquisition.
        /// </summary>
        /// <param name="NumSpectra">Number of spectra, -1 for huge number (~hours)</param>
        private void startExposureContinued(int NumSpectra)
        {
            lock (spdQueue)
            {
                spdQueue.Clear();
                // -1 never reaches 0 by counting down, so acquisition runs until it is cancelled
                // or fails.
                numSpectraRemaining = NumSpectra;
            }
            // The task keeps its own source: an earlier task that is still ending neither reads nor
            // clears the source of this run.
            CancellationTokenSource taskCts = cts = new CancellationTokenSource();
            Task.Run(() =>
            {
                while (numSpectraRemaining != 0 && !taskCts.IsCancellationRequested)
                {
                    try
                    {
                        SpectrumData spd = TakeSpectrum(taskCts.Token);
                        // A null spectrum (taken as cancellation) ends the loop but leaves
                        // numSpectraRemaining unchanged, so the status can stay TakingSpectrum.
                        if (spd is null) { break; }
                        lock (spdQueue)
                        {
                            // In continuous mode only the newest spectrum is kept, so a slow
                            // consumer never builds up a backlog.
                            if (numSpectraRemaining == -1) { spdQueue.Clear(); }    // Drop all spectra, previously remaining was "runaway count".
                            spdQueue.Enqueue(spd);
                            if (numSpectraRemaining > 0) { numSpectraRemaining--; }
                        }
                        UpdateExposureTimeInDevice();
                    }
                    catch (Exception ex)
                    {
                        exposureTaskException = ex;
                        // The exception is kept and rethrown by the next GetStatus; zeroing the
                        // count ends the loop.
                        numSpectraRemaining = 0;
                    }
                }
                Interlocked.CompareExchange(ref cts, null, taskCts);
            });
        }

        protected override ExposureTypes ExposureType
        {
            get => exposureType;
            set
            {
                // Strobe commands are sent only while the lamp is enabled, so a disabled lamp is
                // never switched on by a reference spectrum.
                if (lampEnable)     // Only control lamp if enabled in application
                {
                    Write(Cmd.SetStrobeEnableStatus, (ushort)(value == ExposureTypes.DarkSpectrum ? 0 : 1));
                    // When the lamp is switched off for a dark spectrum, wait for it to settle before starting integration.
                    if (lampEnable && value == ExposureTypes.DarkSpectrum)
                    {
                        System.Threading.Thread.Sleep(300);
                        skipNextSpectrum = true;    // First spectrum taken right after strobe change may be corrupt
                    }
                }
                exposureType = value;
            }
        }
        private void SetExposureType(ExposureTypes newType)
        {
            ExposureType = newType;
        }

        /// <summary>
        /// Read spectrum data from the physical device.
        /// </summary>
        protected override void TakeSpectrumRaw()
        {
            lock (usb)
            {
                // Wait if another command was just sent to the device.
                if (delayCommand)
                {
                    int timeleft = delayCommandTick - Environment.TickCount;
                    // The upper bound guards against TickCount wrapping around, which could
                    // otherwise produce a very long sleep.
                    if ((timeleft > 0) && (timeleft <= (maxExposureTime * 1000)))
                    {
                        System.Threading.Thread.Sleep(timeleft);
                    }
                    delayCommand = false;
                }

                var sw = System.Diagnostics.Stopwatch.StartNew();

                // Request spectrum
                buffer[0] = (byte)Cmd.RequestSpectra;
                usb.Write(buffer, 1);
                System.Threading.Thread.Sleep(sleeptime);

                // Read the first endpoint only when it is in use (USB4000 at high speed)
                if (numBytesEP6 > 0)
                {
                    // Reads repeat with a 200 ms pipe timeout until the whole block arrives.
                    // Partial reads are thrown away, not appended.
                    while (usb.TryRead(specBufferEP6, numBytesEP6, inPipe6, 200) != numBytesEP6)
                    {
                        System.Threading.Thread.Sleep(sleeptime);
                        // The limit is 4 times the exposure plus 0.5 s, measured from the request;
                        // EP2 below allows only 3 times.
                        if (((float)sw.ElapsedMilliseconds * 0.001) > ((exposureTimeInDevice * 4.0) + 0.5))
                            throw new Exception("Timeout while reading spectrum from device.");
                    }
                }

                while (usb.TryRead(specBufferEP2, numBytesEP2, inPipe2, 200) != numBytesEP2)
                {
                    System.Threading.Thread.Sleep(sleeptime);
                    if (((float)sw.ElapsedMilliseconds * 0.001) > ((exposureTimeInDevice * 3.0) + 0.5))
                        throw new Exception("Timeout while reading spectrum from device.");
                }

                // Final check with the sync packet at the bulk endpoint. Syncpacket should always be 105
                if (usb.TryRead(specBufferSyncPacket, 1, inPipe2, 200) != 1)
                    throw new CommunicationException("Read spectrum failed (Sync Packet).");
                // Each spectrum must end with a single sync byte of 0x69; any other value means
                // the frame alignment was lost.
                if (specBufferSyncPacket[0] != 0x69)        // decimal 105
                    throw new CommunicationException("Read spectrum failed (Sync Packet value).");
                System.Threading.Thread.Sleep(sleeptime);
            }

            // Convert bytes to integers
            int j = 0;
            if (devType == DeviceType.USB2000)
            {
                // Each 128-byte packet holds 64 low bytes followed by 64 high bytes
                for (int i2 = 0; i2 < numBytesEP2; i2 += 128)
                {
                    for (int i = 0; i < 64; i++)
                    {
                        // For example, low byte 0x34 at i and high byte 0x12 at i+64 give 0x1234.
                        // With 4096 bytes this fills exactly 2048 values.
                        rawspecbuffer[j++] = specBufferEP2[i2 + i] + 256 * specBufferEP2[i2 + i + 64];
                    }
                }
                // The first USB2000 value is replaced by its neighbour.
                rawspecbuffer[0] = rawspecbuffer[1];
            }
            else
            {
                int i2 = 0;
                while (i2 < numBytesEP6)
                {
                    // Each value is two little-endian bytes. EP6 values come first, so EP2
                    // continues at index 1024 at high speed.
                    rawspecbuffer[j++] = specBufferEP6[i2++] + 256 * specBufferEP6[i2++];
                } // end while
                i2 = 0;
                while (i2 < numBytesEP2)
                {
                    rawspecbuffer[j++] = specBufferEP2[i2++] + 256 * specBufferEP2[i2++];
                } // end while
            }
        }

        /// <summary>
        /// Cancel running exposure/acquisition task.
        /// </summary>
        public override void CancelExposure()
        {
            if (cts is not null)
            {
                cts?.Cancel();      // The ending task may have cleared it since.
                // Taking and releasing the lock waits until any read in progress has finished
                // before the count is reset.
                lock (usb) { }      // Make sure ongoing spectrum reading is finished.
            }
            numSpectraRemaining = 0;
            // Sending a pending integration time here also marks the next spectrum to be skipped.
            UpdateExposureTimeInDevice();   // Update integration time in device. Skip next (first) spectrum from taken.
        }

        /// <summary>
        /// Check status of spectrometer: ready, running or error.
        /// Available spectra as output.
        /// </summary>
        /// <param name="AvailableSpectra">Number of spectra available to fetch</param>
        /// <returns>Spectrometer STATE</returns>
        public override SpectrStatus GetStatus(out int AvailableSpectra)
        {
            if (exposureTaskException is not null)
            {
                Exception x = exposureTaskException;
                exposureTaskException = null;
                // A failure in the background task reaches the caller once, through this call, and
                // is then cleared.
                throw x;
            }

            if (!IsOpen)
            {
                AvailableSpectra = 0;
                return SpectrStatus.NotConnected;
            }
            lock (spdQueue)
            {
                AvailableSpectra = spdQueue.Count;
                // Idle means no spectra are left to take; spectra can still be queued and waiting
                // to be fetched.
                return numSpectraRemaining == 0 ? SpectrStatus.Idle : SpectrStatus.TakingSpectrum;
            }
        }
        #endregion

        #region Ocean USB command

        /// <summary>
        /// Trigger mode of the device
        /// </summary>
        private int TriggerMode
        {
            get => triggerMode;
            set
            {
                Write(Cmd.SetTriggerMode, (ushort)value);
                triggerMode = value;
            }
        }

        /// <summary>
        /// Lamp (strobe) enable
        /// </summary>
        public bool LampEnable
        {
            get => lampEnable;
            set
            {
                Write(Cmd.SetStrobeEnableStatus, (ushort)(value ? 1 : 0));
                lampEnable = value;
            }
        }

        /// <summary>
        /// Send a command without parameters.
        /// </summary>
        private void Write(Cmd cmd)
        {
            lock (usb)
            {
                buffer[0] = (byte)cmd;
                sendReceiveCommand(1, false);
            }
        }

        /// <summary>
        /// Send a command with a 32-bit parameter.
        /// </summary>
        private void Write(Cmd cmd, uint val)
        {
            lock (usb)
            {
                buffer[0] = (byte)cmd;
                toBuffer(val, 1);
                sendReceiveCommand(5, false);
            }
        }

        /// <summary>
        /// Send a command with a 16-bit parameter.
        /// </summary>
        private void Write(Cmd cmd, ushort val)
        {
            lock (usb)
            {
                buffer[0] = (byte)cmd;
                // Parameters are sent little-endian: 1000 goes out as 0xE8,0x03.
                buffer[1] = (byte)val;
                buffer[2] = (byte)(val >> 8);
                sendReceiveCommand(3, false);
            }
        }

        /// <summary>
        /// Write a 16-bit value to a device register.
        /// </summary>
        private void WriteRegister(byte register, ushort val)
        {
            lock (usb)
            {
                buffer[0] = (byte)Cmd.WriteRegisterInformation;
                buffer[1] = register;
                buffer[2] = (byte)val;
                buffer[3] = (byte)(val >> 8);
                sendReceiveCommand(4, false);
            }
        }

        /// <summary>
        /// Send a command and return the reply bytes.
        /// </summary>
        private byte[] ReadBytes(Cmd cmd)
        {
            lock (usb)
            {
                buffer[0] = (byte)cmd;
                int count = sendReceiveCommand(1, true);
                byte[] reply = new byte[count];
                Array.Copy(buffer, reply, count);
                return reply;
            }
        }

        /// <summary>
        /// Send a command with an index and return the reply bytes.
        /// </summary>
        private byte[] ReadBytes(Cmd cmd, byte index)
        {
            lock (usb)
            {
                buffer[0] = (byte)cmd;
                // The byte index is written with the 32-bit helper, so buffer bytes 1..4 are
                // overwritten while only 2 bytes are sent.
                toBuffer(index, 1);
                int count = sendReceiveCommand(2, true);
                byte[] reply = new byte[count];
                Array.Copy(buffer, reply, count);
                return reply;
            }
        }

        /// <summary>
        /// Send a command with an index and return the reply as zero-terminated ASCII string.
        /// </summary>
        private string ReadString(Cmd cmd, byte index)
        {
            lock (usb)
            {
                buffer[0] = (byte)cmd;
                toBuffer(index, 1);
                int count = sendReceiveCommand(2, true);
                // The reply echoes command and index in bytes 0..1; the text runs from byte 2 to
                // the first zero or the end of the reply.
                int end = 2;
                for (; end < count; end++)
                {
                    if (buffer[end] == 0) { break; }
                }
                return System.Text.Encoding.ASCII.GetString(buffer, 2, end - 2);
            }
        }

        /// <summary>
        /// Write a string of up to 15 characters to an information slot.
        /// </summary>
        private void WriteString(Cmd cmd, byte index, string value)
        {
            lock (usb)
            {
                buffer[0] = (byte)cmd;
                toBuffer(index, 1);
                for (int i = 0; i < 15; i++)
                {
                    if (i >= value.Length)
                    {
                        buffer[i + 2] = 0;
                    }
                    else
                    {
                        // Characters are truncated to their low byte; text longer than 15
                        // characters is cut off.
                        buffer[i + 2] = (byte)value[i];
                    }
                }
                sendReceiveCommand(17, false);
                // The device is given time to store the slot before another command is sent.
                System.Threading.Thread.Sleep(100);
            }
        }

        /// <summary>
        /// Put a 32-bit value little-endian into the command buffer.
        /// </summary>
        private void toBuffer(uint val, int position)
        {
            buffer[position++] = (byte)val;
            buffer[position++] = (byte)(val >> 8);
            buffer[position++] = (byte)(val >> 16);
            buffer[position] = (byte)(val >> 24);
        }

        /// <summary>
        /// Send the command buffer to the device and optionally read the reply into it.
        /// </summary>
        /// <returns>Number of bytes received, 0 if no reply was read</returns>
        private int sendReceiveCommand(int writeCount, bool readReply)
        {
            // All command traffic shares the one buffer and pipe, so writing and reading the reply
            // must happen under a single lock.
            lock (usb)
            {
                // Wait if another command was just sent to the device.
                if (delayCommand)
                {
                    int timeleft = delayCommandTick - Environment.TickCount;
                    if ((timeleft > 0) && (timeleft <= (maxExposureTime * 1000)))
                    {
                        System.Threading.Thread.Sleep(timeleft);
                    }
                    delayCommand = false;
                }
                usb.Write(buffer, writeCount);
                System.Threading.Thread.Sleep(sleeptime);
                if (readReply)
                {
                    // The reply overwrites the shared command buffer, so callers must copy it out
                    // before sending the next command.
                    int count = usb.Read(buffer, 512);
                    System.Threading.Thread.Sleep(sleeptime);
                    return count;
                }
                return 0;
            }
        }

        private static Guid DeviceInterfaceGuid = new Guid("{DBBAD306-1786-4f2e-A8AB-340D45F0653F}");

        // Device PIDs for various Ocean (device) types; the index of each PID is its DeviceType.
        private static int[] devPID = new int[] {
            0x1002,		// USB2000
            0x101E,		// USB2000+
            0x1022,		// USB4000
            0x1012,		// HR4000
            0x2000,		// Jaz
            0x1026,		// NIRQuest512
            0x1028,		// NIRQuest256
            0x1018,
            0x1040,
            0x104B,
            0x1044,
            0x1006,
            0x102A,
            0x1046
        };

        /// <summary>
        /// Command constants
        /// </summary>
        private enum Cmd
        {
            InitializeDevice = 0x01,
            SetIntegrationTime = 0x02,
            SetStrobeEnableStatus = 0x03,
            SetShutdownMode = 0x04,
            QueryInformation = 0x05,
            WriteInformation = 0x06,
            RequestSpectra = 0x09,
            SetTriggerMode = 0x0A,
            QueryNumPluginsPresent = 0x0B,
            QueryPluginIdentifiers = 0x0C,
            DetectPlugIns = 0x0D,
            GeneralI2CRead = 0x60,
            GeneralI2CWrite = 0x61,
            GeneralSpiIO = 0x62,
            PSOCRead = 0x68,
            PSOCWrite = 0x69,
            WriteRegisterInformation = 0x6A,
            ReadRegisterInformation = 0x6B,
            ReadPCBTemperature = 0x6C,
			ReadIrradianceCalibrationFactors = 0x6D,
            WriteIrradianceCalibrationFactors = 0x6E,
            QueryStatus = 0xFE
        };

        #endregion
    }
}
