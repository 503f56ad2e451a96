/*
 * Names intensity units for spectra, numbered implicitly from zero upward.
 */
namespace DeviceClasses
{
    public enum SpectrIntensityUnits
    {
        Counts,
        CountsPerMs,
        Transmittance,
        Reflectance,
        Absorbance,
        Calibrated
    }
}
