namespace DeviceClasses
{
    /// <summary>
    /// A description for Device.
    /// </summary>
    public class DeviceSettingsItem
    {
        /// <summary>
        /// Both values are stored as given, with no checks.
        /// </summary>
        public DeviceSettingsItem(string Name, string Value) {
            this.Value = Value;
            this.Name = Name;
        }
        /// <summary>
        /// Gets or sets the value of this DeviceSettingsItem.
        /// </summary>
        public string Value { get; set; }
        /// <summary>
        /// Gets or sets the name of this DeviceSettingsItem.
        /// </summary>
        public string Name { get; set; }
    }
}
