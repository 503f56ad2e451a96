namespace DeviceClasses
{
    /// <summary>
    /// Action part of a settings command, which GalsafenLinkDeviceSettings builds as
    /// settings type * 0x1000 OR action OR item index (the index takes the low byte).
    /// SetValue, GetMinimum and GetMaximum are the offsets that the spectrometer's own command
    /// codes show (SetExposureTime 0x1100, GetMinExposureTime 0x1200, GetMaxExposureTime 0x1300);
    /// the other values are this program's own numbering.
    /// </summary>
    public enum GalsafenDeviceSettingsAction
    {
        SetValue = 0x0100,
        GetMinimum = 0x0200,
        GetMaximum = 0x0300,
        GetDefault = 0x0400,
        GetName = 0x0500,
        GetUnit = 0x0600,
        GetDataType = 0x0700,
        GetNumSettings = 0x0800,
        /// <summary>
        /// Flag added to an action: the reply holds that field for all items at once.
        /// </summary>
        GetDefaultAll = 0x8000,
    }
}
