/*
 * Previews a new wavelength axis on a spectra set and keeps or discards it when the dialog closes.
 * Load fills the boxes and runs the first preview. Each change of the mode or a box undoes the
 * last preview, rebuilds the axis with MakeWavelengths and applies it again through the set's Do,
 * so at most one command of the dialog is on the undo stack. previewDone records whether one is
 * there; FormClosing undoes it on Cancel, while OK leaves the last preview in place.
 */
using System;
using System.Windows.Forms;
using SpectralData;

namespace Inspective
{
    /// <summary>
    /// Modify > Change Wavelengths: gives all spectra a new wavelength axis, either the old one
    /// shifted and stretched (new = offset + factor * old; each value stays at its pixel), or an
    /// evenly spaced axis from/to with a number of pixels, onto which the values are
    /// interpolated. Like ScaleForm, each change is previewed through spectraSet.Do, and Cancel
    /// undoes it.
    /// </summary>
    public class ChangeWavelengthsForm : Form
    {
        private SpectraSet spectraSet;
        private bool previewDone;     // whether a ChangeWavelengthsCmd of this dialog is on the undo stack
        /// <summary>
        /// Stays false until Load has set the mode, so the SelectedIndexChanged raised by that
        /// assignment is ignored. It also stays false when the set has no axis, and then no preview
        /// ever runs.
        /// </summary>
        private bool loaded;

        private ComboBox modeComboBox;
        private Label label1;
        private Label label2;
        private Label countLabel;
        private AuxControls.FloatBox valueBox1;
        private AuxControls.FloatBox valueBox2;
        private AuxControls.IntegerBox countBox;
        private Button okButton;
        private Button cancelButton;

        public ChangeWavelengthsForm(SpectraSet SpectraSet)
        {
            InitializeComponent();
            spectraSet = SpectraSet;
        }

        private void ChangeWavelengthsForm_Load(object sender, EventArgs e)
        {
            // Without an axis there is nothing to change and nothing to take defaults from, so the
            // dialog can only be cancelled.
            if (spectraSet.Wavelengths == null)
            {
                modeComboBox.Enabled = false;
                okButton.Enabled = false;
                return;
            }
            // Raises anythingChanged, which returns at once because loaded is still false.
            modeComboBox.SelectedIndex = 0;
            loaded = true;
            SetDefaults();
            DoChange();
        }

        /// <summary>
        /// Fills the boxes with the values that leave the axis as it is.
        /// </summary>
        private void SetDefaults()
        {
            bool resample = modeComboBox.SelectedIndex == 1;
            label1.Text = resample ? "From:" : "Offset:";
            label2.Text = resample ? "To:" : "Factor:";
            countLabel.Visible = resample;
            countBox.Visible = resample;
            Wavelengths wl = spectraSet.Wavelengths;
            // The resample defaults span the present first to last wavelength; the shift defaults
            // are offset 0 and factor 1.
            valueBox1.Value = resample ? (float)wl.Lambdas[0] : 0f;
            valueBox2.Value = resample ? (float)wl.Lambdas[wl.Length - 1] : 1f;
            // Set in both modes, although the shift mode does not read it.
            countBox.Value = wl.Length;
        }

        private void anythingChanged(object sender, EventArgs e)
        {
            if (!loaded)
                return;
            // Each preview starts from the unchanged axis: the previous one is undone first.
            if (previewDone)
                spectraSet.Undo();
            previewDone = false;
            // The defaults are set after the undo, so they come from the axis as it was before any
            // preview.
            if (sender == modeComboBox)
                SetDefaults();
            DoChange();
            this.Update();
        }

        /// <summary>
        /// Builds the new axis from the dialog's fields. Returns null when the fields give no
        /// valid axis (factor 0, from = to, fewer than 2 pixels).
        /// </summary>
        private Wavelengths MakeWavelengths()
        {
            Wavelengths oldWl = spectraSet.Wavelengths;
            double a = valueBox1.Value, b = valueBox2.Value;
            bool resample = modeComboBox.SelectedIndex == 1;
            // In resample mode equal ends would give no span, and fewer than 2 pixels would make n
            // - 1 zero below. In shift mode a factor of 0 would map every pixel to the offset.
            if (resample ? (a == b || countBox.Value < 2) : b == 0)
                return null;
            int n = resample ? countBox.Value : oldWl.Length;
            var wl = new Wavelengths(n);
            wl.Unit = oldWl.Unit;
            for (int i = 0; i < n; i++)
                wl.Lambdas[i] = resample ? a + (b - a) * i / (n - 1) : a + b * oldWl.Lambdas[i];
            return wl;
        }

        private void DoChange()
        {
            Wavelengths wl = MakeWavelengths();
            // OK is disabled for an invalid axis. The previous preview has already been undone, so
            // the set then shows the unchanged axis.
            okButton.Enabled = wl != null;
            if (wl == null)
                return;
            // The second argument tells the command whether the values are interpolated onto the
            // new axis.
            spectraSet.Do(new ChangeWavelengthsCmd(wl, modeComboBox.SelectedIndex == 1, spectraSet));
            previewDone = true;
        }

        private void ChangeWavelengthsForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Cancel removes the preview that is still applied; after OK it remains as an ordinary
            // undoable step.
            if (this.DialogResult == DialogResult.Cancel && previewDone)
                spectraSet.Undo();
        }

        private void InitializeComponent()
        {
            this.modeComboBox = new ComboBox();
            this.label1 = new Label();
            this.label2 = new Label();
            this.countLabel = new Label();
            this.valueBox1 = new AuxControls.FloatBox();
            this.valueBox2 = new AuxControls.FloatBox();
            this.countBox = new AuxControls.IntegerBox();
            this.okButton = new Button();
            this.cancelButton = new Button();
            this.SuspendLayout();
            // 
            // modeComboBox
            // 
            this.modeComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            this.modeComboBox.Items.AddRange(new object[] {
            "Shift and stretch the wavelengths",
            "Interpolate onto even wavelengths"});
            this.modeComboBox.Location = new System.Drawing.Point(12, 12);
            this.modeComboBox.Name = "modeComboBox";
            this.modeComboBox.Size = new System.Drawing.Size(250, 23);
            this.modeComboBox.SelectedIndexChanged += new EventHandler(this.anythingChanged);
            // 
            // labels
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 47);
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(12, 76);
            this.countLabel.AutoSize = true;
            this.countLabel.Location = new System.Drawing.Point(12, 105);
            this.countLabel.Text = "Pixels:";
            // 
            // value boxes
            // 
            this.valueBox1.EnsureMinMax = false;
            this.valueBox1.Location = new System.Drawing.Point(90, 44);
            this.valueBox1.Size = new System.Drawing.Size(90, 23);
            this.valueBox1.Text = "0";
            this.valueBox1.ValueChangedByUser += new EventHandler(this.anythingChanged);
            this.valueBox2.EnsureMinMax = false;
            this.valueBox2.Location = new System.Drawing.Point(90, 73);
            this.valueBox2.Size = new System.Drawing.Size(90, 23);
            this.valueBox2.ValueChangedByUser += new EventHandler(this.anythingChanged);
            this.countBox.EnsureMinMax = false;
            this.countBox.Location = new System.Drawing.Point(90, 102);
            this.countBox.Size = new System.Drawing.Size(90, 23);
            this.countBox.ValueChangedByUser += new EventHandler(this.anythingChanged);
            // 
            // okButton
            // 
            this.okButton.DialogResult = DialogResult.OK;
            this.okButton.Location = new System.Drawing.Point(12, 140);
            this.okButton.Size = new System.Drawing.Size(75, 23);
            this.okButton.Text = "OK";
            // 
            // cancelButton
            // 
            this.cancelButton.DialogResult = DialogResult.Cancel;
            this.cancelButton.Location = new System.Drawing.Point(93, 140);
            this.cancelButton.Size = new System.Drawing.Size(75, 23);
            this.cancelButton.Text = "Cancel";
            // 
            // ChangeWavelengthsForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.ClientSize = new System.Drawing.Size(274, 175);
            this.Controls.Add(this.modeComboBox);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.countLabel);
            this.Controls.Add(this.valueBox1);
            this.Controls.Add(this.valueBox2);
            this.Controls.Add(this.countBox);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.cancelButton);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ChangeWavelengthsForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Change Wavelengths";
            this.FormClosing += new FormClosingEventHandler(this.ChangeWavelengthsForm_FormClosing);
            this.Load += new EventHandler(this.ChangeWavelengthsForm_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
