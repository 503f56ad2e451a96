/*
 * Runs a stepped acquisition from a small tool window. Start checks the step count and that the
 * panel is idle, then works out every sweep value in advance. It applies the first value to the
 * device and only then hands control to the panel. The panel then drives each step, reading the
 * name for the current index and advancing it through SetNextSweepValue, until it calls
 * SweepStopped. The sweeping flag, sweepValues and sweepIndex are the state these calls share, and
 * UpdateControls sets every control's enabled state from the flag and the device.
 */
using System;
using System.Globalization;
using System.Windows.Forms;
using DeviceClasses;
using SpectralData;

namespace Inspective
{
    /// <summary>
    /// Acquire > Parameter Sweep: takes one spectrum for each of several evenly spaced values of
    /// the exposure time or (GALSAFEN Link) the trigger delay. Start sets the first value and
    /// hands over to SpectrometerPanel.StartSweep; the panel then names each new spectrum with
    /// GetCurrentSpectrumName, keeps it, asks SetNextSweepValue for the next step and reports
    /// the end through SweepStopped.
    /// </summary>
    public class ParameterSweepForm : Form
    {
        private Spectrometer spectr;
        /// <summary>
        /// Values in ms as the user typed them; SetValue scales each by 0.001 before it reaches the
        /// device, so 20 becomes 0.02.
        /// </summary>
        private float[] sweepValues;
        /// <summary>
        /// Position in sweepValues of the spectrum being taken; GetCurrentSpectrumName reads it and
        /// SetNextSweepValue advances it, so after the last step it equals the array length.
        /// </summary>
        private int sweepIndex;
        /// <summary>
        /// True from a successful StartSweep until SweepStopped; it locks the parameter choice and
        /// decides which of Start and Stop is enabled.
        /// </summary>
        private bool sweeping;

        private ComboBox parameterComboBox;
        private Label fromLabel;
        private Label toLabel;
        private Label stepsLabel;
        private AuxControls.FloatBox fromBox;
        private AuxControls.FloatBox toBox;
        private AuxControls.IntegerBox stepsBox;
        private Label statusLabel;
        private Button startButton;
        private Button stopButton;

        public ParameterSweepForm()
        {
            InitializeComponent();
            // Exposure time is selected by default, so SetValue and the spectrum name have a
            // defined parameter before the user picks one.
            parameterComboBox.SelectedIndex = 0;
        }

        public SpectrometerPanel SpectrometerPanel { private get; set; }

        /// <summary>
        /// The open spectrometer, or null; set again by the main window on every UI update.
        /// </summary>
        public Spectrometer Spectrometer
        {
            set
            {
                spectr = value;
                UpdateControls();
            }
        }

        private void UpdateControls()
        {
            bool open = spectr != null && spectr.IsOpen;
            // The trigger delay can only be swept on a GALSAFEN Link device.
            if (parameterComboBox.SelectedIndex == 1 && !(spectr is GalsafenLinkSpectrometer) && !sweeping)
                parameterComboBox.SelectedIndex = 0;
            startButton.Enabled = open && !sweeping;
            stopButton.Enabled = sweeping;
            parameterComboBox.Enabled = !sweeping;
        }

        private void SetValue(float value)
        {
            if (parameterComboBox.SelectedIndex == 0)
                spectr.ExposureTime = value * 0.001f;
            else
                ((GalsafenLinkSpectrometer)spectr).TriggerDelay = value * 0.001f;
        }

        private void startButton_Click(object sender, EventArgs e)
        {
            int n = stepsBox.Value;
            // The spacing divides by n - 1, so n = 1 would make the divisor zero.
            if (n < 2)
            {
                MessageBox.Show("The sweep needs at least 2 steps.", "Cannot start sweep", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            if (!SpectrometerPanel.IsIdle)
            {
                MessageBox.Show("The spectrometer is busy.", "Cannot start sweep", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            // From 10 to 50 ms in 5 steps gives 10, 20, 30, 40, 50 ms.
            sweepValues = new float[n];
            for (int i = 0; i < n; i++)
                sweepValues[i] = fromBox.Value + (toBox.Value - fromBox.Value) * i / (n - 1);
            sweepIndex = 0;
            try
            {
                // The first value is set before StartSweep so that the first spectrum is taken
                // with it. If either call throws, sweeping stays false and the controls keep their
                // state.
                SetValue(sweepValues[0]);
                SpectrometerPanel.StartSweep(this);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Cannot start sweep", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            // Set only after StartSweep has succeeded, so a failed start leaves Start enabled.
            sweeping = true;
            statusLabel.Text = "Step 1 of " + n.ToString();
            UpdateControls();
        }

        private void stopButton_Click(object sender, EventArgs e)
        {
            // The panel cancels the exposure and calls SweepStopped(false).
            SpectrometerPanel.stopButton_Click(this, e);
        }

        /// <summary>
        /// The name of the spectrum just taken: the parameter and its value, e.g.
        /// "Exposure time 20 ms".
        /// </summary>
        public string GetCurrentSpectrumName(Spectrum spectrum)
        {
            string name = parameterComboBox.SelectedIndex == 0 ? "Exposure time " : "Trigger delay ";
            // "0.###" with the invariant culture gives at most three decimals and a point as
            // separator, so 12.5 gives "12.5 ms" and 10 gives "10 ms".
            return name + sweepValues[sweepIndex].ToString("0.###", CultureInfo.InvariantCulture) + " ms";
        }

        /// <summary>
        /// Sets the device to the next value. Returns false when the last step has been taken.
        /// </summary>
        public bool SetNextSweepValue()
        {
            // The index is advanced before the check, so with 5 values the fifth call returns
            // false and the device keeps the last value.
            sweepIndex++;
            if (sweepIndex >= sweepValues.Length)
                return false;
            SetValue(sweepValues[sweepIndex]);
            // The shown step is one-based: index 1 of 5 values reads "Step 2 of 5".
            statusLabel.Text = "Step " + (sweepIndex + 1).ToString() + " of " + sweepValues.Length.ToString();
            return true;
        }

        /// <summary>
        /// Called by the panel when the sweep has ended: completed after the last step, or not
        /// (stopped or failed).
        /// </summary>
        public void SweepStopped(bool completed)
        {
            sweeping = false;
            statusLabel.Text = completed ? "Sweep completed." : "Sweep stopped.";
            UpdateControls();
        }

        private void ParameterSweepForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // The panel must not go on calling a closed form.
            if (sweeping)
                SpectrometerPanel.stopButton_Click(this, EventArgs.Empty);
        }

        /// <summary>
        /// The three boxes start at 10, 100 and 10, so the default sweep steps by (100 - 10) / 9 =
        /// 10 ms from 10 to 100 ms. The combo box recomputes the controls only when the user
        /// commits a choice.
        /// </summary>
        private void InitializeComponent()
        {
            this.parameterComboBox = new ComboBox();
            this.fromLabel = new Label();
            this.toLabel = new Label();
            this.stepsLabel = new Label();
            this.fromBox = new AuxControls.FloatBox();
            this.toBox = new AuxControls.FloatBox();
            this.stepsBox = new AuxControls.IntegerBox();
            this.statusLabel = new Label();
            this.startButton = new Button();
            this.stopButton = new Button();
            this.SuspendLayout();
            // 
            // parameterComboBox
            // 
            this.parameterComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            this.parameterComboBox.Items.AddRange(new object[] {
            "Exposure time [ms]",
            "Trigger delay [ms]"});
            this.parameterComboBox.Location = new System.Drawing.Point(12, 12);
            this.parameterComboBox.Name = "parameterComboBox";
            this.parameterComboBox.Size = new System.Drawing.Size(200, 23);
            this.parameterComboBox.SelectionChangeCommitted += (s, e) => UpdateControls();
            // 
            // labels and boxes
            // 
            this.fromLabel.AutoSize = true;
            this.fromLabel.Location = new System.Drawing.Point(12, 47);
            this.fromLabel.Text = "From:";
            this.toLabel.AutoSize = true;
            this.toLabel.Location = new System.Drawing.Point(12, 76);
            this.toLabel.Text = "To:";
            this.stepsLabel.AutoSize = true;
            this.stepsLabel.Location = new System.Drawing.Point(12, 105);
            this.stepsLabel.Text = "Steps:";
            this.fromBox.EnsureMinMax = false;
            this.fromBox.Location = new System.Drawing.Point(80, 44);
            this.fromBox.Size = new System.Drawing.Size(80, 23);
            this.fromBox.Value = 10f;
            this.toBox.EnsureMinMax = false;
            this.toBox.Location = new System.Drawing.Point(80, 73);
            this.toBox.Size = new System.Drawing.Size(80, 23);
            this.toBox.Value = 100f;
            this.stepsBox.EnsureMinMax = false;
            this.stepsBox.Location = new System.Drawing.Point(80, 102);
            this.stepsBox.Size = new System.Drawing.Size(80, 23);
            this.stepsBox.Value = 10;
            this.statusLabel.AutoSize = true;
            this.statusLabel.Location = new System.Drawing.Point(12, 134);
            // 
            // startButton
            // 
            this.startButton.Location = new System.Drawing.Point(12, 160);
            this.startButton.Size = new System.Drawing.Size(75, 23);
            this.startButton.Text = "Start";
            this.startButton.Click += new EventHandler(this.startButton_Click);
            // 
            // stopButton
            // 
            this.stopButton.Location = new System.Drawing.Point(93, 160);
            this.stopButton.Size = new System.Drawing.Size(75, 23);
            this.stopButton.Text = "Stop";
            this.stopButton.Click += new EventHandler(this.stopButton_Click);
            // 
            // ParameterSweepForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.ClientSize = new System.Drawing.Size(224, 195);
            this.Controls.Add(this.parameterComboBox);
            this.Controls.Add(this.fromLabel);
            this.Controls.Add(this.toLabel);
            this.Controls.Add(this.stepsLabel);
            this.Controls.Add(this.fromBox);
            this.Controls.Add(this.toBox);
            this.Controls.Add(this.stepsBox);
            this.Controls.Add(this.statusLabel);
            this.Controls.Add(this.startButton);
            this.Controls.Add(this.stopButton);
            this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            this.Name = "ParameterSweepForm";
            this.ShowInTaskbar = false;
            this.Text = "Parameter Sweep";
            this.FormClosing += new FormClosingEventHandler(this.ParameterSweepForm_FormClosing);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
