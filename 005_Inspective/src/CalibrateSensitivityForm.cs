/*
 * Runs a three-step dialog that turns a measured spectrum and a loaded reference spectrum into a
 * sensitivity calibration and writes it to the spectrometer. The caller sets SelectedSpectrum
 * before showing the form, because Load plots and validates it at once and reads the stored
 * calibration from the device. Each step has its own diagram, status icon and status label, and
 * each step enables the next: a valid measured spectrum enables the Load button, and a successful
 * calculation enables OK. The reference is resampled onto the measured spectrum's wavelengths, and
 * the measured values are divided point by point by the reference values. Closing with OK writes
 * the result, and a failed write keeps the form open.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using AuxControls;
using DeviceClasses;
using SpectralData;
using SpectralAcquisition;
using Icons;

namespace Inspective
{
    public partial class CalibrateSensitivityForm : Form
    {
        /// <summary>
        /// Obtained with an "as" cast from the constructor argument and used for the pixel count,
        /// the stored calibration read and the final write.
        /// </summary>
        private GalsafenLinkSpectrometer spectr;     // Spectrometer object

        private Wavelengths deviceWavelength;   // List with actual wavelengths
        private Spectrum measuredSpectrum;      // Selected spectrum
        private Spectrum referenceSpectrum;     // Spectrum from measurement of known lamp
        /// <summary>
        /// Stays null when the device returns no stored sensitivity spectrum; the unit fallback in
        /// loadReferenceButton_Click checks for this.
        /// </summary>
        private Spectrum previousSensCal;       // Spectrum of previously stored sensitivity calibration
        /// <summary>
        /// Null until the first calculation; CalculateSensitivitySpectrum also uses null to tell
        /// whether diagram3 already holds a "new" curve and label to remove.
        /// </summary>
        private Spectrum newSensCal;            // Spectrum of current sensitivity calibration
        private string errorIcon = "dialog-error.png", warningIcon = "task-attention.png", okIcon = "dialog-ok-apply.png";
        /// <summary>
        /// Taken from the status picture box width, so the icons fill the 22-pixel box, scaled with
        /// the form's DPI.
        /// </summary>
        private int iconSize;
        /// <summary>
        /// Units compared against the spectra: step 1 accepts only the two intensity units, and the
        /// reference file must use nm or an empty wavelength unit.
        /// </summary>
        private Unit unitCounts = new Unit("counts");
        private Unit unitCountsMs = new Unit("counts/ms");
        private Unit unitNm = new Unit("nm");

        public CalibrateSensitivityForm(Spectrometer Spectrometer)
        {
            InitializeComponent();
            this.spectr = Spectrometer as GalsafenLinkSpectrometer;
            deviceWavelength = AcquisitionTools.GetWavelengthsFromDevice(spectr);

            iconSize = status1pictureBox.Width;
            status1label.Text = "";
            status2label.Text = "";
            status3label.Text = "";
            // Places these two controls at logical coordinates converted to device pixels for the
            // current DPI, overriding the designer positions.
            label1.Location = new Point(this.LogicalToDeviceUnits(6), this.LogicalToDeviceUnits(204));
            calibratedUnitTextBox.Location = new Point(this.LogicalToDeviceUnits(96), this.LogicalToDeviceUnits(201));
        }

        /// <summary>
        /// Must be non-null before the form loads, because LoadSelectedSpectrum reads it without a
        /// null check.
        /// </summary>
        public Spectrum SelectedSpectrum
        {
            get { return measuredSpectrum; }
            set { measuredSpectrum = value; }
        }

        public double MinLambda { get; set; }
        public double MaxLambda { get; set; }

        private void CalibrateSensitivityForm_Load(object sender, EventArgs e)
        {
            // Runs first so the Load button state is settled; a failure to read the stored
            // calibration only shows a message and leaves diagram3 with its designer range.
            LoadSelectedSpectrum();
            try { LoadPreviousSensitivityCalibration(); }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Cannot Read Calibration Spectrum", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Plots the spectrum before validating it, so the curve is shown even when an error is
        /// reported. Any failed check returns early, leaving the Load button disabled.
        /// </summary>
        private void LoadSelectedSpectrum()
        {
            diagram1.AxisLabelX = measuredSpectrum.Wavelengths.Unit.ToString();
            diagram1.AxisLabelY = measuredSpectrum.IntensityUnit.ToString();
            diagram1.MinX = (float)measuredSpectrum.Wavelengths.Minimum;
            diagram1.MaxX = (float)measuredSpectrum.Wavelengths.Maximum;
            // The Y axis always includes zero and gets 5% headroom; a maximum of 200 gives MaxY
            // 210.
            diagram1.MinY = Math.Min((float)measuredSpectrum.Minimum, 0);
            diagram1.MaxY = (float)measuredSpectrum.Maximum * 1.05f;
            diagram1.Layers.Clear();
            diagram1.Layers.Add(new Diagram.DoublePrecDataLayer(measuredSpectrum.Wavelengths.Lambdas,  measuredSpectrum.Values,
                measuredSpectrum.Color, Diagram.CurveStyle.Lines));

            if (measuredSpectrum.IntensityUnit != unitCounts && measuredSpectrum.IntensityUnit != unitCountsMs)
            {
                status1pictureBox.Image = Icons.Icons.GetIcon(errorIcon, iconSize);
                status1label.Text = "The intensity unit must be counts/ms or counts.";
                return;
            }
            if (measuredSpectrum.Length != spectr.PixelCount)
            {
                status1pictureBox.Image = Icons.Icons.GetIcon(errorIcon, iconSize);
                status1label.Text = "Pixel count mismatch.";
                return;
            }

            loadReferenceButton.Enabled = true;
            status1pictureBox.Image = Icons.Icons.GetIcon(okIcon, iconSize);
            status1label.Text = "Measured spectrum loaded.";
            status2label.Text = "Please load the reference file.";

            // A missing dark correction is only a warning: the Load button is already enabled, and
            // the warning icon and text replace the OK ones.
            if ((measuredSpectrum.AppliedProcessing & (int)SpectrumData.ProcessingValues.DarkSpectrum_Mask) == 0)
            {
                status1pictureBox.Image = Icons.Icons.GetIcon(warningIcon, iconSize);
                status1label.Text = "The spectrum was taken without dark spectrum correction.";
            }
        }

        /// <summary>Load previously stored sensitivity correction spectrum</summary>
        private void LoadPreviousSensitivityCalibration()
        {
            // A null result means no stored calibration, and nothing is plotted.
            SpectrumData spectrumData = spectr.ReadCalibrSpectrum(GalsafenLinkSpectrometer.CalibrSpectra.SensitivityCal);
            if (spectrumData != null)
            {
                // Among the four flags, when only SensitivityCorrection is set, the other three
                // are added too. If DarkCorrection is also set, the condition fails and the flags
                // stay as stored.
                if (((Spectrum.ProcessingValues)spectrumData.AppliedProcessing & (Spectrum.ProcessingValues.DarkCorrection |
                    Spectrum.ProcessingValues.RemovePersistency | Spectrum.ProcessingValues.Linearize
                    | Spectrum.ProcessingValues.SensitivityCorrection)) ==
                    Spectrum.ProcessingValues.SensitivityCorrection)
                {
                    spectrumData.AppliedProcessing |= (SpectrumData.ProcessingValues)(Spectrum.ProcessingValues.DarkCorrection |
                        Spectrum.ProcessingValues.RemovePersistency | Spectrum.ProcessingValues.Linearize
                        | Spectrum.ProcessingValues.SensitivityCorrection);
                }
                previousSensCal = AcquisitionTools.ConvertSpectrumFromDevice(spectrumData, spectrumData.Name, Color.LightGreen, deviceWavelength);
                previousSensCal.CalculateSpectrumValues();
                diagram3.AxisLabelX = previousSensCal.Wavelengths.Unit.ToString();
                diagram3.AxisLabelY = "Sensitivity";
                diagram3.MinX = (float)previousSensCal.Wavelengths.Minimum;
                diagram3.MaxX = (float)previousSensCal.Wavelengths.Maximum;
                diagram3.MinY = Math.Min((float)previousSensCal.Minimum, 0);
                // 20% headroom here; CalculateSensitivitySpectrum later widens or caps this range
                // for the new curve.
                diagram3.MaxY = (float)previousSensCal.Maximum * 1.2f;

                diagram3.Layers.Clear();
                diagram3.Layers.Add(new Diagram.DoublePrecDataLayer(previousSensCal.Wavelengths.Lambdas,
                    previousSensCal.Values, Color.LightGreen, Diagram.CurveStyle.Lines));
                diagram3.Layers.Add(new Diagram.WindowLabelLayer("previous", ContentAlignment.TopLeft, 0, Color.LightGreen));
            }
        }

        private void loadReferenceButton_Click(object sender, EventArgs e)
        {
            using (var openFileDlg = new OpenFileDialog())
            {
                openFileDlg.Title = "Open Reference Spectrum";
                openFileDlg.Filter = "Spectrum files(*.spz, *.spc)|*.spz;*.spc|All files|*.*";
                openFileDlg.DefaultExt = "spz";
                if (openFileDlg.ShowDialog() == DialogResult.OK)
                {
                    try
                    {
                        SpectraSet spectraSet = new SpectraSet();
                        spectraSet.UndoEnabled = false;
                        spectraSet.Load(openFileDlg.FileName);
                        // Exactly one spectrum is accepted; any exception below lands in the outer
                        // catch, which marks step 2 failed and disables OK.
                        if (spectraSet.Count == 0) throw new Exception("This file does not seem to contain any spectra.");
                        if (spectraSet.Count > 1) throw new Exception("This file contains more than one spectrum. " +
                            "Please provide a file containing only the reference spectrum.");
                        // A file without a wavelength unit is accepted and treated like nm.
                        if (spectraSet[0].Wavelengths.Unit != unitNm && !spectraSet[0].Wavelengths.Unit.IsEmpty) throw new Exception(
                            "The wavelength unit in this file is " + spectraSet[0].Wavelengths.Unit.ToAsciiString() + " instead of nm.");

                        // The file's own range is captured before resampling, because after the
                        // command the set has the measured spectrum's wavelengths; the check
                        // further down compares the two ranges.
                        double lambdaMin = spectraSet.Wavelengths.Minimum, lambdaMax = spectraSet.Wavelengths.Maximum;
                        // Resamples the reference onto the measured wavelengths, so both spectra
                        // have matching indices for the division in CalculateSensitivitySpectrum.
                        spectraSet.Do(new ChangeWavelengthsCmd(measuredSpectrum.Wavelengths, true, spectraSet));
                        referenceSpectrum = spectraSet[0];

                        diagram2.AxisLabelX = referenceSpectrum.Wavelengths.Unit.ToString();
                        diagram2.AxisLabelY = referenceSpectrum.IntensityUnit.ToString();
                        diagram2.MinX = (float)referenceSpectrum.Wavelengths.Minimum;
                        diagram2.MaxX = (float)referenceSpectrum.Wavelengths.Maximum;
                        diagram2.MinY = Math.Min((float)referenceSpectrum.Minimum, 0);
                        diagram2.MaxY = (float)referenceSpectrum.Maximum * 1.05f;
                        diagram2.Layers.Clear();
                        diagram2.Layers.Add(new Diagram.DoublePrecDataLayer(referenceSpectrum.Wavelengths.Lambdas,
                            referenceSpectrum.Values, referenceSpectrum.Color, Diagram.CurveStyle.Lines));

                        status2pictureBox.Image = Icons.Icons.GetIcon(okIcon, iconSize);
                        status2label.Text = "Reference spectrum loaded.";
                        // The calibrated unit comes from the reference file first, then from the
                        // stored calibration, and only then from a default, which also raises a
                        // warning so the user checks the editable text box.
                        if (!referenceSpectrum.IntensityUnit.IsEmpty)
                        {
                            calibratedUnitTextBox.Text = referenceSpectrum.IntensityUnit.ToString();
                        }
                        else if (previousSensCal != null && !previousSensCal.IntensityUnit.IsEmpty)
                        {
                            calibratedUnitTextBox.Text = previousSensCal.IntensityUnit.ToString();
                        }
                        else
                        {
                            calibratedUnitTextBox.Text = "nW/nm";
                            status2pictureBox.Image = Icons.Icons.GetIcon(warningIcon, iconSize);
                            status2label.Text = "Please enter the correct unit for the calibrated measurements.";
                        }
                        calibratedUnitTextBox.Enabled = true;

                        // Warns when the measured range reaches past the file's range; for
                        // example, a file covering 400 to 900 with a measured range of 350 to 1000
                        // triggers it.
                        if (lambdaMax < spectraSet.Wavelengths.Maximum || lambdaMin > spectraSet.Wavelengths.Minimum)
                        {
                            status2pictureBox.Image = Icons.Icons.GetIcon(warningIcon, iconSize);
                            status2label.Text = "The reference spectrum does not cover the full wavelength range.";
                        }

                        // A calculation failure is reported on step 3 but keeps step 2 marked as
                        // loaded.
                        try
                        {
                            CalculateSensitivitySpectrum();
                            status3pictureBox.Image = Icons.Icons.GetIcon(okIcon, iconSize);
                            status3label.Text = "Click OK to write the new sensitivity calibration to the device.";
                            okButton.Enabled = true;
                        }
                        catch (Exception ex)
                        {
                            status3pictureBox.Image = Icons.Icons.GetIcon(errorIcon, iconSize);
                            status3label.Text = "Calculating the sensitivity spectrum failed.";
                            okButton.Enabled = false;
                            MessageBox.Show(ex.Message, "Cannot Calculate Sensitvity Spectrum", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }
                    }
                    catch (Exception ex)
                    {
                        status2pictureBox.Image = Icons.Icons.GetIcon(errorIcon, iconSize);
                        status2label.Text = "Loading reference spectrum failed.";
                        okButton.Enabled = false;
                        MessageBox.Show(ex.Message, "Cannot Read Reference Spectrum", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
            }
        }

        /// <summary>
        /// Builds the calibration as measured divided by reference and redraws it on diagram3 as a
        /// second curve next to the previous calibration. It can run again when another reference
        /// file is loaded.
        /// </summary>
        void CalculateSensitivitySpectrum()
        {
            if (newSensCal != null)     // Remove previous sensitivity diagram layer
            {
                // Removes the curve and label added by the last run, which are the last two layers
                // because each run adds them at the end.
                diagram3.Layers.RemoveAt(diagram3.Layers.Count - 1);    // Label
                diagram3.Layers.RemoveAt(diagram3.Layers.Count - 1);    // Actual curve
            }

            newSensCal = (Spectrum)measuredSpectrum.Clone();
            newSensCal.Name = "SensCalibr";
            // Raw counts are multiplied by 0.001 / ExposureTime to match the counts/ms scale; a
            // value of 500 with an exposure time of 0.1 becomes 500 × 0.001 / 0.1 = 5.
            if (measuredSpectrum.IntensityUnit == unitCounts)
            {
                for (int i = 0; i < newSensCal.Length; i++)
                {
                    newSensCal.Values[i] *= 0.001f / newSensCal.ExposureTime;
                }
            }
            // The loop runs over the measured length and relies on the resampled reference having
            // the same number of values.
            for (int i = 0; i < newSensCal.Length; i++) newSensCal.Values[i] = newSensCal.Values[i] / referenceSpectrum.Values[i];
            // After these two steps exactly these four flags are set, whatever the measured
            // spectrum carried; all other bits are kept.
            newSensCal.AppliedProcessing &= ~(int)(Spectrum.ProcessingValues.DarkCorrection |
                Spectrum.ProcessingValues.RemovePersistency | Spectrum.ProcessingValues.Linearize
                | Spectrum.ProcessingValues.SensitivityCorrection);
            newSensCal.AppliedProcessing |= (int)(Spectrum.ProcessingValues.DarkCorrection |
                Spectrum.ProcessingValues.RemovePersistency | Spectrum.ProcessingValues.Linearize
                | Spectrum.ProcessingValues.SensitivityCorrection);
            newSensCal.CalculateSpectrumValues();
            diagram3.MinX = (float)newSensCal.Wavelengths.Minimum;
            diagram3.MaxX = (float)newSensCal.Wavelengths.Maximum;
            // The Y range keeps room for the previous curve but is capped at three times the new
            // maximum. With a previous MaxY of 12 and a new maximum of 2, Max(12, 2.4) = 12
            // exceeds 6, so MaxY becomes 6.
            diagram3.MinY = Math.Min(diagram3.MinY, (float)newSensCal.Minimum);
            diagram3.MaxY = Math.Max(diagram3.MaxY, (float)newSensCal.Maximum * 1.2f);
            if (diagram3.MaxY > 3f * (float)newSensCal.Maximum) diagram3.MaxY = 3f * (float)newSensCal.Maximum;

            diagram3.Layers.Add(new Diagram.DoublePrecDataLayer(newSensCal.Wavelengths.Lambdas,
                newSensCal.Values, Color.Green, Diagram.CurveStyle.Lines));
            diagram3.Layers.Add(new Diagram.WindowLabelLayer("new", ContentAlignment.TopLeft, 1, Color.Green));
        }


        /// <summary>
        /// The OK button's DialogResult closes the form, and the write happens here; setting
        /// e.Cancel on failure keeps the dialog open so the user can retry or cancel.
        /// </summary>
        private void CalibrateSensitivityForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (this.DialogResult == DialogResult.OK)
            {
                try { WriteSensitivityToDevice(); }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message, "Cannot Write Sensitivity Calibration to Device", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    e.Cancel = true;
                }
            }
        }

        private void WriteSensitivityToDevice()
        {
            // The unit is taken from the text box only at write time, so edits made after the
            // calculation are included.
            newSensCal.IntensityUnit = new Unit(calibratedUnitTextBox.Text);
            SpectrumData spectrumData = AcquisitionTools.ConvertSpectrumToDevice(newSensCal);
            spectrumData.Sample = "";
            // Cuts the name so that its length plus the unit length stays within 22 characters; a
            // 5-character unit allows a 17-character name, and a unit longer than 22 leaves an
            // empty name.
            int textLen = 22 - spectrumData.IntensityUnit.Length;
            if (textLen < 0) textLen = 0;
            if (spectrumData.Name.Length > textLen) spectrumData.Name = spectrumData.Name.Substring(0, textLen);
            spectr.WriteCalibrSpectrum(GalsafenLinkSpectrometer.CalibrSpectra.SensitivityCal, spectrumData, -1);
        }

        /// <summary>
        /// Gives the first two diagrams the width of the third whenever the form is resized.
        /// </summary>
        private void CalibrateSensitivityForm_SizeChanged(object sender, EventArgs e)
        {
            diagram1.Width = diagram3.Width;
            diagram2.Width = diagram3.Width;
        }

    }
}
