namespace AuxClasses
{
    /// <summary>
    /// Scales between logical units (96 dpi) and device pixels, for code that has no control at hand.
    /// The main window sets DeviceDpi.
    /// </summary>
    public static class DpiConverter
    {
        public static int DeviceDpi { get; set; } = 96;

        public static int LogicalToDeviceUnits(int value)
        {
            return (int)Math.Round(value * DeviceDpi / 96.0);
        }

        public static int DeviceToLogicalUnits(int value)
        {
            return (int)Math.Round(value * 96.0 / DeviceDpi);
        }

        public static System.Drawing.Size DeviceToLogicalUnits(System.Drawing.Size size)
        {
            return new System.Drawing.Size(DeviceToLogicalUnits(size.Width), DeviceToLogicalUnits(size.Height));
        }
    }
}
