using System.Globalization;

namespace AuxClasses
{
    public static class NumberConversion
    {
        /// <summary>
        /// Formats a value with the given number of significant digits, without exponent for
        /// everyday magnitudes and without trailing zeros.
        /// </summary>
        public static string FloatToString(float value, int significantDigits)
        {
            if (value == 0 || float.IsNaN(value) || float.IsInfinity(value)) return value.ToString(CultureInfo.CurrentCulture);
            double magnitude = Math.Floor(Math.Log10(Math.Abs(value)));
            if (magnitude < -4 || magnitude >= significantDigits) return value.ToString("G" + significantDigits, CultureInfo.CurrentCulture);
            int decimals = Math.Max(0, significantDigits - 1 - (int)magnitude);
            return Math.Round(value, decimals).ToString("0." + new string('#', decimals), CultureInfo.CurrentCulture);
        }
    }
}
