using System;
using System.Windows.Forms;
using SpectralData;
using System.Collections.Generic;

namespace Inspective
{
    public partial class ScaleForm : Form
    {
        private SpectraSet spectraSet;
        private int[] selIndices;     // because undo index changes otherwise
        private string spectrumStr = "Spectrum";

        /// <summary>
        /// Setting SelectedIndex here raises anythingChanged while selIndices is still null, so no
        /// preview happens before Load.
        /// </summary>
        public ScaleForm(SpectraSet SpectraSet)
        {
            InitializeComponent();
            spectraSet = SpectraSet;
            scalingModeComboBox.SelectedIndex = 0;
        }

        public int ScalingMode
        {
            get => scalingModeComboBox.SelectedIndex;
            set => scalingModeComboBox.SelectedIndex = value;
        }

        public float ScalingValue
        {
            get => valueBox.Value;
            set => valueBox.Value = value;
        }

        public bool WithinSelectedRange
        {
            get => selectionOnlyCheckBox.Checked;
            set => selectionOnlyCheckBox.Checked = value;
        }

        /// <summary>
        /// The change is done immediately, not at any OK button, so that the
        /// user can see what happens while dialog is still open.
        /// If user changes his mind (cancel), then the change is undone.
        /// </summary>
        private void ScaleForm_Load(object sender, EventArgs e)
        {
            if (spectraSet.SelectedIndex < -1)
            {
                selectedLabel.Text = "Scale the " + (-spectraSet.SelectedIndex).ToString() + " selected spectra";
                spectrumStr = "spectra";
                this.Text = "Scale Spectra";
            }
            else if (spectraSet.SelectedIndex == -1)
            {
                selectedLabel.Text = "No spectrum selected.";
                // This runs before selIndices is set, so the change event it raises does nothing.
                scalingModeComboBox.SelectedIndex = -1;
                scalingModeComboBox.Enabled = false;
                valueBox.Enabled = false;
                selectionOnlyCheckBox.Visible = false;
                okButton.Enabled = false;
            }
            else
            {
                selectedLabel.Text = "Scale the selected spectrum";
            }
            selectionOnlyCheckBox.Enabled = spectraSet.Wavelengths.SelectedRangeStart >= 0;
            selIndices = spectraSet.GetSelectedIndices(); // because undo index changes otherwise
            //--- Do the scaling with the dialog's initial parameters:
            DoScaling();
        }

        /// <summary>
        /// Executed when the scaling mode is changed. 
        /// </summary>
        private void anythingChanged(object sender, EventArgs e)
        {
            // Factor mode (index 0) does not use the selected range, so the checkbox is hidden
            // there.
            selectionOnlyCheckBox.Visible = scalingModeComboBox.SelectedIndex != 0;
            if (selIndices == null)
                return;
            // The previous preview is undone before the new one is applied. Only one scaling
            // command is ever on the stack, and each preview starts from the unscaled values:
            // factor 2 then factor 3 gives ×3, not ×6.
            spectraSet.Undo();
            DoScaling();

            this.Update();
        }

        /// <summary>
        /// Scale one or more spectra according to the specified scaling mode. 
        /// </summary>
        private void DoScaling()
        {
            // All spectra go into one CombinedCmd, so a single Undo reverts the whole selection.
            var commandList = new List<SpectrumCmd>();

            for (int j = 0; j < selIndices.Length; j++)
            {
                double[] values = spectraSet[selIndices[j]].Values;
                double[] newValues = new double[values.Length];
                int n = values.Length;
                double value = valueBox.Value;
                switch (scalingModeComboBox.SelectedIndex)
                {
                    // Target maximum 100 on a spectrum whose maximum is 25 gives a factor of 4. A
                    // zero maximum or average has no factor, so that spectrum is left unscaled.
                    case 1:
                        if (selectionOnlyCheckBox.Checked)
                            value = value / spectraSet[selIndices[j]].SelectedRangeMaximum;
                        else
                            value = value / spectraSet[selIndices[j]].Maximum;
                        break;
                    case 2:
                        if (selectionOnlyCheckBox.Checked)
                            value = value / spectraSet[selIndices[j]].SelectedRangeAverage;
                        else
                            value = value / spectraSet[selIndices[j]].Average;
                        break;
                }
                if (double.IsNaN(value) || double.IsInfinity(value))
                    value = 1.0;
                for (int i = 0; i < n; i++)
                {
                    newValues[i] = values[i] * value;
                }
                commandList.Add(new ChangeValuesSpectrumCmd(newValues, selIndices[j], spectraSet));
            }

            // Pushing this through Do is what lets anythingChanged and a cancelled close remove it
            // with one Undo.
            spectraSet.Do(new CombinedCmd(commandList, "Scale " + spectrumStr, spectraSet));
        }

        /// <summary>
        /// If "Cancel" (and not "OK") is the DialogResult, then undo all the scaling 
        /// that has been done for this dialog 
        /// </summary>
        private void ScaleForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // With OK, the last preview command stays as the applied change.
            if (this.DialogResult == DialogResult.Cancel)
                spectraSet.Undo();
        }
    }
}
