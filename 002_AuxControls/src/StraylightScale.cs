/*
 * Shows values above the lowest hundredth of the interval as gray, and stretches that lowest
 * hundredth 100-fold onto a black, blue, green, yellow, red and white spectrum; non-positive
 * values and those at or below the minimum are black, and those at or above the maximum are white.
 */
using System.Drawing;

namespace AuxControls;

public class StraylightScale : ColorScale
{
    private const double thresholdRatio = 100.0;

    public StraylightScale()
    {
    }

    public StraylightScale(double Minimum, double Maximum) : base(Minimum, Maximum)
    {
    }

    public override Color this[double d]
    {
        get
        {
            if (d <= 0 || d <= minimum)
                return Color.FromArgb(0, 0, 0);

            if (d >= maximum)
                return Color.FromArgb(255, 255, 255);

            double i = (d - minimum) / interval * 255;
            // 2.55 is 255 divided by thresholdRatio, so only the first hundredth of the interval
            // reaches the spectrum branch, and after stretching V ends at 5.
            if (i > 2.55)
                return Color.FromArgb((int)(i + 0.5), (int)(i + 0.5), (int)(i + 0.5));


            // Low values are stretched 100-fold from the minimum onto the spectrum ramp. With
            // minimum 0 and interval 1000, d = 5 becomes 500, V = 2.5, colour (128, 228, 0).
            d = minimum + (d - minimum) * thresholdRatio;

            double V = (d - minimum) / interval * 5;
            double r, g, b;
            double pos;
            pos = V % 1.0;
            // The bands repeat AllColorsScale's ramp: band 0 fades black to blue, 1 blue to green,
            // 2 green to yellow, 3 yellow to red and 4 red to white.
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
