/*
 * Tests the editing dialogs, the sweep, the temperature log, the options and the properties panel
 * by setting their controls and clicking their buttons. The dialogs work on the spectra set that
 * TwoSpectra returns, or on an opened simulated spectrometer. Several dialogs show their change on
 * the set while they are still open: OK keeps the change and Cancel restores the values.
 */
using System.Linq;
using System.Windows.Forms;
using AuxClasses;
using AuxControls;
using DeviceClasses;
using Inspective.Dialogs;
using Inspective.Properties;
using Inspective.UserControls;
using SpectralData;
using Xunit;
using static Inspective.Tests.TestHelpers;

namespace Inspective.Tests
{
    // The dialogs are driven through their own controls, as a user would: run under xvfb-run -a.
    public class DialogTests
    {
        [Fact]
        public void AdjustOffsetMovesTheMinimumOfTheSelectedSpectrumAndCancelUndoesIt()
        {
            var set = TwoSpectra(selected: 1);
            var form = new AdjustOffsetForm(set);
            form.Show();
            // The offset target is set directly, and the combo box then picks how it is applied.
            Get<FloatBox>(form).Value = 5;
            Get<ComboBox>(form).SelectedIndex = 1;  // for a minimum value of
            Close(form, DialogResult.OK);
            // The minimum 2 is moved to 5, so every value rises by 3: 2..12 becomes 5..15. The
            // other spectrum keeps its first value of 4.
            Assert.Equal(new double[] { 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15 }, set[0].Values);
            Assert.Equal(4, set[1].Values[0]);
            // The whole OK'd change is undone in one step.
            set.Undo();
            Assert.Equal(2, set[0].Values[0]);

            form = new AdjustOffsetForm(set);
            form.Show();
            // With the mode left as the dialog opens, typing 3 shows 2 + 3 = 5 at once, before OK.
            // The Cancel below restores 2.
            Type(Get<FloatBox>(form), "3");
            Assert.Equal(5, set[0].Values[0]);
            Close(form, DialogResult.Cancel);
            Assert.Equal(2, set[0].Values[0]);
        }

        [Fact]
        public void ArithmeticOperationSubtractsAnotherSpectrumOrDividesByAValue()
        {
            var set = TwoSpectra(selected: 1);
            var form = new ArithmeticOperationsForm(set);
            form.Show();
            Get<ComboBox>(form, 1).SelectedIndex = 1;  // itself minus
            Get<ComboBox>(form, 0).SelectedIndex = 2;  // spectrum s1
            Close(form, DialogResult.OK);
            // The first value is 2 − 4 = −2; each later value drops the same way.
            Assert.Equal(new double[] { -2, -3, -4, -5, -6, -7, -8, -9, -10, -11, -12 }, set[0].Values);

            form = new ArithmeticOperationsForm(set);
            form.Show();
            Get<ComboBox>(form, 1).SelectedIndex = 3;  // itself divided by the value 0
            Close(form, DialogResult.OK);
            // After the subtraction the first value is −2, and −2 / 0 gives negative infinity in
            // double arithmetic.
            Assert.True(double.IsNegativeInfinity(set[0].Values[0]));
        }

        [Fact]
        public void ChangeWavelengthsInterpolatesOntoAnEvenAxisAndRejectsAZeroFactor()
        {
            var set = TwoSpectra(selected: 1);
            var form = new ChangeWavelengthsForm(set);
            form.Show();
            Get<ComboBox>(form).SelectedIndex = 1;  // interpolate onto even wavelengths
            Type(Get<FloatBox>(form, 1), "450");
            Type(Get<IntegerBox>(form), "6");
            Close(form, DialogResult.OK);
            // From 400 to 450 with 6 points, the step is (450 − 400) / (6 − 1) = 10.
            Assert.Equal(new double[] { 400, 410, 420, 430, 440, 450 }, set.Wavelengths.Lambdas);
            Assert.Equal(new double[] { 2, 3, 4, 5, 6, 7 }, set[0].Values);

            form = new ChangeWavelengthsForm(set);
            form.Show();
            Type(Get<FloatBox>(form, 0), "10");
            // Typing into the first box moves the axis at once, while the dialog is open.
            Assert.Equal(410, set.Wavelengths.Lambdas[0]);
            Type(Get<FloatBox>(form, 1), "0");  // a factor of 0 gives no axis
            Assert.False(Get<Button>(form).Enabled);
            // With no valid axis, OK is disabled and the shown wavelengths return to 400.
            Assert.Equal(400, set.Wavelengths.Lambdas[0]);
            Close(form, DialogResult.Cancel);
            Assert.Equal(400, set.Wavelengths.Lambdas[0]);
        }

        [Fact]
        public void CalibrateWavelengthsFitsThePeakPixelsToTheTypedWavelengths()
        {
            var spectrometer = new SimulatedSpectrometer();
            spectrometer.Open();
            try
            {
                int n = spectrometer.PixelCount;
                var wavelengths = new Wavelengths(n);
                var lamp = new Spectrum("lamp", wavelengths, DateTime.MinValue);
                for (int i = 0; i < n; i++)
                    lamp.Values[i] = Math.Exp(-Math.Pow(i - 200, 2)) + Math.Exp(-Math.Pow(i - 1000, 2));
                lamp.CalculateSpectrumValues();
                var form = new CalibrateWavelengthsForm(spectrometer, lamp);
                form.Show();
                var grid = Get<DataGridView>(form);
                var fit = form.Controls.OfType<Button>().First(b => b.Text == "Fit");
                var result = Get<TextBox>(form);
                // One row per peak found in the lamp spectrum.
                Assert.Equal(2, grid.Rows.Count);

                // The third column takes the typed reference wavelength.
                grid.Rows[0].Cells[2].Value = "400";
                fit.PerformClick();
                // The order the dialog opens with is 3, which needs 4 points; the fit is refused
                // with one.
                Assert.StartsWith("A polynomial of order 3 needs at least 4 reference wavelengths; 1 are given.", result.Text);

                grid.Rows[1].Cells[2].Value = "600";
                Get<ComboBox>(form).SelectedIndex = 0;  // order 1
                fit.PerformClick();
                // A line through (200, 400) and (1000, 600) has slope 200 / 800 = 0.25 and
                // intercept 400 − 0.25 × 200 = 350.
                Assert.Contains("WavelengthCoeff0 = 350" + Environment.NewLine + "WavelengthCoeff1 = 0.25" + Environment.NewLine, result.Text);
            }
            finally
            {
                spectrometer.Close();
            }
        }

        [Fact]
        public void ParameterSweepStepsTheExposureTimeAndNamesTheSpectra()
        {
            var spectrometer = new SimulatedSpectrometer();
            spectrometer.Open();
            try
            {
                var panel = new SpectrometerPanel { SpectraSet = new SpectraSet() };
                panel.Spectr = spectrometer;
                var form = new ParameterSweepForm { SpectrometerPanel = panel, Spectrometer = spectrometer };
                form.Show();
                Type(Get<FloatBox>(form, 0), "20");
                Type(Get<FloatBox>(form, 1), "40");
                // From 20 to 40 ms in 3 steps gives 20, 30 and 40 ms.
                Type(Get<IntegerBox>(form), "3");
                form.Controls.OfType<Button>().First(b => b.Text == "Start").PerformClick();
                // Start sets the first sweep value, 20 ms = 0.02 s, on the spectrometer.
                Assert.Equal(0.02f, spectrometer.ExposureTime, 5);
                Assert.Equal("Exposure time 20 ms", form.GetCurrentSpectrumName(null));
                Assert.True(form.SetNextSweepValue());
                // Two steps go from 20 to 30 to 40 ms.
                Assert.True(form.SetNextSweepValue());
                Assert.Equal("Exposure time 40 ms", form.GetCurrentSpectrumName(null));
                Assert.Equal(0.04f, spectrometer.ExposureTime, 5);
                // After the last value, the next step returns false.
                Assert.False(form.SetNextSweepValue());
                // The panel's stop handler is called directly to end the run that Start began.
                panel.stopButton_Click(this, EventArgs.Empty);
            }
            finally
            {
                spectrometer.Close();
            }
        }

        [Fact]
        public void TemperatureLogPlotsMinutesBeforeTheNewestReadingWithoutUnknownOnes()
        {
            var times = new RingBuffer<DateTime>(5);
            // Each buffer holds 5 entries, so after 7 additions the readings of minutes 2 to 6
            // remain: 22, 23, 24, −300 and 26.
            var temperatures = new RingBuffer<float>(5);
            var start = new DateTime(2024, 1, 1, 12, 0, 0);
            for (int i = 0; i < 7; i++)
            {
                times.Add(start.AddMinutes(i));
                // The −300 at minute 5 is the unknown reading that the plot must leave out.
                temperatures.Add(i == 5 ? -300f : 20 + i);
            }
            var form = new TemperatureLogForm();
            form.Update(times, temperatures);
            var curve = Get<Diagram>(form).Layers.OfType<Diagram.DoublePrecDataLayer>().Single();
            // X is minutes before the newest reading at minute 6: −4, −3, −2, then 0. The −1 at
            // minute 5 is dropped.
            Assert.Equal(new double[] { -4, -3, -2, 0 }, curve.DataX);
            Assert.Equal(new double[] { 22, 23, 24, 26 }, curve.DataY);
        }

        [Fact]
        public void OptionsApplyStoresTheSettingsAndCallsBack()
        {
            // The setting is saved here and restored in finally, so the test leaves the stored
            // option as it found it.
            bool experimental = Settings.Default.ExperimentalFeatures;
            try
            {
                int calls = 0;
                var form = new OptionsForm { UpdateCallback = () => calls++ };
                form.Show();
                // The first check box has to be the experimental features option for the check
                // below to hold.
                form.Controls.OfType<CheckBox>().First().Checked = !experimental;
                form.Controls.OfType<Button>().First(b => b.Text == "Apply").PerformClick();
                Assert.Equal(!experimental, Settings.Default.ExperimentalFeatures);
                // One Apply calls the update callback exactly once.
                Assert.Equal(1, calls);
            }
            finally
            {
                Settings.Default.ExperimentalFeatures = experimental;
            }
        }

        [Fact]
        public void SpectrumPropertiesPanelShowsTheSelectedSpectrum()
        {
            var panel = new SpectrumProperties { SpectraSet = TwoSpectra(selected: 1) };
            Assert.StartsWith("Spectrum 's0' selected.", Get<TextBox>(panel).Text);
        }
    }
}
