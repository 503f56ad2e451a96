/*
 * Fades a value from blue through green to red across one interval above the minimum, with black
 * below it and white above it.
 */
using System.Drawing;

namespace AuxControls;

public class BlueGreenRedScale : ColorScale
{
    public BlueGreenRedScale()
    {
    }

    public BlueGreenRedScale(double Minimum, double Maximum) : base(Minimum, Maximum)
    {
    }

    public override Color this[double d]
    {
        get
        {
            // e counts whole steps from 0 to 510, and the midpoint e = 255 gives (0, 255, 0).
            double e = (int)((d - minimum) / interval * 255 * 2);
            if (e < 0)
                return Color.Black;
            else if (e > 2 * 255)
                return Color.White;
            else if (e < 256)
                return Color.FromArgb(0, (int)(e + 0.5), (int)(255 + 0.5 - e));
            else
                return Color.FromArgb((int)(e - 255 + 0.5), (int)(255 * 2 + 0.5 - e), 0);
        }
    }
}
