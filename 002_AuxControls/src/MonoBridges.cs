// Bridges for framework members that the code calls and Mono's framework (4.5 profile) does not have.
// They are extension members on the framework types, so the calling lines stay as written.
// They live in the framework's namespaces, so every file that sees Control or float sees them.

namespace System.Windows.Forms
{
    public static class MonoControlBridges
    {
        static int screenDpi;

        extension(Control control)
        {
            /// <summary>
            /// DPI of the screen (96 unless the X server sets another, e.g. Xft.dpi).
            /// </summary>
            public int DeviceDpi
            {
                get
                {
                    if (screenDpi == 0)
                    {
                        using (var g = Drawing.Graphics.FromHwnd(IntPtr.Zero))
                            screenDpi = (int)Math.Round(g.DpiX);
                    }
                    return screenDpi;
                }
            }

            /// <summary>
            /// Converts logical units (96 DPI) to device pixels, e.g. 16 at 144 DPI gives 24.
            /// </summary>
            public int LogicalToDeviceUnits(int value)
            {
                return (int)Math.Round(value * control.DeviceDpi / 96.0);
            }

            public Drawing.Size LogicalToDeviceUnits(Drawing.Size value)
            {
                return new Drawing.Size(control.LogicalToDeviceUnits(value.Width), control.LogicalToDeviceUnits(value.Height));
            }

            /// <summary>
            /// Replaces the bitmap by a copy resized from logical units to device pixels.
            /// </summary>
            public void ScaleBitmapLogicalToDevice(ref Drawing.Bitmap logicalBitmap)
            {
                if (logicalBitmap == null || control.DeviceDpi == 96) return;
                logicalBitmap = new Drawing.Bitmap(logicalBitmap, control.LogicalToDeviceUnits(logicalBitmap.Size));
            }
        }
    }
}

namespace System
{
    public static class MonoSingleBridges
    {
        extension(float)
        {
            public static bool IsFinite(float f)
            {
                return !float.IsNaN(f) && !float.IsInfinity(f);
            }
        }
    }
}
