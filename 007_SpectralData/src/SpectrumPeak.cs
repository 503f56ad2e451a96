using System;

namespace SpectralData
{
    /// <summary>
    /// A peak found in the values of a spectrum by Spectrum.CalculateSpectrumValues.
    /// </summary>
    public class SpectrumPeak
    {
        private readonly double[] values;
        private readonly double baseline;

        internal SpectrumPeak(double[] values, double positionIndex, double height, double baseline)
        {
            this.values = values;
            this.baseline = baseline;
            PositionIndex = positionIndex;
            Height = height;
        }

        /// <summary>
        /// Fractional pixel index of the peak maximum.
        /// </summary>
        public double PositionIndex { get; }

        /// <summary>
        /// Value at the peak maximum.
        /// </summary>
        public double Height { get; }

        /// <summary>
        /// Full width at half maximum (above the spectrum's minimum) in axis units. Returns 0 if
        /// the peak does not fall to half its height on both sides.
        /// </summary>
        public double GetWidth(Wavelengths wavelengths)
        {
            double half = baseline + (Height - baseline) / 2;
            int top = (int)Math.Round(PositionIndex);
            int left = top, right = top;
            while (left > 0 && values[left] > half)
                left--;
            while (right < values.Length - 1 && values[right] > half)
                right++;
            if (values[left] > half || values[right] > half)
                return 0;
            // linear interpolation of the crossings between the neighbouring pixels
            double leftIndex = left + (half - values[left]) / (values[left + 1] - values[left]);
            double rightIndex = right - (half - values[right]) / (values[right - 1] - values[right]);
            return Math.Abs(wavelengths.GetLambda(rightIndex) - wavelengths.GetLambda(leftIndex));
        }
    }
}
