/*
 * Drives a spectrometer over a serial port or an FTDI DLL link using text commands, and gathers
 * spectra on a background task. Open reads identity, firmware version, pixel count and four fit
 * coefficients, turns the coefficients into a wavelength per pixel and sizes the receive buffers,
 * so it must run before any exposure. StartExposure, TakeDarkSpectrum and TakeReferenceSpectrum
 * each cancel any running exposure, then start a task that calls TakeSpectrum in a loop and queues
 * results under a lock on spdQueue. Every device exchange locks the port object, so the task and
 * caller threads never interleave commands. An exception from the task is stored and thrown to the
 * caller on the next GetStatus call.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;

namespace DeviceClasses
{
    public class JetiSpectrometer : ClassicArraySpectrometer, ICalibrationSpectra
    {
        private CommunicationInterface port;
        private string deviceName;
        /// <summary>
        /// Written by the exposure task when a spectrum fails; GetStatus throws it once and then
        /// clears it.
        /// </summary>
        private Exception exposureTaskException = null;
        /// <summary>
        /// Source for the running exposure task, or null once that task has ended; CancelExposure
        /// cancels through it.
        /// </summary>
        private CancellationTokenSource cts;
        /// <summary>
        /// Raw reply bytes, two per pixel, allocated in Open.
        /// </summary>
        private byte[] databuffer;

        /// <summary>
        /// Finds one or more Jeti SDCM spectrometers.
        /// </summary>
        /// <returns>Array of Spectrometer objects found.</returns>
        public static JetiSpectrometer[] FindDevices()
        {
            List<JetiSpectrometer> devices = new List<JetiSpectrometer>();
            // Devices are only constructed here, not opened; paths whose port is not available are
            // left out.
            string[] paths = SerialPortInterface.FindInterfaces(0x0C6C, 0x0CDC);
            foreach (string path in paths)
            {
                if (SerialPortInterface.PortIsAvailable(path))
                    devices.Add(new JetiSpectrometer(path));
            }
            return devices.ToArray();
        }

        // SDCM device settings
        private int triggerMode;
        private bool lampEnable;

        /// <summary>
        /// Constructor for the <see cref="Spectrometer"/> object.
        /// </summary>
        /// <param name="devicePath">Path that defines a device and interface.</param>
        public JetiSpectrometer(string devicePath)
        {
            // Defaults allow 1 ms to 64 s; the serial branch below lowers the minimum to 12 µs.
            minExposureTime = 1.0f / 1000.0f;
            maxExposureTime = 64.0f;            // 64 sec
            maxAveraging = 10000;
            averagingInDevice = true;           // average within the device
            averaging = 1;
            exposureTime = 0.010f;

            // Create underlying transport interface object.
            if (devicePath.StartsWith("COM"))
            {
                // A path starting with "COM" selects the serial port at 921600 baud; any other
                // path is handled by the FTDI DLL interface.
                port = new SerialPortInterface(devicePath);
                (port as SerialPortInterface).BaudRate = 921600;
                deviceName = "SDCM on " + port.DevicePath;
                minExposureTime = 12E-6f;
            }
            else
            {
                port = new FtdiDllInterface(devicePath);
                deviceName = "SDCM (" + devicePath +")";
            }
        }

        /// <summary>
        /// The baud rate is applied only to the FTDI interface; a COM port keeps the 921600 set by
        /// the other constructor.
        /// </summary>
        public JetiSpectrometer(string devicePath, int baudRate) : this(devicePath)
        {
            if (port is FtdiDllInterface) ((FtdiDllInterface)port).BaudRate = baudRate;
        }

        #region Device implementation

        private string manufacturer = "Jeti";
        private string serialNumber = "";

        public override void Open()
        {
            // Open the device.
            lock (port) { port.Open(); }

            // Verify the connection.
            try
            {
                // ReadLine and WriteLine use a carriage return, so this must be set before the
                // first ReadString below.
                port.NewLine = "\r";

                // Get device name and serial number.
                deviceName = ReadString("*IDN?");
                // Drops the five-character "JETI_" prefix from the reply.
                if (deviceName.StartsWith("JETI_")) deviceName = deviceName.Substring(5);
                serialNumber = ReadString("*PARA:SERN?");
                if (serialNumber.StartsWith("serial number:\t")) serialNumber = serialNumber.Substring(15);

                // Get software version.
                string[] parts = ReadString("*vers?").Split(new char[]{' '}, StringSplitOptions.RemoveEmptyEntries);
                // The third space-separated word of the reply is parsed as the version; a shorter
                // reply throws, and the catch below closes the port.
                softwareVersion = new Version(parts[2]);

                // Get spectral calibration.
                pixelCount = ReadInt("*para:pixel?");
                // Four calibration coefficients, read as "*para:fit0?" to "*para:fit3?".
                float[] c= new float[4];
                for (int i =0; i < 4; i++)
                {
                    c[i] = ReadFloat( "*para:fit" + i + "?");
                }
                wavelengths = new float[pixelCount];
                for (int i = 0; i < pixelCount; i++)
                {
                    int n = i + firstSpectrumPixel;
                    // Horner form of c0 + c1·n + c2·n² + c3·n³, where n is the pixel index shifted
                    // by firstSpectrumPixel.
                    wavelengths[i] = c[0] + ((c[1] + (c[2] + c[3] * n) * n) * n);
                }

                // Allocate receive buffer.
                databuffer = new byte[pixelCount * 2];
                rawspecbuffer = new int[pixelCount];

                // Clear spectrum data queue.
                lock (spdQueue) { spdQueue.Clear();  }
                // Also zeroes numSpectraRemaining, so GetStatus reports Idle after opening.
                CancelExposure();
            }
            catch
            {
                // Communication problem.  Close device.
                lock (port) { port.Close();    }
                // Rethrows the original exception with its stack trace after the port has been
                // closed.
                throw;
            }
        }

        public override void Close()
        {
            // Errors from cancelling are swallowed so that the port is still closed.
            try
            {
                CancelExposure();
            }
            catch (Exception)
            {
            }
            lock (port) { port.Close(); }
        }

        public override bool IsOpen { get { return port.IsOpen; } }
        public override string DevicePath { get { return port.DevicePath; } }
        public override string DeviceName { get { return deviceName; } }
        public override string Manufacturer { get { return manufacturer; } }
        public override string SerialNumber { get { return serialNumber; } }

        public override string ToString()
        {
            // The serial number part is added only when Open has read a non-empty serial number.
            return deviceName +
                (serialNumber == "" ? "" : " (s/n: " + serialNumber + ")");
        }
        #endregion

        #region ClassicArraySpectrometer implementation
        public override float ActualTemperature
        {
            get
            {
                // A fixed value; the device is not queried.
                return -300.0f;
            }
        }

        public override DeviceSettingsItem[] DeviceSettings
        {
            get
            {
                // Every read of this property sends several commands to the device, so the port
                // must be open.
                List<DeviceSettingsItem> list = new List<DeviceSettingsItem>();

                string deviceID = ReadString("*IDN?");
                list.Add( new DeviceSettingsItem("Device ID", deviceID));
                list.Add(new DeviceSettingsItem("PixelCount", pixelCount.ToString()));
                list.Add(new DeviceSettingsItem("Firmware version", softwareVersion.ToString()));

                string delay = ReadString("*para:sdel?").Trim();
                list.Add(new DeviceSettingsItem("Trigger delay", delay));

                string[] settings = ReadLines("*PARA:ALLPARA?");
                foreach (string s0 in settings)
                {
                    // Lines may begin with NAK characters left over from the device reply.
                    string s = s0.TrimStart('\x15');        // NAK
                    if (s.StartsWith("*PARAmeter:"))
                    {
                        // like *PARAmeter:EXPTIME                   15	
                        int i = s.IndexOf(' ');
                        // For correction coefficients the key runs up to the last space rather
                        // than the first.
                        if (s.StartsWith("*PARAmeter:CORRCOEFF")) i = s.LastIndexOf(' ');
                        if (i > 0)
                        {
                            // 11 is the length of "*PARAmeter:"; the value keeps the spaces in
                            // front of it.
                            string key = s.Substring(11, i - 11);
                            string value = s.Substring(i);
                            list.Add(new DeviceSettingsItem(key, value));
                        }
                    }
                    else
                    {
                        // like SDCM Silicon.80ns\t.2TE DP.1222-0014

                        int i = s.IndexOf('\t');
                        if (i > 0)
                        {
                            string key = s.Substring(0, i);
                            // Key is the text before the first tab; value is the rest with
                            // whitespace trimmed.
                            string value = s.Substring(i).Trim();
                            list.Add(new DeviceSettingsItem(key, value));
                        }
                    }
                }

                return list.ToArray();
            }
        }

        public override void StartExposure(int NumSpectra)
        {
            // Cancelling first makes sure that an older task no longer adds spectra to the queue
            // that is cleared below.
            CancelExposure();
            ExposureType = ExposureTypes.Normal;
            startExposureContinued(NumSpectra);
        }

        public virtual void TakeDarkSpectrum()
        {
            // A running exposure is cancelled first, as in StartExposure, so that the type of a
            // spectrum already in progress is never changed.
            CancelExposure();
            ExposureType = ExposureTypes.DarkSpectrum;
            int AvailableSpectra;
            // Right after CancelExposure the remaining count is 0, so this is Idle unless the port
            // is closed; a stored task exception is thrown here instead.
            SpectrStatus status = GetStatus(out AvailableSpectra);
            if (status == SpectrStatus.Idle)
            {
                startExposureContinued(1);
            }
        }

        public virtual void TakeReferenceSpectrum()
        {
            CancelExposure();
            // Same sequence as TakeDarkSpectrum, but TakeSpectrumRaw sends the light command for
            // this type.
            ExposureType = ExposureTypes.ReferenceSpectrum;
            int AvailableSpectra;
            SpectrStatus status = GetStatus(out AvailableSpectra);
            if (status == SpectrStatus.Idle)
            {
                startExposureContinued(1);
            }
        }

        private void startExposureContinued(int NumSpectra)
        {
            // Queue and count are reset together under the lock so that GetStatus never sees one
            // without the other.
            lock (spdQueue)
            {
                spdQueue.Clear();
                numSpectraRemaining = NumSpectra;
            }
            UpdateExposureTimeInDevice();
            // Each run gets a new token, so a cancel issued for an earlier run does not stop this
            // one. The task keeps its own source: an earlier task that is still ending neither
            // reads nor clears the source of this run.
            CancellationTokenSource taskCts = cts = new CancellationTokenSource();   // reset token
            Task.Run(() =>
            {
                // A count of -1 never reaches 0 here, so that run goes on until cancelled or until
                // an error sets the count to 0.
                while (numSpectraRemaining != 0 && !taskCts.IsCancellationRequested)
                {
                    try
                    {
                        // Take the next spectrum.
                        SpectrumData spd = TakeSpectrum(taskCts.Token);
                        if (spd == null) break;     // cancellation detected in TakeSpectrum

                        lock (spdQueue)
                        {
                            // With a count of -1 the queue is cleared before each enqueue, so it
                            // holds only the latest spectrum.
                            if (numSpectraRemaining == -1)
                            {
                                // A new exposure has been started.
                                spdQueue.Clear();
                            }

                            // Add the new spectrum.
                            spdQueue.Enqueue(spd);
                            if (numSpectraRemaining > 0) --numSpectraRemaining;
                        }
                        UpdateExposureTimeInDevice();
                    }
                    catch (Exception e)
                    {
                        // Save this exception for later delivery to the caller.
                        exposureTaskException = e;
                        // Ends the loop after an error; GetStatus then reports Idle once it has
                        // thrown the stored exception.
                        numSpectraRemaining = 0;
                    }
                }
                // No more spectra to collect (for now).
                Interlocked.CompareExchange(ref cts, null, taskCts);
            });
        }

        protected override void TakeSpectrumRaw()
        {
            // Only a dark exposure uses "*meas:dark"; normal and reference exposures both use
            // "*meas:light".
            string cmd = (ExposureType == ExposureTypes.DarkSpectrum) ? "*meas:dark" : "*meas:light";

            lock (port)     // Ensure sending thread has exclusive use of device.
            {
                // Reset device exposure time and averaging
                if (port is FtdiDllInterface)
                { // This interface support 10µs, so we have to differ the command.
                    // The exposure time goes out in milliseconds: as a decimal when the minimum is
                    // below 1 ms, otherwise rounded to whole ms, e.g. 0.0104 s gives 10.4 + 0.5 =
                    // 10.9, truncated to 10.
                    if (minExposureTime < 0.001f) // 1ms
                    {
                        /*write program parameters of SDCM inside: Apply exposure time
                         and number of averages and inside averaging. */
                        Write(cmd, (exposureTime * 1000f).ToString(NumberFormatInfo.InvariantInfo) + " " + averaging.ToString() + " 3");
                    }
                    else
                    {
                        /*write program parameters of SDCM inside: Apply exposure time
                         and number of averages and inside averaging. */
                        Write(cmd, (int)((exposureTime * 1000f) + 0.5f) + " " + averaging.ToString() + " 3");
                    }
                }
                else
                { // This interface does not support 10µs as minimum integration time.
                    Write(cmd, (exposureTime * 1000f).ToString(NumberFormatInfo.InvariantInfo) + " " + averaging.ToString() + " 1");
                }
                // The wait allows each average its exposure plus 0.1 s, plus 2 s overall; e.g.
                // 0.010 s and 1 average give (0.010 + 0.1) × 1 + 2 = 2.11 s.
                DateTime endTime = DateTime.Now + TimeSpan.FromSeconds((exposureTime + 0.1f) * averaging + 2.0f);
                while ((BytesAvailable == 0) && (DateTime.Now < endTime)) Thread.Sleep(10);

                // Get response from device.
                int b = port.ReadByte();
                // The reply must start with byte 7, then a two-byte length, low byte first.
                if (b != 7) throw new CommunicationException( "Unexpected reply 0x" + b.ToString("X2") + " from device.");
                int nspc = port.ReadByte() + 256 * port.ReadByte();
                // The length is in bytes, e.g. 1024 pixels must report 2048 = 0x00 + 256 × 0x08.
                if (nspc != pixelCount * 2) throw new CommunicationException( "Unexpected spectrum size " + nspc + ".");
                port.Read(databuffer, pixelCount * 2);
                if (port is FtdiDllInterface) // read terminating tweo bytes this driver expect.
                {
                    // Two trailing bytes are read and discarded on this interface only.
                    port.ReadByte();
                    port.ReadByte();
                };
                int j = 0;
                for (int i = 0; i < pixelCount; i++)
                    rawspecbuffer[i] = databuffer[j++] + 256 * databuffer[j++];
            }
        }

        public override void CancelExposure()
        {
            // Cancelling only sets the token; a spectrum whose command is already under way still
            // completes.
            cts?.Cancel();
            // The empty lock waits until the task releases the port, which TakeSpectrumRaw holds
            // for the whole measurement, so this can block up to its timeout.
            lock (port)
            {
            }
            numSpectraRemaining = 0;
            UpdateExposureTimeInDevice();
        }

        public override SpectrStatus GetStatus(out int AvailableSpectra)
        {
            if (exposureTaskException != null)
            {
                Exception e = exposureTaskException;
                exposureTaskException = null;
                // The stored exception is thrown only once, because the field is cleared before
                // the throw.
                throw e;
            }

            if (!IsOpen)
            {
                AvailableSpectra = 0;
                return SpectrStatus.NotConnected;
            }

            lock (spdQueue)
            {
                AvailableSpectra = spdQueue.Count;
                // The status is Idle as soon as no spectra remain, even while the queue still holds
                // spectra not yet read.
                return (numSpectraRemaining == 0) ? SpectrStatus.Idle : SpectrStatus.TakingSpectrum;
            }
        }

        #endregion

        #region Device settings

        /// <summary>
        /// Only stored in the field; nothing in this class sends it to the device.
        /// </summary>
        private int TriggerMode { get { return triggerMode; } set { triggerMode = value; } }

        /// <summary>
        /// Only stored; no command in this class uses it.
        /// </summary>
        public bool LampEnable { get { return lampEnable; } set { lampEnable = value; } }

        #endregion

        #region Support routines

        private void Write(string cmd, string value)
        {
            lock (port)
            {
                // Command and value go out on one line separated by a space; the device answers
                // with a single status byte.
                port.WriteLine(cmd + " " + value);
                int status = port.ReadByte();
                switch (status)
                {
                    // NAK means the device rejected the command, 0x06 means it accepted it, and
                    // any other byte is treated as a link error.
                    case 0x15:      // NAK
                        throw new InvalidOperationException("Command " + cmd + " not acknowledged by device.");
                    case 0x06:
                        break;
                    default:
                        throw new CommunicationException("Invalid return code " + status + " received from device.");
                }
            }
        }

        private string ReadString(string cmd)
        {
            lock (port)
            {
                port.WriteLine(cmd);
                // Returns the text after the first tab, or the whole line if it has none, e.g.
                // "name\tvalue" gives "value".
                string ret = port.ReadLine();
                int i = ret.IndexOf('\t');
                if (i >= 0) ret = ret.Substring(i + 1);
                return ret;
            }
        }

        private int ReadInt(string cmd)
        {
            string s = ReadString(cmd);
            // Invariant culture keeps parsing the same on any system locale; malformed text throws
            // a FormatException.
            return int.Parse(s, NumberFormatInfo.InvariantInfo);
        }

        private float ReadFloat(string cmd)
        {
            string s = ReadString(cmd);
            return float.Parse(s, NumberFormatInfo.InvariantInfo);
        }

        private string[] ReadLines(string command)
        {
            lock (port)
            {
                port.WriteLine(command);        // Request data.
                // Gives the device time to send the whole multi-line reply, since lines are read
                // only while bytes are already waiting.
                Thread.Sleep(200);
                List<string> lines = new List<string>();
                while (BytesAvailable > 1) lines.Add(port.ReadLine());
                if (BytesAvailable == 1) port.ReadByte();   // Read trailing \x15.
                return lines.ToArray();
            }
        }

        /// <summary>
        /// Reads the waiting byte count from whichever of the two port types is in use.
        /// </summary>
        private int BytesAvailable { 
            get { 
                if (port is SerialPortInterface) { 
                    return (port as SerialPortInterface).BytesToRead; 
                }
                else { 
                    return (port as FtdiDllInterface).BytesToRead; 
                } 
            } 
        }

        #endregion
    }
}
