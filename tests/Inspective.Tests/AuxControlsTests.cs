/*
 * Tests the diagram, colour scales and float input box of AuxControls. Small subclasses expose
 * what the tests need: the diagram's protected transform update, tick calculation and axis
 * drawing, and the float box's key handling. Pixel positions and colours are checked against
 * values derived from the control sizes and ranges.
 */
using System.Drawing;
using System.Windows.Forms;
using AuxControls;
using Xunit;

namespace Inspective.Tests
{
    // Controls need a display: run under xvfb-run -a.
    public class AuxControlsTests
    {
        class TestDiagram : Diagram
        {
            /// <summary>
            /// updateTransform needs a Graphics, which a 1×1 bitmap supplies.
            /// </summary>
            public void UpdateTransform()
            {
                using (var bitmap = new Bitmap(1, 1))
                using (var gr = Graphics.FromImage(bitmap)) updateTransform(gr);
            }
            public float[] Ticks(float mindist, float min, float max, bool log) => getAxisTicks(mindist, min, max, log);
            public Bitmap DrawAxes()
            {
                // Axes are drawn on a white bitmap of the control's size so dark pixels can be
                // found afterwards.
                var bitmap = new Bitmap(Width, Height);
                using (var gr = Graphics.FromImage(bitmap))
                {
                    gr.Clear(Color.White);
                    updateTransform(gr);
                    drawAxesToGraphics(gr);
                }
                return bitmap;
            }
        }

        class TestFloatBox : FloatBox
        {
            /// <summary>
            /// Calls the key handler directly, so no focus or window is needed.
            /// </summary>
            public void Key(Keys key) => OnKeyDown(new KeyEventArgs(key));
        }

        [Fact]
        public void DiagramMapsCoordinatesOntoTheCanvasAndBack()
        {
            // At 400×300, x from 0 to 350 maps to 40..390 and y from 0 to 250 to 260..10, one
            // pixel per unit with y flipped.
            var diagram = new TestDiagram { Size = new Size(400, 300), MinX = 0, MaxX = 350, MinY = 0, MaxY = 250 };
            diagram.UpdateTransform();
            Assert.Equal(40, diagram.coordToCanvasX(0), 3);
            Assert.Equal(390, diagram.coordToCanvasX(350), 3);
            Assert.Equal(260, diagram.coordToCanvasY(0), 3);
            Assert.Equal(10, diagram.coordToCanvasY(250), 3);
            // NaN maps to 299, the bottom pixel row.
            Assert.Equal(299, diagram.coordToCanvasY(float.NaN));
            Assert.Equal(123, diagram.canvasToCoordX(diagram.coordToCanvasX(123)), 3);
            Assert.Equal(77, diagram.canvasToCoordY(diagram.coordToCanvasY(77)), 3);

            diagram.LogY = true;
            diagram.MinY = 1;
            diagram.MaxY = 100;
            diagram.UpdateTransform();
            // On a log axis from 1 to 100 over 260..10, 10 lies halfway, at 135.
            Assert.Equal(135, diagram.coordToCanvasY(10), 3);
            // A negative value has no logarithm and lands on the bottom row like NaN.
            Assert.Equal(299, diagram.coordToCanvasY(-1));
        }

        [Fact]
        public void DiagramAxisTicksAreRoundStepsOrDecades()
        {
            var diagram = new TestDiagram();
            // Only steps inside -3.7..3.2 are returned.
            Assert.Equal(new float[] { -3, -2, -1, 0, 1, 2, 3 }, diagram.Ticks(1, -3.7f, 3.2f, false));
            Assert.Equal(new float[] { 1, 10, 100, 1000 }, diagram.Ticks(0, 0.5f, 2000, true));
            // A logarithmic range cannot start below zero.
            Assert.Throws<ArgumentException>(() => diagram.Ticks(0, -1, 10, true));
        }

        [Fact]
        public void LogarithmicXAxisLabelsStandUnderTheirDecades()
        {
            var diagram = new TestDiagram { Size = new Size(400, 300), MinX = 2, MaxX = 200, MinY = 0, MaxY = 1, LogX = true };
            int[] inked;
            // Columns 41..399 and rows 262..279 are searched for pixels whose red is below 128.
            // With the frame at 40..390 as above, the decades of the 2..200 range fall near 162
            // for 10 and 337 for 100, on either side of column 250.
            using (Bitmap bitmap = diagram.DrawAxes())
                // The label row lies under the frame; the y axis labels end left of it.
                inked = Enumerable.Range(41, 359).Where(x => Enumerable.Range(262, 18).Any(y => bitmap.GetPixel(x, y).R < 128)).ToArray();
            // "10" is drawn left of the middle and "100" right of it, each centred on its decade.
            int[] left = inked.Where(x => x < 250).ToArray(), right = inked.Where(x => x >= 250).ToArray();
            // Each label's inked run must be centred within 3 pixels of its decade.
            Assert.InRange((left.First() + left.Last()) / 2f, diagram.coordToCanvasX(10) - 3, diagram.coordToCanvasX(10) + 3);
            Assert.InRange((right.First() + right.Last()) / 2f, diagram.coordToCanvasX(100) - 3, diagram.coordToCanvasX(100) + 3);
        }

        [Fact]
        public void StraylightScaleStretchesLowValuesFromItsMinimum()
        {
            // The colour depends on the distance above the minimum: 5 above 0 and 105 above 100
            // give the same colour.
            Assert.Equal(Color.FromArgb(128, 228, 0), new StraylightScale(0, 1000)[5.0]);
            Assert.Equal(Color.FromArgb(128, 228, 0), new StraylightScale(100, 1100)[105.0]);
        }

        [Fact]
        public void FloatBoxParsesCommasClampsAndSteps()
        {
            var box = new TestFloatBox { Minimum = 0, Maximum = 10 };
            int byUser = 0;
            box.ValueChangedByUser += (s, e) => byUser++;
            // A comma is read as the decimal point, and Return commits the text.
            box.Text = "2,5";
            box.Key(Keys.Return);
            Assert.Equal(2.5f, box.Value);
            box.Text = "12";
            box.Key(Keys.Return);
            // 12 is clamped to the maximum and the text rewritten to match.
            Assert.Equal(10f, box.Value);
            Assert.Equal("10", box.Text);
            // Each Return raises ValueChangedByUser once.
            Assert.Equal(2, byUser);

            box.Value = 1;
            // Up from 1 adds 1, but Down from 1 subtracts only 0.1.
            box.Key(Keys.Up);
            Assert.Equal(2f, box.Value);
            box.Value = 1;
            box.Key(Keys.Down);
            Assert.Equal(0.9f, box.Value);
        }

        [Fact]
        public void SpectrumColorsFollowTheWavelength()
        {
            var colors = new SpectrumColors();
            Color blue = colors[450.0], green = colors[530.0], red = colors[650.0];
            Assert.True(blue.B > blue.R && blue.B > blue.G);
            Assert.True(green.G > green.R && green.G > green.B);
            Assert.True(red.R > red.G && red.R > red.B);
            // Wavelengths below 360 and above 830 take the colour at those ends.
            Assert.Equal(colors[360.0], colors[300.0]);
            Assert.Equal(colors[830.0], colors[1000.0]);
            // Deep red at 790 is darker than the red at 650.
            Assert.True(colors[790.0].R < red.R);
        }
    }
}
