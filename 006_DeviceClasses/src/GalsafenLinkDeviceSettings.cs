using System;
using System.IO.Ports;

namespace DeviceClasses
{

    /// <summary>
    /// Holds one typed settings table of a device (parameters, properties, measured values, etc.)
    /// and talks to it through commands built as type * 0x1000 OR action OR item index.
    /// </summary>
    public class GalsafenLinkDeviceSettings
    {
        GalsafenLinkSettingsItem[] items = null; // this will be an array of setting items
        IGalsafenLinkProtocol device;
        DeviceSettingsType type;
        int commandType;

        /* Reads the set of settings from the device.
         * Because writing is done one item at a time, a more elegant way would
         * have been to store one settings item for each item in the device.
         * However, so far almost all operations are reading operations, therefore,
         * we aim math reading performance.
         * In order to access the actual items, you use the indexer, i.e. 
         * structure[index].Value = "42";
         * Once all modification are performed, use Write().
         * For performance reasons, the size is assumed to not change after instantiation.
         */
        public GalsafenLinkDeviceSettings(IGalsafenLinkProtocol Device, DeviceSettingsType Type)
        {
            device = Device;
            type = Type;
            // The settings type selects the 0x1000 block of the command word; for example type 2
            // gives 0x2000, and item 5 of its SetValue action is 0x2000 | SetValue | 5.
            commandType = (int)type * 0x1000;
            if (type == DeviceSettingsType.MeasuredValues)
                canReadMinMaxDef = false; // Measured values do not have minimum, etc.
            // Exact type match, so a subclass of QseriesSpectrometer skips these version checks
            // and keeps every capability enabled.
            if (Device.GetType() == typeof(QseriesSpectrometer))
            {
                // This cast assumes QseriesSpectrometer derives from GalsafenLinkSpectrometer;
                // otherwise it throws here.
                Version GalsafenLinkVersion = ((GalsafenLinkSpectrometer)Device).SoftwareVersion;
                if (GalsafenLinkVersion < new Version(4, 0, 0, 0))
                {
                    if (type != DeviceSettingsType.Parameters)
                        canReadMinMaxDef = false; // Before DLL 4.0, minimum, etc. were unsupported for everything but parameters
                    canDoDeviceReset = false; // Device reset unsupported before DLL 4.0
                }

                if (GalsafenLinkVersion < new Version(4, 0, 5, 0))
                    canReadAllAtOnce = false; // ReadAll unsupported before DLL 4.0.5
            }


        }

        // Indexer
        public GalsafenLinkSettingsItem this[int index] { get { return items[index]; } }

        // Another indexer, based on the names of the settings
        public GalsafenLinkSettingsItem this[string key]
        {
            // Linear search on each lookup, returning the first item with that name, or null if
            // none matches or before Read() has filled the array.
            get
            {
                foreach (GalsafenLinkSettingsItem item in items)
                    if (item.Name == key) return item;
                return null;
            }
        }


        // Length
        public int Length { get { return items.Length; } }

        // Can read min/max/default:
        bool canReadMinMaxDef = true;
        public bool CanReadMinMaxDef { get { return canReadMinMaxDef; } }

        // Device Reset is possible
        bool canDoDeviceReset = true;

        // Can do read-all-at-once
        bool canReadAllAtOnce = true;

        /// <summary>
        /// Order matters: types must be known before items exist, and UpdateValues() runs last
        /// because string items are parsed differently from four-byte items.
        /// </summary>
        public void Read()
        {
            // Read the number of items
            int itemCount = device.ReadInt(commandType | (int)GalsafenDeviceSettingsAction.GetNumSettings);



            // Create empty array of the required size
            items = new GalsafenLinkSettingsItem[itemCount];

            // Read the types, we need this information right away to create items
            int[] types = ReadAllIntegersAtOnce((int)GalsafenDeviceSettingsAction.GetDataType);

            // Read the names
            string[] names = ReadAllStringsAtOnce((int)GalsafenDeviceSettingsAction.GetName);

            // Read the units
            string[] units = ReadAllStringsAtOnce((int)GalsafenDeviceSettingsAction.GetUnit);

            // Update settings with information we have so far (name, unit, value, etc.)
            for (int i = 0; i < itemCount; i++)
            {
                // Items are rebuilt from scratch, so any pending unwritten changes are discarded
                // by Read().
                items[i] = new GalsafenLinkSettingsItem();
                items[i].Name = names[i];
                items[i].Unit = units[i];
                items[i].Type = types[i];
                if (items[i].Unit == "degreeC" || items[i].Unit == "degC")
                    items[i].Unit = "°C";
                // Hex items with no unit get "hex", so the UI shows the base even when the device
                // leaves the unit empty.
                if (items[i].Type == (int)SettingsDataType.Hex && items[i].Unit == "")
                    items[i].Unit = "hex";
                // SoftwareVersion is forced read-only even though the device may report it as
                // writable.
                if (type == DeviceSettingsType.DeviceProperties && items[i].Name == "SoftwareVersion")
                    items[i].IsReadOnly = true;
            }

            // Read the min/max/default fields
            if (canReadMinMaxDef)
            {
                // DLL 4.0 or newer. We can read min, max, def for everything apart from messured values, all at once.
                int[] minimums = ReadAllIntegersAtOnce((int)GalsafenDeviceSettingsAction.GetMinimum);
                // Each call is a separate round trip, and each throws if the reply length does not
                // match itemCount.
                int[] maximums = ReadAllIntegersAtOnce((int)GalsafenDeviceSettingsAction.GetMaximum);
                int[] defaults = ReadAllIntegersAtOnce((int)GalsafenDeviceSettingsAction.GetDefault);
                for (int i = 0; i < itemCount; i++)
                {
                    // String items keep Minimum/Maximum/Default null, because their four bytes
                    // carry no numeric limits.
                    if (items[i].Type != (int)SettingsDataType.String)
                        items[i].SetMinMaxDefFromFourBytes(minimums[i], maximums[i], defaults[i]);
                }
            }
            else
            {
                // We are running on an old DLL version, we cannot read min/max/def. 
                // Mark the limits as unknown by setting max<min
                for (int i = 0; i < itemCount; i++)
                {
                    // Min 1 and max 0 is the marker for "no limits known"; the item then blanks
                    // Minimum/Maximum, and because max is not above min the numeric range checks
                    // are skipped.
                    items[i].SetMinMaxDefFromFourBytes(1, 0, 0);
                }
            }

            // Read the values (NOT the types as we have read this before)
            UpdateValues();
        }

        /// <summary>
        /// Reads only the values from this structure but not the types.
        /// Used by Read() and Write()
        /// </summary>
        public void UpdateValues()
        {
            // Bulk path: one message returns every value in item order, with strings ASCII and
            // zero-terminated and all other types 4 bytes little-endian, after a 4-byte reply
            // code.
            if (canReadAllAtOnce)
            {
                try
                {
                    // This sends GetDefaultAll without another action bit, which the parsing here
                    // treats as the bulk value request.
                    int cmd = commandType | (int)GalsafenDeviceSettingsAction.GetDefaultAll;
                    byte[] replyBuffer = new byte[4096];
                    int bytesRead = device.SendReceiveMessage(BitConverter.GetBytes(cmd), replyBuffer);
                    int i = 4;
                    for (int it = 0; it < items.Length; it++)
                    {
                        if (items[it].Type == (int)SettingsDataType.String)
                        {
                            // Reply layout example: after the 4-byte code, "abc\0" advances i by
                            // 4, and an int advances i by 4; bytesRead must equal the final
                            // offset.
                            int zero = Array.IndexOf(replyBuffer, (byte)0, i);
                            // If no terminator is found, zero stays -1, so the GetString call
                            // throws and the catch below marks every item "?".
                            if (zero < 0) i = replyBuffer.Length;
                            items[it].Value = System.Text.Encoding.ASCII.GetString(replyBuffer, i, zero - i);
                            i = zero + 1;
                        }
                        else
                        {
                            items[it].SetValueFromFourByte(BitConverter.ToInt32(replyBuffer, i));
                            i += 4;
                        }
                        items[it].HasChanged = false;
                    }
                    // A length mismatch also lands in the catch, so a partly parsed reply never
                    // stays in place: all values become "?".
                    if (bytesRead != i) throw new Exception("Unexpected length of reply from device.");
                }

                catch (Exception)
                {
                    for (int i = 0; i < items.Length; i++)
                    {// Error: Display question marks and don't program.

                        // Only Value is set here; HasChanged is left as the parse loop set it, and
                        // any item not yet reached keeps its old flag.
                        items[i].Value = "?";
                    }
                }
            }
            else
            {
                // older DLL, 4.0-, read values one at a time:
                for (int i = 0; i < items.Length; i++)
                {
                    // Index 2 of the Qmini measured values is skipped and keeps its previous value
                    // and flags.
                    if (!(i == 2 && type == DeviceSettingsType.MeasuredValues && ((Device)device).DeviceName == "Qmini"))
                    {
                        // Qmini measured value 2 crashes on reading... this is a hack, ignore
                        try
                        {
                            if (items[i].Type == (int)SettingsDataType.String)
                                items[i].Value = device.ReadString(commandType | i);
                            else
                                items[i].SetValueFromFourByte(device.ReadInt(commandType | i));
                        }
                        catch (Exception)
                        {// Error: Display question marks and don't program.

                            items[i].Value = "?";
                        }
                        // Reset even after a failed read, so a "?" value is never written back by
                        // Write().
                        items[i].HasChanged = false; // Assume not changed after read
                    }
                }
            }
        }

        /// <summary>
        /// Reads a all values of the same subcommand in a single message, performing type checks
        /// to properly parse the result.
        /// </summary>
        /// <param name="actionCode">The actioncode in the low byte of the command. (for example, GetUnit)</param>
        /// <returns></returns>
        string[] ReadAllStringsAtOnce(int actionCode)
        {
            // Sized from Length, so items must already be allocated; Read() creates the array
            // before calling this.
            string[] result = new string[Length];
            if (canReadAllAtOnce)
            {
                // The action code is combined with the bulk flag so one message returns that field
                // for every item.
                int cmd = commandType | actionCode | (int)GalsafenDeviceSettingsAction.GetDefaultAll;

                byte[] replyBuffer = new byte[4096];

                // Nucleo723 can respond in 1-2ms
                int bytesRead = device.SendReceiveMessage(BitConverter.GetBytes(cmd), replyBuffer);

                // Same zero-terminated layout as in UpdateValues; here a bad reply throws to the
                // caller instead of being replaced with "?".
                int i = 4;// copy data after reply code (4 bytes)
                for (int it = 0; it < items.Length; it++)
                {
                    int zero = Array.IndexOf(replyBuffer, (byte)0, i);
                    if (zero < 0) i = replyBuffer.Length;
                    result[it] = System.Text.Encoding.ASCII.GetString(replyBuffer, i, zero - i);
                    i = zero + 1;
                }
                if (bytesRead != i) throw new Exception("Unexpected length of reply from device.");
            }
            else
            {
                for (int i = 0; i < items.Length; i++)
                {
                    result[i] = device.ReadString(commandType | actionCode | i);
                }
            }
            return result;
        }

        /// <summary>
        /// Reads a all values of the same subcommand in a single message, performing type checks
        /// to properly parse the result.
        /// </summary>
        /// <param name="actionCode">The actioncode in the low byte of the command. (for example, GetUnit)</param>
        /// <returns></returns>
        int[] ReadAllIntegersAtOnce(int actionCode)
        {
            int[] result = new int[Length];
            if (canReadAllAtOnce)
            {
                // Integer replies are exactly 4 + 4 * itemCount bytes; for example, 10 items must
                // give 44 bytes.
                int cmd = commandType | actionCode | (int)GalsafenDeviceSettingsAction.GetDefaultAll;

                byte[] replyBuffer = new byte[4096];

                // Nucleo723 can respond in 1-2ms
                int bytesRead = device.SendReceiveMessage(BitConverter.GetBytes(cmd), replyBuffer);

                int i = 4;// copy data after reply code (4 bytes)
                for (int it = 0; it < items.Length; it++)
                {
                    result[it] = BitConverter.ToInt32(replyBuffer, i);
                    i += 4;
                }
                if (bytesRead != i) throw new Exception("Unexpected length of reply from device.");
            }
            else
            {
                for (int i = 0; i < items.Length; i++)
                {
                    result[i] = device.ReadInt(commandType | actionCode | i);
                }
            }
            return result;
        }

        /* This method asks the array to write all items that have changed to the device. To do so,
         * it needs an access code. 
         * The cool thing here is that reading a SettingsItem and writing using SetValue performs 
         * the corresponding type checks!
         * */
        public bool Write()
        {
            // Measured values are read-only on the device.
            if (type == DeviceSettingsType.MeasuredValues)
                throw new NotSupportedException();
            bool hasWrittenSomething = false;
            for (int i = 0; i < items.Length; i++)
            {
                if (items[i].HasChanged)
                {
                    // The item index fills the low bits of the command, so indices must stay below
                    // the action bits.
                    int cmd = commandType | (int)GalsafenDeviceSettingsAction.SetValue | i;
                    byte[] msg;
                    byte[] reply = new byte[4];
                    // Parameters: 8 bytes, command then value. Other types: command, passcode,
                    // then value, giving 12 bytes for numbers.
                    if (type == DeviceSettingsType.Parameters)
                    {  //No access code writing of parameters
                        msg = new byte[8]; // "dummy, action, Value"
                        Buffer.BlockCopy(BitConverter.GetBytes(items[i].ValueAsFourBytes), 0, msg, 4, 4);
                    }
                    else
                    {
                        // Classic settings writing: "dummy, action, Passcode, Value"
                        if (items[i].Type == (int)SettingsDataType.String)
                        {
                            string m = items[i].Value;
                            // Strings are cut to 32 characters; the extra trailing byte stays zero
                            // as the terminator, so a 32-char value gives a 41-byte message.
                            if (m.Length > 32) m = m.Substring(0, 32);
                            msg = new byte[9 + m.Length];
                            Buffer.BlockCopy(System.Text.Encoding.ASCII.GetBytes(m), 0, msg, 8, m.Length);
                            msg[msg.Length - 1] = 0;
                        }
                        else
                        {
                            msg = new byte[12];
                            Buffer.BlockCopy(BitConverter.GetBytes(items[i].ValueAsFourBytes), 0, msg, 8, 4);
                        }
                        Buffer.BlockCopy(BitConverter.GetBytes(Passcode), 0, msg, 4, 4);
                    }
                    Buffer.BlockCopy(BitConverter.GetBytes(cmd), 0, msg, 0, 4);

                    // Write to device
                    device.SendReceiveMessage(msg, reply);
                    // The flag is cleared once the reply arrives; if SendReceiveMessage throws,
                    // this item and all later ones stay marked changed.
                    hasWrittenSomething = true;
                    items[i].HasChanged = false;

                }

            }
            // Parameters take effect only after reopening, so the device is reopened once after
            // all writes rather than after each one.
            if (type == DeviceSettingsType.Parameters & hasWrittenSomething)
            {
                // re-open device to account for change of bad pixels, etc.
                (device as Device)?.Open();
            }

            return hasWrittenSomething;
        }

        /// <summary>
        ///  This time to be used to pass the passcode to the GalsafenLinkDeviceSettings class 
        /// </summary> 
        public uint Passcode { get; set; }


        /// <summary>
        /// With reset support: command 2, close, then wait 1200 ms for the device to come back.
        /// Without it, a close and open takes its place.
        /// </summary>
        public void DeviceReset()
        {

            if (canDoDeviceReset)
            {
                // Send device reset command
                device.SendReceiveMessage(BitConverter.GetBytes(2), new byte[4]);

                // close the device for now, in order to enable new parameters after the next power-down/up
                device.Close();
                // 1000ms is not enough for the simulated electronics. Compared to the "real thing" which would respond within 2ms or so
                // Wait for the device to reset
                System.Threading.Thread.Sleep(1200);
            }
            else if (device is Device)
            {
                ((Device)device).Close();
                ((Device)device).Open();
            }
        }
        /// <summary>
        /// Command 3 restores the factory parameters, and the reopen loads them; cached items are
        /// not refreshed here, so call Read() afterwards.
        /// </summary>
        public void WriteDefaults()
        {
            if (type != DeviceSettingsType.Parameters)
                throw new NotImplementedException();

            // The procedure is similar to DeviceReset()
            int cmd = 3;//Write defaults
            byte[] reply = new byte[4];

            device.SendReceiveMessage(BitConverter.GetBytes(cmd), reply);
            (device as Device)?.Open();
        }

        /// <summary>
        /// Explains certain hardware constants 
        /// </summary>
        /// <param name="key"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public static string Explain(string key, int value)
        {
            // Turns raw codes into display text; unknown keys give "", and out-of-range values
            // give an "(Other ...)" text.
            switch (key)
            {
                case "DeviceID":
                    switch (value)
                    {
                        case 0x354F0101: return "ID: Aris";
                        case 0x354F0102: return "ID: SP-AQ";
                        case 0x354F0104: return "ID: Siena";
                        default: return "(other)";
                    }
                case "SensorType":
                    string[] sensortypes = new string[] { "None", "TCD1304", "TCD1254", "ILX511", "ITR511", "ELIS1024","G13913",
                                                               "S12443","S13014","S15611", "S837x","S9226","S9227","S14739","S11639","S13496",
                                                               "G16823","G16824","G16825" };
                    // The array position is the sensor code, so new entries may only be appended.
                    if (value >= 0 && value < sensortypes.Length) return "Sensor: " + sensortypes[value]; else return "(Other sensor)";
                case "ElectronicsType":
                    string[] electronicstypes = new string[] { "Unknown", "NucleoBoard723", "NucleoBoard743", "Prototype", "Aris", "Siena" };
                    if (value >= 0 && value < electronicstypes.Length) return "Electronics: " + electronicstypes[value]; else return "(Other electronics)";
                case "ReadoutSettings":
                    // Each set bit adds one label; for example 0x3 gives "Binning, Remove bad
                    // pixels" once the trailing ", " is removed.
                    string filters = "";
                    if ((value & 0x1) != 0) filters = filters + "Binning, ";
                    if ((value & 0x2) != 0) filters = filters + "Remove bad pixels, ";
                    if ((value & 0x4) != 0) filters = filters + "Offset compensation, ";
                    if ((value & 0x8) != 0) filters = filters + "Offset temperature, ";
                    if ((value & 0x10) != 0) filters = filters + "Correct nonlinearity, ";
                    if ((value & 0x20) != 0) filters = filters + "Scale to 16 bit, ";
                    if ((value & 0x40) != 0) filters = filters + "Clip saturated, ";
                    if ((value & 0x80) != 0) filters = filters + "Scale sensor gain, ";
                    if ((value & 0x100) != 0) filters = filters + "PRNU correction, ";
                    if ((value & 0x200) != 0) filters = filters + "Reserved2, ";
                    if ((value & 0x400) != 0) filters = filters + "Reserved3, ";
                    if ((value & 0x800) != 0) filters = filters + "Reserved4, ";
                    if (filters == "") return "(None)"; else return filters.Substring(0, filters.Length - 2);
                case "HardwareConfiguration":
                    string[] confs = new string[] { "Standard", "Handheld" };
                    if (value >= 0 && value < confs.Length) return "Hardware configuration: " + confs[value]; else return "(Other Hardware configuration)";
                default:
                    return "";
            }
        }
    }
}
