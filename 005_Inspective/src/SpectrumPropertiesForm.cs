/*
 * Shows a read-only text report on a spectra set in a resizable window and keeps it current.
 * Assigning SpectraSet moves the form's handlers from the old set to the new one and builds the
 * report at once. Later DataChanged, SelectedSpectrumChanged and SelectedRangeChanged events
 * rebuild it through UpdateData. The setter and the closing event share one unhooking routine.
 * Each rebuild saves and restores the text box's scroll position, so the reader stays on the same
 * lines.
 */
using System;
using System.Text;
using System.Windows.Forms;
using SpectralData;

namespace Inspective
    {
    public class SpectrumPropertiesForm
        : Form
        {
        /// <summary>
        /// The set being shown. While it is null, UpdateData returns without touching the text box.
        /// </summary>
        private SpectraSet spectraSet;
        /// <summary>
        /// Win32 edit-control message that scrolls the text by a number of lines. It is sent after
        /// the text is replaced.
        /// </summary>
        private const int EM_LINESCROLL = 182;

        private System.ComponentModel.IContainer components;
        private TextBox textBox1;

        /// <summary>
        /// These Win32 scroll calls work with EM_LINESCROLL to keep the reader's place across
        /// rebuilds. All of them act on the text box's window handle.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("user32.dll")]
        static extern int SetScrollPos(IntPtr hWnd, int nBar, int nPos, bool bRedraw);

        [System.Runtime.InteropServices.DllImport("user32.dll")]
        static extern int SendMessage(IntPtr hWnd, int wMsg, int wParam, int lParam);

        [System.Runtime.InteropServices.DllImport("user32.dll")]
        static extern int GetScrollPos(IntPtr hWnd, int nBar);

        public SpectrumPropertiesForm ()
            {
            InitializeComponent();
            }

        public SpectraSet SpectraSet
            {
            get
                {
                return spectraSet;
                }
            set
                {
                // The handlers on the previous set are removed first, as at closing, so a set that
                // is replaced, cleared to null or assigned twice keeps no handler of this form.
                SpectrumPropertiesForm_FormClosing (this, null);
                spectraSet = value;

                if (spectraSet == null)
                    {
                    return;
                    }

                spectraSet.DataChanged += UpdateData;
                spectraSet.SelectedSpectrumChanged += UpdateData;
                spectraSet.SelectedRangeChanged += UpdateData;
                // Fills the text box right away, so the form is not blank until the set's next
                // event.
                UpdateData(this, EventArgs.Empty);
                }
            }

        /// <summary>
        /// Unsubscribing here stops the set from keeping this closed form alive through its events.
        /// Without a set there is nothing to unsubscribe.
        /// </summary>
        private void SpectrumPropertiesForm_FormClosing (object sender, FormClosingEventArgs e)
            {
            if (spectraSet == null)
                {
                return;
                }
            spectraSet.DataChanged -= UpdateData;
            spectraSet.SelectedSpectrumChanged -= UpdateData;
            spectraSet.SelectedRangeChanged -= UpdateData;
            }

        /// <summary>
        /// Rebuilds the whole report in three parts: the selected spectrum, the wavelength axis
        /// when there is one, and properties of the whole set. It handles all three subscribed
        /// events, so sender and e are not used.
        /// </summary>
        public void UpdateData (object sender, EventArgs e)
            {
            if (spectraSet == null)
                {
                return;
                }

            // The position is read before Text is replaced, because new text starts the view back
            // at the top.
            int pos = GetScrollPos (textBox1.Handle, 1);

            StringBuilder sb = new StringBuilder ();
            // SelectedIndex encodes the selection: -1 means none, a value below -1 is the negated
            // count of selected spectra, and zero or more is the list index of one spectrum.
            if (spectraSet.SelectedIndex == -1)
                {
                sb.AppendLine ("No spectrum selected.");
                }
            else if (spectraSet.SelectedIndex < -1)
                {
                // For example, a SelectedIndex of -3 prints "3 spectra selected."
                sb.AppendLine ((-spectraSet.SelectedIndex).ToString () + " spectra selected.");
                }
            else
                {
                Spectrum spectrum = spectraSet [spectraSet.SelectedIndex];
                sb.AppendLine ("Spectrum '" + spectrum.Name + "' selected.");
                // ToArgb packs alpha, red, green and blue into one int, and X8 prints it as eight
                // hex digits, so opaque red reads 0xFFFF0000.
                sb.AppendLine ("Diagram color: 0x" + spectrum.Color.ToArgb ().ToString ("X8"));
                sb.AppendLine ("Sample: " + spectrum.Sample);
                sb.AppendLine ("Exposure time: " + spectrum.ExposureTime.ToString () + " s");
                sb.AppendLine ("Averaging: " + spectrum.Averaging.ToString () + " x");
                sb.AppendLine ("Time stamp: " + spectrum.TimeStamp.ToString ());
                // LoadLevel is printed as a percentage of a fraction, so 0.734 becomes "73.4 %".
                sb.AppendLine ("Load level: " + (spectrum.LoadLevel * 100).ToString ("0.0") + " %");
                // Any temperature of -274 or below, which is under absolute zero in °C, is printed
                // as n/a instead of a number.
                sb.AppendLine ("Sensor temperature: " + (spectrum.SensorTemperature > -274f ? spectrum.SensorTemperature.ToString ("0.0") + " °C" : "n/a"));
                sb.AppendLine ("Exposure settings: 0x" + spectrum.ExposureSettings.ToString ("X8"));
                sb.AppendLine ("Applied processing: 0x" + spectrum.AppliedProcessing.ToString ("X8"));
                sb.AppendLine ("Intensity Unit: " + spectrum.IntensityUnit);
                sb.AppendLine ("DarkAvg: " + spectrum.DarkAvg.ToString ("0.0") + " counts");
                sb.AppendLine ("Noise level: " + spectrum.NoiseLevel.ToString ("0.00") + " counts RMS");
                sb.AppendLine ();

                // The statistics are cast to float before ToString, which limits the printed
                // digits to float precision.
                sb.AppendLine ("Minimum:  " + ((float)spectrum.Minimum).ToString () + " " + spectrum.IntensityUnit);
                sb.AppendLine ("Maximum:  " + ((float)spectrum.Maximum).ToString () + " " + spectrum.IntensityUnit);
                sb.AppendLine ("Average:  " + ((float)spectrum.Average).ToString () + " " + spectrum.IntensityUnit);
                sb.AppendLine ("Std.dev.: " + ((float)spectrum.StdDev).ToString () + " " + spectrum.IntensityUnit);
                sb.AppendLine ("Integral: " + ((float)spectrum.Integral).ToString () + " " + spectrum.IntegralUnit);

                // When the ExperimentalFeatures setting is on, a plain sum of all pixel values is
                // added; for example, values 1, 2 and 3 give 6.
                if (Properties.Settings.Default.ExperimentalFeatures)
                    {
                    double sum = 0;
                    for (int pixel = 0; pixel < spectrum.Length; pixel++)
                        {
                        sum += spectrum.Values [pixel];
                        }
                    sb.AppendLine ("Sum of pixel values: " + ((float)sum).ToString ());
                    }

                sb.AppendLine ();
                // These figures come from the spectrum's SelectedRange properties. The
                // SelectedRangeChanged subscription refreshes them when the range changes.
                sb.AppendLine ("Sel.Range Minimum:  " + ((float)spectrum.SelectedRangeMinimum).ToString () + " " + spectrum.IntensityUnit);
                sb.AppendLine ("Sel.Range Maximum:  " + ((float)spectrum.SelectedRangeMaximum).ToString () + " " + spectrum.IntensityUnit);
                sb.AppendLine ("Sel.Range Average:  " + ((float)spectrum.SelectedRangeAverage).ToString () + " " + spectrum.IntensityUnit);
                sb.AppendLine ("Sel.Range Std.dev.: " + ((float)spectrum.SelectedRangeStdDev).ToString () + " " + spectrum.IntensityUnit);
                sb.AppendLine ("Sel.Range Integral: " + ((float)spectrum.SelectedRangeIntegral).ToString () + " " + spectrum.IntegralUnit);
                }

            // This block is printed whatever the selection is, but only when the set has a
            // wavelength axis.
            if (spectraSet.Wavelengths != null)
                {
                sb.AppendLine ();
                sb.AppendLine ("Wavelength properties:");
                sb.AppendLine ("Pixel count: " + spectraSet.Wavelengths.Length + " pixels");
                sb.AppendLine ("Wavelengths are " + (spectraSet.Wavelengths.IsAscending ? "ascending." : "descending."));
                sb.AppendLine ("Wavelength range: " + ((float)spectraSet.Wavelengths.Minimum).ToString () + " - " + ((float)spectraSet.Wavelengths.Maximum).ToString () + " " + spectraSet.Wavelengths.Unit);
                }

            sb.AppendLine ();
            sb.AppendLine ("Properties for all spectra in list:");
            sb.AppendLine ("Number of spectra in list: " + spectraSet.Count.ToString ());
            sb.AppendLine ("Filename: " + spectraSet.Filename);
            sb.AppendLine ("Data is " + (spectraSet.Modified ? "" : "not ") + "modified.");
            sb.AppendLine ("User name: " + spectraSet.UserName);
            sb.AppendLine ("Device name: " + spectraSet.DeviceName);
            sb.AppendLine ("Device manufacturer: " + spectraSet.DeviceManufacturer);
            sb.AppendLine ("Device serial number: " + spectraSet.DeviceSerialNo);
            sb.AppendLine ("Comments:");
            sb.AppendLine (spectraSet.Comments);

            textBox1.Text = sb.ToString ();

            // With the caret at the start, the view begins at the top, so the line scroll below
            // moves it down by exactly pos lines.
            textBox1.SelectionStart = 0;

            // SetScrollPos moves only the scroll bar thumb. EM_LINESCROLL then scrolls the text
            // itself, so a saved 40 brings the 40th line back to the top of the box.
            SetScrollPos (textBox1.Handle, 1, pos, true);
            SendMessage (textBox1.Handle, EM_LINESCROLL, 0, pos);
            }

        protected override void Dispose (bool disposing)
            {
            if (disposing && components != null)
                {
                components.Dispose ();
                }
            base.Dispose (disposing);
            }

        /// <summary>
        /// Builds the single text box and the window. The box is anchored on all four sides, so it
        /// grows with the form, and the fixed-width Consolas font keeps the report's labels
        /// aligned.
        /// </summary>
        private void InitializeComponent ()
            {
            this.textBox1 = new TextBox ();
            this.SuspendLayout ();
            //
            // textBox1
            //
            this.textBox1.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.textBox1.Font = new System.Drawing.Font ("Consolas", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            this.textBox1.Location = new System.Drawing.Point (12, 12);
            this.textBox1.Multiline = true;
            this.textBox1.Name = "textBox1";
            this.textBox1.ScrollBars = ScrollBars.Vertical;
            this.textBox1.Size = new System.Drawing.Size (246, 478);
            this.textBox1.TabIndex = 1;
            //
            // SpectrumPropertiesForm
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF (96F, 96F);
            // Layout sizes are given for 96 DPI and scaled to the display's DPI at run time.
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size (270, 502);
            this.Controls.Add (this.textBox1);
            this.Name = "SpectrumPropertiesForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Text = "Spectrum Properties";
            // Closing runs the same unhooking code as the SpectraSet setter, so a closed form is
            // no longer updated by the set.
            this.FormClosing += new FormClosingEventHandler (this.SpectrumPropertiesForm_FormClosing);
            this.ResumeLayout (false);
            this.PerformLayout ();
            }
        }
    }
