namespace DeviceClasses
{
    /// <summary>
    /// Marks a device that is simulated in software and has no hardware behind it.
    /// </summary>
    public interface ISimulatedDevice
    {
    }
}
