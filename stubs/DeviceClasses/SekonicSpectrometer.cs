// Stand-in for the Sekonic spectrometer driver, which is not part of this source: the program
// names the class (device picture, "Add colorimetric values" menu) but no file shows its protocol.
// It finds no device, and opening one is not supported.
namespace DeviceClasses
{
    public class SekonicSpectrometer : Spectrometer
    {
        public static SekonicSpectrometer[] FindDevices() => new SekonicSpectrometer[0];

        /// <summary>
        /// Colorimetric values of the last measurement, as text for the spectra comments.
        /// </summary>
        public string ColorimetricValues => "";

        public override void Open() => throw new NotSupportedException("Sekonic spectrometers are not supported.");
        public override void Close() { }
        public override bool IsOpen => false;
        public override string DevicePath => "";
        public override string DeviceName => "Sekonic Spectrometer";
        public override string Manufacturer => "Sekonic";
        public override string SerialNumber => "";
        public override int PixelCount => 0;
        public override float[] Wavelengths => new float[0];
        public override float ExposureTime { get; set; }
        public override float MinExposureTime => 0;
        public override float MaxExposureTime => 0;
        public override int Averaging { get; set; } = 1;
        public override int MaxAveraging => 1;
        public override void StartExposure(int NumSpectra) => throw new InvalidOperationException("Device is not open.");
        public override void CancelExposure() { }
        public override SpectrStatus GetStatus(out int AvailableSpectra) { AvailableSpectra = 0; return SpectrStatus.NotConnected; }
        public override SpectrumData GetSpectrumData() => throw new InvalidOperationException("No spectrum available.");
        public override float[] GetSpectrum() => GetSpectrumData().Values;
        public override float ActualTemperature => float.NaN;
    }
}
