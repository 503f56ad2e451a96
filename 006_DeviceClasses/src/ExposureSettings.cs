namespace DeviceClasses
{
    /// <summary>
    /// Bits of SpectrumData.ExposureSettings that tell how a spectrum was exposed.
    /// </summary>
    public static class ExposureSettings
    {
        /// <summary>
        /// The exposure time and averaging were chosen by automatic exposure.
        /// </summary>
        public const int AutoExposure = 0x1;
    }
}
