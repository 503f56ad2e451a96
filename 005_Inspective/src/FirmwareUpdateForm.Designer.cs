namespace Inspective
{
    partial class FirmwareUpdateForm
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
            cancelButton = new System.Windows.Forms.Button();
            label1 = new System.Windows.Forms.Label();
            label2 = new System.Windows.Forms.Label();
            enterBootloaderButton = new System.Windows.Forms.Button();
            writeFirmwareButton = new System.Windows.Forms.Button();
            logBox1 = new AuxControls.LogBox();
            customFileSelectButton = new System.Windows.Forms.Button();
            customFilenameTextBox = new AuxControls.ScalingTextBox();
            latestVersionRadioButton = new System.Windows.Forms.RadioButton();
            customFileRadioButton = new System.Windows.Forms.RadioButton();
            SuspendLayout();
            // 
            // cancelButton
            // 
            cancelButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            cancelButton.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            cancelButton.Location = new System.Drawing.Point(12, 275);
            cancelButton.Name = "cancelButton";
            cancelButton.Size = new System.Drawing.Size(75, 23);
            cancelButton.TabIndex = 0;
            cancelButton.Text = "Close";
            cancelButton.UseVisualStyleBackColor = true;
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            label1.Location = new System.Drawing.Point(12, 14);
            label1.Name = "label1";
            label1.Size = new System.Drawing.Size(38, 15);
            label1.TabIndex = 1;
            label1.Text = "label1";
            // 
            // label2
            // 
            label2.AutoSize = true;
            label2.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            label2.Location = new System.Drawing.Point(12, 33);
            label2.Name = "label2";
            label2.Size = new System.Drawing.Size(38, 15);
            label2.TabIndex = 2;
            label2.Text = "label2";
            // 
            // enterBootloaderButton
            // 
            enterBootloaderButton.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            enterBootloaderButton.Location = new System.Drawing.Point(150, 133);
            enterBootloaderButton.Name = "enterBootloaderButton";
            enterBootloaderButton.Size = new System.Drawing.Size(132, 23);
            enterBootloaderButton.TabIndex = 4;
            enterBootloaderButton.Text = "Start Bootloader Only";
            enterBootloaderButton.UseVisualStyleBackColor = true;
            enterBootloaderButton.Visible = false;
            enterBootloaderButton.Click += enterBootloaderButton_Click;
            // 
            // writeFirmwareButton
            // 
            writeFirmwareButton.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            writeFirmwareButton.Location = new System.Drawing.Point(12, 133);
            writeFirmwareButton.Name = "writeFirmwareButton";
            writeFirmwareButton.Size = new System.Drawing.Size(132, 23);
            writeFirmwareButton.TabIndex = 6;
            writeFirmwareButton.Text = "Write Firmware";
            writeFirmwareButton.UseVisualStyleBackColor = true;
            writeFirmwareButton.Click += writeFirmwareButton_Click;
            // 
            // logBox1
            // 
            logBox1.AddTimeStamp = false;
            logBox1.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            logBox1.FastUpdate = true;
            logBox1.Font = new System.Drawing.Font("Consolas", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            logBox1.Location = new System.Drawing.Point(12, 162);
            logBox1.Multiline = true;
            logBox1.Name = "logBox1";
            logBox1.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            logBox1.Size = new System.Drawing.Size(390, 107);
            logBox1.TabIndex = 7;
            // 
            // customFileSelectButton
            // 
            customFileSelectButton.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            customFileSelectButton.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            customFileSelectButton.Location = new System.Drawing.Point(361, 98);
            customFileSelectButton.Name = "customFileSelectButton";
            customFileSelectButton.Size = new System.Drawing.Size(41, 23);
            customFileSelectButton.TabIndex = 10;
            customFileSelectButton.Text = "...";
            customFileSelectButton.UseVisualStyleBackColor = true;
            customFileSelectButton.Visible = false;
            customFileSelectButton.Click += customFileSelectButton_Click;
            // 
            // customFilenameTextBox
            // 
            customFilenameTextBox.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            customFilenameTextBox.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            customFilenameTextBox.Location = new System.Drawing.Point(12, 98);
            customFilenameTextBox.Name = "customFilenameTextBox";
            customFilenameTextBox.Size = new System.Drawing.Size(343, 23);
            customFilenameTextBox.TabIndex = 11;
            customFilenameTextBox.Visible = false;
            // 
            // latestVersionRadioButton
            // 
            latestVersionRadioButton.AutoSize = true;
            latestVersionRadioButton.Checked = true;
            latestVersionRadioButton.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            latestVersionRadioButton.Location = new System.Drawing.Point(12, 57);
            latestVersionRadioButton.Name = "latestVersionRadioButton";
            latestVersionRadioButton.Size = new System.Drawing.Size(149, 19);
            latestVersionRadioButton.TabIndex = 12;
            latestVersionRadioButton.TabStop = true;
            latestVersionRadioButton.Text = "Update to latest version";
            latestVersionRadioButton.UseVisualStyleBackColor = true;
            // 
            // customFileRadioButton
            // 
            customFileRadioButton.AutoSize = true;
            customFileRadioButton.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            customFileRadioButton.Location = new System.Drawing.Point(12, 77);
            customFileRadioButton.Name = "customFileRadioButton";
            customFileRadioButton.Size = new System.Drawing.Size(165, 19);
            customFileRadioButton.TabIndex = 13;
            customFileRadioButton.Text = "Write custom firmware file";
            customFileRadioButton.UseVisualStyleBackColor = true;
            customFileRadioButton.CheckedChanged += customFileRadioButton_CheckedChanged;
            // 
            // FirmwareUpdateForm
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            ClientSize = new System.Drawing.Size(414, 310);
            Controls.Add(customFileRadioButton);
            Controls.Add(latestVersionRadioButton);
            Controls.Add(customFilenameTextBox);
            Controls.Add(customFileSelectButton);
            Controls.Add(logBox1);
            Controls.Add(writeFirmwareButton);
            Controls.Add(enterBootloaderButton);
            Controls.Add(label2);
            Controls.Add(label1);
            Controls.Add(cancelButton);
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "FirmwareUpdateForm";
            ShowIcon = false;
            ShowInTaskbar = false;
            StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            Text = "Firmware Update";
            Shown += FirmwareUpdateForm_Shown;
            ResumeLayout(false);
            PerformLayout();
        }
        #endregion

        private System.Windows.Forms.Button cancelButton;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Button enterBootloaderButton;
        private System.Windows.Forms.Button writeFirmwareButton;
        private AuxControls.LogBox logBox1;
        private System.Windows.Forms.Button customFileSelectButton;
        private AuxControls.ScalingTextBox customFilenameTextBox;
        private System.Windows.Forms.RadioButton latestVersionRadioButton;
        private System.Windows.Forms.RadioButton customFileRadioButton;
    }
}
