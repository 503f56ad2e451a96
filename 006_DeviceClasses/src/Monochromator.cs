namespace DeviceClasses
{
    /// <summary>
    /// This is the base class for all Monochromators.
    /// </summary>
    public abstract class Monochromator : Device
    {
        /// <summary>
        /// Gets or sets the target wavelength in nanometers.
        /// </summary>
        public abstract double Wavelength { get; set; }

        /// <summary>
        /// Gets an indication whether the actual wavelength matches the target wavelength.
        /// </summary>
        public abstract bool TargetReached { get; }

        /// <summary>
        /// Gets or sets the minimum wavelength of this monochromator.
        /// </summary>
        public abstract double MinWavelength { get; set; }

        /// <summary>
        /// Gets or sets the maximum wavelength of this monochromator.
        /// </summary>
        public abstract double MaxWavelength { get; set; }

        /// <summary>
        /// Gets or sets the number of lines of the used grating of this monochromator.
        /// </summary>
        public abstract int GratingLines { get; set; }
    }
}
