using System;

namespace DeviceClasses
{
    /// <summary>
    /// This is the base class for all Light Sources.
    /// </summary>
    public abstract class LightSource : Device
    {

        /// <summary>
        /// Gets or sets the enable state of the light source.
        /// </summary>
        public abstract bool Enabled { get; set; }

        /// <summary>
        /// Gets or sets the Output Power of this light source.
        /// </summary>
        public abstract float OutputPower { get; set; }

        /// <summary>
        /// Gets the unit of the output power (e.g. W, mW, µW, V, mcd).
        /// </summary>
        public abstract string OutputPowerUnit { get; }

        /// <summary>
        /// Gets the maximum settable output power of this light source.
        /// </summary>
        public abstract float MaxOutputPower { get; }

        /// <summary>
        /// Gets the minimum settable output power of this light source.
        /// </summary>
        public virtual float MinOutputPower { get { return 0f; } }

        /// <summary>
        /// Gets the wavelength in nanometers of the light that the device will emit.
        /// </summary>
        public abstract float Wavelength { get; }

        /// <summary>
        /// Gets the total operating time of this light source in hours.
        /// </summary>
        public virtual TimeSpan TotalOperatingTime { get { return TimeSpan.Zero; } }
    }
}
