namespace DeviceClasses
{
    /// <summary>
    /// This is the base class of any optical powermeter.
    /// </summary>
    public abstract class OpticalPowermeter : Device
    {
        /// <summary>
        /// Gets the ambient power as measured by the powermeter in the currently selected unit.
        /// </summary>
        public abstract float Power { get; }

        /// <summary>
        /// Gets or sets the currently selected wavelength.
        /// </summary>
        public abstract float Wavelength { get; set; }

        /// <summary>
        /// Gets the minimum wavelength of the calibration range supported by the powermeter.
        /// </summary>
        public abstract float MinWavelength { get; }

        /// <summary>
        /// Gets the maximum wavelength of the calibration range supported by the powermeter.
        /// </summary>
        public abstract float MaxWavelength { get; }
    }
}
