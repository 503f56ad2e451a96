//-----------------------------------------------------------------------------
// Functions to control the Ocean Optics USB spectrometers USB2000 and USB2000+.
//-----------------------------------------------------------------------------
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Diagnostics;

namespace DeviceClasses
{
    /// <summary>
    /// Drives a USB spectrometer over bulk transfers: commands and their replies pass through one
    /// shared 512-byte buffer, and spectra are read by a background task into the queue inherited
    /// from the base class. The usb object serves as the single lock, so all commands and spectrum
    /// reads are serialized.
    /// </summary>
    public class OceanUsbSpectrometer : ClassicArraySpectrometer, ICalibrationSpectra
    {
        OceanUsbInterface usb;

        /// <summary>
        /// The position in this array is the DeviceType value, so the constructor maps a product ID
        /// to a model with Array.IndexOf, and an ID not listed gives -1, which is Unknown.
        /// </summary>
        int[] devPID = new int[3] { 0x1002, 0x101e, 0x1022 };
        readonly static private System.Guid DeviceInterfaceGuid = new("{DBBAD306-1786-4f2e-A8AB-340D45F0653F}");
        enum DeviceType { Unknown = -1, USB2000 = 0, USB2000plus = 1, USB4000 = 2 };
        DeviceType devType;
        /// <summary>
        /// After an exposure-time change, delayCommand holds back the next device access until
        /// delayCommandTick; useDelayCommand enables that wait.
        /// </summary>
        bool useDelayCommand = false;
        bool delayCommand = false;
        const byte inPipe2 = 0x82;
        const byte inPipe6 = 0x86;
        /// <summary>
        /// Milliseconds to sleep after each USB write and read.
        /// </summary>
        const int sleeptime = 10;

        string deviceName;
        string manufacturer;
        string serialNumber;
        float lastTemperature;
        int delayCommandTick;
        int numDataValues;
        float[] nonlinCoeff;
        int packetsPerSpectrum;
        bool usbHighSpeed;
        int numBytesEP6, numBytesEP2;
        /// <summary>
        /// Shared command and reply buffer; every method that fills it holds the usb lock until the
        /// reply has been copied or parsed.
        /// </summary>
        readonly byte[] buffer = new byte[512];
        byte[] specBufferEP6;
        byte[] specBufferEP2;
        /// <summary>
        /// Receives the one-byte packet that must follow each spectrum.
        /// </summary>
        readonly byte[] specBufferSyncPacket = new byte[1];
        public string DebugString;
        CancellationTokenSource cts;
        int triggerMode;
        bool lampEnable;
        /// <summary>
        /// Builds one instance per interface path found for the device GUID and keeps only those
        /// reporting IsAvailable.
        /// </summary>
        public static OceanUsbSpectrometer[] FindDevices()
        {
            List<OceanUsbSpectrometer> ret = new();
            foreach (string d in WinUsbInterface.FindInterfaces(DeviceInterfaceGuid))
            {
                OceanUsbSpectrometer osp = new(d);
                if (osp.IsAvailable) ret.Add(osp);
            }
            return ret.ToArray();
        }

        /// <summary>
        /// The device is opened only long enough to read the serial number and is closed again in
        /// finally, so a new instance is always left closed.
        /// </summary>
        public OceanUsbSpectrometer(string devicePath)
        {
            usb = new OceanUsbInterface(devicePath);
            IsAvailable = usb.IsAvailable;
            manufacturer = "Ocean Optics";

            deviceName = usb.Product;
            maxAveraging = 65535;
            // Model-specific pixel layout, exposure limits and pipes are chosen here; an Unknown
            // model matches no case and keeps the defaults.
            devType = (DeviceType)Array.IndexOf(devPID, usb.PID);
            switch (devType)
            {
                case DeviceType.USB2000:
                    numDataValues = 2048;
                    pixelCount = 2048;
                    minExposureTime = 0.003f;
                    maxExposureTime = 30.0f;
                    usb.InPipe = 0x87;
                    usb.OutPipe = 0x02;
                    fixedOffset = 0xe4;
                    break;
                case DeviceType.USB2000plus:
                    numDataValues = 2048;
                    firstDarkPixel = 2;
                    numDarkPixels = 16;
                    firstSpectrumPixel = 20;
                    pixelCount = numDataValues - firstSpectrumPixel;
                    minExposureTime = 0.001f;
                    maxExposureTime = 65.535f;
                    fixedOffset = 0x3b;
                    break;
                case DeviceType.USB4000:
                    numDataValues = 3840;
                    firstDarkPixel = 5;
                    numDarkPixels = 13;
                    firstSpectrumPixel = 21;
                    pixelCount = 3648;
                    minExposureTime = 0.0038f;
                    maxExposureTime = 10.0f;
                    break;
            }

            useDelayCommand = true;

            if (IsAvailable)
            {
                // Removes the 13-character prefix, so "Ocean Optics USB4000" becomes "USB4000".
                if (deviceName.StartsWith("Ocean Optics ")) deviceName = deviceName.Substring(13);
                int pos = usb.Manufacturer.IndexOf(' ');
                // The text of the manufacturer string from its first space onward is parsed as the
                // software version.
                if (pos >= 0) softwareVersion = new Version(usb.Manufacturer[pos..]);
                usb.Open();
                try { serialNumber = ReadString(Cmd.QueryInformation, 0); }
                finally { usb.Close(); }
            }
        }
        public bool IsAvailable { get; }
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
            QueryStatus = 0xFE,
        };
        public override void Open()
        {
            // Open and Purge run under the usb lock so that no other command can use the interface
            // in between.
            lock (usb)
            {
                usb.Open();
                usb.Purge();
            }

            try
            {
                // Clean start
                Write(Cmd.InitializeDevice);

                // Get parameters
                float[] cal = new float[4];
                // Query indexes 1 to 4 hold the four wavelength calibration coefficients as
                // invariant-culture text.
                for (int i = 0; i < 4; i++)
                {
                    string str = ReadString(Cmd.QueryInformation, (byte)(i + 1));
                    cal[i] = float.Parse(str, System.Globalization.NumberFormatInfo.InvariantInfo);
                }

                wavelengths = new float[pixelCount];
                for (int i = 0; i < pixelCount; i++)
                {
                    int j = i + firstSpectrumPixel;
                    // Cubic polynomial in the raw pixel index, in Horner form: with
                    // firstSpectrumPixel 20, wavelengths[0] uses j = 20, giving cal0 + cal1·20 +
                    // cal2·400 + cal3·8000.
                    wavelengths[i] = cal[0] + (cal[1] + (cal[2] + cal[3] * j) * j) * j;
                }

                //Obtain the nonlinearity coefficients used to convert the raw spectrum into the actual spectrum
                int numNonlinCoeffs = int.Parse(ReadString(Cmd.QueryInformation, 14)) + 1;
                // The count read from index 14 is the polynomial order plus one: a reply of "7"
                // gives 8 coefficients, read from indexes 6 to 13.
                nonlinCoeff = new float[numNonlinCoeffs];
                for (int i = 0; i < numNonlinCoeffs; i++)
                    nonlinCoeff[i] = float.Parse(ReadString(Cmd.QueryInformation, (byte)(i + 6)), System.Globalization.NumberFormatInfo.InvariantInfo);

                Debug.WriteLine("Stray light constant: " + ReadString(Cmd.QueryInformation, 5));

                string str1 = ReadString(Cmd.QueryInformation, 15);
                Debug.WriteLine("Configuration string 1: " + str1);
                if (str1.Length >= 10)
                    Debug.WriteLine("Means: Grating#=" + str1[0] + str1[1] + " FilterWavelength=" + str1[3] + str1[4] + str1[5] + " SlitSize=" + str1[7] + str1[8] + str1[9]);

                string str2 = ReadString(Cmd.QueryInformation, 16);
                Debug.WriteLine("Configuration string 2: " + str2);
                if (str2.Length >= 3)
                    Debug.WriteLine("Means: ArrayCoating=" + str2[0] + " ArrayWavelength=" + str2[1] + " L2Lens=" + str2[2]
                        + (str2.Length >= 5 ? " CPLDversion=" + str2[4] : ""));

                // The 200 ms pause gives the plug-in detection time to finish before the plug-in
                // count and identifiers are queried.
                Write(Cmd.DetectPlugIns);
                Thread.Sleep(200);
                Debug.WriteLine("NumPluginsPresent: " + BitConverter.ToString(ReadBytes(Cmd.QueryNumPluginsPresent)));
                Debug.WriteLine("PlugInIdentifiers: " + BitConverter.ToString(ReadBytes(Cmd.QueryPluginIdentifiers)));

                // Status
                var status = ReadBytes(Cmd.QueryStatus);
                // The USB2000 status carries its fields big-endian and the exposure time in
                // milliseconds; the other models use BitConverter (host byte order) and
                // microseconds.
                if (devType == DeviceType.USB2000)
                {
                    Debug.Assert(status[0] * 256 + status[1] == numDataValues);
                    // For example, status bytes 0x00 0x64 give 100 ms, which is 0.1 s.
                    exposureTime = (status[2] * 256 + status[3]) * 0.001f;
                    lampEnable = status[4] != 0;
                    triggerMode = status[5];
                    packetsPerSpectrum = 64;
                    usbHighSpeed = false;
                    saturationLevel = 0xfff;
                }
                else
                {
                    Debug.Assert(BitConverter.ToUInt16(status, 0) == numDataValues);
                    exposureTime = BitConverter.ToUInt32(status, 2) * 0.000001F;
                    lampEnable = status[6] != 0;
                    triggerMode = status[7];
                    // packetsPerSpectrum and the USB speed flag decide below how many bytes are
                    // read from each pipe.
                    packetsPerSpectrum = status[9];
                    usbHighSpeed = status[14] == 0x80;

                    Debug.WriteLine("Startup Baud Rate: " + ReadString(Cmd.QueryInformation, 18));

                    byte[] reply = ReadBytes(Cmd.QueryInformation, 17);
                    Debug.WriteLine("Autonulling information raw: " + BitConverter.ToString(reply));
                    // The saturation level is a 16-bit little-endian value in bytes 6 and 7 of the
                    // index-17 reply.
                    saturationLevel = reply[6] + 256 * reply[7];
                    Debug.WriteLine("OffsetControl=" + (reply[2] + 256 * reply[3]) + " OffsetValue=" + (reply[4] + 256 * reply[5])
                        + " SaturationLevel=" + saturationLevel);

                    // Another test for the weirdest commands: access the FPGA
                    reply = ReadBytes(Cmd.ReadRegisterInformation, 0);
                    Debug.WriteLine("Master clock: " + (48f / (reply[1] + 256 * reply[2])) + " MHz");

                    reply = ReadBytes(Cmd.ReadRegisterInformation, 4);
                    Debug.WriteLine("FPGA firmware version: " + (reply[2] >> 4) + "." + (reply[2] & 0xf) + (reply[1] >> 4) + "." + (reply[1] & 0xf));
                }
                // Marking the read time as already in the device prevents
                // UpdateExposureTimeInDevice from rewriting it right after Open.
                exposureTimeInDevice = exposureTime;

                // Each pixel takes two bytes, and packets are 512 bytes at high speed or 64
                // otherwise: the USB2000 gives 64 × 64 = 4096 = 2048 × 2.
                Debug.Assert(((usbHighSpeed) ? (64 * 8) : 64) * packetsPerSpectrum == numDataValues * 2);
                // At high speed the USB4000 sends its first 4 packets on pipe 6: with 15 packets
                // (7680 bytes for 3840 values), 2048 bytes come from pipe 6 and 11 × 512 = 5632
                // from pipe 2.
                if (devType == DeviceType.USB4000 && usbHighSpeed)
                {
                    numBytesEP6 = 2048;
                    numBytesEP2 = (packetsPerSpectrum - 4) * 512;
                }
                else if (usbHighSpeed)
                {
                    numBytesEP6 = 0;
                    numBytesEP2 = packetsPerSpectrum * 512;
                }
                else
                {
                    numBytesEP6 = 0;
                    numBytesEP2 = packetsPerSpectrum * 64;
                }
                specBufferEP6 = new byte[numBytesEP6];
                specBufferEP2 = new byte[numBytesEP2];

                // One int per device data value, including the dark and unused pixels in front of
                // firstSpectrumPixel.
                rawspecbuffer = new int[numDataValues];

                _ = ActualTemperature; // read temperatre once to display it
                // The setter writes the strobe/lamp state to the device, so the lamp is switched
                // on after every Open.
                LampEnable = true;

                lock (spdQueue) { spdQueue.Clear(); }
                // Clears any remaining spectrum count and pushes a pending exposure-time change to
                // the device.
                CancelExposure();
            }
            catch
            {
                // On any failure during setup the interface is closed again before the exception
                // is rethrown, so a failed Open leaves the device closed.
                lock (usb)
                    usb.Close();
                throw;
            }
        }

        public override void Close()
        {
            // A failure while stopping the exposure is only logged, so the interface is closed in
            // any case.
            try { CancelExposure(); } catch (Exception ex) { Debug.WriteLine(ex.Message + " while closing device."); }
            lock (usb) usb.Close();
        }

        public override bool IsOpen
        {
            get { return usb.IsOpen; }
        }
        public override string DevicePath { get { return usb.DevicePath; } }
        public override string DeviceName { get { return deviceName; } }
        public override string Manufacturer { get { return manufacturer; } }
        public override string SerialNumber { get { return serialNumber; } }

        /// <summary>
        /// Read settings from spectrometer.
        /// </summary>
        public override DeviceSettingsItem[] DeviceSettings
        {
            get
            {
                // Each read of this property makes four device queries.
                return new DeviceSettingsItem[]
                {
                    new DeviceSettingsItem("Serial number", ReadString(Cmd.QueryInformation, 0)),
                    new DeviceSettingsItem("Stray light constant", ReadString(Cmd.QueryInformation, 5)),
                    new DeviceSettingsItem("Configuration string 1", ReadString(Cmd.QueryInformation, 15)),
                    new DeviceSettingsItem("Configuration string 2", ReadString(Cmd.QueryInformation, 16)),
                };
            }
        }

        public override string ToString()
        {
            return deviceName + " (s/n: " + serialNumber + ")";
        }

        public override float ActualTemperature
        {
            get
            {
                // The USB2000 branch sends no query and returns -300 as a fixed value.
                if (devType == DeviceType.USB2000) return -300.0f;
                // TryEnter with zero timeout takes the same monitor as lock (usb); while a
                // transfer such as a spectrum read holds it, the last reading is returned instead
                // of blocking.
                if (Monitor.TryEnter(usb, 0))
                {
                    try
                    {
                        byte[] reply = ReadBytes(Cmd.ReadPCBTemperature);
                        // Little-endian count in reply bytes 1 and 2, times 0.003906 (about
                        // 1/256): 6400 gives about 25.
                        lastTemperature = (0.003906f * (reply[1] + 256 * reply[2]));
                    }
                    finally { Monitor.Exit(usb); }
                }
                return lastTemperature;
            }
        }
        public string AdditionalInformation
        {
            get
            {
                string config1 = ReadString(Cmd.QueryInformation, 15);
                string config2 = ReadString(Cmd.QueryInformation, 16);
                return "Stray light constant: " + ReadString(Cmd.QueryInformation, 5) + Environment.NewLine + "...";
            }
        }

        protected override void UpdateExposureTimeInDevice()
        {
            // Nothing is sent while the value already in the device is unchanged, so this can be
            // called after every spectrum.
            if (exposureTime != exposureTimeInDevice)
            {
                Debug.WriteLine("Setting exposure time in device to " + exposureTime + " s.");
                // The USB2000 takes milliseconds as 16 bits, the other models microseconds as 32
                // bits: 0.5 s is sent as 500 or as 500000.
                if (devType == DeviceType.USB2000) Write(Cmd.SetIntegrationTime, (ushort)(exposureTime * 1000.0f));
                else Write(Cmd.SetIntegrationTime, (uint)(exposureTime * 1000000.0f)); // microseconds
                exposureTimeInDevice = exposureTime;
                if (useDelayCommand)
                {
                    delayCommand = true;
                    // Access is held back for 100 ms plus 1.05 times the new exposure: after a
                    // change to 2 s, the next command waits until 2200 ms later.
                    delayCommandTick = Environment.TickCount + 100 + (int)(exposureTimeInDevice * 1050.0f);
                }
                // The base class reads this flag; it marks the spectrum taken next after the
                // change.
                skipNextSpectrum = true;
            }
        }

        public override void StartExposure(int NumSpectra)
        {
            CancelExposure();
            ExposureType = ExposureTypes.Normal;
            startExposureContinued(NumSpectra);
        }
        public virtual void TakeDarkSpectrum()
        {
            // A running exposure is cancelled first, as in StartExposure, so that neither the lamp
            // nor the type of a spectrum already in progress is changed.
            CancelExposure();
            ExposureType = ExposureTypes.DarkSpectrum;
            if (GetStatus(out _) == SpectrStatus.Idle)
                startExposureContinued(1);
        }
        public virtual void TakeReferenceSpectrum()
        {
            CancelExposure();
            ExposureType = ExposureTypes.ReferenceSpectrum;
            if (GetStatus(out _) == SpectrStatus.Idle)
                startExposureContinued(1);
        }
        private void startExposureContinued(int NumSpectra)
        {
            // numSpectraRemaining is set under the same lock that GetStatus reads it with, so the
            // status turns to TakingSpectrum together with the queue being emptied.
            lock (spdQueue) { spdQueue.Clear(); numSpectraRemaining = NumSpectra; }
            // The task keeps its own source: an earlier task that is still ending neither reads nor
            // clears the source of this run.
            CancellationTokenSource taskCts = cts = new CancellationTokenSource();

            // The loop runs on a thread-pool thread; its results reach callers only through
            // spdQueue and exposureTaskException.
            _ = Task.Run(() =>
              {
                  // -1 means acquire continuously; only positive counts are decremented, and zero
                  // ends the loop, as does a cancel of this run.
                  while (numSpectraRemaining != 0 && !taskCts.IsCancellationRequested)
                  {
                      try
                      {
                          // A null result ends the loop without changing numSpectraRemaining.
                          SpectrumData spd = TakeSpectrum(taskCts.Token);
                          if (spd == null) break; // handle cancellation
                          lock (spdQueue)
                          {
                              // In continuous mode (-1) the queue is emptied first, so it holds
                              // only the newest spectrum.
                              if (numSpectraRemaining == -1) spdQueue.Clear();
                              spdQueue.Enqueue(spd);
                              if (numSpectraRemaining > 0) numSpectraRemaining--;
                          }
                          // An exposure time changed during acquisition is sent to the device
                          // between two spectra.
                          UpdateExposureTimeInDevice();
                      }
                      catch (Exception ex)
                      {
                          Debug.WriteLine("Exception in exposure task: " + ex.Message);
                          // The exception is kept for GetStatus, which throws it once; setting the
                          // count to 0 ends the loop.
                          exposureTaskException = ex;
                          numSpectraRemaining = 0;
                      }
                  }
                  // cts is cleared only while it still refers to this run's source, so a newer run
                  // started in the meantime keeps its own.
                  Interlocked.CompareExchange(ref cts, null, taskCts);
              }); // task.Run
        }
        protected override ExposureTypes ExposureType
        {
            get => exposureType;
            set
            {
                // With the lamp enabled, the strobe output is turned off for dark spectra and on
                // for every other type; with the lamp disabled nothing is sent.
                if (lampEnable)
                {
                    Write(Cmd.SetStrobeEnableStatus, value == ExposureTypes.DarkSpectrum ? (ushort)0 : (ushort)1);
                    if (lampEnable && value == ExposureTypes.DarkSpectrum)
                    {
                        // The sleep and the skip flag make sure the next dark spectrum is not
                        // taken with the lamp still fading.
                        Thread.Sleep(300); // wait for the lamp to switch off completely
                        skipNextSpectrum = true;
                    }
                }
                exposureType = value;
            }
        }
        private void SetExposureType(ExposureTypes newType)
        {
            ExposureType = newType;
        }

        Exception exposureTaskException = null;
        protected override void TakeSpectrumRaw()
        {
            lock (usb)
            {
                // The same delay rule as in sendReceiveCommand: waits longer than 1000 ×
                // maxExposureTime ms, or already over, are skipped, and the flag is cleared either
                // way.
                if (delayCommand)
                {
                    int delay = delayCommandTick - Environment.TickCount;
                    if (delay > 0 && delay <= 1000 * maxExposureTime)
                    {
                        Debug.WriteLine("Waiting " + delay + " ms after exposure time change.");
                        Thread.Sleep(delay);
                    }
                    delayCommand = false;
                }

                Stopwatch sw = Stopwatch.StartNew();

                // The spectrum request is a single byte written directly, not through
                // sendReceiveCommand.
                buffer[0] = (byte)Cmd.RequestSpectra;
                usb.Write(buffer, 1);
                Thread.Sleep(sleeptime);

                Debug.Write(">");
                // Pipe 6 is read only on the model and speed that split the spectrum; each failed
                // read is retried until the timeout.
                if (numBytesEP6 > 0)
                    while (usb.TryRead(specBufferEP6, numBytesEP6, inPipe6, 200) != numBytesEP6)
                    {
                        Thread.Sleep(sleeptime);
                        // The timeout is three times the exposure plus 0.5 s: with 1 s in the
                        // device, reading gives up after 3.5 s.
                        if (sw.ElapsedMilliseconds * 0.001f > exposureTimeInDevice * 3 + 0.5f)
                            throw new Exception("Timeout while reading spectrum from device.");
                    }
                while (usb.TryRead(specBufferEP2, numBytesEP2, inPipe2, 200) != numBytesEP2)
                {
                    Thread.Sleep(sleeptime);
                    if (sw.ElapsedMilliseconds * 0.001f > exposureTimeInDevice * 3 + 0.5f)
                        throw new Exception("Timeout while reading spectrum from device.");
                }
                // The data must be followed by exactly one byte of value 0x69; anything else
                // throws a CommunicationException.
                if (usb.TryRead(specBufferSyncPacket, 1, inPipe2, 200) != 1)
                    throw new CommunicationException("Read spectrum failed (Sync Packet).");
                if (specBufferSyncPacket[0] != 0x69)
                    throw new CommunicationException("Read spectrum failed (Sync Packet value).");
                Debug.Write(".");
                Thread.Sleep(sleeptime);
            }
            int num = 0;
            // The USB2000 sends each 128-byte block as 64 low bytes followed by the 64 matching
            // high bytes; 4096 bytes give 32 blocks of 64 values, which is 2048 values.
            if (devType == DeviceType.USB2000)
            {
                for (int i = 0; i < numBytesEP2; i += 128)
                {
                    for (int j = 0; j < 64; j++)
                        rawspecbuffer[num++] = specBufferEP2[i + j] + 256 * specBufferEP2[i + j + 64];
                }
            }
            else
            {
                // The other models send little-endian byte pairs, first those from pipe 6 and then
                // those from pipe 2, in pixel order; the left operand is evaluated first, so the
                // first byte of each pair is the low one.
                int i = 0;
                while (i < numBytesEP6)
                    rawspecbuffer[num++] = specBufferEP6[i++] + 256 * specBufferEP6[i++];
                i = 0;
                while (i < numBytesEP2)
                    rawspecbuffer[num++] = specBufferEP2[i++] + 256 * specBufferEP2[i++];
            }
        }

        /// <summary>
        /// The exposure-time update at the end runs even when no task was running.
        /// </summary>
        public override void CancelExposure()
        {
            if (cts != null)
            {
                cts?.Cancel();      // The ending task may have cleared it since.
                // The empty lock waits until any transfer currently holding the usb lock, such as
                // a spectrum read, has finished.
                lock (usb) { }
            }
            numSpectraRemaining = 0;
            UpdateExposureTimeInDevice();
        }

        public override SpectrStatus GetStatus(out int AvailableSpectra)
        {
            // A failure of the exposure task is reported once: the stored exception is cleared
            // before it is thrown.
            if (exposureTaskException != null)
            {
                Exception ex = exposureTaskException;
                exposureTaskException = null;
                throw ex;
            }
            if (!IsOpen)
            {
                AvailableSpectra = 0;
                return SpectrStatus.NotConnected;
            }
            else
            {
                lock (spdQueue)
                {
                    AvailableSpectra = spdQueue.Count;
                    // Idle means no spectra remain to be taken; spectra already in the queue can
                    // still be collected.
                    return numSpectraRemaining == 0 ? SpectrStatus.Idle : SpectrStatus.TakingSpectrum;
                }
            }
        }

        private int TriggerMode
        {
            get => triggerMode;
            set
            {
                Write(Cmd.SetTriggerMode, (ushort)value); // 0:normal, 1:Strobe/Lampenable, 2:Trigger, 3:Synchronization, 4:GPIO triggered
                triggerMode = value;
            }
        }
        public bool LampEnable
        {
            get => lampEnable;
            set
            {
                // The device write comes first, so if it throws, lampEnable keeps its old value.
                Write(Cmd.SetStrobeEnableStatus, value ? (ushort)1 : (ushort)0);
                lampEnable = value;
            }
        }

        /// <summary>
        /// Send one Byte command to device
        /// </summary>
        /// <param name="cmd">Command byte</param>
        void Write(Cmd cmd)
        {
            lock (usb)
            {
                buffer[0] = (byte)cmd;
                sendReceiveCommand(1, false);
            }
        }
        /// <summary>
        /// The value follows the command byte as four little-endian bytes, five bytes in all.
        /// </summary>
        void Write(Cmd cmd, uint val)
        {
            lock (usb)
            {
                buffer[0] = (byte)cmd;
                toBuffer(val, 1);
                sendReceiveCommand(5, false);
            }
        }
        /// <summary>
        /// The value follows the command byte as two little-endian bytes, three bytes in all.
        /// </summary>
        void Write(Cmd cmd, ushort val)
        {
            lock (usb)
            {
                buffer[0] = (byte)cmd;
                buffer[1] = (byte)(val);
                buffer[2] = (byte)(val >> 8);
                sendReceiveCommand(3, false);
            }
        }
        /// <summary>
        /// The reply is copied out of the shared buffer before the lock is released, so a later
        /// command cannot overwrite it.
        /// </summary>
        byte[] ReadBytes(Cmd cmd)
        {
            lock (usb)
            {
                buffer[0] = (byte)cmd;
                int numRead = sendReceiveCommand(1, true);
                byte[] ret = new byte[numRead];
                Array.Copy(buffer, ret, numRead);
                return ret;
            }
        }
        byte[] ReadBytes(Cmd cmd, byte index)
        {
            lock (usb)
            {
                buffer[0] = (byte)cmd;
                // toBuffer writes four bytes here, but only the command and the index byte are
                // sent.
                toBuffer(index, 1);
                int numRead = sendReceiveCommand(2, true);
                byte[] ret = new byte[numRead];
                Array.Copy(buffer, ret, numRead);
                return ret;
            }
        }
        string ReadString(Cmd cmd, byte index)
        {
            lock (usb)
            {
                buffer[0] = (byte)cmd;
                toBuffer(index, 1);
                int numRead = sendReceiveCommand(2, true);
                // The text starts at reply byte 2 and ends at the first zero byte or at the end of
                // the reply; a reply of two bytes or fewer gives an empty string.
                int i = 2;
                for (; i < numRead; i++)
                {
                    if (buffer[i] == 0) break;
                }
                // ASCII decoding turns bytes above 127 into '?'.
                return Encoding.ASCII.GetString(buffer, 2, i - 2);
            }
        }
        /// <summary>
        /// The text fills a fixed 15-byte field after the command and index; longer text is cut
        /// off, shorter text is padded with zeros, and each char keeps only its low 8 bits.
        /// </summary>
        void WriteString(Cmd cmd, byte index, string value)
        {
            lock (usb)
            {
                buffer[0] = (byte)cmd;
                toBuffer(index, 1);
                for (int i = 0; i < 15; i++)
                    if (i >= value.Length)
                        buffer[i + 2] = 0;
                    else
                        buffer[i + 2] = (byte)value[i];

                sendReceiveCommand(17, false);
                // The command is followed by a 100 ms wait while the lock is still held, so no
                // other command reaches the device in that time.
                Thread.Sleep(100);
            }
        }
        /// <summary>
        /// Writes four little-endian bytes from position on, overwriting buffer[position] to
        /// buffer[position + 3].
        /// </summary>
        void toBuffer(uint val, int position)
        {
            buffer[position++] = (byte)val;
            buffer[position++] = (byte)(val >> 8);
            buffer[position++] = (byte)(val >> 16);
            buffer[position] = (byte)(val >> 24);
        }
        /// <summary>
        /// Send command to OOI device and possibly read answer
        /// </summary>
        /// <param name="writeCount">Number of bytes in buffer to send to device, including command byte at position 0</param>
        /// <param name="readReply">If true, the answer from the USB device will be read into the buffer</param>
        /// <returns>número de bytes leídos en la respuesta</returns>
        int sendReceiveCommand(int writeCount, bool readReply)
        {
            // The lock can be taken again by a thread that already holds it, so the Write and Read
            // helpers may call this while inside their own lock (usb).
            lock (usb)
            {
                if (delayCommand)
                {
                    int delay = delayCommandTick - Environment.TickCount;
                    if (delay > 0 && delay <= 1000 * maxExposureTime)
                    {
                        Debug.WriteLine("Waiting " + delay + " ms after exposure time change.");
                        Thread.Sleep(delay);
                    }
                    delayCommand = false;
                }
                usb.Write(buffer, writeCount);
                Thread.Sleep(sleeptime);
                if (readReply)
                {
                    // The reply replaces the command in the same buffer; callers read it from
                    // there, up to the returned count.
                    int numRead = usb.Read(buffer, 512);
                    Thread.Sleep(sleeptime);
                    return numRead;
                }
                return 0;
            }
        }
    }
}
