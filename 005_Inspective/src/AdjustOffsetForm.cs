/*
 * Previews an offset on the selected spectra while the dialog is open. On load, and on each change
 * of mode, value or range checkbox, the previous preview is undone and a new combined command is
 * applied, so the set holds one pending offset step at a time. OK keeps that step on the undo
 * stack; closing with a Cancel result undoes it. The offset is worked out for each spectrum on its
 * own from its current values.
 */
using System;
using System.Windows.Forms;
using SpectralData;
using System.Collections.Generic;

namespace Inspective
{
    /// <summary>
    /// Modify > Adjust Offset: adds a constant to the selected spectra, either a given value or
    /// the one that moves their minimum or average (optionally within the selected range) to a
    /// given value. Like ScaleForm, each change is previewed through spectraSet.Do, and Cancel
    /// undoes it.
    /// </summary>
    public class AdjustOffsetForm : Form
    {
        private SpectraSet spectraSet;
        private int[] selIndices;     // because undo index changes otherwise
        /// <summary>
        /// Noun used in the undo step's name; it becomes plural for a multiple selection.
        /// </summary>
        private string spectrumStr = "spectrum";

        private Label selectedLabel;
        private ComboBox offsetModeComboBox;
        private AuxControls.FloatBox valueBox;
        private CheckBox selectionOnlyCheckBox;
        private Button okButton;
        private Button cancelButton;

        public AdjustOffsetForm(SpectraSet SpectraSet)
        {
            InitializeComponent();
            spectraSet = SpectraSet;
            offsetModeComboBox.SelectedIndex = 0;
        }

        private void AdjustOffsetForm_Load(object sender, EventArgs e)
        {
            // A SelectedIndex below -1 encodes a multiple selection as its negated count: -3 means
            // three selected spectra.
            if (spectraSet.SelectedIndex < -1)
            {
                selectedLabel.Text = "Offset of the " + (-spectraSet.SelectedIndex).ToString() + " selected spectra";
                spectrumStr = "spectra";
            }
            else if (spectraSet.SelectedIndex == -1)
            {
                // With nothing selected, all inputs and OK are disabled, so the dialog can only be
                // cancelled.
                selectedLabel.Text = "No spectrum selected.";
                offsetModeComboBox.Enabled = false;
                valueBox.Enabled = false;
                selectionOnlyCheckBox.Visible = false;
                okButton.Enabled = false;
            }
            else
            {
                selectedLabel.Text = "Offset of the selected spectrum";
            }
            // Minimum and average within a range need a selected range, which the set marks with a
            // start of 0 or more.
            selectionOnlyCheckBox.Enabled = spectraSet.Wavelengths != null && spectraSet.Wavelengths.SelectedRangeStart >= 0;
            selIndices = spectraSet.GetSelectedIndices();
            DoOffset();
        }

        private void anythingChanged(object sender, EventArgs e)
        {
            // Adding a value (index 0) does not use the selected range.
            selectionOnlyCheckBox.Visible = offsetModeComboBox.SelectedIndex != 0;
            // Setting SelectedIndex in the constructor raises this handler before Load, when no
            // preview exists yet; the null check keeps it from undoing an unrelated step.
            if (selIndices == null)
                return;
            // Each preview starts from the unchanged values: the previous one is undone first.
            spectraSet.Undo();
            DoOffset();
            this.Update();
        }

        /// <summary>
        /// Adds the offset to every selected spectrum, all in one CombinedCmd, so that a single
        /// Undo reverts the whole selection.
        /// </summary>
        private void DoOffset()
        {
            var commandList = new List<SpectrumCmd>();
            for (int j = 0; j < selIndices.Length; j++)
            {
                Spectrum spectrum = spectraSet[selIndices[j]];
                // In minimum or average mode each spectrum gets its own shift: a target average of
                // 10 on spectra averaging 4 and 7 gives offsets of 6 and 3.
                double offset = valueBox.Value;
                // A target minimum of 0 on a spectrum whose minimum is 25 gives an offset of -25.
                if (offsetModeComboBox.SelectedIndex == 1)
                    offset -= selectionOnlyCheckBox.Checked ? spectrum.SelectedRangeMinimum : spectrum.Minimum;
                else if (offsetModeComboBox.SelectedIndex == 2)
                    offset -= selectionOnlyCheckBox.Checked ? spectrum.SelectedRangeAverage : spectrum.Average;

                double[] values = spectrum.Values;
                double[] newValues = new double[values.Length];
                for (int i = 0; i < values.Length; i++)
                    newValues[i] = values[i] + offset;
                // Commands address spectra by the indices captured at load.
                commandList.Add(new ChangeValuesSpectrumCmd(newValues, selIndices[j], spectraSet));
            }
            spectraSet.Do(new CombinedCmd(commandList, "Adjust offset of " + spectrumStr, spectraSet));
        }

        private void AdjustOffsetForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Only the last preview is undone, which returns the set to its state before the
            // dialog opened.
            if (this.DialogResult == DialogResult.Cancel)
                spectraSet.Undo();
        }

        private void InitializeComponent()
        {
            this.selectedLabel = new Label();
            this.offsetModeComboBox = new ComboBox();
            this.valueBox = new AuxControls.FloatBox();
            this.selectionOnlyCheckBox = new CheckBox();
            this.okButton = new Button();
            this.cancelButton = new Button();
            this.SuspendLayout();
            // 
            // selectedLabel
            // 
            this.selectedLabel.AutoSize = true;
            this.selectedLabel.Location = new System.Drawing.Point(12, 19);
            this.selectedLabel.Name = "selectedLabel";
            // 
            // offsetModeComboBox
            // 
            this.offsetModeComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            this.offsetModeComboBox.Items.AddRange(new object[] {
            "by adding a value of",
            "for a minimum value of",
            "for an average value of"});
            this.offsetModeComboBox.Location = new System.Drawing.Point(12, 39);
            this.offsetModeComboBox.Name = "offsetModeComboBox";
            this.offsetModeComboBox.Size = new System.Drawing.Size(217, 23);
            this.offsetModeComboBox.SelectedIndexChanged += new EventHandler(this.anythingChanged);
            // 
            // valueBox
            // 
            this.valueBox.EnsureMinMax = false;
            this.valueBox.Location = new System.Drawing.Point(12, 68);
            this.valueBox.Name = "valueBox";
            this.valueBox.Size = new System.Drawing.Size(75, 23);
            this.valueBox.Text = "0";
            this.valueBox.TextAlign = HorizontalAlignment.Center;
            this.valueBox.ValueChangedByUser += new EventHandler(this.anythingChanged);
            // 
            // selectionOnlyCheckBox
            // 
            this.selectionOnlyCheckBox.AutoSize = true;
            this.selectionOnlyCheckBox.Location = new System.Drawing.Point(95, 70);
            this.selectionOnlyCheckBox.Name = "selectionOnlyCheckBox";
            this.selectionOnlyCheckBox.Text = "within selected range";
            this.selectionOnlyCheckBox.Visible = false;
            this.selectionOnlyCheckBox.Click += new EventHandler(this.anythingChanged);
            // 
            // okButton
            // 
            this.okButton.DialogResult = DialogResult.OK;
            this.okButton.Location = new System.Drawing.Point(12, 112);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(75, 23);
            this.okButton.Text = "OK";
            // 
            // cancelButton
            // 
            this.cancelButton.DialogResult = DialogResult.Cancel;
            this.cancelButton.Location = new System.Drawing.Point(93, 112);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(75, 23);
            this.cancelButton.Text = "Cancel";
            // 
            // AdjustOffsetForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.ClientSize = new System.Drawing.Size(252, 147);
            this.Controls.Add(this.selectionOnlyCheckBox);
            this.Controls.Add(this.valueBox);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.offsetModeComboBox);
            this.Controls.Add(this.selectedLabel);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AdjustOffsetForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Adjust Offset";
            this.FormClosing += new FormClosingEventHandler(this.AdjustOffsetForm_FormClosing);
            this.Load += new EventHandler(this.AdjustOffsetForm_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
