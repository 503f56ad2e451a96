/*
 * Names spectrometer states: codes 0–3 are implicit, then jump to 8–10.
 */
namespace DeviceClasses
{
    public enum SpectrStatus
    {
        Idle,
        WaitingForTrigger,
        TakingSpectrum,
        WaitingForTemperature,
        PoweredOff = 8,
        SleepMode = 9,
        NotConnected = 10
    }
}
