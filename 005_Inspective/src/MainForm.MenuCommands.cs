/*
 * Implements the handlers behind the main window's menu commands, for files, editing, the
 * connected spectrometer, calibration, data processing, tool windows and help. Most edits to
 * spectra are not applied directly: they are built as command objects and passed to spectraSet.Do,
 * and Undo and Redo go back through the same set. Device actions either forward to
 * spectrometerPanel1 or work on the spectr field, with exceptions from the device shown in error
 * message boxes. Tool windows are held in fields and reused until disposed. The quick start guide
 * draws a dimmed screenshot of the window into a PictureBox overlay, and a mouse press or key
 * press removes it.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Runtime.Versioning;
using AuxControls;
using AuxClasses;
using DeviceForms;
using DeviceClasses;
using SpectralData;
using SpectralAcquisition;
using Inspective.Properties;
using Icons;

namespace Inspective
{
    public partial class MainForm : Form, IMessageFilter
    {
        // Private methods.
        //--------------------


        private void saveAndOpenInOtherAppMainMenu_Click(object sender, EventArgs e)
        {
            // Unsaved changes are saved first so the other program opens the current contents of
            // spectraSet.Filename.
            if (spectraSet.Modified)
            {
                saveMainMenu_Click(this, null);
                // Still modified after the save attempt means the save did not happen, so the
                // other program is not started on an out-of-date file.
                if (spectraSet.Modified)
                {
                    return;
                }
            }
            Cursor.Current = Cursors.WaitCursor;
            string s = "";
            try
            {
                // The sender picks the target program: the SpectraGryph menu item gets
                // spectraGryphPath, and any other sender gets wavesPath.
                if (sender == saveAndOpenInSpectraGryphMainMenu)
                {
                    s = spectraGryphPath;
                }
                else
                {
                    s = wavesPath;
                }
                // The file name is wrapped in quotes so a path with spaces arrives as one
                // argument; UseShellExecute lets the shell resolve the executable path held in s.
                ProcessStartInfo psi = new ProcessStartInfo
                {
                    FileName = s,
                    Arguments = "\"" + spectraSet.Filename + "\"",
                    UseShellExecute = true
                };
                Process.Start(psi);
            }
            catch (Exception exception)
            {
                // s holds the program path here, so the title names the program that failed to
                // start; it is empty if the exception came before s was set.
                MessageBox.Show(exception.Message, "Cannot Start " + Path.GetFileName(s), MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            Cursor.Current = Cursors.Default;
        }


        private void exitMainMenu_Click(object sender, EventArgs e)
        {
            Close();
        }


        private void undoToolStripMenuItem_Click(object sender, EventArgs e)
        {
            spectraSet.Undo();
        }


        private void redoToolStripMenuItem_Click(object sender, EventArgs e)
        {
            spectraSet.Redo();
        }


        private void DeleteSpectrumMainMenu_Click(object sender, EventArgs e)
        {
            // The selected indices are captured now and handed to the command, so Undo can restore
            // exactly those spectra.
            spectraSet.Do(new DeleteSpectrumCmd(spectraSet.GetSelectedIndices(), spectraSet));
        }


        private void duplicateMainMenu_Click(object sender, EventArgs e)
        {
            int[] selectedIndices = spectraSet.GetSelectedIndices();
            List<SpectrumCmd> commands = new List<SpectrumCmd>();
            for (int i = 0; i < selectedIndices.Length; i++)
            {
                // Each selected spectrum is cloned rather than added again as the same object. The
                // commands are collected first and passed to Do as one CombinedCmd named
                // "Duplicate", so the whole duplication is a single entry for Undo.
                commands.Add(new AddSpectrumCmd((Spectrum)spectraSet[selectedIndices[i]].Clone(), spectraSet));
            }
            spectraSet.Do(new CombinedCmd(commands, "Duplicate", spectraSet));
        }


        private void selectAllMainMenu_Click(object sender, EventArgs e)
        {
            spectraSet.SelectAll();
        }


        // Control.


        private void openDeviceMainMenu_Click(object sender, EventArgs e)
        {
            // An open device is closed first, so choosing Open again reconnects instead of
            // stacking a second connection.
            if (spectrometerPanel1.IsOpen)
            {
                spectrometerPanel1.CloseDevice();
            }
            spectrometerPanel1.OpenDevice(false, true);
        }


        private void closeDeviceMainMenu_Click(object sender, EventArgs e)
        {
            spectrometerPanel1.CloseDevice();
        }


        private void showTriggerSettingsMainMenu_Click(object sender, EventArgs e)
        {
            // Reuses the panel's own collapse button handler, so the menu and the button toggle
            // the same state; the menu text and icon are updated afterwards in
            // SpectrometerPanel1_CollapsedChanged.
            spectrometerPanel1.collapseButton_Click(this, EventArgs.Empty);
        }


        private void SpectrometerPanel1_CollapsedChanged(object sender, EventArgs e)
        {
            // The menu text always describes the next action: a collapsed panel offers "Show", an
            // expanded panel offers "Hide".
            if (spectrometerPanel1.Collapsed)
            {
                showTriggerSettingsMainMenu.Text = "Show Trigger and I/O Settings";
                showTriggerSettingsMainMenu.Image = Icons.Icons.GetIcon("ExpandDownGroup.png", toolbarIconSize);
            }
            else
            {
                showTriggerSettingsMainMenu.Text = "Hide Trigger and I/O Settings";
                showTriggerSettingsMainMenu.Image = Icons.Icons.GetIcon("CollapseUpGroup.png", toolbarIconSize);
            }
        }


        private void deviceSettingsMainMenu_Click(object sender, EventArgs e)
        {
            // Ziolink language spectrometers have not their own form for reading and writing settings. Their settings are read and changed together with trigger settings in the SpectrometerPanel. If the user clicks this menu, open form, if this is a Ziolink spectrometer.
            if (spectr is IGalsafenLinkProtocol)
            {
                using (GalsafenLinkDeviceSettingsForm detailsForm = new GalsafenLinkDeviceSettingsForm(spectr))
                {
                    // Changes made in the settings form are passed on to the panel through its
                    // DoSpectrometerChanged handler, so the panel stays in step with the device.
                    detailsForm.SpectrometerChanged += new EventHandler(spectrometerPanel1.DoSpectrometerChanged);
                    detailsForm.Owner = this;
                    detailsForm.ShowDialog();
                }
                return;
            }
            // Other spectrometers can have device settings but for these spectrometers the form has not been made yet (the language not supported) or the settings are not relevant.
            Cursor.Current = Cursors.WaitCursor;
            // Only the two spectrometer classes below supply a DeviceSettings array. Every other
            // device goes through the throw, so it lands in the same error path as a failed read.
            DeviceSettingsItem[] settings;
            try
            {
                // Classic Array spectrometers.
                if (spectr is ClassicArraySpectrometer)
                {
                    settings = (spectr as ClassicArraySpectrometer).DeviceSettings;
                }
                // Avantes spectrometers..
                else if (spectr is AvantesSpectrometer)
                {
                    settings = (spectr as AvantesSpectrometer).DeviceSettings;
                }
                // Other, not relevant, or the form has not been made yet.
                else
                {
                    throw new Exception("Device settings are not supported for this device.");
                }
            }
            catch (Exception exception)
            {
                MessageBox.Show(exception.Message, "Cannot read device settings", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            Cursor.Current = Cursors.Default;
            // The generic form is built from the settings array read above and is only reached
            // when that read succeeded.
            using (BasicDeviceSettingsForm detailsForm = new BasicDeviceSettingsForm(settings))
            {
                detailsForm.Owner = this;
                detailsForm.ShowDialog();
            }
        }


        // Calibrate.


        private void calibrateSensitivityMainMenu_Click(object sender, EventArgs e)
        {
            using (CalibrateSensitivityForm form = new CalibrateSensitivityForm(spectr))
            {
                // A SelectedIndex of -1 means nothing is selected, and the form is then opened
                // without a preset spectrum.
                if (spectraSet.SelectedIndex >= 0)
                {
                    form.SelectedSpectrum = spectraSet[spectraSet.SelectedIndex];
                }
                form.Owner = this;
                form.ShowDialog();
            }
        }


        private void readUserDataMainMenu_Click(object sender, EventArgs e)
        {
            try
            {
                // The data is read from the device before the save dialog opens, so a read failure
                // shows an error and no dialog appears.
                byte[] bytes = (spectr as GalsafenLinkSpectrometer).ReadUserData();
                using (SaveFileDialog sfd = new SaveFileDialog())
                {
                    sfd.Title = "Read user data from device and save to file";
                    sfd.Filter = "Binary files (*.bin)|*.bin|All files|*.*";
                    sfd.DefaultExt = "bin";
                    string fullPath = Settings.Default.RecentUserDataFile;
                    // An empty stored path gives an empty directory name, which Directory.Exists
                    // rejects, so the dialog keeps its default folder and file name.
                    string dirName = fullPath == "" ? "" : Path.GetDirectoryName(fullPath);
                    if (Directory.Exists(dirName))
                    {
                        sfd.InitialDirectory = dirName;
                        sfd.FileName = Path.GetFileName(fullPath);
                    }
                    if (sfd.ShowDialog() == DialogResult.OK)
                    {
                        Cursor.Current = Cursors.WaitCursor;
                        File.WriteAllBytes(sfd.FileName, bytes);
                        // The chosen path is stored only after the write succeeds, and it becomes
                        // the starting point for both the read and the write dialogs.
                        Settings.Default.RecentUserDataFile = sfd.FileName;
                        MessageBox.Show("User data was saved to file " + Path.GetFileName(sfd.FileName), "Read user data from device", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                }
            }
            catch (Exception exception)
            {
                MessageBox.Show(exception.Message, "Cannot read user data from device", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            Cursor.Current = Cursors.Default;
        }


        private void writeUserDataMainMenu_Click(object sender, EventArgs e)
        {
            using (OpenFileDialog ofd = new OpenFileDialog())
            {
                ofd.Title = "Load user data from file and write to device";
                ofd.Filter = "Binary files (*.bin)|*.bin|All files|*.*";
                ofd.DefaultExt = "bin";
                string fullPath = Settings.Default.RecentUserDataFile;
                string dirName = fullPath == "" ? "" : Path.GetDirectoryName(fullPath);
                if (Directory.Exists(dirName))
                {
                    ofd.InitialDirectory = dirName;
                }
                // The stored file name is only offered when the file still exists. The folder is
                // checked on its own, so the dialog can start there even if the file has since
                // been deleted.
                if (File.Exists(fullPath))
                {
                    ofd.FileName = Path.GetFileName(fullPath);
                }
                if (ofd.ShowDialog() == DialogResult.OK)
                {
                    Cursor.Current = Cursors.WaitCursor;
                    try
                    {
                        // The file is read and written to the device inside one try block, so a
                        // missing file and a device error both end in the same error box, and the
                        // recent path is left unchanged.
                        byte[] bytes = File.ReadAllBytes(ofd.FileName);
                        (spectr as GalsafenLinkSpectrometer).WriteUserData(bytes);
                        Settings.Default.RecentUserDataFile = ofd.FileName;
                        MessageBox.Show("User data from file " + Path.GetFileName(ofd.FileName) + " was written to the device.", "Write user data to device", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                    catch (Exception exception)
                    {
                        MessageBox.Show(exception.Message, "Cannot write user data to device", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                    Cursor.Current = Cursors.Default;
                }
            }
        }


        private void runOnceMainMenu_Click(object sender, EventArgs e)
        {
            // The run, stop, dark and reference menu items forward to the panel's button handlers
            // with this form as sender, so menu and toolbar share a single implementation.
            spectrometerPanel1.runOnceButton_Click(this, e);
        }


        private void runContinuouslyMainMenu_Click(object sender, EventArgs e)
        {
            spectrometerPanel1.runContinuouslyButton_Click(this, e);
        }


        private void stopMainMenu_Click(object sender, EventArgs e)
        {
            spectrometerPanel1.stopButton_Click(this, e);
        }


        private void takeDarkSpectrumMainMenu_Click(object sender, EventArgs e)
        {
            spectrometerPanel1.takeDarkButton_Click(this, e);
        }


        private void takeReferenceSpectrumMainMenu_Click(object sender, EventArgs e)
        {
            spectrometerPanel1.takeRefButton_Click(this, e);
        }


        private void adjustOffsetMainMenu_Click(object sender, EventArgs e)
        {
            // The offset, scale and arithmetic forms each receive spectraSet and are shown
            // modally. Any changes to spectra happen inside those forms.
            using (AdjustOffsetForm form = new AdjustOffsetForm(spectraSet))
            {
                form.Owner = this;
                form.ShowDialog();
            }
        }


        private void scaleMainMenu_Click(object sender, EventArgs e)
        {
            using (ScaleForm form = new ScaleForm(spectraSet))
            {
                form.Owner = this;
                form.ShowDialog();
            }
        }


        private void arithmeticOperationsMainMenu_Click(object sender, EventArgs e)
        {
            using (ArithmeticOperationsForm form = new ArithmeticOperationsForm(spectraSet))
            {
                form.Owner = this;
                form.ShowDialog();
            }
        }


        // Data.


        private void applySmoothingMainMenu_Click(object sender, EventArgs e)
        {
            using (ApplySmoothingForm form = new ApplySmoothingForm(spectraSet))
            {
                form.Owner = this;
                // The dialog starts with the last accepted smoothing parameters from Settings.
                // They are written back only when the dialog returns OK, so a cancelled dialog
                // leaves them as they were.
                form.NumPoints = Settings.Default.SmoothingDialogNumPoints;
                form.PolynomialOrder = Settings.Default.SmoothingDialogPolynOrder;
                form.DerivativeOrder = Settings.Default.SmoothingDialogDerivOrder;
                form.Algorithm = Settings.Default.SmoothingDialogAlgorithm;
                if (form.ShowDialog() == DialogResult.OK)
                {
                    Settings.Default.SmoothingDialogNumPoints = form.NumPoints;
                    Settings.Default.SmoothingDialogPolynOrder = form.PolynomialOrder;
                    Settings.Default.SmoothingDialogDerivOrder = form.DerivativeOrder;
                    Settings.Default.SmoothingDialogAlgorithm = form.Algorithm;
                }
            }
        }


        private void differentiateMainMenu_Click(object sender, EventArgs e)
        {
            int[] selectedIndices = spectraSet.GetSelectedIndices();
            List<SpectrumCmd> commands = new List<SpectrumCmd>();
            for (int i = 0; i < selectedIndices.Length; i++)
            {
                Spectrum spectrum = spectraSet[selectedIndices[i]];
                double[] values = spectrum.Values;
                // New double arrays are zero-filled, so the first and last points stay 0: the
                // central difference needs a neighbour on each side.
                double[] derivative = new double[spectrum.Length];
                for (int j = 1; j < spectrum.Length - 1; j++)
                {
                    // Central difference divided by twice the local pixel width. With values 0, 2
                    // and 6 around j = 1 and PixelWidths[1] = 0.5, derivative[1] = (6 − 0) / (2 ×
                    // 0.5) = 6.
                    derivative[j] = (values[j + 1] - values[j - 1]) / (2.0F * spectrum.Wavelengths.PixelWidths[j]);
                }
                // The result is measured in intensity per wavelength unit, so the new unit is the
                // intensity unit divided by the wavelength unit and is stored with the values.
                Unit newUnit = spectrum.IntensityUnit.DivideBy(spectrum.Wavelengths.Unit);
                // Each spectrum gets its own ChangeValuesSpectrumCmd. These are grouped into one
                // "Differentiate" command so the whole operation goes through Do together.
                commands.Add(new ChangeValuesSpectrumCmd(derivative, newUnit, selectedIndices[i], spectraSet));
            }
            spectraSet.Do(new CombinedCmd(commands, "Differentiate", spectraSet));
        }


        private void addAverageSelectedSpectraMainMenu_Click(object sender, EventArgs e)
        {
            try
            {
                int[] selectedIndices = spectraSet.GetSelectedIndices();
                int numSelected = selectedIndices.Length;
                // The loop runs over spectraSet.Wavelengths, so each selected spectrum must have
                // at least that many values; if one has fewer, the index exception is shown in the
                // error box.
                int numWl = spectraSet.Wavelengths.Length;
                double[] sums = new double[numWl];
                Spectrum[] spectra = new Spectrum[numSelected];
                for (int i = 0; i < numSelected; i++)
                {
                    spectra[i] = spectraSet[selectedIndices[i]];
                    for (int j = 0; j < numWl; j++)
                    {
                        // Running sums per pixel. With two spectra holding 2 and 4 at one pixel,
                        // the sum there is 6 and the average further down is 6 / 2 = 3.
                        sums[j] += spectra[i].Values[j];
                    }
                }
                // With no selection, selectedIndices[0] throws before any division by zero can
                // happen, and the catch shows the message. The time stamp is taken from the first
                // selected spectrum.
                Spectrum newSpecrum = new Spectrum("Average of " + numSelected.ToString() + " spectra", spectraSet.Wavelengths, spectraSet[selectedIndices[0]].TimeStamp);
                newSpecrum.Color = spectraSet.GetNewColor();
                newSpecrum.SetCombinedSpectrumProperties(spectra);
                int totalAverages = 0;
                for (int i = 0; i < numSelected; i++)
                {
                    // The new Averaging is the sum of the inputs' averaging counts; inputs
                    // averaged 10 and 20 times give 30, since the result stands for all of those
                    // scans.
                    totalAverages += spectra[i].Averaging;
                }
                newSpecrum.Averaging = totalAverages;
                for (int i = 0; i < numWl; i++)
                {
                    newSpecrum.Values[i] = sums[i] / numSelected;
                }
                spectraSet.Do(new AddSpectrumCmd(newSpecrum, spectraSet));
            }
            catch (Exception exception)
            {
                MessageBox.Show(exception.Message, "Cannot add average of selected spectra", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }


        private void addMaximumSelectedSpectraMainMenu_Click(object sender, EventArgs e)
        {
            try
            {
                int[] selectedIndices = spectraSet.GetSelectedIndices();
                int numSelected = selectedIndices.Length;
                int numWl = spectraSet.Wavelengths.Length;
                double[] maxima = new double[numWl];
                for (int i = 0; i < numWl; i++)
                {
                    // Starting at double.MinValue lets the first spectrum's value replace the seed
                    // at every pixel, even when values are negative.
                    maxima[i] = double.MinValue;
                }
                Spectrum[] spectra = new Spectrum[numSelected];
                for (int i = 0; i < numSelected; i++)
                {
                    spectra[i] = spectraSet[selectedIndices[i]];
                    for (int j = 0; j < numWl; j++)
                    {
                        if (spectra[i].Values[j] > maxima[j])
                        {
                            maxima[j] = spectra[i].Values[j];
                        }
                    }
                }
                // Shares the naming, colour, time stamp and SetCombinedSpectrumProperties steps of
                // the average command. Averaging is not summed here.
                Spectrum newSpecrum = new Spectrum("Maximum of " + numSelected.ToString() + " spectra", spectraSet.Wavelengths, spectraSet[selectedIndices[0]].TimeStamp);
                newSpecrum.Color = spectraSet.GetNewColor();
                newSpecrum.SetCombinedSpectrumProperties(spectra);
                for (int i = 0; i < numWl; i++)
                {
                    newSpecrum.Values[i] = maxima[i];
                }
                spectraSet.Do(new AddSpectrumCmd(newSpecrum, spectraSet));
            }
            catch (Exception exception)
            {
                MessageBox.Show(exception.Message, "Cannot add maximum of selected spectra", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }


        private void addStdDevSelectedSpectraMainMenu_Click(object sender, EventArgs e)
        {
            try
            {
                int[] selectedIndices = spectraSet.GetSelectedIndices();
                int numSelected = selectedIndices.Length;
                int numWl = spectraSet.Wavelengths.Length;
                double[] sums = new double[numWl];
                double[] sqrSums = new double[numWl];
                Spectrum[] spectra = new Spectrum[numSelected];
                for (int i = 0; i < numSelected; i++)
                {
                    spectra[i] = spectraSet[selectedIndices[i]];
                    for (int j = 0; j < numWl; j++)
                    {
                        double value = spectra[i].Values[j];
                        sums[j] += value;
                        // Each pixel keeps both the sum and the sum of squares, so a single pass
                        // over the data gives Spectrum.CalcStdDev what it needs together with the
                        // count. Two values 1 and 3 give a sum of 4 and a sum of squares of 10 for
                        // n = 2.
                        sqrSums[j] += value * value;
                    }
                }
                Spectrum newSpecrum = new Spectrum("Std.dev. of " + numSelected.ToString() + " spectra", spectraSet.Wavelengths, spectraSet[selectedIndices[0]].TimeStamp);
                newSpecrum.Color = spectraSet.GetNewColor();
                newSpecrum.SetCombinedSpectrumProperties(spectra);
                for (int i = 0; i < numWl; i++)
                {
                    newSpecrum.Values[i] = Spectrum.CalcStdDev(sums[i], sqrSums[i], numSelected);
                }
                spectraSet.Do(new AddSpectrumCmd(newSpecrum, spectraSet));
            }
            catch (Exception exception)
            {
                MessageBox.Show(exception.Message, "Cannot add standard deviation of selected spectra", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }


        private void sortSpectraMainMenu_Click(object sender, EventArgs e)
        {
            SortSpectraCmd.SortBy sort;
            // The sender selects the sort key. Any sender other than the value-from-name and date
            // items sorts by name.
            if (sender == sortByValueFromNameMainMenu)
            {
                sort = SortSpectraCmd.SortBy.ValueFromName;
            }
            else if (sender == sortByDateMainMenu)
            {
                sort = SortSpectraCmd.SortBy.Date;
            }
            else
            {
                sort = SortSpectraCmd.SortBy.Name;
            }
            spectraSet.Do(new SortSpectraCmd(sort, true, spectraSet));
        }


        private void resetDiagramColorsMainMenu_Click(object sender, EventArgs e)
        {
            spectraSet.Do(new ResetColorsSpectrumCmd(spectraSet));
        }


        private void changeWavelengthsMainMenu_Click(object sender, EventArgs e)
        {
            using (var dialog = new ChangeWavelengthsForm(spectraSet))
            {
                dialog.Owner = this;
                dialog.ShowDialog();
            }
        }


        private void measureTemporalNoiseMainMenu_Click(object sender, EventArgs e)
        {
            Cursor.Current = Cursors.WaitCursor;
            try
            {
                // Any exception from the measurement is shown as an error, and the wait cursor is
                // reset in every case because the reset comes after the catch.
                AcquisitionTools.MeasureTemporalNoise(spectr, spectraSet, true);
            }
            catch (Exception exception)
            {
                MessageBox.Show(exception.Message, "Cannot measure temporal noise", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            Cursor.Current = Cursors.Default;
        }


        // Windows.


        private void spectrumValuesMainMenu_Click(object sender, EventArgs e)
        {
            // Tool windows are modeless and kept in fields. One that the user has closed is
            // disposed and gets recreated, and an open one is simply shown again.
            if (spectrumValuesForm == null || spectrumValuesForm.IsDisposed)
            {
                spectrumValuesForm = new SpectrumValuesForm();
                spectrumValuesForm.Owner = this;
                spectrumValuesForm.SpectraSet = spectraSet;
            }
            spectrumValuesForm.Show();
        }


        private void spectrumPropertiesMainMenu_Click(object sender, EventArgs e)
        {
            if (spectrumPropertiesForm == null || spectrumPropertiesForm.IsDisposed)
            {
                spectrumPropertiesForm = new SpectrumPropertiesForm();
                spectrumPropertiesForm.Owner = this;
                spectrumPropertiesForm.SpectraSet = spectraSet;
                // Place form at the right of main form if there is at least it's width of space available at the right.
                if (Screen.GetBounds(this).Right - this.Right > spectrumPropertiesForm.Width)
                {
                    spectrumPropertiesForm.Top = this.Top;
                    spectrumPropertiesForm.Height = this.Height;
                    spectrumPropertiesForm.Left = this.Right;
                    // Manual start position is needed, or the Top, Left and Height set above would
                    // be overridden when the form is first shown.
                    spectrumPropertiesForm.StartPosition = FormStartPosition.Manual;
                }
            }
            spectrumPropertiesForm.Show();
        }


        private void parameterSweepMainMenu_Click(object sender, EventArgs e)
        {
            if (parameterSweepForm == null || parameterSweepForm.IsDisposed)
            {
                parameterSweepForm = new ParameterSweepForm();
                // The sweep form receives both the panel and the current spectrometer object,
                // since it is only created once and does not follow later device changes.
                parameterSweepForm.SpectrometerPanel = spectrometerPanel1;
                parameterSweepForm.Owner = this;
                parameterSweepForm.Spectrometer = spectr;
            }
            parameterSweepForm.Show();
        }


        private void peakWidthDiagramMainMenu_Click(object sender, EventArgs e)
        {
            if (peakWidthDiagram == null || peakWidthDiagram.IsDisposed)
            {
                peakWidthDiagram = new PeakWidthDiagram();
                peakWidthDiagram.Owner = this;
                peakWidthDiagram.SpectraSet = spectraSet;
            }
            peakWidthDiagram.Show();
        }


        // Extras.


        private void firmwareUpdateMainMenu_Click(object sender, EventArgs e)
        {
            using (FirmwareUpdateForm form = new FirmwareUpdateForm(spectr))
            {
                form.Owner = this;
                form.ShowDialog();
                // The update form may end up holding a different spectrometer object, so the panel
                // is handed whatever the form holds when it closes.
                spectrometerPanel1.Spectr = form.Spectr;
            }
        }

        private void optionsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            using (OptionsForm form = new OptionsForm())
            {
                // The callback lets the options form apply settings while it is still open;
                // UpdateSettings runs again after it closes so the final values take effect.
                form.UpdateCallback = UpdateSettings;
                form.Owner = this;
                form.ShowDialog();
            }
            UpdateSettings();
        }

        private void quickStartGuideMainMenu_Click(object sender, EventArgs e)
        {
            // A guide that is already visible is removed instead, so the menu item works as a
            // toggle.
            if (quickStartGuideBox != null)
            {
                quickStartGuideBox_MouseDown(sender, null);
                return;
            }
            // Create new picture box for this form. Use MouseDown event and not click.
            quickStartGuideBox = new PictureBox();
            quickStartGuideBox.Location = new Point(0, 0);
            Controls.Add(quickStartGuideBox);
            // Child index 0 puts the overlay in front of every other control, so it covers the
            // whole client area.
            Controls.SetChildIndex(quickStartGuideBox, 0);
            quickStartGuideBox.MouseDown += quickStartGuideBox_MouseDown;
            // Scale factor for all hand-placed coordinates, relative to 96 DPI. At 144 DPI f is
            // 1.5, so an offset of 52 becomes 78 pixels.
            float f = DpiConverter.DeviceDpi / 96f;
            quickStartGuideBox.Size = new Size(Width, Height);
            Bitmap b;
            using (Bitmap bm = new Bitmap(Width, Height))
            {
                // DrawToBitmap captures the whole window including the title bar and borders, so
                // only the client area is cut out below.
                DrawToBitmap(bm, new Rectangle(0, 0, Width, Height));
                Point p = PointToScreen(Point.Empty);
                // The client origin's offset within the window bounds locates the client area in
                // the capture. A window at x = 100 whose client area starts at screen x = 108
                // gives a rectangle starting at x = 8.
                Rectangle toolRect = new Rectangle(new Point(p.X - Bounds.X, p.Y - Bounds.Y), ClientSize);
                b = bm.Clone(toolRect, bm.PixelFormat);
            }
            using (Graphics g = Graphics.FromImage(b))
            {
                Rectangle r = new Rectangle(0, 0, b.Width, b.Height);
                using (Brush dim = new SolidBrush(Color.FromArgb(160, Color.Black)))
                    g.FillRectangle(dim, r);
                Pen p = new Pen(Color.White, 2);
                p.CustomEndCap = new AdjustableArrowCap(5, 5);
                Font f1 = new Font("Segoe Print", 12);
                Font f2 = new Font("Segoe Print", 8);
                Brush b1 = Brushes.White;
                int h = 0;
                int h1 = Height;
                // The notes are placed relative to the left edges of the panel's parent and the
                // toolbar's parent, and the last two lines are measured up from the form height.
                float w1 = spectrometerPanel1.Parent.Left;
                g.DrawLine(p, w1 + 52 * f, h + 58 * f, w1 + 36 * f, h + 44 * f);
                g.DrawString("Connect your", f1, b1, w1 + 30 * f, h + 54 * f);
                g.DrawString("spectrometer", f1, b1, w1 + 30 * f, h + 73 * f);
                g.DrawLine(p, w1 + 228 * f, h + 70 * f, w1 + 246 * f, h + 48 * f);
                g.DrawString(" Take a", f1, b1, w1 + 186 * f, h + 64 * f);
                g.DrawString("spectrum", f1, b1, w1 + 186 * f, h + 83 * f);
                g.DrawString("Spectrum Diagram", f1, b1, w1 + 100 * f, h + 150 * f);
                g.DrawString("Click on spectrum to move around.", f2, b1, w1 + 100 * f, h + 175 * f);
                g.DrawString("Click elsewhere to select range.", f2, b1, w1 + 100 * f, h + 190 * f);
                g.DrawString("Use Mouse wheel to zoom.", f2, b1, w1 + 100 * f, h + 205 * f);
                g.DrawString("Shift-click and move to shift y-axis.", f2, b1, w1 + 100 * f, h + 220 * f);
                g.DrawString("Select 'Auto scale' to zoom out.", f2, b1, w1 + 100 * f, h + 235 * f);
                w1 = toolStrip1.Parent.Left + 10 * f;
                g.DrawString("List of spectra", f1, b1, w1, h + 85 * f);
                g.DrawString("Click the pushpin button to", f2, b1, w1, h + 110 * f);
                g.DrawString("keep the current spectrum.", f2, b1, w1, h + 125 * f);
                g.DrawString("Use the checkboxes to show", f2, b1, w1, h + 144 * f);
                g.DrawString("or hide spectra.", f2, b1, w1, h + 159 * f);
                g.DrawString("Properties of the", f1, b1, w1, h1 - 170 * f);
                g.DrawString("selected spectrum", f1, b1, w1, h1 - 150 * f);
                p.Dispose();
                f1.Dispose();
                f2.Dispose();
            }
            // The bitmap is owned by the picture box from here on, and it is disposed when the
            // overlay is removed.
            quickStartGuideBox.Image = b;
        }

        private void quickStartGuideBox_MouseDown(object sender, MouseEventArgs e)
        {
            // The overlay is taken out of Controls before the image and box are disposed, and the
            // field is set to null so the next menu click builds a new guide.
            Controls.Remove(quickStartGuideBox);
            quickStartGuideBox.Image.Dispose();
            quickStartGuideBox.Dispose();
            quickStartGuideBox = null;
        }

        private void MainForm_KeyDown(object sender, KeyEventArgs e)
        {
            // While the guide is showing, the first key press only closes it; Handled and
            // SuppressKeyPress stop that key from reaching other controls.
            if (quickStartGuideBox != null)
            {
                quickStartGuideBox_MouseDown(sender, null);
                e.Handled = true;
                e.SuppressKeyPress = true;
            }
        }

        private void systemInformationMainMenu_Click(object sender, EventArgs e)
        {
            // The page text is produced by DiagnosticTools.GetSystemInformation. AllowCancel lets
            // Esc or the close button dismiss the dialog as well as OK.
            TaskDialogPage dialogPage = new TaskDialogPage
            {
                Heading = "System Information",
                Text = DiagnosticTools.GetSystemInformation(),
                Icon = TaskDialogIcon.Information,
                AllowCancel = true,
                Buttons = { TaskDialogButton.OK }
            };
            // CenterParent places the task dialog over the main window rather than the screen
            // centre.
            TaskDialog.ShowDialog(dialogPage, TaskDialogStartupLocation.CenterParent);
        }

        private void aboutMainMenu_Click(object sender, EventArgs e)
        {
            using (AboutBox dialog = new AboutBox())
            {
                dialog.ShowDialog();
            }
        }
    }
}
