/*
 * Drives a spectrometer through an FTDI WinUSB interface using short text commands, and replies
 * are read from the shared replyBuffer. Open resets the device, reads the pixel counts, the
 * dark-pixel range and the exposure limits, and builds a fixed linear wavelength axis.
 * StartExposure sets how many spectra to take and requests the first one. Callers then poll
 * GetStatus, which on completion reads and checks the raw spectrum, passes it to AveragingCycle,
 * queues each finished average in spdQueue and requests the next exposure. A remaining count of -1
 * means continuous acquisition, and in that mode the queue keeps only the newest spectrum.
 */
using System;
using System.Collections.Generic;



namespace DeviceClasses
{
    // Class for Qflare's short link interface
    public class ShortLinkSpectrometer : ClassicArraySpectrometer
    {




        //private fields
        private FtdiWinUsbInterface usb;
        private int maxValue;
        private int dataCount;
        private bool mirrorSpectrum;
        /// <summary>
        /// Accumulates the spectrum currently being averaged; it is set back to null after each
        /// finished average is queued and whenever a new series starts.
        /// </summary>
        private SpectrumData spd = null;
        private float offsetAvg;
        private DateTime exposureEndTime;
        public static ShortLinkSpectrometer[] FindDevices()
        {
            List<ShortLinkSpectrometer> result = new List<ShortLinkSpectrometer>();
            return result.ToArray();
        }

        /// <summary>
        /// Shared reply buffer used by ReadString, ReadInt and the checksum in TakeSpectrumRaw; the
        /// first two take their payload from offset 4 onward.
        /// </summary>
        public byte[] replyBuffer = new byte[20000];

        public ShortLinkSpectrometer(string devicePath)
        {
            usb = new FtdiWinUsbInterface(devicePath);
            maxAveraging = 65535;
        }


        //Functions
        //Open the Qflare
        public override void Open()
        {
            usb.Open();
            // If any step of the setup fails, the USB link is closed and the exception is
            // rethrown, so a half-initialised device is not left open.
            try
            {
                Write("RES"); // Reset the device
                maxValue = ReadInt("DV?"); // 12 bit ADC
                pixelCount = ReadInt("DP?");
                dataCount = ReadInt("DC?");
                firstDarkPixel = ReadInt("DDD?");
                numDarkPixels = ReadInt("DDN?");
                ReadInt("DDF");//Qflare UltraLite has a faulty ReadInt()!
                firstSpectrumPixel = ReadInt("DDF?");
                mirrorSpectrum = ReadInt("DR?") == 1;
                ReadInt("DY?");//Valid pixel end
                // Limits and the exposure time are read in microseconds and stored in seconds, for
                // example 10000 becomes 0.01 s.
                minExposureTime = ReadInt("LTN?") * 1e-6f;
                maxExposureTime = ReadInt("LTP?") * 1e-6f;
                rawspecbuffer = new int[pixelCount];
                wavelengths = new float[pixelCount];
                for (int i = 0; i < pixelCount; i++)
                {
                    // For now for ultralite: assume 350nm offset, 0.2 nm/pixel
                    wavelengths[i] = 350f + i * 0.2f;
                }
                exposureTime = ReadInt("T?") * 1e-6f;
                // Marking the read-back value as already in the device keeps
                // UpdateExposureTimeInDevice from sending it again before the first exposure.
                exposureTimeInDevice = exposureTime;
                spdQueue.Clear();
            }
            catch
            {
                usb.Close();
                throw;
            }
        }

        public override void Close()
        {
            if (usb.IsOpen) // avoid exception when cancelling device opening
            {
                // Try/catch in order to close the device for sure...
                try
                {
                    Write("BYE"); // go to sleep mode
                }
                catch (Exception) { };
                usb.Close();
            }
        }

        public override bool IsOpen
        {
            get { return usb.IsOpen; }
        }

        public override string DevicePath
        {
            get { return usb.DevicePath; }
        }

        public override string DeviceName
        {
            get { return usb.Product; }
        }
        public override string Manufacturer
        {
            get { return usb.Manufacturer; }
        }

        public override string SerialNumber
        {
            get { return usb.SerialNumber; }
        }

        public override string SoftwareVersion
        {
            get { return ReadString("DO"); } // questionable implementation: is this DLL or firmware?
        }

        public override string HardwareVersion
        {
            get { return ReadString("DH"); }
        }

        public override float ActualTemperature
        {
            get { return -300f; }
        }

        public override DeviceSettingsItem[] DeviceSettings
        {
            get
            {
                List<DeviceSettingsItem> items = new List<DeviceSettingsItem>();
                return items.ToArray();
            }
        }

        protected override void UpdateExposureTimeInDevice()
        {
            // The exposure time is sent only when it differs from the last value sent, converted
            // from seconds to rounded microseconds, for example 0.0015 s becomes T=1500.
            if (exposureTime != exposureTimeInDevice)
            {
                WriteInt("T=", Convert.ToInt32(exposureTime * 1e6f));
                exposureTimeInDevice = exposureTime;
            }
        }

        public override void StartExposure(int NumSpectra)
        {
            exposureType = ExposureTypes.Normal;

            // Drops any partial average and any queued spectra from an earlier series before the
            // new count starts.
            spd = null;
            spdQueue.Clear();
            numSpectraRemaining = NumSpectra;
            UpdateExposureTimeInDevice();
            requestSpectrumFromDevice();
        }

        private void requestSpectrumFromDevice()
        {
            // Nothing is requested once the count reaches zero; a negative count never gets there,
            // because GetStatus decrements only positive counts.
            if (numSpectraRemaining != 0)
            {
                // exposureEndTime is the expected finish time of this exposure.
                exposureEndTime = System.DateTime.Now + TimeSpan.FromSeconds(exposureTimeInDevice);
                Write("ST");
            }
        }

        public override void CancelExposure()
        {
            // Zeroing the count first stops GetStatus from requesting another exposure, and any
            // exposure time changed during the series is sent afterwards.
            numSpectraRemaining = 0;
            Write("CL");
            UpdateExposureTimeInDevice();
        }

        public override SpectrStatus GetStatus(out int AvailableSpectra)
        {
            if (!this.IsOpen) { AvailableSpectra = 0; return SpectrStatus.NotConnected; }
            bool spectrumFinished = false;
            SpectrStatus status = (SpectrStatus)this.ReadInt("S?");
            // A negative status is a device error and aborts the poll; a WaitingForTemperature
            // status counts as a finished exposure and is reported as Idle.
            if (status < 0) throw new Exception("Device returned error status " + status + ".");
            if (status == SpectrStatus.WaitingForTemperature) { status = SpectrStatus.Idle; spectrumFinished = true; }

            if (spectrumFinished)
            {
                TakeSpectrumRaw();
                // AveragingCycle returns true once spd holds the full number of accumulations;
                // until then only the next raw spectrum is requested and the queue stays as it is.
                if (AveragingCycle(ref spd, ref offsetAvg))
                {
                    // Averaging done so far, handle the correct averaging and queue the result to be read by the user application
                    float[] result = spd.Values;

                    // Each pixel is divided by the averaging count, for example a value of 400
                    // with averaging 4 becomes 100.
                    if (spd.Averaging > 1)
                    {
                        // power averaging
                        int averaging = spd.Averaging;
                        for (int i = 0; i < pixelCount; i++)
                        {
                            result[i] /= averaging;
                        }
                    }

                    // In continuous mode the queue is emptied first, so it holds only the most
                    // recent spectrum.
                    if (this.numSpectraRemaining == -1) spdQueue.Clear();
                    spdQueue.Enqueue(spd);
                    spd = null;

                    // Decrement number of spectra not counting the spectra remaining forever
                    if (this.numSpectraRemaining > 0) this.numSpectraRemaining--;


                    UpdateExposureTimeInDevice(); // is there a new exposure time inserted during execution?
                }
                requestSpectrumFromDevice();
            }
            AvailableSpectra = spdQueue.Count;
            // Reports TakingSpectrum while the count is nonzero, including continuous mode, even
            // when spectra are already waiting in the queue.
            if (numSpectraRemaining != 0)
            {
                return SpectrStatus.TakingSpectrum;
            }
            else return SpectrStatus.Idle;
        }

        protected override void TakeSpectrumRaw()
        {
            ReadBulk("R?");

            // The bytes of a valid spectrum sum to zero modulo 256; any other sum throws.
            byte checksumAdder = 0;
            // checksumAdder is a byte, so the sum wraps modulo 256; the first dataCount * 2 bytes
            // of replyBuffer are included.
            for (int i = 0; i < dataCount * 2; i++)
            {
                checksumAdder += replyBuffer[i];
            }
            if (checksumAdder != 0) throw new CommunicationException("Checksum error in spectrum.");
        }

        void Write(string cmd)
        {
        }

        public void WriteInt(string cmd, Int32 value)
        {
        }

        public string ReadString(string cmd)
        {
            // Returns the ASCII text from offset 4 up to the first zero byte, or up to the end of
            // the buffer when there is none; for example "1.2" followed by a zero at offset 7
            // gives "1.2".
            int i = Array.IndexOf(replyBuffer, (byte)0, 4);
            if (i < 0) i = replyBuffer.Length;
            return System.Text.Encoding.ASCII.GetString(replyBuffer, 4, i - 4);
        }

        public int ReadInt(string cmd)
        {
            // Returns the 32-bit integer at offsets 4 to 7, in the machine's byte order.
            return BitConverter.ToInt32(replyBuffer, 4);
        }

        int ReadBulk(string cmd)
        {
            return 0;
        }

        void WriteBulk(string cmd)
        {

        }

        public virtual int sendReceiveMessage(string cmd, byte[] replyBuffer)
        {
            // Fails before reading if the interface is missing or closed, and treats a read of
            // zero bytes as a communication error.
            if (usb == null || !usb.IsOpen) throw new Exception("Interface is closed.");
            int numBytesRead = usb.Read(replyBuffer, replyBuffer.Length);
            if (numBytesRead == 0) throw new CommunicationException("No reply from device.");
            // The first reply byte is an ASCII status digit: '0' (48) means success and returns
            // the byte count, while '1' to '9' and the next character ':' map to the exceptions
            // below, so a reply starting with '5' throws "Device is locked."
            int v = ((int)replyBuffer[0]) - 48;
            switch (v)
            {
                case 0: return numBytesRead;
                case 1: throw new Exception("Invalid command.");
                case 2: throw new ArgumentException("Invalid parameter sent to device.");
                case 3: throw new ArgumentException("Invalid value.");
                case 4: throw new ArgumentException("Invalid code.");
                case 5: throw new InvalidOperationException("Device is locked.");
                case 6: throw new NotSupportedException("Function is not supported.");
                case 7: throw new CommunicationException("A timeout error occurred.");
                case 8: throw new InvalidOperationException("The value is not available.");
                case 9: throw new InvalidOperationException("The device is not resetted.");
                case 10: throw new InvalidOperationException("The data is not available.");
                default: throw new Exception("Error code " + v + " received from device.");
            }
        }


    }
}
