namespace Inspective
{
    partial class ScaleForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.selectedLabel = new System.Windows.Forms.Label();
            this.scalingModeComboBox = new System.Windows.Forms.ComboBox();
            this.okButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.valueBox = new global::AuxControls.FloatBox();
            this.selectionOnlyCheckBox = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // selectedLabel
            // 
            this.selectedLabel.AutoSize = true;
            this.selectedLabel.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            this.selectedLabel.Location = new System.Drawing.Point(12, 19);
            this.selectedLabel.Name = "selectedLabel";
            this.selectedLabel.Size = new System.Drawing.Size(46, 15);
            this.selectedLabel.TabIndex = 0;
            this.selectedLabel.Text = "Scale ...";
            // 
            // scalingModeComboBox
            // 
            this.scalingModeComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.scalingModeComboBox.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            this.scalingModeComboBox.FormattingEnabled = true;
            this.scalingModeComboBox.Items.AddRange(new object[] {
            "by a factor of",
            "for a maximum value of ",
            "for an average value of"});
            this.scalingModeComboBox.Location = new System.Drawing.Point(12, 39);
            this.scalingModeComboBox.Name = "scalingModeComboBox";
            this.scalingModeComboBox.Size = new System.Drawing.Size(217, 23);
            this.scalingModeComboBox.TabIndex = 3;
            this.scalingModeComboBox.SelectedIndexChanged += new System.EventHandler(this.anythingChanged);
            // 
            // okButton
            // 
            this.okButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.okButton.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            this.okButton.Location = new System.Drawing.Point(12, 112);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(75, 23);
            this.okButton.TabIndex = 4;
            this.okButton.Text = "OK";
            this.okButton.UseVisualStyleBackColor = true;
            // 
            // cancelButton
            // 
            this.cancelButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            this.cancelButton.Location = new System.Drawing.Point(93, 112);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(75, 23);
            this.cancelButton.TabIndex = 5;
            this.cancelButton.Text = "Cancel";
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // valueBox
            // 
            this.valueBox.EnsureMinMax = false;
            this.valueBox.Increment = 0F;
            this.valueBox.Location = new System.Drawing.Point(12, 68);
            this.valueBox.Maximum = 0F;
            this.valueBox.Minimum = 0F;
            this.valueBox.Name = "valueBox";
            this.valueBox.Size = new System.Drawing.Size(75, 23);
            this.valueBox.TabIndex = 14;
            this.valueBox.Text = "1";
            this.valueBox.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.valueBox.Value = 1F;
            this.valueBox.ValueChangedByUser += new System.EventHandler(this.anythingChanged);
            // 
            // selectionOnlyCheckBox
            // 
            this.selectionOnlyCheckBox.AutoSize = true;
            this.selectionOnlyCheckBox.Location = new System.Drawing.Point(95, 70);
            this.selectionOnlyCheckBox.Name = "selectionOnlyCheckBox";
            this.selectionOnlyCheckBox.Size = new System.Drawing.Size(138, 19);
            this.selectionOnlyCheckBox.TabIndex = 15;
            this.selectionOnlyCheckBox.Text = "within selected range";
            this.selectionOnlyCheckBox.UseVisualStyleBackColor = true;
            this.selectionOnlyCheckBox.Click += new System.EventHandler(this.anythingChanged);
            // 
            // ScaleForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(242, 147);
            this.Controls.Add(this.selectionOnlyCheckBox);
            this.Controls.Add(this.valueBox);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.scalingModeComboBox);
            this.Controls.Add(this.selectedLabel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MdiChildrenMinimizedAnchorBottom = false;
            this.MinimizeBox = false;
            this.Name = "ScaleForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Scale Spectrum";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.ScaleForm_FormClosing);
            this.Load += new System.EventHandler(this.ScaleForm_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label selectedLabel;
        private System.Windows.Forms.ComboBox scalingModeComboBox;
        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.Button cancelButton;
        private global::AuxControls.FloatBox valueBox;
        private System.Windows.Forms.CheckBox selectionOnlyCheckBox;
    }
}
