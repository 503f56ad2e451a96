/*
 * Defines an abstract settings collection whose items are reached by position or by key, plus
 * SettingsItem, which holds one device setting both as display text and as a raw 32-bit word. The
 * item's Type, cast to SettingsDataType, decides how that raw word is read: signed or unsigned
 * integer, float bits, four version bytes, boolean, hex or date. SetMinMaxDefFromFourBytes has to
 * run before SetValue, because SetValue checks input against the stored raw limits; while those
 * are still zero, no range is enforced for the numeric types. SetValue marks an item changed only
 * when its word or text really differs, while SetValueFromFourByte loads a value without marking
 * it.
 */
using System.Text;

namespace DeviceClasses
{
    /// <summary>
    /// Holds only abstract members: an implementation supplies the items by index or by key, their
    /// count in Length, and the Read, Write, WriteDefaults and UpdateValues operations, of which
    /// only Write returns a success flag.
    /// </summary>
    public abstract class DeviceSettings
    {
        public abstract bool CanReadMinMaxDef { get; }
        public abstract void Read();
        public abstract bool Write();
        public abstract void WriteDefaults();
        public abstract void UpdateValues();
        public abstract SettingsItem this[int index] { get; }
        public abstract SettingsItem this[string key] { get; }
        public abstract int Length { get; }
    }

    public class SettingsItem
    {
        /// <summary>
        /// Within this class, every non-string Value is produced by ConvertFourByteToString from
        /// the same word that is stored in ValueAsFourBytes, so the two stay in step unless the
        /// public field is assigned directly.
        /// </summary>
        public string Value { get; internal set; }

        /// <summary>
        /// Raw 32-bit word in the item's encoding; for Float it holds the IEEE bit pattern, not a
        /// rounded integer.
        /// </summary>
        public int ValueAsFourBytes;
        public int Type { get; set; }
        public string Name { get; set; }
        public string Unit { get; set; }
        public string Minimum { get; protected set; }
        public string Maximum { get; protected set; }
        public string Default { get; protected set; }
        public bool IsReadOnly { get; set; }
        public bool HasChanged { get; set; } // outside of a write process, may be used to test if value has changed since last write

        /// <summary>
        /// Returns false and leaves Value, ValueAsFourBytes and HasChanged untouched when the text
        /// cannot be parsed or falls outside the limits; a valid value that equals the current one
        /// returns true without setting HasChanged.
        /// </summary>
        public bool SetValue(string newValue)
        {
            // String items skip parsing and limit checks entirely, so any text, null included, is
            // accepted.
            if (Type == (int)SettingsDataType.String)
            {
                if (Value != newValue)
                {
                    Value = newValue;
                    HasChanged = true;
                }
                return true;
            }
            // The text is re-rendered from the parsed word, so "007" for an Int32 is stored as
            // "7", and for a Float "1,5" is stored in the current culture's format.
            if (TryConvertToFourBytesAndCheckLimits(newValue, out int fb))
            {
                if (fb != ValueAsFourBytes)
                {
                    Value = ConvertFourByteToString(fb);
                    ValueAsFourBytes = fb;
                    HasChanged = true;
                }
                return true;
            }
            else return false;
        }

        /// <summary>
        /// Neither the limits are checked nor HasChanged is set here, so a value read back from the
        /// device does not count as a pending change.
        /// </summary>
        public void SetValueFromFourByte(int Val)
        {
            Value = ConvertFourByteToString(Val);
            ValueAsFourBytes = Val;
        }

        /// <summary>
        /// Raw limit words kept for TryConvertToFourBytesAndCheckLimits; they stay 0 until
        /// SetMinMaxDefFromFourBytes is called.
        /// </summary>
        int min, max, def;
        public void SetMinMaxDefFromFourBytes(int Min, int Max, int Def)
        {
            min = Min;
            max = Max;
            def = Def;
            Minimum = ConvertFourByteToString(Min);
            Maximum = ConvertFourByteToString(Max);
            Default = ConvertFourByteToString(Def);
            // A minimum of 1 above a maximum of 0 (for example Int32 limits 1 and 0) is treated as
            // "no range" and shown as empty strings; the raw words are still kept and, since max
            // is not above min, no range check runs.
            if (Minimum == "1" && Maximum == "0")
            {
                Minimum = "";
                Maximum = "";
            }
        }

        private string ConvertFourByteToString(int fb)
        {
            switch ((SettingsDataType)Type)
            {
                case SettingsDataType.Int32: return fb.ToString();
                case SettingsDataType.UInt32: return ((uint)fb).ToString();
                // The bits are reinterpreted rather than converted: a word of 0x3F800000 gives the
                // float 1 and the text "1".
                case SettingsDataType.Float: float f = System.BitConverter.ToSingle(System.BitConverter.GetBytes(fb), 0); return f.ToString();
                case SettingsDataType.Version: byte[] v = System.BitConverter.GetBytes(fb); return v[3].ToString() + "." + v[2].ToString() + "." + v[1].ToString() + "." + v[0].ToString();
                case SettingsDataType.String: return "???";
                case SettingsDataType.Boolean: return fb == 0 ? "false" : "true";
                // Always eight uppercase digits: 255 gives "000000FF".
                case SettingsDataType.Hex: return ((uint)fb).ToString("X8");
                case SettingsDataType.Date: return ((uint)fb).ToString();
                default: return "DataType " + Type.ToString() + " not implemented yet";
            }
        }

        /// <summary>
        /// Returns a boxed value of the type's natural kind (int, uint, float, bool), except that
        /// Version gives its dotted text and Date returns the stored string Value.
        /// </summary>
        public object GetValueAsObject()
        {
            switch ((SettingsDataType)Type)
            {
                case SettingsDataType.Int32: return (ValueAsFourBytes);
                case SettingsDataType.UInt32: return ((uint)ValueAsFourBytes);
                case SettingsDataType.Float: return System.BitConverter.ToSingle(System.BitConverter.GetBytes(ValueAsFourBytes), 0);
                case SettingsDataType.Version: { byte[] v = System.BitConverter.GetBytes(ValueAsFourBytes); return v[3].ToString() + "." + v[2].ToString() + "." + v[1].ToString() + "." + v[0].ToString(); }
                case SettingsDataType.String: return Value;
                case SettingsDataType.Boolean: return ValueAsFourBytes != 0;
                case SettingsDataType.Hex: return (uint)ValueAsFourBytes;
                case SettingsDataType.Date: return Value;
                default: return "DataType " + Type.ToString() + " not implemented yet";
            }
        }

        /// <summary>
        /// On success fb holds the word to store; when only the limit check fails, the method
        /// returns false but fb still holds the parsed word.
        /// </summary>
        private bool TryConvertToFourBytesAndCheckLimits(string str, out int fb)
        {
            bool ret;
            switch ((SettingsDataType)Type)
            {
                case SettingsDataType.Int32: // 32 bit integer
                    ret = int.TryParse(str, out fb);
                    // The range applies only when max is greater than min: with limits 0 and 100,
                    // "150" fails, while with both limits 0 any int passes.
                    if (max > min)
                        if (fb < min || fb > max)
                            ret = false;
                    return ret;

                case SettingsDataType.UInt32: // 32 bit unsigned integer
                    ret = uint.TryParse(str, out uint fbu);
                    // The limits are compared as unsigned, so a raw max of -1 means 4294967295
                    // here.
                    if ((uint)max > (uint)min)
                        if (fbu < (uint)min || fbu > (uint)max)
                            ret = false;
                    fb = (int)fbu;
                    return ret;

                case SettingsDataType.Float: // 4 byte float
                    float fl = 0;
                    // A decimal comma becomes a point before the invariant parse, so "1,5" and
                    // "1.5" both give 1.5; text that already uses a comma as thousands separator
                    // is changed too.
                    str = str.Replace(',', '.');
                    ret = float.TryParse(str, System.Globalization.NumberStyles.Float, System.Globalization.NumberFormatInfo.InvariantInfo, out fl);
                    // The limit words carry float bit patterns, so they are reinterpreted the same
                    // way as the value.
                    float fMin = System.BitConverter.ToSingle(System.BitConverter.GetBytes(min), 0);
                    float fMax = System.BitConverter.ToSingle(System.BitConverter.GetBytes(max), 0);
                    if (fMax > fMin)
                        if (fl < fMin || fl > fMax)
                            ret = false;
                    fb = System.BitConverter.ToInt32(System.BitConverter.GetBytes(fl), 0);
                    return ret;

                case SettingsDataType.Boolean:
                    // Only "true" and "false" are accepted, case-insensitively; "false" also needs
                    // min to be 0 and "true" needs max of at least 1, so limits 0 and 0 allow only
                    // false.
                    str = str.Trim().ToLower();
                    if (str == "false" && min == 0) { fb = 0; return true; }
                    if (str == "true" && max >= 1) { fb = 1; return true; }
                    fb = 0;
                    return false;

                case SettingsDataType.Hex:  // 32 bit hex
                    // HexNumber parsing takes no "0x" prefix; "FFFFFFFF" gives -1, which the
                    // unsigned comparison below treats as 4294967295.
                    ret = int.TryParse(str, System.Globalization.NumberStyles.HexNumber, null, out fb);
                    // Hex limits are compared unsigned, as for UInt32, and only when max > min.
                    if ((uint)max > (uint)min)
                        if ((uint)fb < (uint)min || (uint)fb > (uint)max)
                            ret = false;
                    return ret;

                case SettingsDataType.String:
                    fb = 0;
                    ret = uint.TryParse(str, out uint fbi);
                    fb = (int)fbi;
                    return ret;

                // Date text is never accepted, so a Date item can only change through
                // SetValueFromFourByte.
                case SettingsDataType.Date:
                    fb = 0;
                    return false;

                default:
                    fb = 0;
                    return false;
            }
        }
    }
}
