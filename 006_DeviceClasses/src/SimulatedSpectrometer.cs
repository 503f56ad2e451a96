/*
 * Simulates a spectrometer entirely in memory: no hardware is touched, and spectra are produced
 * from a formula plus random noise. StartExposure sets how many averaged spectra are still due and
 * a deadline (exposureEndTime). Each later GetStatus call that finds the deadline passed
 * synthesizes one raw spectrum and feeds it to the base class's AveragingCycle. When that cycle
 * completes, the averaged spectrum is queued in spdQueue and the next deadline is set. Open must
 * run first, because it sizes rawspecbuffer and wavelengths from pixelCount.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace DeviceClasses
{
    public class SimulatedSpectrometer: ClassicArraySpectrometer, IThermometer, ISimulatedDevice
    {
        private bool isOpen = false;
        private string deviceName, manufacturer, serialNumber;
        private Random rnd = new Random();
        /// <summary>
        /// Averaged spectrum currently being built by AveragingCycle; it is set to null after it is
        /// queued and when a new exposure starts.
        /// </summary>
        private SpectrumData spd;
        private float offsetAvg;
        /// <summary>
        /// Wall-clock time after which the next simulated raw spectrum counts as finished.
        /// </summary>
        private DateTime exposureEndTime;

        /// <summary>
        /// Returns exactly one new simulated instance on every call; nothing is probed.
        /// </summary>
        public static SimulatedSpectrometer[] FindDevices()
        {
            var list = new List<SimulatedSpectrometer>();
            list.Add(new SimulatedSpectrometer());

            return list.ToArray();
        }

        public SimulatedSpectrometer() : base()
        {
            this.manufacturer = "Belderio Photonics";
            this.deviceName = "Simulated Spectrometer";
            this.serialNumber = "000001";

            // Exposure times are passed to TimeSpan.FromSeconds later on, so this range is 1
            // microsecond to 60 seconds.
            this.minExposureTime = 0.001f / 1000;
            this.maxExposureTime = 60;
            this.maxAveraging = 65535;
        }

        public override void Open()
        {
            try
            {
                this.isOpen = true;
                Thread.Sleep(200);

                // For example, pixel 0 maps to 350 and pixel 2047 maps to 350 + 2047 × 0.2 =
                // 759.4, in steps of 0.2.
                pixelCount = 2048;
                rawspecbuffer = new int[pixelCount];
                wavelengths = new float[pixelCount];
                for (int i = 0; i < pixelCount; i++)
                {
                    wavelengths[i] = 350f + i * 0.200f;
                }

                exposureTime = 0.1f;
                exposureTimeInDevice = exposureTime;
                spdQueue.Clear();

                // Leaves numSpectraRemaining at 0, so GetStatus reports Idle until StartExposure
                // is called.
                this.CancelExposure();
            }
            catch
            {
                this.isOpen = false;
                throw;
            }
        }

        public override void Close()
        {
            try
            {
                // Exceptions are swallowed here so that the next line always runs.
                this.CancelExposure();
            }
            catch (Exception)
            {
                // Catch any exception and ignore, otherwise the object would stay in the "Open" state and never be re-opened.
            }
            this.isOpen = false;
        }

        public override bool IsOpen
        {
            get { return isOpen; }
        }

        public override string DevicePath
        {
            get { return ""; }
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

        public override string ToString()
        {
            return deviceName;
        }

        public override float ActualTemperature
        {
            get
            {
                // rnd.Next(9) yields 0 to 8, so readings range from 25.0 to 25.8 in steps of 0.1.
                return 25 + rnd.Next(9) * 0.100f;
            }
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
            // The simulated device setting is just this field, which requestSpectrumFromDevice
            // reads to set the deadline.
            if (exposureTime != exposureTimeInDevice)
            {
                this.exposureTimeInDevice = exposureTime;
            }
        }

        public override void StartExposure(int NumSpectra)
        {
            this.exposureType = ExposureTypes.Normal;
            // Any partly built average and any spectra still queued from an earlier run are
            // discarded.
            this.spd = null;
            spdQueue.Clear();

            // A value of -1 keeps GetStatus producing spectra indefinitely (streaming), and 0
            // makes the call produce nothing.
            this.numSpectraRemaining = NumSpectra;
            UpdateExposureTimeInDevice();
            requestSpectrumFromDevice();
        }

        // schedule retrieval of the next spectrum
        private void requestSpectrumFromDevice()
        {
            if (numSpectraRemaining == 0)
            {
                return;
            }
            // The spectrum becomes ready once the current time passes exposureEndTime; GetStatus polls against
            // it.
            exposureEndTime = DateTime.Now + TimeSpan.FromSeconds(this.exposureTimeInDevice);
        }

        public override void CancelExposure()
        {
            this.numSpectraRemaining = 0;
            UpdateExposureTimeInDevice();
        }

        public override SpectrStatus GetStatus(out int AvailableSpectra)
        {
            if(!this.IsOpen)
            {
                AvailableSpectra = 0;
                return SpectrStatus.NotConnected;
            }

            // The check only advances when GetStatus is polled, so a slow caller simply receives
            // its spectrum late, never twice.
            if (numSpectraRemaining != 0 && DateTime.Now > exposureEndTime)
            {
                TakeSpectrumRaw();
                // Only when AveragingCycle returns true is spd treated as a finished average;
                // otherwise this raw spectrum has only been added to it.
                if (AveragingCycle(ref spd, ref offsetAvg))
                {   // Divide the summed spectra by the number of averages
                    var SpdValues = spd.Values;
                    if (spd.Averaging > 1)
                    {
                        int NumSummed = spd.Averaging;
                        for (int i = 0; i < pixelCount; i++)
                        {
                            SpdValues[i] = (SpdValues[i] / NumSummed);
                        }
                    }

                    if (numSpectraRemaining == -1)
                    {   // Streaming mode: Clear the queue to avoid filling the memory
                        spdQueue.Clear();
                    }
                    spdQueue.Enqueue(spd);
                    spd = null;
                    if (numSpectraRemaining > 0)
                        numSpectraRemaining--;
                    // Because this runs only after a finished average, a changed exposure time
                    // takes effect at the next averaged spectrum, not partway through one.
                    UpdateExposureTimeInDevice();
                }
                // This schedules the next raw exposure whether or not the average completed, and
                // does nothing once the count has reached 0.
                requestSpectrumFromDevice();
            }

            AvailableSpectra = spdQueue.Count;
            // For example, after StartExposure(2) this reports TakingSpectrum until the second
            // average is queued, then Idle.
            return numSpectraRemaining == 0 ? SpectrStatus.Idle : SpectrStatus.TakingSpectrum;
        }

        protected override void TakeSpectrumRaw()
        {
            // simulate spectrum with two gaussian peaks and noise
            int mean = 910;
            double variance = 10000;
            int magnitude = 300000;
            double noise = 100;
            for (int i = 0; i < pixelCount; i++)
            {
                // Pixel 910 peaks at exposure × 300000 (30000 at 0.1 s). A second peak at pixel
                // 1500 adds a fixed 3000 that does not depend on exposure time. Noise has a
                // standard deviation of 100, and the int cast truncates toward zero.
                rawspecbuffer[i] = (int)(exposureTimeInDevice * ( Math.Exp(-Math.Pow(i - mean, 2) / variance) * magnitude ) + Math.Exp(-Math.Pow(i- 1500, 2) / 20000) * 3000 + gaussianNoise() * noise);
            }
        }

        bool hasSpare;
        double spare;
        /// <summary>
        /// Marsaglia polar method: each pass yields two independent standard normal values, and the
        /// second is cached in spare for the next call.
        /// </summary>
        private double gaussianNoise()
        {
            if (hasSpare)
            {
                hasSpare = false;
                return spare;
            }

            double u, v, s;
            do
            {
                u = rnd.NextDouble() * 2 - 1;
                v = rnd.NextDouble() * 2 - 1;
                s = u * u + v * v;
            } while (s >= 1 || s == 0);

            s = Math.Sqrt(-2.0 * Math.Log(s) / s);
            spare = v * s;
            hasSpare = true;

            return u * s;
        }
    }
}
