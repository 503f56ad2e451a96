/*
 * Runs the device driver, its settings and firmware forms and the spectrometer panel against a
 * simulated device process that socat joins to a pseudo-terminal, so the serial protocol is
 * exercised without hardware. PseudoTerminal starts socat and waits for its link file to appear.
 * GalsafenLinkDevicePair names that link after the test process id and runs the device executable
 * under mono on the far side. xUnit builds one pair for the class and shares it across its tests,
 * each of which opens and closes its own driver on the same port and puts back any device setting
 * it changed. DialogsDuring and Pump drive WinForms modal dialogs and timers from the test thread.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using DeviceClasses;
using SpectralAcquisition;
using SpectralData;
using Xunit;
using static Inspective.Tests.TestHelpers;

namespace Inspective.Tests
{
    /// <summary>
    /// A pseudo-terminal that socat makes under the given COM name in the current folder, with
    /// the given socat address on its other side. The test host runs with the modem-line shim in
    /// LD_PRELOAD (set in the test project).
    /// </summary>
    public class PseudoTerminal : IDisposable
    {
        /// <summary>
        /// Serves both as the COM-style name handed to the driver and as the relative path of the
        /// link socat creates in the current folder.
        /// </summary>
        public readonly string Port;
        readonly Process socat;
        /// <summary>socat, whose standard input and output are the other side when the peer is "-".</summary>
        public Process Peer => socat;

        public PseudoTerminal(string port, string peer)
        {
            Port = port;
            // PTY with link makes the pseudo-terminal and its named link, and raw,echo=0 passes
            // bytes unchanged without echoing them back. Standard input and output are redirected,
            // which needs UseShellExecute off, so that a "-" peer can be driven through Peer.
            socat = Process.Start(new ProcessStartInfo("socat", $"PTY,link={Port},raw,echo=0 {peer}") { UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true });
            var sw = Stopwatch.StartNew();
            // socat starts asynchronously, so this polls every 20 ms for the link for up to 10 s.
            // If the link never appears the constructor still returns, and the first Open on Port
            // fails instead.
            while (!File.Exists(Port) && sw.ElapsedMilliseconds < 10000)
                System.Threading.Thread.Sleep(20);
        }

        public void Dispose()
        {
            // Kill gives socat no chance to remove its own link, so the link is deleted here,
            // after the process has exited.
            socat.Kill();
            socat.WaitForExit();
            File.Delete(Port);
        }
    }

    /// <summary>
    /// The GalsafenLink stand-in (stubs/GalsafenLinkDevice) on a pseudo-terminal, as
    /// stubs/GalsafenLinkDevice/start.sh starts it, under a COM name of its own.
    /// </summary>
    public class GalsafenLinkDevicePair : PseudoTerminal
    {
        /// <summary>
        /// The process id keeps link names apart between concurrent test processes. The EXEC
        /// address is quoted so that socat takes the mono command line, spaces included, as one
        /// address, and the executable is found in the test output folder.
        /// </summary>
        public GalsafenLinkDevicePair()
            : base("COM" + Process.GetCurrentProcess().Id, $"\"EXEC:mono {Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "GalsafenLinkDevice.exe")}\"") { }
    }

    public class GalsafenLinkDeviceTests : IClassFixture<GalsafenLinkDevicePair>
    {
        readonly GalsafenLinkDevicePair pair;

        public GalsafenLinkDeviceTests(GalsafenLinkDevicePair pair) { this.pair = pair; }

        /// <summary>
        /// A new driver on the shared port for each test. Tests close it before anything else opens
        /// the same port.
        /// </summary>
        GalsafenLinkSpectrometer Open()
        {
            var spectr = new GalsafenLinkSpectrometer(pair.Port);
            spectr.Open();
            return spectr;
        }

        [Fact]
        public void OpensOverTheSerialLineAndTakesASpectrum()
        {
            GalsafenLinkSpectrometer spectr = Open();
            Assert.Equal(new[] { "Galsafen", "Siena" }, new[] { spectr.Manufacturer, spectr.DeviceName });
            Assert.Equal(2048, spectr.PixelCount);
            Assert.Equal(350f, spectr.Wavelengths[0]);
            spectr.ExposureTime = 0.02f;
            spectr.Averaging = 2;
            spectr.StartExposure(1);
            SpectrumData spd = WaitForSpectrum(spectr);

            // After a single exposure has been fetched, the device reports Idle again.
            Assert.Equal(SpectrStatus.Idle, spectr.GetStatus());
            Assert.Equal(0.02f, spd.ExposureTime);
            Assert.Equal(2, spd.Averaging);
            Assert.Equal("counts", spd.IntensityUnit);
            // The line of the light at 650 nm.
            Assert.InRange(spectr.Wavelengths[Array.IndexOf(spd.Values, spd.Values.Max())], 648, 652);
            spectr.Close();
            Assert.False(spectr.IsOpen);
        }

        [Fact]
        public void DarkAndReferenceSpectraGiveTransmittance()
        {
            GalsafenLinkSpectrometer spectr = Open();
            spectr.ExposureTime = 0.02f;
            spectr.TakeDarkSpectrum();
            SpectrumData dark = WaitForSpectrum(spectr);
            spectr.TakeReferenceSpectrum();
            WaitForSpectrum(spectr);
            // The dark spectrum stays stored in the device and reads back unchanged after the
            // reference has been taken.
            Assert.Equal(dark.Values, spectr.ReadCalibrSpectrum(GalsafenLinkSpectrometer.CalibrSpectra.DarkSpectrum).Values);

            spectr.IntensityUnit = SpectrIntensityUnits.Transmittance;
            spectr.StartExposure(1);
            SpectrumData spd = WaitForSpectrum(spectr);
            // Set back to counts right after the read, before any assertion can fail, so the
            // driver does not keep returning transmittance.
            spectr.IntensityUnit = SpectrIntensityUnits.Counts;
            Assert.Equal("%", spd.IntensityUnit);
            // The sample is measured under the same light and exposure as the reference, so the
            // transmittance at pixel 1500 comes out at about 100 %.
            Assert.InRange(spd.Values[1500], 95, 105);
            spectr.Close();
        }

        [Fact]
        public void ContinuousSpectraAreReadAllAtOnce()
        {
            GalsafenLinkSpectrometer spectr = Open();
            spectr.ExposureTime = 0.005f;
            // The count -2 starts the continuous mode that this test is about; it runs until
            // CancelExposure.
            spectr.StartExposure(-2);
            // At 5 ms per exposure, 100 ms leaves time for roughly 20 spectra to queue.
            System.Threading.Thread.Sleep(100);
            // The count is sampled before the read, and more spectra can arrive in between. The
            // read therefore returns at least this many: if 15 are reported, the length must lie
            // between 15 and 100.
            spectr.GetStatus(out int available);
            SpectrumData[] all = spectr.GetAllSpectrumData();
            spectr.CancelExposure();

            Assert.InRange(all.Length, Math.Max(available, 2), 100);
            Assert.All(all, spd => Assert.Equal(2048, spd.PixelCount));
            Assert.Equal(SpectrStatus.Idle, spectr.GetStatus());
            spectr.Close();
        }

        [Fact]
        public void UserDataIsWrittenAndReadBack()
        {
            GalsafenLinkSpectrometer spectr = Open();
            spectr.WriteUserData(Encoding.ASCII.GetBytes("hello"));
            Assert.Equal("hello", Encoding.ASCII.GetString(spectr.ReadUserData()));
            // A 5000-byte block is refused with ArgumentException.
            Assert.Throws<ArgumentException>(() => spectr.WriteUserData(new byte[5000]));
            // An empty write clears the user data, after which reading them throws. It also leaves
            // the device with no user data for other tests.
            spectr.WriteUserData(new byte[0]);
            Assert.Throws<InvalidOperationException>(() => spectr.ReadUserData());
            spectr.Close();
        }

        [Fact]
        public void AStringRegisterEndsWithItsReply()
        {
            GalsafenLinkSpectrometer spectr = Open();
            // User data are bytes with no NUL after them, read after a longer string.
            spectr.WriteUserData(Encoding.ASCII.GetBytes("hi"));
            // The longer string is read first. If a string were read past the end of its reply,
            // the "hi" read that follows would show leftover bytes from it.
            Assert.Equal("Galsafen", spectr.ReadString(0x2002));
            Assert.Equal("hi", spectr.ReadString(0x4003));
            spectr.Close();
            // The general device class is checked on the same port once the driver has closed it.
            var device = new BasicDevice(pair.Port);
            device.Open();
            Assert.Equal("Galsafen", device.ReadString(0x2002));
            Assert.Equal("hi", device.ReadString(0x4003));
            device.Close();
            // Reopened only to clear the user data again.
            spectr.Open();
            spectr.WriteUserData(new byte[0]);
            spectr.Close();
        }

        [Fact]
        public void ErrorCodesAndMissingRepliesThrow()
        {
            GalsafenLinkSpectrometer spectr = Open();
            // Error codes in the reply's status word.
            Assert.Throws<ArgumentException>(() => spectr.ExposureTime = 20f);
            // No spectrum has been taken yet.
            Assert.Throws<InvalidOperationException>(() => spectr.GetSpectrumData());
            // Null data with -1 removes the stored dark spectrum. With SubtractDark on, the device
            // then refuses the exposure, and the exception message names the missing dark.
            spectr.WriteCalibrSpectrum(GalsafenLinkSpectrometer.CalibrSpectra.DarkSpectrum, null, -1);
            spectr.SubtractDark = true;
            var ex = Assert.Throws<Exception>(() => spectr.StartExposure(1));
            Assert.Contains("Dark spectrum missing", ex.Message);
            spectr.SubtractDark = false;
            // The watchdog test hangs the device: no reply within the timeout, then it restarts.
            Assert.Throws<CommunicationException>(() => spectr.ReadInt(254));
            // Gives the device time to restart. The next read of the pixel-count register shows it
            // answers again.
            System.Threading.Thread.Sleep(1500);
            Assert.Equal(2048, spectr.ReadInt(0x2007));
            spectr.Close();
        }

        /// <summary>
        /// Runs the message loop (timers, Shown) until the condition holds.
        /// </summary>
        static void Pump(Func<bool> until)
        {
            var sw = Stopwatch.StartNew();
            // The condition is checked before each round of DoEvents, with a 10 s limit and a 5 ms
            // pause so the loop does not spin.
            while (!until() && sw.ElapsedMilliseconds < 10000)
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(5);
            }
            // A timeout fails the test instead of leaving it hanging.
            Assert.True(until());
        }

        /// <summary>
        /// The captions of the dialogs and message boxes that the action shows; each is closed (as
        /// cancelled) as it opens, but a file dialog opens the given file if there is one.
        /// </summary>
        internal static string[] DialogsDuring(Action action, string file = null)
        {
            var captions = new System.Collections.Generic.List<string>();
            // Idle fires again and again while a dialog stays open. The set ensures each modal
            // form is answered only once.
            var answered = new System.Collections.Generic.HashSet<Form>();
            // Idle is raised from the nested message loop of a modal dialog too, so the handler
            // sees each dialog while the action is still blocked in showing it.
            EventHandler idle = (s, e) =>
            {
                // The list is a copy because closing a form changes Application.OpenForms during
                // enumeration.
                foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f.Modal && answered.Add(f)).ToList())
                {
                    captions.Add(box.Text);
                    // A file dialog is recognised by its editable combo box for the file name.
                    // With no file given, every dialog is just closed.
                    ComboBox fileName = file == null ? null : All(box).OfType<ComboBox>().FirstOrDefault(c => c.DropDownStyle == ComboBoxStyle.DropDown);
                    if (fileName == null)
                        box.Close();
                    else
                    {
                        fileName.Text = file;
                        // Clicking Open accepts the typed name, just as a user would.
                        All(box).OfType<Button>().First(b => b.Text == "Open").PerformClick();
                    }
                }
            };
            Application.Idle += idle;
            try { action(); }
            finally { Application.Idle -= idle; }
            return captions.ToArray();
        }

        [Fact]
        public void CalibrationMenusRestoreWriteReadAndDeleteCalibrationSpectra()
        {
            GalsafenLinkSpectrometer spectr = Open();
            using MainForm mainForm = ShowMainForm();
            var panel = Field<SpectrometerPanel>(mainForm, "spectrometerPanel1");
            panel.Spectr = spectr;
            var set = Field<SpectraSet>(mainForm, "spectraSet");
            // The same handler serves several menu items and tells them apart by sender. Each
            // handler is therefore invoked with the named menu item as sender, and the captions of
            // the dialogs it raised are returned.
            string[] Click(string handler, string item) => DialogsDuring(() => Call(mainForm, handler, Field<object>(mainForm, item), EventArgs.Empty));
            void Select(int index)
            {
                // Leaves exactly the spectrum at index selected before the selection change is
                // raised.
                for (int i = 0; i < set.Count; i++) set[i].Selected = i == index;
                set.DoSelectionChanged();
            }

            // The confirmation box is answered by closing it, so only its caption is checked.
            Assert.Equal(new[] { "Restore Factory Calibration" }, Click("restoreFactoryCalibration_Click", "restoreFactoryDarkSpecMainMenu"));
            // Each successful read adds a spectrum to the set: the stored dark spectrum at index 0
            // and the factory dark at index 1, with equal values.
            Assert.Empty(Click("readCalibration_Click", "readDarkSpectrumMainMenu"));
            Assert.Empty(Click("readCalibration_Click", "readFactoryDarkSpecMainMenu"));
            Assert.Equal(set[1].Values, set[0].Values);

            // The dark spectrum as reflectance standard: flagged as one, its unit from its maximum.
            Select(0);
            // The selected dark spectrum is written as reflectance standard and read back as the
            // third spectrum.
            Assert.Equal(new[] { "Calibration spectrum written successfully" }, Click("writeCalibration_Click", "writeReflecStandardMainMenu"));
            Assert.Empty(Click("readCalibration_Click", "readReflecStandardMainMenu"));
            Assert.Equal(set[0].Values, set[2].Values);
            Assert.Equal(3, set[2].AppliedProcessing & 15);
            Assert.Equal("%", set[2].IntensityUnit.ToString());
            Assert.Equal(new[] { "Calibration spectrum deleted successfully" }, Click("deleteCalibration_Click", "deleteReflecStandardMainMenu"));
            // After deletion the read fails with a message and adds nothing, so the set stays at
            // three spectra.
            Assert.Equal(new[] { "Cannot Read Calibration Spectrum" }, Click("readCalibration_Click", "readReflecStandardMainMenu"));
            Assert.Equal(3, set.Count);

            // Factory spectra need the device's passcode, which is not known.
            Select(0);
            // The passcode prompt is closed as cancelled, so the write then fails with its own
            // message.
            Assert.Equal(new[] { "Passcode Required for Writing Factory Dark Spectrum", "Cannot Write Calibration Spectrum" },
                Click("writeCalibration_Click", "writeFactoryDarkSpecMainMenu"));
            panel.CloseDevice();
        }

        [Fact]
        public void AllDeviceSettingsFormShowsTheTablesAndWritesAnEditedParameter()
        {
            GalsafenLinkSpectrometer spectr = Open();
            var form = new GalsafenLinkDeviceSettingsForm(spectr);
            int changed = 0;
            // Counts how often the form reports a change to the device, which must happen once per
            // write.
            form.SpectrometerChanged += (s, e) => changed++;
            form.Show();
            var parameters = Field<ListView>(form, "paramListView");
            // The tables fill after Show, so the message loop runs until the measured-value table
            // has its 9 rows.
            Pump(() => Field<ListView>(form, "measValuesListView").Items.Count == 9);
            // In these lists the item text is the value, the third column the name and the fourth
            // the unit.
            Assert.Equal("Averaging", parameters.Items[1].SubItems[2].Text);
            Assert.Equal("us", parameters.Items[0].SubItems[3].Text);
            var properties = Field<ListView>(form, "devPropListView");
            Assert.Equal(new[] { "Siena", "4.4.2.0" }, new[] { properties.Items[3].Text, properties.Items[5].Text });
            var temperature = Field<ListView>(form, "measValuesListView").Items.Cast<ListViewItem>().Single(i => i.SubItems[2].Text == "Temperature");
            Assert.Equal("°C", temperature.SubItems[3].Text);

            // The value typed into the list, then Write To Device.
            Call(parameters, "OnAfterLabelEdit", new LabelEditEventArgs(1, "7"));
            Field<Button>(form, "writeParamButton").PerformClick();
            Assert.Equal(1, changed);
            Assert.Equal(7, spectr.Averaging);
            Assert.Equal("7", parameters.Items[1].Text);
            // Defaults bring averaging back to 1, which also restores the device for other tests.
            Field<Button>(form, "writeDefaultsButton").PerformClick();
            Assert.Equal(1, spectr.Averaging);

            // Device properties need the device's passcode, which is not known: its refusal is shown.
            Field<TabControl>(form, "tabControl1").SelectedIndex = 1;
            // Item 21 is the sampling point, the property the file test below loads.
            Call(properties, "OnAfterLabelEdit", new LabelEditEventArgs(21, "40"));
            // The passcode is not the device's, so the write is refused and only its error box
            // appears.
            Field<Control>(form, "passCodeTextBox").Text = "1234";
            Assert.Equal(new[] { "Cannot write device properties" }, DialogsDuring(Field<Button>(form, "writeDevPropButton").PerformClick));
            // The save dialog is closed as cancelled, so no file is written.
            Assert.Equal(new[] { "Save device properties to file" }, DialogsDuring(Field<Button>(form, "saveToFileButton").PerformClick));
            form.Close();
            spectr.Close();
        }

        [Fact]
        public void DevicePropertiesFromAFileWithAValueOutOfRangeAreRefusedAndTheValueKept()
        {
            GalsafenLinkSpectrometer spectr = Open();
            var form = new GalsafenLinkDeviceSettingsForm(spectr);
            form.Show();
            var properties = Field<ListView>(form, "devPropListView");
            Pump(() => Field<ListView>(form, "measValuesListView").Items.Count == 9);
            string file = Path.Combine(Path.GetTempPath(), "GalsafenLinkDeviceTests.json");
            // 100 is outside the sampling point's range.
            File.WriteAllText(file, "{ \"DeviceProperties\": { \"SamplingPoint\": 100 } }");
            Field<TabControl>(form, "tabControl1").SelectedIndex = 1;
            // The open dialog receives the file, and then the load is refused.
            Assert.Equal(new[] { "Load device properties from file", "Cannot load device properties from file" },
                DialogsDuring(Field<Button>(form, "loadFromFileButton").PerformClick, file));
            // The sampling point lies between 1 and 78.
            Assert.Equal("39", properties.Items[21].Text);
            form.Close();
            spectr.Close();
            // Removes the temporary file this test created.
            File.Delete(file);
        }

        [Fact]
        public void MeasuredValuesThatCannotBeReadStopTheirTimerAtTheFirstTick()
        {
            GalsafenLinkSpectrometer spectr = Open();
            var form = new GalsafenLinkDeviceSettingsForm(spectr);
            // The device is gone before the tables are read.
            spectr.Close();
            // With the device closed, reading each of the three tables during Show fails with its
            // own message.
            Assert.Equal(new[] { "Cannot read parameters", "Cannot read device properties", "Cannot read measured values" }, DialogsDuring(form.Show));
            var timer = Field<System.Windows.Forms.Timer>(form, "readValuesTimer");
            // Selecting the measured-values tab starts the timer that rereads them.
            Field<TabControl>(form, "tabControl1").SelectedIndex = 2;
            Assert.True(timer.Enabled);
            // One tick shows one error and stops the timer, so a closed device does not raise a
            // new box on every tick.
            Assert.Equal(new[] { "Cannot read measured values" }, DialogsDuring(() => Call(form, "UpdateMeasuredValues", timer, EventArgs.Empty)));
            Assert.False(timer.Enabled);
            form.Close();
        }

        [Fact]
        public void WritingFirmwareAfterTheBootloaderWasStartedGoesOnToTheBootloader()
        {
            GalsafenLinkSpectrometer spectr = Open();
            var form = new FirmwareUpdateForm(spectr);
            form.Show();
            string file = Path.Combine(Path.GetTempPath(), "GalsafenLinkDeviceTests.bin");
            // 256 zero bytes are enough for the write to reach the point of connecting.
            File.WriteAllBytes(file, new byte[0x100]);
            Field<TextBox>(form, "customFilenameTextBox").Text = file;
            // What Enter Bootloader leaves when it finds the bootloader: the device closed, the
            // bootloader device kept.
            spectr.Close();
            // Sets the private bootloader device through reflection, since Enter Bootloader cannot
            // find one here.
            form.GetType().GetField("dfuDevice", BindingFlags.NonPublic | BindingFlags.Instance)
                .SetValue(form, new GalsafenLinkFirmwareUpdate(@"\\?\usb#vid_0483&pid_df11#1#{00000000-0000-0000-0000-000000000000}"));
            // The write's dialogs are closed as they open; only the log is checked.
            DialogsDuring(() => Call(form, "writeFirmwareButton_Click", form, EventArgs.Empty));
            // The bootloader itself cannot be reached here.
            Assert.Contains("Connecting to bootloader:", Field<TextBox>(form, "logBox1").Text);
            form.Close();
            File.Delete(file);
        }

        [Fact]
        public void CalibratedSpectraUseTheSensitivityThatCalibrateSensitivityWrites()
        {
            GalsafenLinkSpectrometer spectr = Open();
            // The first calibration: none in the device yet.
            spectr.WriteCalibrSpectrum(GalsafenLinkSpectrometer.CalibrSpectra.SensitivityCal, null, -1);
            spectr.ExposureTime = 0.02f;
            spectr.TakeDarkSpectrum();
            WaitForSpectrum(spectr);
            spectr.SubtractDark = true;
            spectr.StartExposure(1);
            // Turned into a Spectrum on the device's wavelengths, as the form expects its selected
            // spectrum.
            Spectrum measured = AcquisitionTools.ConvertSpectrumFromDevice(WaitForSpectrum(spectr), "lamp", Color.Black, AcquisitionTools.GetWavelengthsFromDevice(spectr));
            var reference = new Spectrum("lamp reference", measured.Wavelengths, DateTime.Now);
            // A linear reference: at pixel 1000 it is 20 + 0.01 × 1000 = 30, which is why the
            // calibrated value there is expected between 27 and 33.
            for (int i = 0; i < reference.Length; i++) reference.Values[i] = 20 + 0.01 * i;

            var form = new CalibrateSensitivityForm(spectr) { SelectedSpectrum = measured };
            form.Show();
            Assert.True(Field<Button>(form, "loadReferenceButton").Enabled);
            // What Load does with the reference file once it is read.
            form.GetType().GetField("referenceSpectrum", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(form, reference);
            Field<TextBox>(form, "calibratedUnitTextBox").Text = "mW/(m2 nm)";
            Call(form, "CalculateSensitivitySpectrum");
            // The sensitivity diagram spans the measured wavelengths up to 759.4.
            Assert.Equal(759.4f, Field<AuxControls.Diagram>(form, "diagram3").MaxX, 3);
            // Closing with OK is what has the form write the sensitivity that the calibrated
            // exposure below uses.
            form.DialogResult = DialogResult.OK;
            form.Close();

            spectr.IntensityUnit = SpectrIntensityUnits.Calibrated;
            spectr.StartExposure(1);
            SpectrumData calibrated = WaitForSpectrum(spectr);
            spectr.IntensityUnit = SpectrIntensityUnits.Counts;
            spectr.SubtractDark = false;
            Assert.Equal("mW/(m2 nm)", calibrated.IntensityUnit);
            // 30 from the reference ramp, within ±3.
            Assert.InRange(calibrated.Values[1000], 27, 33);
            spectr.Close();
        }

        [Fact]
        public void TheTriggerModeAndTheEachSpectrumFlagAreReadAndSetApart()
        {
            GalsafenLinkSpectrometer spectr = Open();
            var panel = new SpectrometerPanel { SpectraSet = new SpectraSet() };
            panel.Spectr = spectr;
            // OnClick toggles the box just as a user click would.
            Call(Field<CheckBox>(panel, "triggerEachSpectrumCheckBox"), "OnClick", EventArgs.Empty);
            spectr.TriggerMode = GalsafenLinkSpectrometer.TriggerModes.FreeRunningTriggerStart;
            // The panel reads both again from the reopened device.
            panel.CloseDevice();
            spectr.Open();
            panel.Spectr = spectr;
            Assert.Equal("Free-running (trigger on start of exposure)", Field<Label>(panel, "triggerModeLabel").Text);
            Assert.True(Field<CheckBox>(panel, "triggerEachSpectrumCheckBox").Checked);
            // Puts the parameters back to defaults for later tests.
            new GalsafenLinkDeviceSettings(spectr, DeviceSettingsType.Parameters).WriteDefaults();
            panel.CloseDevice();
        }

        [Fact]
        public void PanelTriggerAndIoControlsReachTheDeviceAndDarkTurnsTheAuxVoltageOff()
        {
            GalsafenLinkSpectrometer spectr = Open();
            spectr.ExposureTime = 0.02f;
            var panel = new SpectrometerPanel { SpectraSet = new SpectraSet() };
            panel.Spectr = spectr;
            Call(Field<CheckBox>(panel, "externalTriggerCheckBox"), "OnClick", EventArgs.Empty);
            // Index 1 selects the falling edge, as the assertion below shows.
            Choose(Field<ComboBox>(panel, "edgeSelectionComboBox"), 1);
            Call(Field<CheckBox>(panel, "triggerEachSpectrumCheckBox"), "OnClick", EventArgs.Empty);
            Choose(Field<ComboBox>(panel, "auxVoltageComboBox"), 1);
            Call(Field<CheckBox>(panel, "turnOffLedsCheckBox"), "OnClick", EventArgs.Empty);
            Call(Field<RadioButton>(panel, "highGainRadioButton"), "OnClick", EventArgs.Empty);
            Assert.True(spectr.UseExternalTrigger);
            Assert.Equal(GalsafenLinkSpectrometer.TriggerEdges.FallingEdge, spectr.TriggerEdge);
            Assert.True(spectr.TriggerEachSpectrumInAvgCycle);
            Assert.True(spectr.TurnOffLeds);
            Assert.Equal(1, spectr.SensorGain);
            // External trigger off and low gain again, so the exposures below run without waiting
            // for a trigger.
            Call(Field<CheckBox>(panel, "externalTriggerCheckBox"), "OnClick", EventArgs.Empty);
            Call(Field<RadioButton>(panel, "lowGainRadioButton"), "OnClick", EventArgs.Empty);

            var readout = Field<System.Windows.Forms.Timer>(panel, "readoutTimer");
            // With this box checked, a dark measurement turns the aux voltage off for its duration
            // and back on when the readout ends.
            Field<CheckBox>(panel, "turnAuxVoltageOffForDarkCheckBox").Checked = true;
            panel.takeDarkButton_Click(this, EventArgs.Empty);
            Assert.Equal(0, spectr.AuxVoltageEnable);
            // The readout timer stops once the spectrum is in the set.
            Pump(() => !readout.Enabled);
            Assert.Equal(1, panel.SpectraSet.Count);
            Assert.Equal(1, spectr.AuxVoltageEnable);
            panel.takeRefButton_Click(this, EventArgs.Empty);
            Pump(() => !readout.Enabled);
            Call(Field<CheckBox>(panel, "subtractDarkCheckBox"), "OnClick", EventArgs.Empty);
            Assert.True(spectr.SubtractDark);
            // Index 2 is the transmittance unit, shown as "%".
            Choose(Field<ComboBox>(panel, "intensityUnitComboBox"), 2);
            panel.runOnceButton_Click(this, EventArgs.Empty);
            Pump(() => !readout.Enabled);
            Assert.Equal("%", panel.SpectraSet[0].IntensityUnit.ToString());
            // Dark subtracted and the same light as the reference, so the transmittance at pixel
            // 1500 is about 100 %.
            Assert.InRange(panel.SpectraSet[0].Values[1500], 90, 110);

            // Closing clears the trigger boxes, which must not write to the device that is gone.
            Assert.Empty(DialogsDuring(panel.CloseDevice));
            spectr.Open();
            // Reopened only to restore default parameters for later tests.
            new GalsafenLinkDeviceSettings(spectr, DeviceSettingsType.Parameters).WriteDefaults();
            spectr.Close();
        }
    }
}
