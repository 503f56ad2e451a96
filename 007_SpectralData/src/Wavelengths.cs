using System;

using AuxClasses;

namespace SpectralData
{
    /// <summary>
    /// The wavelength axis of a set of spectra. One instance is shared by all spectra of a set,
    /// and callers compare axes by reference, so == and Equals are not overridden.
    /// </summary>
    public class Wavelengths : ICloneable
    {
        /// <summary>
        /// Excitation wavelength in nm, needed for conversions from and to Raman shift.
        /// </summary>
        public static double RamanLaserWavelength = 0;

        // h*c in eV*nm and c in nm*THz
        private const double hc_eVnm = 1239.841984;
        private const double c_nmTHz = 299792.458;

        private double[] lambdas;
        private double[] pixelWidths;

        public Wavelengths(int length)
        {
            lambdas = new double[length];
            pixelWidths = new double[length];
            Unit = Unit.nm;
        }

        /// <summary>
        /// The axis values, one per pixel, ascending or descending.
        /// </summary>
        public double[] Lambdas
        {
            get
            {
                return lambdas;
            }
        }

        public int Length
        {
            get
            {
                return lambdas.Length;
            }
        }

        public Unit Unit { get; set; }

        /// <summary>
        /// Computed from the first and last value, so it is valid before CalculateWavelengthValues.
        /// </summary>
        public bool IsAscending
        {
            get
            {
                return lambdas.Length < 2 || lambdas[lambdas.Length - 1] >= lambdas[0];
            }
        }

        /// <summary>
        /// Smallest axis value, set by CalculateWavelengthValues.
        /// </summary>
        public double Minimum { get; private set; }

        /// <summary>
        /// Largest axis value, set by CalculateWavelengthValues.
        /// </summary>
        public double Maximum { get; private set; }

        /// <summary>
        /// Start of the selected range in axis units, -1 if no range is selected.
        /// </summary>
        public double SelectedRangeStart { get; set; } = -1;

        /// <summary>
        /// End of the selected range in axis units, -1 if no range is selected.
        /// </summary>
        public double SelectedRangeEnd { get; set; } = -1;

        /// <summary>
        /// Axis step at each pixel, half the distance between its neighbours (one-sided at the
        /// ends). It is negative on a descending axis, so that a difference quotient keeps its
        /// sign. Set by CalculateWavelengthValues.
        /// </summary>
        public double[] PixelWidths
        {
            get
            {
                return pixelWidths;
            }
        }

        /// <summary>
        /// Absolute axis step averaged over all pixels. Set by CalculateWavelengthValues.
        /// </summary>
        public double AveragePixelWidth { get; private set; }

        /// <summary>
        /// Updates Minimum, Maximum, PixelWidths and AveragePixelWidth from Lambdas.
        /// </summary>
        public void CalculateWavelengthValues()
        {
            int n = lambdas.Length;
            double min = double.PositiveInfinity, max = double.NegativeInfinity;
            foreach (double l in lambdas)
            {
                if (l < min)
                    min = l;
                if (l > max)
                    max = l;
            }
            Minimum = min;
            Maximum = max;
            pixelWidths = new double[n];
            for (int i = 0; i < n && n > 1; i++)
            {
                int lo = Math.Max(i - 1, 0), hi = Math.Min(i + 1, n - 1);
                pixelWidths[i] = (lambdas[hi] - lambdas[lo]) / (hi - lo);
            }
            AveragePixelWidth = n > 1 ? Math.Abs(lambdas[n - 1] - lambdas[0]) / (n - 1) : 0;
        }

        /// <summary>
        /// Axis value at a fractional pixel index, linearly interpolated; outside the axis the
        /// first or last step is extended.
        /// </summary>
        public double GetLambda(double index)
        {
            int n = lambdas.Length;
            if (n == 0)
                return double.NaN;
            if (n == 1)
                return lambdas[0];
            int i = (int)Math.Floor(index);
            if (i < 0)
                i = 0;
            if (i > n - 2)
                i = n - 2;
            return lambdas[i] + (index - i) * (lambdas[i + 1] - lambdas[i]);
        }

        /// <summary>
        /// Axis caption with the unit, e.g. "Wavelength [nm]".
        /// </summary>
        public string GetLongUnitString()
        {
            if (Unit == null || Unit.IsEmpty)
                return "Wavelength";
            if (Unit == Unit.nm || Unit == Unit.um)
                return "Wavelength [" + Unit + "]";
            if (Unit == Unit.cm_1)
                return "Wavenumber [" + Unit + "]";
            if (Unit == Unit.RamanShift)
                return "Raman shift [" + Unit + "]";
            if (Unit == Unit.eV)
                return "Photon energy [" + Unit + "]";
            if (Unit == Unit.THz)
                return "Frequency [" + Unit + "]";
            if (Unit == Unit.Pixels)
                return "Pixel";
            return "[" + Unit + "]";
        }

        /// <summary>
        /// Converts the axis values and the selected range in place to another axis unit.
        /// </summary>
        public void ConvertTo(Unit unit)
        {
            if (unit == Unit)
                return;
            // The selected range is kept at the same pixels.
            double[] indices = new double[lambdas.Length];
            for (int i = 0; i < indices.Length; i++)
                indices[i] = i;
            double startIndex = -1, endIndex = -1;
            if (SelectedRangeStart >= 0 && lambdas.Length > 1)
            {
                startIndex = Interpolation.InterpolateSinglePoint(lambdas, indices, SelectedRangeStart);
                endIndex = Interpolation.InterpolateSinglePoint(lambdas, indices, SelectedRangeEnd);
            }

            double[] converted = new double[lambdas.Length];
            for (int i = 0; i < lambdas.Length; i++)
                converted[i] = unit == Unit.Pixels ? i : FromNm(ToNm(lambdas[i], Unit), unit);
            lambdas = converted;
            Unit = new Unit(unit.ToAsciiString());

            if (startIndex >= 0)
            {
                // a range that ends up below zero counts as none
                double a = GetLambda(startIndex), b = GetLambda(endIndex);
                SelectedRangeStart = Math.Min(a, b) >= 0 ? Math.Min(a, b) : -1;
                SelectedRangeEnd = Math.Min(a, b) >= 0 ? Math.Max(a, b) : -1;
            }
            CalculateWavelengthValues();
        }

        private static double ToNm(double x, Unit unit)
        {
            if (unit == Unit.nm)
                return x;
            if (unit == Unit.um)
                return x * 1000.0;
            if (unit == Unit.cm_1)
                return 1e7 / x;
            if (unit == Unit.RamanShift)
                return 1e7 / (1e7 / GetRamanLaserWavelength() - x);
            if (unit == Unit.eV)
                return hc_eVnm / x;
            if (unit == Unit.THz)
                return c_nmTHz / x;
            throw new InvalidOperationException("Cannot convert wavelengths from unit '" + unit + "'.");
        }

        private static double FromNm(double x, Unit unit)
        {
            if (unit == Unit.nm)
                return x;
            if (unit == Unit.um)
                return x * 0.001;
            if (unit == Unit.cm_1)
                return 1e7 / x;
            if (unit == Unit.RamanShift)
                return 1e7 / GetRamanLaserWavelength() - 1e7 / x;
            if (unit == Unit.eV)
                return hc_eVnm / x;
            if (unit == Unit.THz)
                return c_nmTHz / x;
            throw new InvalidOperationException("Cannot convert wavelengths to unit '" + unit + "'.");
        }

        private static double GetRamanLaserWavelength()
        {
            if (!(RamanLaserWavelength > 0))
                throw new InvalidOperationException("The Raman laser wavelength is not set.");
            return RamanLaserWavelength;
        }

        /// <summary>
        /// Returns a copy with its own Lambdas and Unit.
        /// </summary>
        public object Clone()
        {
            Wavelengths w = (Wavelengths)MemberwiseClone();
            w.lambdas = (double[])lambdas.Clone();
            w.pixelWidths = (double[])pixelWidths.Clone();
            w.Unit = Unit == null ? null : new Unit(Unit.ToAsciiString());
            return w;
        }
    }
}
