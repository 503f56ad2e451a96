/*
 * Defines the status bits and modulation mode numbers for the RGB laser light source.
 */
using System;

namespace DeviceClasses
{
    /// <summary>
    /// Each member is a separate bit, so one status value can combine several conditions with
    /// bitwise OR.
    /// </summary>
    [Flags]
    public enum LightSourceStatusFlags
    {
        Disabled = 0x0001,
        KeyswitchOpen = 0x0002,
        InterlockOpen = 0x0004,
        TurnOnDelay = 0x0008,
        TemperatureTooLow = 0x0010,
        TemperaureTooHigh = 0x0020,
        Error = 0x0040,
        NeedsReplacement = 0x0080,
    }

    public enum ModulationModes
    {
        InternalConstant = 0,
        InternalPulseGenerator = 1,
        InternalTriggered = 2,
        ExternalDigital = 3,
        ExternalAnalog = 4,
        ExternalCombined = 5
    }
}
