/*
 * Names the data kinds a setting's value may take, coded 0–7.
 */
namespace DeviceClasses
{
    public enum SettingsDataType
    {
        Int32 = 0,
        UInt32 = 1,
        Float = 2,
        Version = 3,
        String = 4,
        Boolean = 5,
        Hex = 6,
        Date = 7
    }
}
