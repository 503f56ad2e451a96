namespace Inspective
{
    partial class SpectrumDiagram
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SpectrumDiagram));
            this.diagram1 = new AuxControls.Diagram();
            this.logYCheckBox = new System.Windows.Forms.CheckBox();
            this.gridCheckBox = new System.Windows.Forms.CheckBox();
            this.label1 = new System.Windows.Forms.Label();
            this.showPointsCheckBox = new System.Windows.Forms.CheckBox();
            this.autoScaleCheckBox = new System.Windows.Forms.CheckBox();
            this.spectrumColorsCheckBox = new System.Windows.Forms.CheckBox();
            this.peakPositionsCheckBox = new System.Windows.Forms.CheckBox();
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.moveToolButton = new System.Windows.Forms.ToolStripButton();
            this.selectToolButton = new System.Windows.Forms.ToolStripButton();
            this.zoomToolButton = new System.Windows.Forms.ToolStripButton();
            this.referenceLinesCheckBox = new System.Windows.Forms.CheckBox();
            this.dimUnselectedCheckBox = new System.Windows.Forms.CheckBox();
            ((System.ComponentModel.ISupportInitialize)(this.diagram1)).BeginInit();
            this.toolStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // diagram1
            // 
            this.diagram1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.diagram1.AxisLabelX = "";
            this.diagram1.AxisLabelY = "";
            this.diagram1.BorderBottom = 38;
            this.diagram1.BorderLeft = 56;
            this.diagram1.BorderRight = 10;
            this.diagram1.BorderTop = 10;
            this.diagram1.DiagramColor = System.Drawing.Color.White;
            this.diagram1.ForeColor = System.Drawing.SystemColors.ControlText;
            this.diagram1.GridColor = System.Drawing.Color.FromArgb(((int)(((byte)(220)))), ((int)(((byte)(220)))), ((int)(((byte)(220)))));
            this.diagram1.Location = new System.Drawing.Point(0, 0);
            this.diagram1.LogX = false;
            this.diagram1.LogY = false;
            this.diagram1.MaxX = 1F;
            this.diagram1.MaxY = 1F;
            this.diagram1.MinX = -1F;
            this.diagram1.MinY = -1F;
            this.diagram1.Name = "diagram1";
            this.diagram1.SelectionColor = System.Drawing.Color.FromArgb(((int)(((byte)(215)))), ((int)(((byte)(215)))), ((int)(((byte)(220)))));
            this.diagram1.ShowGrid = false;
            this.diagram1.Size = new System.Drawing.Size(935, 389);
            this.diagram1.TabIndex = 0;
            this.diagram1.TabStop = false;
            this.diagram1.UseBitmapBuffer = false;
            this.diagram1.MouseDown += new System.Windows.Forms.MouseEventHandler(this.diagram1_MouseDown);
            this.diagram1.MouseMove += new System.Windows.Forms.MouseEventHandler(this.diagram1_MouseMove);
            this.diagram1.MouseUp += new System.Windows.Forms.MouseEventHandler(this.diagram1_MouseUp);
            // 
            // logYCheckBox
            // 
            this.logYCheckBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.logYCheckBox.AutoSize = true;
            this.logYCheckBox.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            this.logYCheckBox.Location = new System.Drawing.Point(218, 393);
            this.logYCheckBox.Name = "logYCheckBox";
            this.logYCheckBox.Size = new System.Drawing.Size(78, 19);
            this.logYCheckBox.TabIndex = 1;
            this.logYCheckBox.Text = "Log y axis";
            this.logYCheckBox.UseVisualStyleBackColor = true;
            this.logYCheckBox.CheckedChanged += new System.EventHandler(this.logYCheckBox_CheckedChanged);
            // 
            // gridCheckBox
            // 
            this.gridCheckBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.gridCheckBox.AutoSize = true;
            this.gridCheckBox.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            this.gridCheckBox.Location = new System.Drawing.Point(302, 393);
            this.gridCheckBox.Name = "gridCheckBox";
            this.gridCheckBox.Size = new System.Drawing.Size(48, 19);
            this.gridCheckBox.TabIndex = 2;
            this.gridCheckBox.Text = "Grid";
            this.gridCheckBox.UseVisualStyleBackColor = true;
            this.gridCheckBox.CheckedChanged += new System.EventHandler(this.gridCheckBox_CheckedChanged);
            // 
            // label1
            // 
            this.label1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            this.label1.Location = new System.Drawing.Point(885, 394);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(38, 15);
            this.label1.TabIndex = 3;
            this.label1.Text = "label1";
            // 
            // showPointsCheckBox
            // 
            this.showPointsCheckBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.showPointsCheckBox.AutoSize = true;
            this.showPointsCheckBox.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            this.showPointsCheckBox.Location = new System.Drawing.Point(155, 393);
            this.showPointsCheckBox.Name = "showPointsCheckBox";
            this.showPointsCheckBox.Size = new System.Drawing.Size(59, 19);
            this.showPointsCheckBox.TabIndex = 4;
            this.showPointsCheckBox.Text = "Points";
            this.showPointsCheckBox.UseVisualStyleBackColor = true;
            this.showPointsCheckBox.CheckedChanged += new System.EventHandler(this.RescaleAndDraw);
            // 
            // autoScaleCheckBox
            // 
            this.autoScaleCheckBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.autoScaleCheckBox.AutoSize = true;
            this.autoScaleCheckBox.Checked = true;
            this.autoScaleCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
            this.autoScaleCheckBox.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            this.autoScaleCheckBox.Location = new System.Drawing.Point(470, 393);
            this.autoScaleCheckBox.Name = "autoScaleCheckBox";
            this.autoScaleCheckBox.Size = new System.Drawing.Size(81, 19);
            this.autoScaleCheckBox.TabIndex = 5;
            this.autoScaleCheckBox.Text = "Auto scale";
            this.autoScaleCheckBox.UseVisualStyleBackColor = true;
            this.autoScaleCheckBox.CheckedChanged += new System.EventHandler(this.autoScaleCheckBox_CheckedChanged);
            // 
            // spectrumColorsCheckBox
            // 
            this.spectrumColorsCheckBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.spectrumColorsCheckBox.AutoSize = true;
            this.spectrumColorsCheckBox.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            this.spectrumColorsCheckBox.Location = new System.Drawing.Point(354, 393);
            this.spectrumColorsCheckBox.Name = "spectrumColorsCheckBox";
            this.spectrumColorsCheckBox.Size = new System.Drawing.Size(112, 19);
            this.spectrumColorsCheckBox.TabIndex = 6;
            this.spectrumColorsCheckBox.Text = "Spectrum colors";
            this.spectrumColorsCheckBox.UseVisualStyleBackColor = true;
            this.spectrumColorsCheckBox.Click += new System.EventHandler(this.UpdateVisibility);
            // 
            // peakPositionsCheckBox
            // 
            this.peakPositionsCheckBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.peakPositionsCheckBox.AutoSize = true;
            this.peakPositionsCheckBox.Checked = true;
            this.peakPositionsCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
            this.peakPositionsCheckBox.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            this.peakPositionsCheckBox.Location = new System.Drawing.Point(555, 393);
            this.peakPositionsCheckBox.Name = "peakPositionsCheckBox";
            this.peakPositionsCheckBox.Size = new System.Drawing.Size(102, 19);
            this.peakPositionsCheckBox.TabIndex = 7;
            this.peakPositionsCheckBox.Text = "Peak positions";
            this.peakPositionsCheckBox.UseVisualStyleBackColor = true;
            this.peakPositionsCheckBox.Click += new System.EventHandler(this.UpdateVisibility);
            // 
            // toolStrip1
            // 
            this.toolStrip1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.toolStrip1.Dock = System.Windows.Forms.DockStyle.None;
            this.toolStrip1.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.moveToolButton,
            this.selectToolButton,
            this.zoomToolButton});
            this.toolStrip1.Location = new System.Drawing.Point(56, 389);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.Size = new System.Drawing.Size(72, 25);
            this.toolStrip1.TabIndex = 8;
            this.toolStrip1.Text = "toolStrip1";
            // 
            // moveToolButton
            // 
            this.moveToolButton.Checked = true;
            this.moveToolButton.CheckOnClick = true;
            this.moveToolButton.CheckState = System.Windows.Forms.CheckState.Checked;
            this.moveToolButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.moveToolButton.Image = ((System.Drawing.Image)(resources.GetObject("moveToolButton.Image")));
            this.moveToolButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.moveToolButton.Name = "moveToolButton";
            this.moveToolButton.Size = new System.Drawing.Size(23, 22);
            this.moveToolButton.Text = "toolStripButton1";
            this.moveToolButton.ToolTipText = "Move";
            this.moveToolButton.Click += new System.EventHandler(this.toolButtonClicked);
            // 
            // selectToolButton
            // 
            this.selectToolButton.CheckOnClick = true;
            this.selectToolButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.selectToolButton.Image = ((System.Drawing.Image)(resources.GetObject("selectToolButton.Image")));
            this.selectToolButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.selectToolButton.Name = "selectToolButton";
            this.selectToolButton.Size = new System.Drawing.Size(23, 22);
            this.selectToolButton.Text = "toolStripButton2";
            this.selectToolButton.ToolTipText = "Select range";
            this.selectToolButton.Click += new System.EventHandler(this.toolButtonClicked);
            // 
            // zoomToolButton
            // 
            this.zoomToolButton.CheckOnClick = true;
            this.zoomToolButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.zoomToolButton.Image = ((System.Drawing.Image)(resources.GetObject("zoomToolButton.Image")));
            this.zoomToolButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.zoomToolButton.Name = "zoomToolButton";
            this.zoomToolButton.Size = new System.Drawing.Size(23, 22);
            this.zoomToolButton.Text = "toolStripButton3";
            this.zoomToolButton.ToolTipText = "Zoom";
            this.zoomToolButton.Click += new System.EventHandler(this.toolButtonClicked);
            // 
            // referenceLinesCheckBox
            // 
            this.referenceLinesCheckBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.referenceLinesCheckBox.AutoSize = true;
            this.referenceLinesCheckBox.Checked = true;
            this.referenceLinesCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
            this.referenceLinesCheckBox.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            this.referenceLinesCheckBox.Location = new System.Drawing.Point(663, 393);
            this.referenceLinesCheckBox.Name = "referenceLinesCheckBox";
            this.referenceLinesCheckBox.Size = new System.Drawing.Size(105, 19);
            this.referenceLinesCheckBox.TabIndex = 9;
            this.referenceLinesCheckBox.Text = "Reference lines";
            this.referenceLinesCheckBox.UseVisualStyleBackColor = true;
            this.referenceLinesCheckBox.Click += new System.EventHandler(this.UpdateVisibility);
            // 
            // dimUnselectedCheckBox
            // 
            this.dimUnselectedCheckBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.dimUnselectedCheckBox.AutoSize = true;
            this.dimUnselectedCheckBox.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            this.dimUnselectedCheckBox.Location = new System.Drawing.Point(774, 393);
            this.dimUnselectedCheckBox.Name = "dimUnselectedCheckBox";
            this.dimUnselectedCheckBox.Size = new System.Drawing.Size(108, 19);
            this.dimUnselectedCheckBox.TabIndex = 10;
            this.dimUnselectedCheckBox.Text = "Dim unselected";
            this.dimUnselectedCheckBox.UseVisualStyleBackColor = true;
            this.dimUnselectedCheckBox.Click += new System.EventHandler(this.UpdateVisibility);
            // 
            // SpectrumDiagram
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.Controls.Add(this.dimUnselectedCheckBox);
            this.Controls.Add(this.referenceLinesCheckBox);
            this.Controls.Add(this.toolStrip1);
            this.Controls.Add(this.peakPositionsCheckBox);
            this.Controls.Add(this.spectrumColorsCheckBox);
            this.Controls.Add(this.autoScaleCheckBox);
            this.Controls.Add(this.showPointsCheckBox);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.gridCheckBox);
            this.Controls.Add(this.logYCheckBox);
            this.Controls.Add(this.diagram1);
            this.Name = "SpectrumDiagram";
            this.Size = new System.Drawing.Size(935, 417);
            ((System.ComponentModel.ISupportInitialize)(this.diagram1)).EndInit();
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private AuxControls.Diagram diagram1;
        private System.Windows.Forms.CheckBox logYCheckBox;
        private System.Windows.Forms.CheckBox gridCheckBox;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.CheckBox showPointsCheckBox;
        private System.Windows.Forms.CheckBox autoScaleCheckBox;
        private System.Windows.Forms.CheckBox spectrumColorsCheckBox;
        private System.Windows.Forms.CheckBox peakPositionsCheckBox;
        private System.Windows.Forms.ToolStrip toolStrip1;
        public System.Windows.Forms.ToolStripButton moveToolButton;
        public System.Windows.Forms.ToolStripButton selectToolButton;
        public System.Windows.Forms.ToolStripButton zoomToolButton;
        private System.Windows.Forms.CheckBox referenceLinesCheckBox;
        public System.Windows.Forms.CheckBox dimUnselectedCheckBox;
    }
}
