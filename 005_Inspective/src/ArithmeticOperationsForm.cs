/*
 * Previews a pixel-wise add, subtract, multiply or divide on the selected spectra. Each change of
 * operation, operand or value undoes the previous preview and applies a new combined command; OK
 * keeps the last one, and closing with a Cancel result undoes it. The operand list is filled once
 * from the set's spectrum names, so its entries map by position to the spectra present when the
 * dialog was built. A spectrum operand is read at the same pixel index as the spectrum being
 * changed.
 */
using System;
using System.Windows.Forms;
using SpectralData;
using System.Collections.Generic;

namespace Inspective
{
    /// <summary>
    /// Modify > Arithmetic Operations: adds, subtracts, multiplies or divides the selected
    /// spectra, pixel by pixel, by a value or by another spectrum of the list. Like ScaleForm,
    /// each change is previewed through spectraSet.Do, and Cancel undoes it.
    /// </summary>
    public class ArithmeticOperationsForm : Form
    {
        private SpectraSet spectraSet;
        private int[] selIndices;     // because undo index changes otherwise

        private Label selectedLabel;
        private ComboBox operationComboBox;
        private ComboBox operandComboBox;
        private AuxControls.FloatBox valueBox;
        private Button okButton;
        private Button cancelButton;

        public ArithmeticOperationsForm(SpectraSet SpectraSet)
        {
            InitializeComponent();
            spectraSet = SpectraSet;
            operationComboBox.SelectedIndex = 0;
            // Operand 0 is the value in valueBox, operand i > 0 is spectrum i - 1.
            operandComboBox.Items.Add("the value");
            for (int i = 0; i < spectraSet.Count; i++)
                operandComboBox.Items.Add(spectraSet[i].Name);
            operandComboBox.SelectedIndex = 0;
        }

        private void ArithmeticOperationsForm_Load(object sender, EventArgs e)
        {
            // Any index other than -1 counts as a selection, multiple ones included, and the label
            // stays singular.
            if (spectraSet.SelectedIndex == -1)
            {
                selectedLabel.Text = "No spectrum selected.";
                okButton.Enabled = false;
            }
            else
                selectedLabel.Text = "The selected spectrum is changed to";
            selIndices = spectraSet.GetSelectedIndices();
            DoOperation();
        }

        private void anythingChanged(object sender, EventArgs e)
        {
            // The value box matters only for operand 0; a spectrum operand supplies a value for
            // each pixel.
            valueBox.Enabled = operandComboBox.SelectedIndex == 0;
            // Setting SelectedIndex in the constructor raises this handler before Load; selIndices
            // is still null then, so no Undo runs.
            if (selIndices == null)
                return;
            // Each preview starts from the unchanged values: the previous one is undone first.
            spectraSet.Undo();
            DoOperation();
            this.Update();
        }

        /// <summary>
        /// Applies the operation to every selected spectrum, all in one CombinedCmd, so that a
        /// single Undo reverts the whole selection. Division by zero gives infinity or NaN.
        /// </summary>
        private void DoOperation()
        {
            var commandList = new List<SpectrumCmd>();
            // The operand's values are read before any command runs, so a selected spectrum used
            // as its own operand sees its unchanged values: A minus A gives 0 at every pixel.
            double[] operand = operandComboBox.SelectedIndex > 0 ? spectraSet[operandComboBox.SelectedIndex - 1].Values : null;
            for (int j = 0; j < selIndices.Length; j++)
            {
                double[] values = spectraSet[selIndices[j]].Values;
                double[] newValues = new double[values.Length];
                for (int i = 0; i < values.Length; i++)
                {
                    // A spectrum operand must have at least as many pixels as the spectrum being
                    // changed.
                    double b = operand == null ? valueBox.Value : operand[i];
                    switch (operationComboBox.SelectedIndex)
                    {
                        case 0: newValues[i] = values[i] + b; break;
                        case 1: newValues[i] = values[i] - b; break;
                        case 2: newValues[i] = values[i] * b; break;
                        default: newValues[i] = values[i] / b; break;
                    }
                }
                // Each command replaces the whole value array of one spectrum, addressed by the
                // index captured at load.
                commandList.Add(new ChangeValuesSpectrumCmd(newValues, selIndices[j], spectraSet));
            }
            spectraSet.Do(new CombinedCmd(commandList, "Arithmetic operation", spectraSet));
        }

        private void ArithmeticOperationsForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Undoing the pending preview leaves the set as it was before the dialog opened.
            if (this.DialogResult == DialogResult.Cancel)
                spectraSet.Undo();
        }

        private void InitializeComponent()
        {
            this.selectedLabel = new Label();
            this.operationComboBox = new ComboBox();
            this.operandComboBox = new ComboBox();
            this.valueBox = new AuxControls.FloatBox();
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
            // operationComboBox
            // 
            this.operationComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            this.operationComboBox.Items.AddRange(new object[] {
            "itself plus",
            "itself minus",
            "itself multiplied by",
            "itself divided by"});
            this.operationComboBox.Location = new System.Drawing.Point(12, 39);
            this.operationComboBox.Name = "operationComboBox";
            this.operationComboBox.Size = new System.Drawing.Size(217, 23);
            this.operationComboBox.SelectedIndexChanged += new EventHandler(this.anythingChanged);
            // 
            // operandComboBox
            // 
            this.operandComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            this.operandComboBox.Location = new System.Drawing.Point(12, 68);
            this.operandComboBox.Name = "operandComboBox";
            this.operandComboBox.Size = new System.Drawing.Size(217, 23);
            this.operandComboBox.SelectedIndexChanged += new EventHandler(this.anythingChanged);
            // 
            // valueBox
            // 
            this.valueBox.EnsureMinMax = false;
            this.valueBox.Location = new System.Drawing.Point(12, 97);
            this.valueBox.Name = "valueBox";
            this.valueBox.Size = new System.Drawing.Size(75, 23);
            this.valueBox.Text = "0";
            this.valueBox.TextAlign = HorizontalAlignment.Center;
            this.valueBox.ValueChangedByUser += new EventHandler(this.anythingChanged);
            // 
            // okButton
            // 
            this.okButton.DialogResult = DialogResult.OK;
            this.okButton.Location = new System.Drawing.Point(12, 138);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(75, 23);
            this.okButton.Text = "OK";
            // 
            // cancelButton
            // 
            this.cancelButton.DialogResult = DialogResult.Cancel;
            this.cancelButton.Location = new System.Drawing.Point(93, 138);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(75, 23);
            this.cancelButton.Text = "Cancel";
            // 
            // ArithmeticOperationsForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.ClientSize = new System.Drawing.Size(262, 173);
            this.Controls.Add(this.valueBox);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.operandComboBox);
            this.Controls.Add(this.operationComboBox);
            this.Controls.Add(this.selectedLabel);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ArithmeticOperationsForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Arithmetic Operations";
            this.FormClosing += new FormClosingEventHandler(this.ArithmeticOperationsForm_FormClosing);
            this.Load += new EventHandler(this.ArithmeticOperationsForm_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
