/*
 * Lets the user fit a new pixel-to-wavelength polynomial from lamp peaks. The constructor reads
 * the device's present calibration once and fills the grid with each peak's pixel and present
 * wavelength as two-decimal text. The Fit button reads that text back, together with the reference
 * wavelengths typed into the third column, fits the polynomial, and rates both calibrations on the
 * same points. deviceWavelengths is the state the two share.
 */
using System;
using System.Globalization;
using System.Text;
using System.Windows.Forms;
using DeviceClasses;
using SpectralData;

namespace Inspective.Dialogs
{
    /// <summary>
    /// Debug > Calibrate Wavelengths: lists the peaks of a spectrum of a line lamp (e.g. HgAr)
    /// with their pixel positions and the wavelengths that the spectrometer's present calibration
    /// gives them. The user types the known wavelength of the lines he recognises; Fit computes
    /// the polynomial wavelength(pixel) = c0 + c1*p + c2*p^2 + c3*p^3 by least squares (the form
    /// in which the device stores its calibration) and shows the coefficients and the deviations
    /// of the new and the present calibration.
    /// </summary>
    public class CalibrateWavelengthsForm : Form
    {
        /// <summary>
        /// The spectrometer's present calibration, which gives the wavelength of a (fractional) pixel.
        /// </summary>
        private Wavelengths deviceWavelengths;

        private DataGridView peaksGridView;
        private Label orderLabel;
        private ComboBox orderComboBox;
        private Button fitButton;
        private TextBox resultTextBox;
        private Button closeButton;

        public CalibrateWavelengthsForm(Spectrometer spectrometer, Spectrum spectrum)
        {
            InitializeComponent();
            this.Text = "Calibrate Wavelengths of " + spectrometer.DeviceName + " " + spectrometer.SerialNumber;
            // Read once here; fitButton_Click reuses it to rate the present calibration.
            deviceWavelengths = SpectralAcquisition.AcquisitionTools.GetWavelengthsFromDevice(spectrometer);
            // Pixels are written with two decimals in invariant format, and the fit later parses
            // this text. The fit therefore works with the pixel rounded to 0.01: 512.347 becomes
            // 512.35.
            foreach (SpectrumPeak peak in spectrum.Peaks)
                peaksGridView.Rows.Add(peak.PositionIndex.ToString("0.00", CultureInfo.InvariantCulture),
                    deviceWavelengths.GetLambda(peak.PositionIndex).ToString("0.00", CultureInfo.InvariantCulture), "");
            // Index 2 is the item "3", so a cubic fit is preselected.
            orderComboBox.SelectedIndex = 2;
        }

        private void fitButton_Click(object sender, EventArgs e)
        {
            var pixels = new List<double>();
            var references = new List<double>();
            foreach (DataGridViewRow row in peaksGridView.Rows)
            {
                // Rows whose reference cell is empty or not a number are skipped, so only the
                // recognised lines enter the fit. Commas become points first, so "546,07" parses
                // as 546.07.
                if (row.IsNewRow || !double.TryParse(Convert.ToString(row.Cells[2].Value)?.Replace(',', '.'),
                    NumberStyles.Float, CultureInfo.InvariantCulture, out double reference))
                    continue;
                // Parses with the invariant culture, matching the format the constructor wrote
                // into this cell.
                pixels.Add(double.Parse((string)row.Cells[0].Value, CultureInfo.InvariantCulture));
                references.Add(reference);
            }
            // The items are "1" to "3", so the order is the index plus one.
            int order = orderComboBox.SelectedIndex + 1;
            // Order n has n+1 coefficients, so it needs at least n+1 reference points; a cubic
            // needs 4.
            if (pixels.Count < order + 1)
            {
                resultTextBox.Text = "A polynomial of order " + order.ToString() + " needs at least " + (order + 1).ToString() +
                    " reference wavelengths; " + pixels.Count.ToString() + " are given.";
                return;
            }

            // c[k] is used below as the coefficient of p^k.
            double[] c = AuxClasses.PolynomialFit.Fit(pixels.ToArray(), references.ToArray(), order);
            double newSquares = 0, oldSquares = 0;
            for (int i = 0; i < pixels.Count; i++)
            {
                double p = pixels[i], fit = 0;
                // Horner evaluation from the highest coefficient down. With c = {400, 0.5} and p =
                // 100, fit becomes 0.5, then 0.5*100 + 400 = 450 nm.
                for (int k = order; k >= 0; k--)
                    fit = fit * p + c[k];
                newSquares += (fit - references[i]) * (fit - references[i]);
                // The present calibration is judged on the same rounded pixels and references.
                oldSquares += (deviceWavelengths.GetLambda(p) - references[i]) * (deviceWavelengths.GetLambda(p) - references[i]);
            }
            var sb = new StringBuilder();
            // All four coefficients are listed in every case; those above the chosen order print
            // as 0, so a linear fit still gives a complete set.
            for (int k = 0; k < 4; k++)
                sb.AppendLine("WavelengthCoeff" + k.ToString() + " = " + (k <= order ? c[k] : 0).ToString("G9", CultureInfo.InvariantCulture));
            // The RMS is the root of the mean squared deviation: deviations of 0.1 and -0.1 nm
            // give sqrt(0.02/2) = 0.1 nm.
            sb.AppendLine("RMS deviation of the new calibration: " + Math.Sqrt(newSquares / pixels.Count).ToString("0.000") + " nm");
            sb.AppendLine("RMS deviation of the present calibration: " + Math.Sqrt(oldSquares / pixels.Count).ToString("0.000") + " nm");
            resultTextBox.Text = sb.ToString();
        }

        private void InitializeComponent()
        {
            this.peaksGridView = new DataGridView();
            this.orderLabel = new Label();
            this.orderComboBox = new ComboBox();
            this.fitButton = new Button();
            this.resultTextBox = new TextBox();
            this.closeButton = new Button();
            this.SuspendLayout();
            // 
            // peaksGridView
            // 
            this.peaksGridView.AllowUserToAddRows = false;
            this.peaksGridView.AllowUserToDeleteRows = false;
            this.peaksGridView.Location = new System.Drawing.Point(12, 12);
            this.peaksGridView.Size = new System.Drawing.Size(360, 250);
            this.peaksGridView.Columns.Add("pixel", "Peak pixel");
            this.peaksGridView.Columns.Add("present", "Present [nm]");
            this.peaksGridView.Columns.Add("reference", "Reference [nm]");
            this.peaksGridView.Columns[0].ReadOnly = true;
            this.peaksGridView.Columns[1].ReadOnly = true;
            // 
            // order
            // 
            this.orderLabel.AutoSize = true;
            this.orderLabel.Location = new System.Drawing.Point(12, 275);
            this.orderLabel.Text = "Polynomial order:";
            this.orderComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            this.orderComboBox.Items.AddRange(new object[] { "1", "2", "3" });
            this.orderComboBox.Location = new System.Drawing.Point(130, 272);
            this.orderComboBox.Size = new System.Drawing.Size(50, 23);
            // 
            // fitButton
            // 
            this.fitButton.Location = new System.Drawing.Point(190, 271);
            this.fitButton.Size = new System.Drawing.Size(75, 23);
            this.fitButton.Text = "Fit";
            this.fitButton.Click += new EventHandler(this.fitButton_Click);
            // 
            // resultTextBox
            // 
            this.resultTextBox.Location = new System.Drawing.Point(12, 304);
            this.resultTextBox.Multiline = true;
            this.resultTextBox.ReadOnly = true;
            this.resultTextBox.Size = new System.Drawing.Size(360, 100);
            // 
            // closeButton
            // 
            this.closeButton.DialogResult = DialogResult.Cancel;
            this.closeButton.Location = new System.Drawing.Point(297, 414);
            this.closeButton.Size = new System.Drawing.Size(75, 23);
            this.closeButton.Text = "Close";
            // 
            // CalibrateWavelengthsForm
            // 
            this.CancelButton = this.closeButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.ClientSize = new System.Drawing.Size(384, 449);
            this.Controls.Add(this.peaksGridView);
            this.Controls.Add(this.orderLabel);
            this.Controls.Add(this.orderComboBox);
            this.Controls.Add(this.fitButton);
            this.Controls.Add(this.resultTextBox);
            this.Controls.Add(this.closeButton);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CalibrateWavelengthsForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
