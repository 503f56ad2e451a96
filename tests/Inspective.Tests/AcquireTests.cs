/*
 * Drives SpectrometerPanel through its controls and handlers against the simulator, a subclass of
 * it that can stop answering, and a GalsafenLinkSpectrometer opened on the port of the class
 * fixture. Timer ticks and button clicks are called directly, so acquisition moves on only when a
 * test calls them. Each test opens its own device, hands it to the panel through Spectr and closes
 * it through CloseDevice before it ends, mostly in a finally block, so no device stays open for
 * the next test.
 */
using System;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using AuxControls;
using DeviceClasses;
using SpectralAcquisition;
using SpectralData;
using Xunit;
using static Inspective.Tests.TestHelpers;

namespace Inspective.Tests
{
    /// <summary>
    /// The spectrometer panel's device and acquisition jobs, driven through its controls; the
    /// readout timer's tick is called as the timer would.
    /// </summary>
    public class AcquireTests : IClassFixture<GalsafenLinkDevicePair>
    {
        /// <summary>
        /// One fixture instance is shared by every test of this class; its Port is where the
        /// GalsafenLinkSpectrometer is opened.
        /// </summary>
        readonly GalsafenLinkDevicePair pair;

        public AcquireTests(GalsafenLinkDevicePair pair) { this.pair = pair; }

        /// <summary>
        /// Calls one of the panel's event handlers, as its control or timer would.
        /// </summary>
        static void Raise(SpectrometerPanel panel, string handler) => Call(panel, handler, panel, EventArgs.Empty);

        [Fact]
        public void ThePanelOpensTheSimulatorOnlyWhenAskedAndHandsItsSettingsOn()
        {
            // The panel sits on a shown form in this test only; the finally block closes that form
            // again.
            var panel = new SpectrometerPanel { SpectraSet = new SpectraSet() };
            var form = new Form();
            form.Controls.Add(panel);
            form.Show();
            var spectr = new SimulatedSpectrometer();
            try
            {
                // The silent open at start finds only the simulator, which is never opened unasked.
                panel.OpenDevice(true, false);
                Assert.False(panel.IsOpen);

                // The device is opened before it is handed to the panel, and the values typed
                // afterwards reach it through the panel.
                spectr.Open();
                panel.Spectr = spectr;
                // The box takes milliseconds and the device seconds: 20 typed becomes 0.02 on the
                // device, compared to five decimals to absorb float rounding.
                Type(Find<FloatBox>(panel, "expTimeFloatBox"), "20");
                Type(Find<IntegerBox>(panel, "averagingIntBox"), "3");
                Assert.Equal(0.02f, spectr.ExposureTime, 5);
                Assert.Equal(3, spectr.Averaging);

                Find<RadioButton>(panel, "autoExpRadioButton").PerformClick();
                Assert.True(spectr.AutoExposure);
                // The auto exposure time is also the limit of the exposure time.
                Type(Find<FloatBox>(panel, "autoExpTimeFloatBox"), "10");
                Assert.Equal(0.01f, spectr.AutoExposureTime, 5);
                // The exposure time of 0.02 was above the new limit of 0.01, so it is lowered to
                // 0.01 along with it.
                Assert.Equal(0.01f, spectr.ExposureTime, 5);

                // Each click toggles the state, and the second click restores it so the panel ends
                // as it began.
                bool collapsed = panel.Collapsed;
                panel.collapseButton_Click(panel, EventArgs.Empty);
                Assert.NotEqual(collapsed, panel.Collapsed);
                panel.collapseButton_Click(panel, EventArgs.Empty);

                // CloseDevice both closes the device and clears Spectr.
                panel.CloseDevice();
                Assert.False(spectr.IsOpen);
                Assert.Null(panel.Spectr);
            }
            finally
            {
                // Closing again here covers a failed assertion that skipped CloseDevice.
                spectr.Close();
                form.Close();
            }
        }

        [Fact]
        public void OpeningAnotherDeviceClosesTheOneThatIsOpen()
        {
            var panel = new SpectrometerPanel { SpectraSet = new SpectraSet() };
            // The device dialog: the simulator, then OK.
            EventHandler pick = (s, e) =>
            {
                // The handler runs on every idle of the message loop and acts only on a visible
                // SelectDeviceForm, so between dialogs it does nothing.
                foreach (var dialog in Application.OpenForms.OfType<DeviceForms.SelectDeviceForm>().Where(f => f.Visible).ToList())
                {
                    // Single throws unless exactly one item carries that text.
                    Find<ListView>(dialog, "deviceListView").Items.Cast<ListViewItem>().Single(i => i.Text == "Simulated Spectrometer").Selected = true;
                    Find<Button>(dialog, "okButton").PerformClick();
                }
            };
            Application.Idle += pick;
            try
            {
                // With the second argument set the device dialog is shown, and the Idle handler
                // answers it.
                panel.OpenDevice(false, true);
                Spectrometer first = panel.Spectr;
                panel.OpenDevice(false, true);
                // The second open yields a new instance and closes the first.
                Assert.NotSame(first, panel.Spectr);
                Assert.False(first.IsOpen);
                Assert.True(panel.Spectr.IsOpen);
            }
            finally
            {
                // The handler is removed so later tests see no dialog answered for them.
                Application.Idle -= pick;
                panel.CloseDevice();
            }
        }

        /// <summary>
        /// The simulator, until it stops answering as an unplugged device does.
        /// </summary>
        class SilentSpectrometer : SimulatedSpectrometer
        {
            /// <summary>
            /// Set only after Open, so opening and the panel's setup of the device run as on the
            /// plain simulator.
            /// </summary>
            public bool Silent;

            /// <summary>
            /// Before Silent is set both overrides defer to the simulator; afterwards each throws
            /// CommunicationException.
            /// </summary>
            public override SpectrStatus GetStatus(out int AvailableSpectra)
            {
                if (Silent) throw new CommunicationException("The device does not answer.");
                return base.GetStatus(out AvailableSpectra);
            }

            public override void CancelExposure()
            {
                if (Silent) throw new CommunicationException("The device does not answer.");
                base.CancelExposure();
            }
        }

        [Fact]
        public void AReadoutErrorOfADeviceThatStopsAnsweringIsShownAtEveryTick()
        {
            var spectr = new SilentSpectrometer();
            spectr.Open();
            var panel = new SpectrometerPanel { SpectraSet = new SpectraSet() };
            panel.Spectr = spectr;
            // Silence starts only after the panel has taken the device.
            spectr.Silent = true;
            // Tick runs one timer tick and returns the text of each dialog shown during it.
            string[] Tick() => GalsafenLinkDeviceTests.DialogsDuring(() => Raise(panel, "readoutTimer_Tick"));
            Assert.Equal(new[] { "Cannot read spectrum from device" }, Tick());
            // The second tick shows the same single message again, so the error is not shown once
            // and then suppressed.
            Assert.Equal(new[] { "Cannot read spectrum from device" }, Tick());
            panel.CloseDevice();
        }

        [Fact]
        public void TakeDarkAndReferenceAreOfferedOnlyForADeviceWithCalibrationSpectra()
        {
            using MainForm mainForm = ShowMainForm();
            // The menu items and the panel are read from the main form's fields by name.
            var panel = Field<SpectrometerPanel>(mainForm, "spectrometerPanel1");
            var takeDark = Field<ToolStripMenuItem>(mainForm, "takeDarkSpectrumMainMenu");
            var takeReference = Field<ToolStripMenuItem>(mainForm, "takeReferenceSpectrumMainMenu");
            var simulated = new SimulatedSpectrometer();
            simulated.Open();
            panel.Spectr = simulated;
            // Run once is offered for the simulator, but neither calibration item is.
            Assert.True(Field<ToolStripMenuItem>(mainForm, "runOnceMainMenu").Enabled);
            Assert.False(takeDark.Enabled || takeReference.Enabled);
            panel.CloseDevice();

            // The device on the fixture port has calibration spectra, so both items become
            // enabled.
            var galsafen = new GalsafenLinkSpectrometer(pair.Port);
            galsafen.Open();
            panel.Spectr = galsafen;
            Assert.True(takeDark.Enabled && takeReference.Enabled);
            panel.CloseDevice();
        }

        [Fact]
        public void KeepAllKeepsEverySpectrumTheDeviceHandsOver()
        {
            var spectr = new GalsafenLinkSpectrometer(pair.Port);
            spectr.Open();
            var set = new SpectraSet();
            var panel = new SpectrometerPanel { SpectraSet = set };
            panel.Spectr = spectr;
            try
            {
                // An exposure of 2 ms, so several spectra finish while the test sleeps.
                spectr.ExposureTime = 0.002f;
                // Entry 1 of the unit box selects counts per millisecond, checked on the device
                // itself.
                Choose(Find<ComboBox>(panel, "intensityUnitComboBox"), 1);
                Assert.Equal(SpectrIntensityUnits.CountsPerMs, spectr.IntensityUnit);
                panel.KeepAllSpectra = true;
                panel.runContinuouslyButton_Click(panel, EventArgs.Empty);
                Thread.Sleep(10);
                Raise(panel, "readoutTimer_Tick");
                // The spectra finished after the tick follow those it kept, one period apart.
                SpectrumData[] next = spectr.GetAllSpectrumData();
                panel.stopButton_Click(panel, EventArgs.Empty);

                Assert.InRange(set.Count, 2, 100);
                Assert.False(set.LastSpectrumIsCurrent);
                // The period is taken from the first two spectra fetched after the tick.
                TimeSpan period = next[1].TimeStamp - next[0].TimeStamp;
                for (int i = 1; i <= set.Count; i++)
                {
                    // For the last index the gap checked is from the last kept spectrum to the
                    // first one fetched afterwards, so no spectrum is missing at that boundary;
                    // each gap may differ from the period by at most 0.2 ms.
                    DateTime t = i < set.Count ? set[i].TimeStamp : next[0].TimeStamp;
                    Assert.InRange((t - set[i - 1].TimeStamp - period).Duration().TotalMilliseconds, 0, 0.2);
                }
            }
            finally { panel.CloseDevice(); }
        }

        [Fact]
        public void TheWavelengthUnitChosenInThePanelIsTheUnitOfNewSpectraAndOfTheTemporalNoise()
        {
            var spectr = new SimulatedSpectrometer();
            spectr.Open();
            spectr.ExposureTime = 1e-6f;
            var set = new SpectraSet();
            var panel = new SpectrometerPanel { SpectraSet = set };
            panel.Spectr = spectr;
            try
            {
                // Entry 4 of the unit box is the unit checked below as eV.
                Choose(Find<ComboBox>(panel, "wavelengthUnitComboBox"), 4);
                panel.runOnceButton_Click(panel, EventArgs.Empty);
                // Up to 100 ticks are run, stopping as soon as the set holds its first spectrum.
                for (int i = 0; i < 100 && set.Count == 0; i++)
                    Raise(panel, "readoutTimer_Tick");
                Assert.True(set.LastSpectrumIsCurrent);
                Assert.True(set.Wavelengths.Unit == Unit.eV);

                AcquisitionTools.MeasureTemporalNoise(spectr, set, false);
                // The noise measurement appends the average and the temporal noise after the
                // spectrum taken first.
                Assert.Equal(new[] { "spectrum 1", "Average of 100 spectra", "Temporal noise of 100 spectra" }, new[] { set[0].Name, set[1].Name, set[2].Name });
                Assert.True(set.Wavelengths.Unit == Unit.eV);
                Assert.InRange(set[1].Values[1500], 2950, 3050);  // the simulated peak that does not depend on exposure time
                double noise = 0;
                // The mean of the noise spectrum over all of its points.
                for (int i = 0; i < set[2].Length; i++) noise += set[2].Values[i] / set[2].Length;
                Assert.InRange(noise, 95, 105);  // the simulator adds noise of 100 RMS
            }
            finally
            {
                // The choice in the unit box is kept in the application settings, so it is reset
                // to 0 for later tests.
                Properties.Settings.Default.SelectedWavelengthUnit = 0;
                panel.CloseDevice();
            }
        }
    }
}
