/*
 * Holds one device setting as display text plus its raw 32-bit word, and converts between the two
 * according to Type. Values read from the device come in through SetValueFromFourByte and limits
 * through SetMinMaxDefFromFourBytes, and neither marks the item changed. User edits go through
 * SetValue, which parses and range-checks the text and sets HasChanged only when the stored value
 * really differs. The min and max fields hold raw words that are reinterpreted per type during
 * checks, so Type must be set before values or limits are converted.
 */
using System;

namespace DeviceClasses
{
    public class GalsafenLinkSettingsItem
    {
        public string Value { get; internal set; } // Must call SetValue to set this
        public int Type { get; set; }
        public string Name { get; set; }
        public string Unit { get; set; }




        // When Type==string, values are all converted to string.
        public string Minimum { get; protected set; }
        public string Maximum { get; protected set; }
        public string Default { get; protected set; }
        public bool IsReadOnly { get; set; }
        public bool HasChanged { get; set; }

        // the defaults are smallest/biggest possible values, meaning there are no limitations
        public int ValueAsFourBytes = Int32.MinValue;
        int min = Int32.MinValue;
        int max = Int32.MaxValue;

        /* Sets the value, returns false on failure
         * Even though we know Value, SetValue sets value as four-byte value and then calls
         * setValueFromFourByte to avoid duplicate source code.
         */
        public bool SetValue(string newValue)
        {
            // String items skip parsing and limits entirely: any text is accepted, and only a
            // different text sets HasChanged.
            if (Type == (int)SettingsDataType.String)
            {
                if (Value != newValue)
                {
                    Value = newValue;
                    HasChanged = true;
                }
                return true;
            }
            // On a failed parse or range check nothing is stored and false is returned, so Value,
            // ValueAsFourBytes and HasChanged keep their old state.
            if (!TryConvertToFourBytesAndCheckLimits(newValue, out int bytes)) { return false; }


            // Comparing raw words means an edit that parses to the current value, such as "07"
            // against 7 for Int32, leaves HasChanged false; when it does differ, Value is
            // re-rendered from the word, so "07" is stored as "7".
            if (bytes != ValueAsFourBytes)
            {
                Value = ConvertFourByteToString(bytes);
                ValueAsFourBytes = bytes;
                HasChanged = true;
            }
            return true;
        }

        /// <summary>
        /// Used for values read back from the device; it leaves HasChanged as it is, and the
        /// reading code in GalsafenLinkDeviceSettings clears that flag itself.
        /// </summary>
        public void SetValueFromFourByte(int Val)
        {
            Value = ConvertFourByteToString(Val);
            ValueAsFourBytes = Val;
        }

        /// <summary>
        /// Min 1 with Max 0 is the marker for unknown limits: the range checks only apply when max
        /// exceeds min, so such an item is not range-checked, and for Int32 the converted "1" and
        /// "0" are shown as blank limits.
        /// </summary>
        public void SetMinMaxDefFromFourBytes(int Min, int Max, int Def)
        {
            min = Min;
            max = Max;

            Minimum = ConvertFourByteToString(Min);
            Maximum = ConvertFourByteToString(Max);
            Default = ConvertFourByteToString(Def);
            if (Minimum == "1" && Maximum == "0") { Minimum = ""; Maximum = ""; }
        }

        private string ConvertFourByteToString(int fb)
        {
            switch ((SettingsDataType)Type)
            {
                case SettingsDataType.Int32: return fb.ToString();
                case SettingsDataType.UInt32: return ((UInt32)fb).ToString();
                case SettingsDataType.Float: return BitConverter.ToSingle(BitConverter.GetBytes(fb), 0).ToString();
                case SettingsDataType.Version:
                    byte[] versionBytes = BitConverter.GetBytes(fb);
                    return versionBytes[3] + "." + versionBytes[2] + "." + versionBytes[1] + "." + versionBytes[0];
                case SettingsDataType.String: return "???"; // shouldnt happen
                case SettingsDataType.Boolean: return (fb != 0) ? "true" : "false";
                case SettingsDataType.Hex: return ((UInt32)fb).ToString("X8");
                case SettingsDataType.Date: return ((UInt32)fb).ToString("");
                default: return "DataType " + Type + " not implemented yet";
            }
        }

        public object GetValueAsObject()
        {
            switch ((SettingsDataType)Type)
            {
                case SettingsDataType.Int32: return ValueAsFourBytes;

                case SettingsDataType.UInt32: return (UInt32)ValueAsFourBytes;

                case SettingsDataType.Float: return BitConverter.ToSingle(BitConverter.GetBytes(ValueAsFourBytes), 0);

                case SettingsDataType.Version:
                    byte[] versionBytes = BitConverter.GetBytes(ValueAsFourBytes);
                    return versionBytes[3] + "." + versionBytes[2] + "." + versionBytes[1] + "." + versionBytes[0];

                case SettingsDataType.String: return Value;

                case SettingsDataType.Boolean: return (ValueAsFourBytes != 0);

                case SettingsDataType.Hex: return (UInt32)ValueAsFourBytes;

                case SettingsDataType.Date: return Value;
                default: return "DataType " + Type + " not implemented yet";
            }
        }

        /// <summary>
        /// Parses text into the raw word for the current Type and returns false on a parse failure
        /// or a limit violation; fb is assigned on every path, even when false is returned.
        /// </summary>
        private bool TryConvertToFourBytesAndCheckLimits(string str, out int fb)
        {
            bool success;
            switch ((SettingsDataType)Type)
            {
                case SettingsDataType.Int32:
                    success = Int32.TryParse(str, out fb);
                    // Example: with min 0 and max 100, "150" parses but fails the check; with the
                    // unknown-limits marker (min 1, max 0) the same text is accepted.
                    if (max > min) if (fb < min || fb > max) success = false;
                    return success;

                case SettingsDataType.UInt32:
                    success = UInt32.TryParse(str, out UInt32 uintValue);
                    // Limits are compared as unsigned, so a max word of -1 means 4294967295, and
                    // min 0 with max -1 covers the full UInt32 range.
                    if (unchecked((uint)max) > unchecked((uint)min))
                        if (uintValue < unchecked((uint)min) || uintValue > unchecked((uint)max)) success = false;
                    fb = unchecked((int)uintValue);
                    return success;

                case SettingsDataType.Float:
                    float floatValue = 0;
                    // A comma is turned into a dot and parsing uses the invariant culture, so
                    // "1,5" and "1.5" both give 1.5 whatever the system locale is.
                    str = str.Replace(',', '.');
                    success = Single.TryParse(str,
                      System.Globalization.NumberStyles.Float,
                      System.Globalization.NumberFormatInfo.InvariantInfo, out floatValue);
                    var fmin = BitConverter.ToSingle(BitConverter.GetBytes(min), 0);
                    var fmax = BitConverter.ToSingle(BitConverter.GetBytes(max), 0);
                    if (fmax > fmin) if (floatValue < fmin || floatValue > fmax) success = false;
                    fb = BitConverter.ToInt32(BitConverter.GetBytes(floatValue), 0);
                    return success;

                case SettingsDataType.Boolean:
                    // Only the words true and false are accepted, case-insensitive and trimmed;
                    // false needs min <= 0 and true needs max >= 1, so limits of 1..1 allow only
                    // true.
                    str = str.Trim().ToLower();
                    if (str == "false" && min <= 0) { fb = 0; return true; }
                    if (str == "true" && max >= 1) { fb = 1; return true; }
                    fb = 0;
                    return false;

                case SettingsDataType.Hex:
                    success = Int32.TryParse(str, System.Globalization.NumberStyles.HexNumber, null, out fb);
                    // As for UInt32, limits apply only when max > min, compared unsigned.
                    if (unchecked((uint)max) > unchecked((uint)min))
                        if (unchecked((uint)fb) < unchecked((uint)min) || unchecked((uint)fb) > unchecked((uint)max)) success = false;
                    return success;

                case SettingsDataType.String:
                    success = UInt32.TryParse(str, out UInt32 uintstr);
                    fb = unchecked((int)uintstr);
                    return success;

                case SettingsDataType.Version:
                    // Each present component is shifted into its own byte with the major version
                    // highest, so "4.0.5" becomes 0x04000500; a missing Build or Revision reports
                    // -1 and is skipped, which leaves that byte at zero.
                    if (Version.TryParse(str, out Version version))
                    {
                        fb = (version.Major << 24);
                        if (version.Minor >= 0) fb = fb + (version.Minor << 16);
                        if (version.Build >= 0) fb = fb + (version.Build << 8);
                        if (version.Revision >= 0) fb = fb + (version.Revision);
                        return true;
                    }
                    fb = 0;
                    return false;

                default: fb = 0; return false;
            }
        }
    }
}
