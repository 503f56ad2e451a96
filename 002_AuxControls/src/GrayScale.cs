/*
 * Maps a value to a gray level rising linearly from black at the minimum to white one interval
 * above it.
 */
using System.Drawing;

namespace AuxControls;

public class GrayScale : ColorScale
{
    public GrayScale()
    {
    }

    public GrayScale(double Minimum, double Maximum) : base(Minimum, Maximum)
    {
    }

    public override Color this[double d]
    {
        get
        {
            // A value a quarter interval up gives 63.75, rounded to gray 64.
            double e = (d - minimum) / interval * 255;
            if (e < 0)
                return Color.Black;
            else if (e > 255)
                return Color.White;
            else
                return Color.FromArgb((int)(e + 0.5), (int)(e + 0.5), (int)(e + 0.5));
        }
    }
}
