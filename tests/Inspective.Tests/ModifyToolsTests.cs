/*
 * Drives the Modify and Tools features on the small spectra from TestHelpers.TwoSpectra, whose
 * values on 400 ... 500 nm are i + 2 for s0 and 2 (i + 2) for s1. Dialogs are edited through Type
 * and Close. Main-window menu items run by invoking their private Click handlers through
 * reflection, and tool windows are checked through their text boxes and diagram layers. Most
 * expected numbers are worked out by hand from those two spectra.
 */
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using AuxControls;
using SpectralData;
using Xunit;
using static Inspective.Tests.TestHelpers;

namespace Inspective.Tests
{
    // The Modify and Tools menus, driven through their dialogs and the main window's handlers: run under xvfb-run -a.
    public class ModifyToolsTests
    {
        [Fact]
        public void ScaleToAMaximumWithinTheSelectedRange()
        {
            // With selected set to 1, only s0 is selected, so s1 shows that unselected spectra are
            // left alone.
            var set = TwoSpectra(selected: 1);
            set.Wavelengths.SelectedRangeStart = 440;
            set.Wavelengths.SelectedRangeEnd = 460;
            // The range 440 ... 460 nm covers points 4 to 6, where s0 holds 6, 7 and 8.
            set.DoSelectedRangeChanged();
            var form = new ScaleForm(set);
            form.Show();
            Type(Get<FloatBox>(form), "14");
            // Typing previews at once: in the starting mode 14 acts as a factor, so the first
            // value 2 shows as 28.
            Assert.Equal(28, set[0].Values[0]);
            form.WithinSelectedRange = true;
            form.ScalingMode = 1;   // for a maximum value of
            Close(form, DialogResult.OK);
            Assert.Equal(14, set[0].Values[6], 6);   // 8 is the maximum on 440 ... 460 nm
            // 2 × 14 / 8 = 3.5, so the final result is computed from the original values, not from
            // the previewed 28.
            Assert.Equal(3.5, set[0].Values[0], 6);
            // s1 was not selected and keeps its 4.
            Assert.Equal(4, set[1].Values[0]);
        }

        [Fact]
        public void SmoothingPreviewsBothAlgorithmsLimitsTheDerivativeOrderAndCancelRestores()
        {
            var set = TwoSpectra();
            // A single 9 at point 5 makes the effect of each algorithm readable from a few points.
            set.Do(new ChangeValuesSpectrumCmd(new double[] { 0, 0, 0, 0, 0, 9, 0, 0, 0, 0, 0 }, 0, set));
            var form = new ApplySmoothingForm(set) { NumPoints = 3, PolynomialOrder = 2, DerivativeOrder = 0, Algorithm = 0 };
            form.Show();
            // Algorithm 0 averages 3 points, so the 9 becomes 3 on points 4, 5 and 6 while the
            // dialog is still open.
            Assert.Equal(new double[] { 3, 3, 3 }, set[0].Values.Skip(4).Take(3));
            Get<ComboBox>(form).SelectedIndex = 1;   // Savitzky-Golay: 3 points of order 2 keep the values
            Assert.Equal(9, set[0].Values[5], 6);
            Assert.Equal(0, set[0].Values[4], 6);
            // The derivative order is held at 2, the polynomial order, even though 5 is typed.
            Type(form.Controls.OfType<IntegerBox>().First(), "5");
            Assert.Equal(2, form.DerivativeOrder);
            Close(form, DialogResult.Cancel);
            // Cancel puts back the values the dialog started with, which also discards the
            // previews.
            Assert.Equal(new double[] { 0, 0, 0, 0, 0, 9, 0, 0, 0, 0, 0 }, set[0].Values);
        }

        [Fact]
        public void ModifyMenuAddsAverageMaximumAndStdDevSortsThreeWaysAndResetsColors()
        {
            using var mainForm = new MainForm();
            // The set is the window's private field, so the handlers and the assertions work on
            // the same object.
            var set = Field<SpectraSet>(mainForm, "spectraSet");
            TwoSpectra(set);
            string[] Names() => Enumerable.Range(0, set.Count).Select(i => set[i].Name).ToArray();
            // A non-null sender is the named menu-item field, which lets the single sort handler
            // tell the three sort orders apart.
            void Click(string handler, string sender = null)
                => Call(mainForm, handler, sender == null ? null : Field<object>(mainForm, sender), EventArgs.Empty);
            // New spectra are appended in click order, so they land at indexes 2, 3 and 4.
            Click("addAverageSelectedSpectraMainMenu_Click");
            Click("addMaximumSelectedSpectraMainMenu_Click");
            Click("addStdDevSelectedSpectraMainMenu_Click");
            Assert.Equal("Average of 2 spectra", set[2].Name);
            Assert.Equal(3, set[2].Values[0]);
            Assert.Equal(4, set[3].Values[0]);
            // At point 0 the spectra hold 2 and 4. That gives a mean of 3, a maximum of 4, and a
            // standard deviation of sqrt(2), because the squared deviations 1 + 1 are divided by n
            // − 1 = 1.
            Assert.Equal(Math.Sqrt(2), set[4].Values[0], 9);

            Click("sortSpectraMainMenu_Click", "sortByNameMainMenu");
            // The order ignores case: an ordinal comparison would put "Std.dev." before lowercase
            // "s0".
            Assert.Equal(new[] { "Average of 2 spectra", "Maximum of 2 spectra", "s0", "s1", "Std.dev. of 2 spectra" }, Names());
            Click("sortSpectraMainMenu_Click", "sortByDateMainMenu");
            // By date the oldest spectrum comes first: s1 was taken in 2010, before s0.
            Assert.Equal("s1", set[0].Name);
            set.Do(new ChangeNameSpectrumCmd("20 nm", Array.IndexOf(Names(), "s0"), set));
            set.Do(new ChangeNameSpectrumCmd("3 nm", 0, set));
            // "3 nm" comes before "20 nm", so the number in the name is compared as a value, not
            // as text.
            Click("sortSpectraMainMenu_Click", "sortByValueFromNameMainMenu");
            Assert.Equal(new[] { "3 nm", "20 nm" }, Names().Take(2));

            set[0].Color = set[1].Color = Color.Black;
            // Two black spectra among five become five distinct colors, none of them black.
            Click("resetDiagramColorsMainMenu_Click");
            var colors = Enumerable.Range(0, set.Count).Select(i => set[i].Color).ToArray();
            Assert.Equal(5, colors.Distinct().Count());
            Assert.DoesNotContain(Color.Black, colors);
        }

        [Fact]
        public void ToolWindowsListTheValuesAndPlotThePeakWidthsOfTheSelectedSpectrum()
        {
            var set = TwoSpectra(selected: 1);
            // s0 now has one peak of height 6 at 450 nm, and it is the only selected spectrum.
            set.Do(new ChangeValuesSpectrumCmd(new double[] { 0, 0, 0, 2, 4, 6, 4, 2, 0, 0, 0 }, 0, set));
            set.DoSelectionChanged();
            var values = new SpectrumValuesForm { SpectraSet = set };
            Assert.Equal("     3  430.00      2.00", Get<TextBox>(values).Lines[3]);

            var widths = new PeakWidthDiagram { SpectraSet = set };
            var diagram = Get<Diagram>(widths);
            // Single also checks that exactly one data layer holds the widths.
            var curve = diagram.Layers.OfType<Diagram.DoublePrecDataLayer>().Single();
            Assert.Equal(new double[] { 450 }, curve.DataX);
            Assert.Equal(30, curve.DataY[0], 6);   // half height 3 is crossed at 435 and 465 nm
            // The one peak is drawn as a point: a line through a single point is refused by GDI+.
            using (var bitmap = new Bitmap(diagram.Width, diagram.Height))
            using (var gr = Graphics.FromImage(bitmap))
            {
                // The transform is computed from the graphics before drawing; the test passes when
                // both calls run without an exception.
                Call(diagram, "updateTransform", gr);
                Call(diagram, "drawCanvasToGraphics", gr);
            }
        }

        [Fact]
        public void ToolWindowsCloseWithoutASetAndKeepNoHandlerOnTheSetsTheyShowed()
        {
            // Each tool window must open and close without a SpectraSet assigned.
            var widths = new PeakWidthDiagram();
            widths.Show();
            widths.Close();
            var properties = new SpectrumPropertiesForm();
            properties.Show();
            properties.Close();
            var values = new SpectrumValuesForm();
            values.Show();
            values.Close();

            SpectraSet first = TwoSpectra(), second = TwoSpectra();
            properties = new SpectrumPropertiesForm { SpectraSet = first };
            // Assigning the same set twice and then another must leave a handler only on the set
            // assigned last.
            properties.SpectraSet = first;
            properties.SpectraSet = second;
            properties.Show();
            // Both spectra of the default TwoSpectra are selected.
            Assert.StartsWith("2 spectra selected.", Get<TextBox>(properties).Text);
            properties.Close();
            // The closed window is not updated by either set.
            first.DoDataChanged();
            second.DoDataChanged();
        }

        [Fact]
        public void ReferenceLinesFileGivesPositionsColorsOrientationAndLabels()
        {
            string file = Path.GetTempFileName();
            try
            {
                // The first line is a header. Each entry is tab-separated into a position, an
                // optional "horizontal", a color name or # hex value, and a label.
                File.WriteAllText(file, "Reference lines\n532\tgreen\tNd:YAG\n20000\thorizontal\tblue\tlevel\n436\t#FF00FF\tHg\n");
                var layer = SpectrumDiagram.LoadReferenceLinesFromFile(file);
                Assert.Equal(new double[] { 532, 20000, 436 }, layer.Position);
                Assert.Equal(new[] { false, true, false }, layer.IsHorizontal);
                Assert.Equal(new[] { "Nd:YAG", "level", "Hg" }, layer.Label);
                // On the second entry the color follows "horizontal", so its fields are shifted by
                // one.
                Assert.Equal(Color.Blue.ToArgb(), layer.Color[1].ToArgb());
                Assert.Equal(Color.Magenta.ToArgb(), layer.Color[2].ToArgb());
            }
            finally
            {
                // The temporary file is removed even when an assertion fails.
                File.Delete(file);
            }
        }

        [Fact]
        public void DiagnosticsWithoutADeviceNameTheProgramAndTheSystem()
        {
            // Passing null stands for having no spectrometer open.
            string text = DiagnosticTools.GetDiagnosticsFile(null);
            Assert.StartsWith(AboutBox.AssemblyTitle + " " + AboutBox.AssemblyVersion + " Diagnostic Information", text);
            Assert.Contains("SYSTEM INFORMATION:", text);
            Assert.Contains("No spectrometer open.", text);
        }
    }
}
