/*
 * Maps a value onto a black, blue, green, yellow, red and white spectrum, with black at or below
 * the minimum and white at or above the maximum.
 */
using System.Drawing;

namespace AuxControls;

public class AllColorsScale : ColorScale
{
    public AllColorsScale()
    {
    }

    public AllColorsScale(double Minimum, double Maximum) : base(Minimum, Maximum)
    {
    }

    public override Color this[double d]
    {
        get
        {
            if (d <= minimum)
                return Color.FromArgb(0, 0, 0);

            if (d >= maximum)
                return Color.FromArgb(255, 255, 255);

            // V measures d in fifths of the interval above the minimum; its integer part picks the
            // band and its fraction pos the place within that band.
            double V = (d - minimum) / interval * 5.0;
            double r, g, b;
            double pos;

            pos = V % 1.0;
            // With minimum 0 and interval 10, d = 7 gives V = 3.5 and pos = 0.5, so band 3 yields
            // (255, 127.5, 0), rounded to (255, 128, 0).
            switch ((int)V)
            {
                case 5:
                    r = 255;
                    g = 255;
                    b = 255;
                    break;

                case 4:
                    r = 255;
                    g = pos * 255;
                    b = pos * 255;
                    break;

                case 3:
                    r = 255;
                    g = 255 - pos * 255;
                    b = 0;
                    break;

                case 2:
                    r = pos * 255;
                    // Green starts at 200, where band 1 ends, so the ramp has no jump between the
                    // two bands.
                    g = 200 + pos * 55;
                    b = 0;
                    break;

                case 1:
                    r = 0;
                    g = pos * 200;
                    b = 255 - pos * 255;
                    break;

                default:
                    r = 0;
                    g = 0;
                    b = pos * 255;
                    break;
            }

            return Color.FromArgb((int)(r + 0.5), (int)(g + 0.5), (int)(b + 0.5));
        }
    }
}
