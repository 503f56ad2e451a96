using System;
using System.Collections.Generic;
using System.Drawing;

namespace SpectralData
{
    /// <summary>
    /// One spectrum: values over a (shared) wavelength axis, metadata, display state and cached
    /// statistics. The statistics are updated by CalculateSpectrumValues.
    /// </summary>
    public class Spectrum : ICloneable
    {
        /// <summary>
        /// Bits of AppliedProcessing. The low four bits hold the intensity unit and bits 4 to 7
        /// the dark correction, as in the device's SpectrumData.
        /// </summary>
        [Flags]
        public enum ProcessingValues
        {
            DarkCorrection = 0x00000010,
            RemovePersistency = 0x00000100,
            Linearize = 0x00000200,
            SensitivityCorrection = 0x00000400,
        }

        /// <summary>
        /// Peaks are only searched above this fraction of the value range.
        /// </summary>
        private const double peakThreshold = 0.1;

        private List<SpectrumPeak> peaks = new List<SpectrumPeak>();

        /// <summary>
        /// Creates a spectrum with zero values, one per wavelength.
        /// </summary>
        public Spectrum(string name, Wavelengths wavelengths, DateTime timeStamp)
        {
            Name = name;
            Wavelengths = wavelengths;
            TimeStamp = timeStamp;
            Values = new double[wavelengths.Length];
        }

        public string Name { get; set; }
        public Wavelengths Wavelengths { get; set; }
        public double[] Values { get; set; }

        public int Length
        {
            get
            {
                return Values.Length;
            }
        }

        public bool Selected { get; set; }
        public bool Visible { get; set; } = true;
        public Color Color { get; set; }

        /// <summary>
        /// DateTime.MinValue if the time is not known.
        /// </summary>
        public DateTime TimeStamp { get; set; }

        /// <summary>
        /// Exposure time in s.
        /// </summary>
        public float ExposureTime { get; set; }
        public int Averaging { get; set; } = 1;

        /// <summary>
        /// Highest raw signal relative to the detector's full scale; above 1 means overload.
        /// </summary>
        public float LoadLevel { get; set; }

        /// <summary>
        /// In °C; -274 and below means no reading.
        /// </summary>
        public float SensorTemperature { get; set; } = -300f;
        public int ExposureSettings { get; set; }

        /// <summary>
        /// Processing steps applied by the device, see ProcessingValues.
        /// </summary>
        public int AppliedProcessing { get; set; }
        public string Sample { get; set; } = "";
        public Unit IntensityUnit { get; set; } = new Unit();

        /// <summary>
        /// Average of the dark spectrum in counts, as reported by the device.
        /// </summary>
        public float DarkAvg { get; set; }

        /// <summary>
        /// Readout noise in counts RMS, as reported by the device.
        /// </summary>
        public float NoiseLevel { get; set; }

        public double Minimum { get; private set; }
        public double Maximum { get; private set; }
        public double Average { get; private set; }
        public double StdDev { get; private set; }

        /// <summary>
        /// Integral over the wavelength axis, in IntegralUnit.
        /// </summary>
        public double Integral { get; private set; }

        public Unit IntegralUnit
        {
            get
            {
                return Unit.Multiply(IntensityUnit, Wavelengths?.Unit);
            }
        }

        public double SelectedRangeMinimum { get; private set; }
        public double SelectedRangeMaximum { get; private set; }
        public double SelectedRangeAverage { get; private set; }
        public double SelectedRangeStdDev { get; private set; }
        public double SelectedRangeIntegral { get; private set; }

        public List<SpectrumPeak> Peaks
        {
            get
            {
                return peaks;
            }
        }

        /// <summary>
        /// Updates all statistics, the peaks and the values of the selected range.
        /// </summary>
        public void CalculateSpectrumValues()
        {
            CalculateStatistics(0, Length - 1, out double min, out double max, out double avg, out double stdDev, out double integral);
            Minimum = min;
            Maximum = max;
            Average = avg;
            StdDev = stdDev;
            Integral = integral;
            peaks = FindPeaks();
            CalculateSelectedRangeValues();
        }

        /// <summary>
        /// Updates the statistics of the pixels inside the selected range of the wavelength axis.
        /// Without a selected range, the whole spectrum counts.
        /// </summary>
        public void CalculateSelectedRangeValues()
        {
            int first = 0, last = Length - 1;
            if (Wavelengths != null && Wavelengths.SelectedRangeStart >= 0 && Wavelengths.Length == Length)
            {
                double lo = Math.Min(Wavelengths.SelectedRangeStart, Wavelengths.SelectedRangeEnd);
                double hi = Math.Max(Wavelengths.SelectedRangeStart, Wavelengths.SelectedRangeEnd);
                first = Length;
                last = -1;
                for (int i = 0; i < Length; i++)
                    if (Wavelengths.Lambdas[i] >= lo && Wavelengths.Lambdas[i] <= hi)
                    {
                        first = Math.Min(first, i);
                        last = i;
                    }
            }
            CalculateStatistics(first, last, out double min, out double max, out double avg, out double stdDev, out double integral);
            SelectedRangeMinimum = min;
            SelectedRangeMaximum = max;
            SelectedRangeAverage = avg;
            SelectedRangeStdDev = stdDev;
            SelectedRangeIntegral = integral;
        }

        /// <summary>
        /// Statistics of the pixels first to last. NaN values are skipped by minimum and maximum,
        /// but make the sums NaN. No pixels give NaN.
        /// </summary>
        private void CalculateStatistics(int first, int last, out double min, out double max, out double avg, out double stdDev, out double integral)
        {
            int n = last - first + 1;
            if (n <= 0)
            {
                min = max = avg = stdDev = integral = double.NaN;
                return;
            }
            min = double.PositiveInfinity;
            max = double.NegativeInfinity;
            double sum = 0, sumSq = 0;
            integral = 0;
            bool haveAxis = Wavelengths != null && Wavelengths.Length == Length;
            for (int i = first; i <= last; i++)
            {
                double v = Values[i];
                if (v < min)
                    min = v;
                if (v > max)
                    max = v;
                sum += v;
                sumSq += v * v;
                if (i < last && haveAxis)
                    integral += (v + Values[i + 1]) / 2 * Math.Abs(Wavelengths.Lambdas[i + 1] - Wavelengths.Lambdas[i]);
            }
            if (!haveAxis)
                integral = double.NaN;
            avg = sum / n;
            stdDev = CalcStdDev(sum, sumSq, n);
        }

        /// <summary>
        /// Local maxima above peakThreshold of the value range that are the highest value until the
        /// spectrum falls to half their height (above the minimum) on either side.
        /// </summary>
        private List<SpectrumPeak> FindPeaks()
        {
            List<SpectrumPeak> found = new List<SpectrumPeak>();
            double[] v = Values;
            double min = Minimum, max = Maximum;
            if (!(max > min) || double.IsInfinity(max - min))
                return found;
            for (int i = 1; i < v.Length - 1; i++)
            {
                if (!(v[i] > v[i - 1] && v[i] >= v[i + 1] && v[i] - min >= peakThreshold * (max - min)))
                    continue;
                double half = min + (v[i] - min) / 2;
                bool highest = true;
                for (int j = i - 1; j >= 0 && highest && v[j] > half; j--)
                    highest = v[j] <= v[i];
                for (int j = i + 1; j < v.Length && highest && v[j] > half; j++)
                    highest = v[j] < v[i];
                if (!highest)
                    continue;
                // vertex of the parabola through the three top pixels
                double curvature = v[i - 1] - 2 * v[i] + v[i + 1];
                double position = i + (curvature < 0 ? 0.5 * (v[i - 1] - v[i + 1]) / curvature : 0);
                found.Add(new SpectrumPeak(v, position, v[i], min));
            }
            return found;
        }

        /// <summary>
        /// Sets the metadata of a spectrum computed from the given ones (average, maximum ...):
        /// the unit, sample, exposure settings and processing they share (otherwise empty or 0),
        /// their average exposure time, temperature, dark average and noise, their highest load
        /// level and smallest averaging.
        /// </summary>
        public void SetCombinedSpectrumProperties(Spectrum[] sourceSpectra)
        {
            Spectrum first = sourceSpectra[0];
            int n = sourceSpectra.Length;
            IntensityUnit = new Unit(first.IntensityUnit.ToAsciiString());
            Sample = first.Sample;
            ExposureSettings = first.ExposureSettings;
            AppliedProcessing = first.AppliedProcessing;
            Averaging = first.Averaging;
            LoadLevel = first.LoadLevel;
            float exposure = 0, temperature = 0, dark = 0, noise = 0;
            foreach (Spectrum sp in sourceSpectra)
            {
                if (sp.IntensityUnit != IntensityUnit)
                    IntensityUnit = new Unit();
                if (sp.Sample != Sample)
                    Sample = "";
                if (sp.ExposureSettings != ExposureSettings)
                    ExposureSettings = 0;
                if (sp.AppliedProcessing != AppliedProcessing)
                    AppliedProcessing = 0;
                Averaging = Math.Min(Averaging, sp.Averaging);
                LoadLevel = Math.Max(LoadLevel, sp.LoadLevel);
                exposure += sp.ExposureTime / n;
                temperature += sp.SensorTemperature / n;
                dark += sp.DarkAvg / n;
                noise += sp.NoiseLevel / n;
            }
            ExposureTime = exposure;
            SensorTemperature = temperature;
            DarkAvg = dark;
            NoiseLevel = noise;
        }

        /// <summary>
        /// Sample standard deviation (n-1) from the sum and the sum of squares of count values;
        /// 0 for fewer than two values.
        /// </summary>
        public static double CalcStdDev(double sum, double sumOfSquares, int count)
        {
            if (count < 2)
                return 0;
            double variance = (sumOfSquares - sum * sum / count) / (count - 1);
            return variance > 0 ? Math.Sqrt(variance) : 0;
        }

        /// <summary>
        /// Returns a copy with its own Values and IntensityUnit that shares the Wavelengths instance.
        /// </summary>
        public object Clone()
        {
            Spectrum sp = (Spectrum)MemberwiseClone();
            sp.Values = (double[])Values.Clone();
            sp.IntensityUnit = new Unit(IntensityUnit.ToAsciiString());
            sp.peaks = sp.FindPeaks();
            return sp;
        }
    }
}
