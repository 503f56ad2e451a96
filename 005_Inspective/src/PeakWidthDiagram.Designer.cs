namespace Inspective
{
    partial class PeakWidthDiagram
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
            diagram1 = new AuxControls.Diagram();
            label1 = new System.Windows.Forms.Label();
            autoScaleRadioButton = new System.Windows.Forms.RadioButton();
            fixedScaleRadioButton = new System.Windows.Forms.RadioButton();
            yMaxBox = new AuxControls.FloatBox();
            unitLabel = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)diagram1).BeginInit();
            SuspendLayout();
            // 
            // diagram1
            // 
            diagram1.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            diagram1.AxisLabelX = "";
            diagram1.AxisLabelY = "";
            diagram1.BorderBottom = 40;
            diagram1.BorderLeft = 42;
            diagram1.BorderRight = 10;
            diagram1.BorderTop = 10;
            diagram1.DiagramColor = System.Drawing.Color.White;
            diagram1.ForeColor = System.Drawing.SystemColors.ControlText;
            diagram1.GridColor = System.Drawing.Color.LightGray;
            diagram1.Location = new System.Drawing.Point(4, 0);
            diagram1.LogX = false;
            diagram1.LogY = false;
            diagram1.MaxX = 1F;
            diagram1.MaxY = 1F;
            diagram1.MinX = -1F;
            diagram1.MinY = -1F;
            diagram1.Name = "diagram1";
            diagram1.SelectionColor = System.Drawing.Color.FromArgb(212, 212, 212);
            diagram1.ShowGrid = true;
            diagram1.Size = new System.Drawing.Size(265, 218);
            diagram1.TabIndex = 0;
            diagram1.TabStop = false;
            diagram1.UseBitmapBuffer = false;
            diagram1.MouseDown += diagram1_MouseDown;
            diagram1.MouseMove += diagram1_MouseMove;
            diagram1.MouseUp += diagram1_MouseUp;
            // 
            // label1
            // 
            label1.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            label1.AutoSize = true;
            label1.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            label1.Location = new System.Drawing.Point(10, 227);
            label1.Name = "label1";
            label1.Size = new System.Drawing.Size(39, 15);
            label1.TabIndex = 1;
            label1.Text = "y axis:";
            // 
            // autoScaleRadioButton
            // 
            autoScaleRadioButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            autoScaleRadioButton.AutoSize = true;
            autoScaleRadioButton.Checked = true;
            autoScaleRadioButton.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            autoScaleRadioButton.Location = new System.Drawing.Point(52, 225);
            autoScaleRadioButton.Name = "autoScaleRadioButton";
            autoScaleRadioButton.Size = new System.Drawing.Size(51, 19);
            autoScaleRadioButton.TabIndex = 2;
            autoScaleRadioButton.TabStop = true;
            autoScaleRadioButton.Text = "Auto";
            autoScaleRadioButton.UseVisualStyleBackColor = true;
            autoScaleRadioButton.Click += UpdateData;
            // 
            // fixedScaleRadioButton
            // 
            fixedScaleRadioButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            fixedScaleRadioButton.AutoSize = true;
            fixedScaleRadioButton.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            fixedScaleRadioButton.Location = new System.Drawing.Point(106, 225);
            fixedScaleRadioButton.Name = "fixedScaleRadioButton";
            fixedScaleRadioButton.Size = new System.Drawing.Size(66, 19);
            fixedScaleRadioButton.TabIndex = 3;
            fixedScaleRadioButton.Text = "Fixed at";
            fixedScaleRadioButton.UseVisualStyleBackColor = true;
            fixedScaleRadioButton.CheckedChanged += fixedScaleRadioButton_CheckedChanged;
            fixedScaleRadioButton.Click += UpdateData;
            // 
            // yMaxBox
            // 
            yMaxBox.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            yMaxBox.Enabled = false;
            yMaxBox.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            yMaxBox.Increment = 0.1F;
            yMaxBox.Location = new System.Drawing.Point(174, 224);
            yMaxBox.Maximum = 100F;
            yMaxBox.Minimum = 0.01F;
            yMaxBox.Name = "yMaxBox";
            yMaxBox.Size = new System.Drawing.Size(46, 23);
            yMaxBox.TabIndex = 4;
            yMaxBox.Text = "2";
            yMaxBox.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            yMaxBox.Value = 2F;
            yMaxBox.ValueChangedByUser += UpdateData;
            // 
            // unitLabel
            // 
            unitLabel.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            unitLabel.AutoSize = true;
            unitLabel.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            unitLabel.Location = new System.Drawing.Point(222, 227);
            unitLabel.Name = "unitLabel";
            unitLabel.Size = new System.Drawing.Size(25, 15);
            unitLabel.TabIndex = 5;
            unitLabel.Text = "nm";
            // 
            // PeakWidthDiagram
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            ClientSize = new System.Drawing.Size(269, 254);
            Controls.Add(unitLabel);
            Controls.Add(yMaxBox);
            Controls.Add(fixedScaleRadioButton);
            Controls.Add(autoScaleRadioButton);
            Controls.Add(label1);
            Controls.Add(diagram1);
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "PeakWidthDiagram";
            ShowInTaskbar = false;
            Text = "Peak Width Diagram";
            FormClosing += PeakWidthDiagram_FormClosing;
            ((System.ComponentModel.ISupportInitialize)diagram1).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion

        private AuxControls.Diagram diagram1;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.RadioButton autoScaleRadioButton;
        private System.Windows.Forms.RadioButton fixedScaleRadioButton;
        private AuxControls.FloatBox yMaxBox;
        private System.Windows.Forms.Label unitLabel;
    }
}
