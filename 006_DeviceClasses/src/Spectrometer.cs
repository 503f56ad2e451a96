namespace DeviceClasses
{
    /// <summary>
    /// Base class of all spectrometers.
    /// </summary>
    public abstract class Spectrometer : Device, IThermometer
    {
        /// <summary>
        /// Gets the pixel count of the spectrum acquired by this spectrometer.
        /// </summary>
        public abstract int PixelCount { get; }

        /// <summary>
        /// Returns the wavelengths array.
        /// </summary>
        public abstract float[] Wavelengths { get; }

        /// <summary>
        /// Gets or sets the exposure time of this spectrometer. First exposure time will be chosen nearest to value that can be adjusted by hardware.
        /// If a specified exposure time is below the minimum or above the maximum exposure time, the exposure time will be set to the minimum or maximum, respectively.
        /// </summary>
        public abstract float ExposureTime { get; set; }
        /// <summary>
        /// Gets the minimum exposure time of this spectrometer.
        /// </summary>
        public abstract float MinExposureTime { get; }
        /// <summary>
        /// Gets the maximum exposure time of this spectrometer.
        /// </summary>
        public abstract float MaxExposureTime { get; }

        /// <summary>
        /// Gets or sets the averaging of this spectrometer.
        /// </summary>
        public abstract int Averaging { get; set; }

        /// <summary>
        /// Gets the maximum averaging count of this spectrometer.
        /// </summary>
        public abstract int MaxAveraging { get; }

        /// <summary>
        /// Gets or sets the sensor gain of this spectrometer.
        /// </summary>
        public virtual int SensorGain
        {
            // By default there is no gain: it reads 0 and ignores writes. Callers treat a
            // MaxSensorGain of 0 as no gain control.
            get { return 0; }
            set { }
        }

        /// <summary>
        /// Gets the maximum sensor gain of this spectrometer.
        /// </summary>
        public virtual int MaxSensorGain { get { return 0; } }

        /// <summary>
        /// Start to take a single spectrum. This mode embedds averaging, use GetSpectrum if averaging is disabled.
        /// </summary>
        public virtual void StartExposure() { StartExposure(1); }

        /// <summary>
        /// Start to take one or more spectra. Switch Averaging off if you want to take more than one spectrum (one after another).
        /// </summary>
        /// <param name="NumSpectra">How many spectra shall be taken?</param>
        public abstract void StartExposure(int NumSpectra);

        /// <summary>
        /// Interrupt the spectrometer while it is taking a spectrum. This function is used to quit the DoSpectrumAcquisition loop when StartExposure and GetStatus are implemented.
        /// </summary>
        public abstract void CancelExposure();

        /// <summary>
        /// Acquire the current spectral status of the spectrometer.
        /// </summary>
        /// <returns>Current status (e.g. idle, taking spectrum)</returns>
        public virtual SpectrStatus GetStatus() { int av; return GetStatus(out av); }

        /// <summary>
        /// Acquire the current spectral status of the spectrometer as well as the number of spectra waiting for download in the internal buffer.
        /// </summary>
        /// <param name="AvailableSpectra">Returns the number of available spectra stored within the spectrometer memory not yet loaded in host PC memory.</param>
        /// <returns>Current status (e.g. idle, taking spectrum)</returns>
        public abstract SpectrStatus GetStatus(out int AvailableSpectra);

        /// <summary>
        /// Downloads an array of float containing the spectral intensities from the device.
        /// </summary>
        /// <returns>Spectral values.</returns>
        public abstract SpectrumData GetSpectrumData();

        /// <summary>
        /// Downloads an array of float containing the spectral intensities from the device. The behavior of this function depends and the selected data intensity format and the availability of calibration data on the device.
        /// </summary>
        /// <returns>Spectral values.</returns>
        public abstract float[] GetSpectrum();

        /// <summary>
        /// Get the actual sensor temperature in degrees celsius.
        /// </summary>
        public abstract float ActualTemperature { get; }
    } //class Spectrometer



}
