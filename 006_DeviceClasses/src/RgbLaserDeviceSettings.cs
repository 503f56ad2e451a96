/*
 * Holds one of three fixed tables for an RgbLaser, chosen by DeviceSettingsType in the
 * constructor: setting names, data types, units and read and write command strings. Read sends
 * each read command to the device and turns the replies into GalsafenLinkSettingsItem objects. The
 * tables are parallel arrays, so index i in each array describes the same setting. Read must run
 * before the indexers or Length are used, because items is only created there. DeviceReset and
 * WriteDefaults act on the device connection, not on the items.
 */
using System;


namespace DeviceClasses
{
    public class RgbLaserDeviceSettings 
    {
        #region private fields
        /// <summary>
        /// Stays null until Read runs. Each Read replaces it with new objects, so item references
        /// taken earlier are not updated.
        /// </summary>
        private GalsafenLinkSettingsItem[] items;

        /// <summary>
        /// These arrays are indexed together. Read uses the same i for names, types, units and read
        /// commands, so a shorter array makes Read throw IndexOutOfRangeException.
        /// </summary>
        private string[] itemNames;
        private SettingsDataType[] itemTypes;
        private string[] itemUnits;
        private string[] itemReadCmd;
        private string[] itemWriteCmd;

        private RgbLaser device;
        private DeviceSettingsType type;

        /// <summary>
        /// Cleared in the constructor for MeasuredValues. In this class it is only exposed through
        /// CanReadMinMaxDef.
        /// </summary>
        private bool canReadMinMaxDef = true;

        /// <summary>
        /// Selects which branch DeviceReset takes.
        /// </summary>
        private bool canDoDeviceReset = true;
        #endregion




        /// <summary>
        /// The constructor only fills the tables. A type outside the three cases leaves them null,
        /// so a later Read throws NullReferenceException.
        /// </summary>
        public RgbLaserDeviceSettings(RgbLaser Device, DeviceSettingsType Type)
        {
            device = Device;
            type   = Type;

            switch (type)
            {
                case DeviceSettingsType.Parameters:
                    itemNames = new string[] { "Power", "Current", "TemperatureAdjust", "StartUpEmission", "IgnoreInterlock", "CDRHDelay", "EchoOn", "Modulation", "OutputEnable", "IgnoreKeyswitch", "SelfPowered" };
                    itemTypes = new SettingsDataType[] { SettingsDataType.UInt32, SettingsDataType.UInt32, SettingsDataType.Float, SettingsDataType.Boolean, SettingsDataType.Boolean, SettingsDataType.UInt32, SettingsDataType.Boolean, SettingsDataType.String, SettingsDataType.Boolean, SettingsDataType.Boolean, SettingsDataType.Boolean };
                    itemUnits = new string[] { "mW", "%", "°C", "", "", "s", "", "", "", "", "" };
                    itemReadCmd = new string[] { "P?", "I?", "TO?", "SO?", "SI?", "SC?", "SE?", "M?", "O?", "SK?", "SA?" };
                    itemWriteCmd = new string[] { "P=", "I=", "TO=", "SO=", "SI=", "SC=", "SE=", "M=", "O=", "SK=", "SA=" };
                    break;

                case DeviceSettingsType.DeviceProperties:
                    itemNames = new string[] { "SettingsVersion", "AccCwMaximum", "AccBias", "AnalogPotiPosition", "InstalledLoopControlType", "LaserVoltage", "LaserNtcBValue", "BasePlateNtcBValue", "BasePlateNtcNominalValue", "TemperatureOffsetCorrection", "LaserNtcNominalValue", "LaserTemperature", "TemperatureFineAdjustUpperLimit", "TemperatureFineAdjustLowerLimit", "LaserOverTemperature", "LaserUnderTemperature", "TemperatureOkTolerance", "BasePlateOverTemperature", "BasePlateUnderTemperature", "OpticalFeatures", "DeviceID", "PartNumber", "Manufacturer", "DeviceDescription", "SerialNumber", "HardwareVersion", "ProductionDate", "MaxPower", "Wavelength" };
                    itemTypes = new SettingsDataType[] { SettingsDataType.Version, SettingsDataType.UInt32, SettingsDataType.UInt32, SettingsDataType.UInt32, SettingsDataType.String, SettingsDataType.UInt32, SettingsDataType.UInt32, SettingsDataType.UInt32, SettingsDataType.UInt32, SettingsDataType.Int32, SettingsDataType.UInt32, SettingsDataType.Float, SettingsDataType.UInt32, SettingsDataType.UInt32, SettingsDataType.UInt32, SettingsDataType.UInt32, SettingsDataType.UInt32, SettingsDataType.UInt32, SettingsDataType.UInt32, SettingsDataType.String, SettingsDataType.String, SettingsDataType.String, SettingsDataType.String, SettingsDataType.String, SettingsDataType.String, SettingsDataType.Version, SettingsDataType.String, SettingsDataType.UInt32, SettingsDataType.UInt32 };
                    itemUnits = new string[] { "", "bits", "bits", "bits", "", "mV", "", "", "Ohm", "", "Ohm", "°C", "°C", "°C", "°C", "°C", "°C", "°C", "°C", "", "", "", "", "", "", "", "", "mW", "nm" };
                    itemReadCmd = new string[] { "C_VERSION?", "C_IOP_CW?", "C_ITH?", "C_IOP_ANALOG?", "DC?", "DLV?", "C_LASER_NTC_B_VALUE?", "C_BASE_NTC_B_VALUE?", "C_BASE_NTC_NOMINAL_VALUE?", "C_LASER_TEMPERATURE_OFFSET?", "C_LASER_NTC_NOMINAL_VALUE?", "TD?", "C_LASER_TEMPERATURE_UPPER_LIMIT?", "C_LASER_TEMPERATURE_LOWER_LIMIT?", "C_LASER_OVER_TEMPERATURE?", "C_LASER_UNDER_TEMPERATURE?", "C_TEMPERATURE_OK_TOLERANCE?", "C_BASE_OVER_TEMPERATURE?", "C_BASE_UNDER_TEMPERATURE?", "DF?", "DI?", "DN?", "DM?", "DT?", "DS?", "DH?", "C_PRODUCTION_DATE?", "LP?", "DW?" };
                    // Empty strings stand where a property has no write command, keeping each
                    // entry aligned with itemNames.
                    itemWriteCmd = new string[] { "C_VERSION=", "C_IOP_CW=", "C_ITH=", "C_IOP_ANALOG=", "", "C_LASERVOLTAGE=", "C_LASER_NTC_B_VALUE=", "C_BASE_NTC_B_VALUE=", "C_BASE_NTC_NOMINAL_VALUE=", "C_LASER_TEMPERATURE_OFFSET=", "C_LASER_NTC_NOMINAL_VALUE=", "C_LASER_TEMPERATURE=", "C_LASER_TEMPERATURE_UPPER_LIMIT=", "C_LASER_TEMPERATURE_LOWER_LIMIT=", "C_LASER_OVER_TEMPERATURE=", "C_LASER_UNDER_TEMPERATURE=", "C_TEMPERATURE_OK_TOLERANCE=", "C_BASE_OVER_TEMPERATURE=", "C_BASE_UNDER_TEMPERATURE=", "C_DF=", "", "", "", "", "", "", "C_PRODUCTION_DATE=", "", "" };
                    break;

                case DeviceSettingsType.MeasuredValues:
                    itemNames = new string[] { "State", "Error", "InternalError", "Runtime", "ErrorMemory", "InternalErrorMemory", "SoftwareVersion", "Temperature", "LTN", "LTP", "ActualLaserVoltage" };
                    itemTypes = new SettingsDataType[] { SettingsDataType.String, SettingsDataType.String, SettingsDataType.String, SettingsDataType.String, SettingsDataType.String, SettingsDataType.String, SettingsDataType.Version, SettingsDataType.Float, SettingsDataType.Float, SettingsDataType.Float, SettingsDataType.UInt32 };
                    itemUnits = new string[]{ "", "", "", "hours:min", "", "", "", "°C", "°C", "°C", "mV" };
                    // MeasuredValues defines no write commands, so itemWriteCmd stays null for
                    // this type.
                    itemReadCmd = new string[]{ "S?", "E?", "IE?", "R?", "EM?", "IEM?", "DO?", "T?", "LTN?", "LTP?", "C_LASERVOLTAGE?" };
                    break;
            }

            if (type == DeviceSettingsType.MeasuredValues)
                canReadMinMaxDef = false;
        }
        #region properties
        public GalsafenLinkSettingsItem this[int index]
        {
            get
            {
                return items[index];
            }
        }

        /// <summary>
        /// Linear search by exact, case-sensitive name. It returns the first match, or null when no
        /// item has that name.
        /// </summary>
        public GalsafenLinkSettingsItem this[string key]
        {
            get
            {
                foreach (GalsafenLinkSettingsItem item in items)
                {
                    if (item.Name == key)
                        return item;
                }

                return null;
            }
        }

        /// <summary>
        /// Throws NullReferenceException if Read has not run yet.
        /// </summary>
        public int Length
        {
            get
            {
                return items.Length;
            }
        }

        public bool CanReadMinMaxDef
        {
            get
            {
                return canReadMinMaxDef;
            }
        }
        #endregion

        #region public methods
        /// <summary>
        /// Makes one device round trip per item, in table order. A read error makes that item
        /// read-only, but its returned value is still stored.
        /// </summary>
        public void Read()
        {
            items = new GalsafenLinkSettingsItem[itemNames.Length];

            for (int i = 0; i < items.Length; i++)
            {
                items[i] = new GalsafenLinkSettingsItem();

                items[i].Name   = itemNames[i];
                items[i].Unit   = itemUnits[i];
                items[i].Type   = (int)itemTypes[i];
                // Measured values are always read-only. The other types start writable and can
                // lose that only through a read error below.
                items[i].IsReadOnly = (type == DeviceSettingsType.MeasuredValues);

                int error;
                string value = device.ReadString(itemReadCmd[i], out error);

                if (error != 0)
                    items[i].IsReadOnly = true;



                // The device reports booleans as "0" or "1". They become "false" or "true" for
                // SetValue, and any other reply passes through unchanged.
                if (itemTypes[i] == SettingsDataType.Boolean)
                {
                    if (value == "0")
                        value = "false"; 
                    else if (value == "1")
                        value = "true"; 
                }

                // some corrections
                if ((items[i].Type == (int)SettingsDataType.UInt32) && (items[i].Unit == "°C"))
                {
                    items[i].Type = (int)SettingsDataType.Float;

                    int intValue;
                    if (Int32.TryParse(value, out intValue))
                    {
                        // Invariant culture keeps the decimal point as '.', whatever the current
                        // locale.
                        value = (intValue / 1e3f).ToString(System.Globalization.NumberFormatInfo.InvariantInfo);
                    }
                }

                items[i].SetValue(value);
                // The value came from the device, not from the user, so the item starts as
                // unchanged.
                items[i].HasChanged = false;
            }
        }

        public void UpdateValues()
        {
            // Rebuilds every item from fresh device reads, through Read.
            Read();
        }

        /// <summary>
        /// Only stored; no other member of this class reads it.
        /// </summary>
        public UInt32 Passcode
        {
            get; set;
        }

        /// <summary>
        /// With canDoDeviceReset set, it closes the device and blocks the calling thread for 1.2 s
        /// without reopening. Otherwise it closes and reopens, skipping a null device.
        /// </summary>
        public void DeviceReset()
        {
            if (canDoDeviceReset)
            {
                device.Close();
                System.Threading.Thread.Sleep(1200);
            }
            else
            {
                if (device != null)
                {
                    device.Close();
                    device.Open();
                }
            }

        }

        /// <summary>
        /// Any type but Parameters throws NotImplementedException before the device is touched. A
        /// null device is skipped by the null-conditional call.
        /// </summary>
        public void WriteDefaults()
        {
            if (type != DeviceSettingsType.Parameters)
                throw new NotImplementedException();

            device?.Open();
        }
        #endregion 
    }
}
