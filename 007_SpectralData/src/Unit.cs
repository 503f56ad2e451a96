using System;
using System.Text.RegularExpressions;

namespace SpectralData
{
    /// <summary>
    /// A physical unit of intensities or of a wavelength axis. Units are compared by value, so
    /// new Unit("nm") == Unit.nm. An empty unit means "unknown".
    /// </summary>
    public class Unit
    {
        // Canonical file forms of the axis units. Every alias is mapped onto one of these by
        // SetFromString, so that equality can compare the text.
        private const string nmText = "nm";
        private const string umText = "um";
        private const string cm_1Text = "1/cm";
        private const string ramanShiftText = "Raman 1/cm";
        private const string eVText = "eV";
        private const string THzText = "THz";
        private const string pixelsText = "pixel";

        private string text = "";

        /// <summary>
        /// Creates an empty (unknown) unit.
        /// </summary>
        public Unit()
        {
        }

        /// <summary>
        /// Creates a unit from its file or display form, e.g. "nm", "µm", "counts/ms".
        /// </summary>
        public Unit(string unit)
        {
            SetFromString(unit);
        }

        // The statics return new instances, since a Unit can be changed through SetFromString.
        public static Unit nm { get { return new Unit(nmText); } }
        public static Unit um { get { return new Unit(umText); } }
        public static Unit cm_1 { get { return new Unit(cm_1Text); } }
        public static Unit RamanShift { get { return new Unit(ramanShiftText); } }
        public static Unit eV { get { return new Unit(eVText); } }
        public static Unit THz { get { return new Unit(THzText); } }
        public static Unit Pixels { get { return new Unit(pixelsText); } }

        /// <summary>
        /// True if the unit is unknown.
        /// </summary>
        public bool IsEmpty
        {
            get
            {
                return text == "";
            }
        }

        /// <summary>
        /// Sets the unit from its file or display form. The usual spellings of the axis units
        /// ("µm", "cm-1", "Raman shift", "pixels" ...) are accepted.
        /// </summary>
        public void SetFromString(string unit)
        {
            string s = (unit ?? "").Trim();
            switch (s.ToLowerInvariant())
            {
                case "nm":
                    text = nmText;
                    break;
                case "um":
                case "µm":
                case "μm":
                    text = umText;
                    break;
                case "1/cm":
                case "cm-1":
                case "cm^-1":
                case "cm⁻¹":
                    text = cm_1Text;
                    break;
                case "raman 1/cm":
                case "raman shift":
                case "raman":
                    text = ramanShiftText;
                    break;
                case "ev":
                    text = eVText;
                    break;
                case "thz":
                    text = THzText;
                    break;
                case "pixel":
                case "pixels":
                case "px":
                    text = pixelsText;
                    break;
                default:
                    text = s;
                    break;
            }
        }

        /// <summary>
        /// The form written to files, which SetFromString reads back.
        /// </summary>
        public string ToAsciiString()
        {
            return text;
        }

        /// <summary>
        /// The display form: "µm" instead of "um", "·" for products; a Raman shift shows as "1/cm".
        /// </summary>
        public override string ToString()
        {
            if (text == ramanShiftText)
                return cm_1Text;
            return Regex.Replace(text, @"\bum\b", "µm").Replace("*", "·");
        }

        /// <summary>
        /// The unit of this quantity divided by the given one, e.g. counts/nm for a derivative.
        /// If either unit is unknown, so is the result.
        /// </summary>
        public Unit DivideBy(Unit divisor)
        {
            if (IsEmpty || divisor == null || divisor.IsEmpty)
                return new Unit();
            string d = divisor.Symbol;
            // dividing by 1/cm multiplies by cm
            if (d.StartsWith("1/"))
                return Multiply(this, new Unit(d.Substring(2)));
            if (text.EndsWith("*" + d))
                return new Unit(text.Substring(0, text.Length - d.Length - 1));
            return new Unit(text + "/" + (d.Contains("/") || d.Contains("*") ? "(" + d + ")" : d));
        }

        /// <summary>
        /// The unit of a product, e.g. of an integral over the wavelength axis: (W/m²/nm)*nm gives
        /// W/m². If either unit is unknown, so is the result.
        /// </summary>
        internal static Unit Multiply(Unit a, Unit b)
        {
            if (a == null || b == null || a.IsEmpty || b.IsEmpty)
                return new Unit();
            string m = b.Symbol;
            if (m.StartsWith("1/"))
                return a.DivideBy(new Unit(m.Substring(2)));
            if (a.text.EndsWith("/" + m))
                return new Unit(a.text.Substring(0, a.text.Length - m.Length - 1));
            return new Unit(a.text + "*" + m);
        }

        /// <summary>
        /// The text used when the unit is part of a compound unit; a Raman shift counts as 1/cm.
        /// </summary>
        private string Symbol
        {
            get
            {
                return text == ramanShiftText ? cm_1Text : text;
            }
        }

        public static bool operator ==(Unit a, Unit b)
        {
            if (ReferenceEquals(a, b))
                return true;
            if (a is null || b is null)
                return false;
            return a.text == b.text;
        }

        public static bool operator !=(Unit a, Unit b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            return obj is Unit u && u.text == text;
        }

        public override int GetHashCode()
        {
            return text.GetHashCode();
        }
    }
}
