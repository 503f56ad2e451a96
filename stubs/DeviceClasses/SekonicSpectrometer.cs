// Stand-in for the Sekonic spectrometer driver, which is not part of this source: the program
// names the class (device picture, "Add colorimetric values" menu) but no file shows its protocol.
// It is abstract: no such device is ever made, so the device search skips it and the program's
// checks for it stay false.
namespace DeviceClasses
{
    public abstract class SekonicSpectrometer : Spectrometer
    {
        /// <summary>
        /// Colorimetric values of the last measurement, as text for the spectra comments.
        /// </summary>
        public abstract string ColorimetricValues { get; }
    }
}
