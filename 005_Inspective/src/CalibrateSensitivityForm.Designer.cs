namespace Inspective
{
    partial class CalibrateSensitivityForm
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
            this.loadReferenceButton = new System.Windows.Forms.Button();
            this.okButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.calibratedUnitTextBox = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.status3label = new System.Windows.Forms.Label();
            this.status3pictureBox = new System.Windows.Forms.PictureBox();
            this.diagram3 = new AuxControls.Diagram();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.status2label = new System.Windows.Forms.Label();
            this.status2pictureBox = new System.Windows.Forms.PictureBox();
            this.diagram2 = new AuxControls.Diagram();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.status1label = new System.Windows.Forms.Label();
            this.status1pictureBox = new System.Windows.Forms.PictureBox();
            this.diagram1 = new AuxControls.Diagram();
            this.rangeLabel = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.absPreviousRadioButton = new System.Windows.Forms.RadioButton();
            this.absNewRadioButton = new System.Windows.Forms.RadioButton();
            this.tableLayoutPanel1.SuspendLayout();
            this.groupBox3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.status3pictureBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.diagram3)).BeginInit();
            this.groupBox2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.status2pictureBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.diagram2)).BeginInit();
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.status1pictureBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.diagram1)).BeginInit();
            this.SuspendLayout();
            // 
            // loadReferenceButton
            // 
            this.loadReferenceButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.loadReferenceButton.Enabled = false;
            this.loadReferenceButton.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            this.loadReferenceButton.Location = new System.Drawing.Point(42, 201);
            this.loadReferenceButton.Name = "loadReferenceButton";
            this.loadReferenceButton.Size = new System.Drawing.Size(75, 23);
            this.loadReferenceButton.TabIndex = 2;
            this.loadReferenceButton.Text = "Load";
            this.loadReferenceButton.UseVisualStyleBackColor = true;
            this.loadReferenceButton.Click += new System.EventHandler(this.loadReferenceButton_Click);
            // 
            // okButton
            // 
            this.okButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.okButton.Enabled = false;
            this.okButton.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            this.okButton.Location = new System.Drawing.Point(12, 245);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(75, 23);
            this.okButton.TabIndex = 11;
            this.okButton.Text = "OK";
            this.okButton.UseVisualStyleBackColor = true;
            // 
            // cancelButton
            // 
            this.cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            this.cancelButton.Location = new System.Drawing.Point(93, 245);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(75, 23);
            this.cancelButton.TabIndex = 12;
            this.cancelButton.Text = "Cancel";
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tableLayoutPanel1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.tableLayoutPanel1.ColumnCount = 3;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 33.33333F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 33.33333F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 33.33333F));
            this.tableLayoutPanel1.Controls.Add(this.groupBox3, 2, 0);
            this.tableLayoutPanel1.Controls.Add(this.groupBox2, 1, 0);
            this.tableLayoutPanel1.Controls.Add(this.groupBox1, 0, 0);
            this.tableLayoutPanel1.Location = new System.Drawing.Point(4, 3);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 1;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(776, 236);
            this.tableLayoutPanel1.TabIndex = 13;
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.calibratedUnitTextBox);
            this.groupBox3.Controls.Add(this.label1);
            this.groupBox3.Controls.Add(this.status3label);
            this.groupBox3.Controls.Add(this.status3pictureBox);
            this.groupBox3.Controls.Add(this.diagram3);
            this.groupBox3.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupBox3.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            this.groupBox3.Location = new System.Drawing.Point(519, 3);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new System.Drawing.Size(254, 230);
            this.groupBox3.TabIndex = 2;
            this.groupBox3.TabStop = false;
            this.groupBox3.Text = "3. Sensitivity Calibration";
            // 
            // calibratedUnitTextBox
            // 
            this.calibratedUnitTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.calibratedUnitTextBox.Enabled = false;
            this.calibratedUnitTextBox.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            this.calibratedUnitTextBox.Location = new System.Drawing.Point(98, 201);
            this.calibratedUnitTextBox.Name = "calibratedUnitTextBox";
            this.calibratedUnitTextBox.Size = new System.Drawing.Size(148, 23);
            this.calibratedUnitTextBox.TabIndex = 11;
            // 
            // label1
            // 
            this.label1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            this.label1.Location = new System.Drawing.Point(6, 204);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(88, 15);
            this.label1.TabIndex = 10;
            this.label1.Text = "Calibrated unit:";
            // 
            // status3label
            // 
            this.status3label.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.status3label.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            this.status3label.Location = new System.Drawing.Point(32, 161);
            this.status3label.Name = "status3label";
            this.status3label.Size = new System.Drawing.Size(215, 36);
            this.status3label.TabIndex = 9;
            this.status3label.Text = "label1";
            this.status3label.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // status3pictureBox
            // 
            this.status3pictureBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.status3pictureBox.Location = new System.Drawing.Point(6, 169);
            this.status3pictureBox.Name = "status3pictureBox";
            this.status3pictureBox.Size = new System.Drawing.Size(22, 22);
            this.status3pictureBox.TabIndex = 7;
            this.status3pictureBox.TabStop = false;
            // 
            // diagram3
            // 
            this.diagram3.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.diagram3.AxisLabelX = "";
            this.diagram3.AxisLabelY = "";
            this.diagram3.BorderBottom = 36;
            this.diagram3.BorderLeft = 54;
            this.diagram3.BorderRight = 6;
            this.diagram3.BorderTop = 6;
            this.diagram3.DiagramColor = System.Drawing.Color.White;
            this.diagram3.ForeColor = System.Drawing.SystemColors.ControlText;
            this.diagram3.GridColor = System.Drawing.Color.LightGray;
            this.diagram3.Location = new System.Drawing.Point(2, 16);
            this.diagram3.LogX = false;
            this.diagram3.LogY = false;
            this.diagram3.MaxX = 1F;
            this.diagram3.MaxY = 1F;
            this.diagram3.MinX = -1F;
            this.diagram3.MinY = -1F;
            this.diagram3.Name = "diagram3";
            this.diagram3.SelectionColor = System.Drawing.Color.FromArgb(((int)(((byte)(212)))), ((int)(((byte)(212)))), ((int)(((byte)(212)))));
            this.diagram3.ShowGrid = false;
            this.diagram3.Size = new System.Drawing.Size(247, 147);
            this.diagram3.TabIndex = 5;
            this.diagram3.TabStop = false;
            this.diagram3.UseBitmapBuffer = false;
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.status2label);
            this.groupBox2.Controls.Add(this.status2pictureBox);
            this.groupBox2.Controls.Add(this.diagram2);
            this.groupBox2.Controls.Add(this.loadReferenceButton);
            this.groupBox2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupBox2.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            this.groupBox2.Location = new System.Drawing.Point(261, 3);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(252, 230);
            this.groupBox2.TabIndex = 1;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "2. Reference Spectrum";
            // 
            // status2label
            // 
            this.status2label.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.status2label.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            this.status2label.Location = new System.Drawing.Point(32, 161);
            this.status2label.Name = "status2label";
            this.status2label.Size = new System.Drawing.Size(216, 36);
            this.status2label.TabIndex = 7;
            this.status2label.Text = "label1";
            this.status2label.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // status2pictureBox
            // 
            this.status2pictureBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.status2pictureBox.Location = new System.Drawing.Point(6, 169);
            this.status2pictureBox.Name = "status2pictureBox";
            this.status2pictureBox.Size = new System.Drawing.Size(22, 22);
            this.status2pictureBox.TabIndex = 6;
            this.status2pictureBox.TabStop = false;
            // 
            // diagram2
            // 
            this.diagram2.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.diagram2.AxisLabelX = "";
            this.diagram2.AxisLabelY = "";
            this.diagram2.BorderBottom = 36;
            this.diagram2.BorderLeft = 52;
            this.diagram2.BorderRight = 6;
            this.diagram2.BorderTop = 6;
            this.diagram2.DiagramColor = System.Drawing.Color.White;
            this.diagram2.ForeColor = System.Drawing.SystemColors.ControlText;
            this.diagram2.GridColor = System.Drawing.Color.LightGray;
            this.diagram2.Location = new System.Drawing.Point(2, 16);
            this.diagram2.LogX = false;
            this.diagram2.LogY = false;
            this.diagram2.MaxX = 1F;
            this.diagram2.MaxY = 1F;
            this.diagram2.MinX = -1F;
            this.diagram2.MinY = -1F;
            this.diagram2.Name = "diagram2";
            this.diagram2.SelectionColor = System.Drawing.Color.FromArgb(((int)(((byte)(212)))), ((int)(((byte)(212)))), ((int)(((byte)(212)))));
            this.diagram2.ShowGrid = false;
            this.diagram2.Size = new System.Drawing.Size(248, 147);
            this.diagram2.TabIndex = 5;
            this.diagram2.TabStop = false;
            this.diagram2.UseBitmapBuffer = false;
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.status1label);
            this.groupBox1.Controls.Add(this.status1pictureBox);
            this.groupBox1.Controls.Add(this.diagram1);
            this.groupBox1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupBox1.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            this.groupBox1.Location = new System.Drawing.Point(3, 3);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(252, 230);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "1. Measured Spectrum";
            // 
            // status1label
            // 
            this.status1label.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.status1label.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            this.status1label.Location = new System.Drawing.Point(32, 161);
            this.status1label.Name = "status1label";
            this.status1label.Size = new System.Drawing.Size(216, 36);
            this.status1label.TabIndex = 6;
            this.status1label.Text = "label1";
            this.status1label.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // status1pictureBox
            // 
            this.status1pictureBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.status1pictureBox.Location = new System.Drawing.Point(6, 169);
            this.status1pictureBox.Name = "status1pictureBox";
            this.status1pictureBox.Size = new System.Drawing.Size(22, 22);
            this.status1pictureBox.TabIndex = 5;
            this.status1pictureBox.TabStop = false;
            // 
            // diagram1
            // 
            this.diagram1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.diagram1.AxisLabelX = "";
            this.diagram1.AxisLabelY = "";
            this.diagram1.BorderBottom = 36;
            this.diagram1.BorderLeft = 52;
            this.diagram1.BorderRight = 6;
            this.diagram1.BorderTop = 6;
            this.diagram1.DiagramColor = System.Drawing.Color.White;
            this.diagram1.ForeColor = System.Drawing.SystemColors.ControlText;
            this.diagram1.GridColor = System.Drawing.Color.LightGray;
            this.diagram1.Location = new System.Drawing.Point(2, 16);
            this.diagram1.LogX = false;
            this.diagram1.LogY = false;
            this.diagram1.MaxX = 1F;
            this.diagram1.MaxY = 1F;
            this.diagram1.MinX = -1F;
            this.diagram1.MinY = -1F;
            this.diagram1.Name = "diagram1";
            this.diagram1.SelectionColor = System.Drawing.Color.FromArgb(((int)(((byte)(212)))), ((int)(((byte)(212)))), ((int)(((byte)(212)))));
            this.diagram1.ShowGrid = false;
            this.diagram1.Size = new System.Drawing.Size(248, 147);
            this.diagram1.TabIndex = 4;
            this.diagram1.TabStop = false;
            this.diagram1.UseBitmapBuffer = false;
            // 
            // rangeLabel
            // 
            this.rangeLabel.AutoSize = true;
            this.rangeLabel.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            this.rangeLabel.Location = new System.Drawing.Point(217, 243);
            this.rangeLabel.Name = "rangeLabel";
            this.rangeLabel.Size = new System.Drawing.Size(65, 15);
            this.rangeLabel.TabIndex = 14;
            this.rangeLabel.Text = "rangeLabel";
            this.rangeLabel.Visible = false;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            this.label2.Location = new System.Drawing.Point(217, 261);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(217, 15);
            this.label2.TabIndex = 15;
            this.label2.Text = "Setting absolute sensitivity according to";
            this.label2.Visible = false;
            // 
            // absPreviousRadioButton
            // 
            this.absPreviousRadioButton.AutoSize = true;
            this.absPreviousRadioButton.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            this.absPreviousRadioButton.Location = new System.Drawing.Point(440, 259);
            this.absPreviousRadioButton.Name = "absPreviousRadioButton";
            this.absPreviousRadioButton.Size = new System.Drawing.Size(129, 19);
            this.absPreviousRadioButton.TabIndex = 16;
            this.absPreviousRadioButton.Text = "previous calibration";
            this.absPreviousRadioButton.UseVisualStyleBackColor = true;
            this.absPreviousRadioButton.Visible = false;
            // 
            // absNewRadioButton
            // 
            this.absNewRadioButton.AutoSize = true;
            this.absNewRadioButton.Checked = true;
            this.absNewRadioButton.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            this.absNewRadioButton.Location = new System.Drawing.Point(575, 259);
            this.absNewRadioButton.Name = "absNewRadioButton";
            this.absNewRadioButton.Size = new System.Drawing.Size(106, 19);
            this.absNewRadioButton.TabIndex = 17;
            this.absNewRadioButton.TabStop = true;
            this.absNewRadioButton.Text = "new calibration";
            this.absNewRadioButton.UseVisualStyleBackColor = true;
            this.absNewRadioButton.Visible = false;
            // 
            // CalibrateSensitivityForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(784, 280);
            this.Controls.Add(this.absNewRadioButton);
            this.Controls.Add(this.absPreviousRadioButton);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.rangeLabel);
            this.Controls.Add(this.tableLayoutPanel1);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.okButton);
            this.MinimumSize = new System.Drawing.Size(740, 280);
            this.Name = "CalibrateSensitivityForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Text = "Calibrate Sensitivity";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.CalibrateSensitivityForm_FormClosing);
            this.Load += new System.EventHandler(this.CalibrateSensitivityForm_Load);
            this.SizeChanged += new System.EventHandler(this.CalibrateSensitivityForm_SizeChanged);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.groupBox3.ResumeLayout(false);
            this.groupBox3.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.status3pictureBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.diagram3)).EndInit();
            this.groupBox2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.status2pictureBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.diagram2)).EndInit();
            this.groupBox1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.status1pictureBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.diagram1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Button loadReferenceButton;
        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.Button cancelButton;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.GroupBox groupBox3;
        private AuxControls.Diagram diagram3;
        private System.Windows.Forms.GroupBox groupBox2;
        private AuxControls.Diagram diagram2;
        private System.Windows.Forms.GroupBox groupBox1;
        private AuxControls.Diagram diagram1;

        private System.Windows.Forms.PictureBox status3pictureBox;
        private System.Windows.Forms.PictureBox status2pictureBox;
        private System.Windows.Forms.PictureBox status1pictureBox;
        private System.Windows.Forms.Label status1label;
        private System.Windows.Forms.Label status3label;
        private System.Windows.Forms.Label status2label;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox calibratedUnitTextBox;
        private System.Windows.Forms.Label rangeLabel;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.RadioButton absPreviousRadioButton;
        private System.Windows.Forms.RadioButton absNewRadioButton;

    }
}
