namespace Inspective
{
    partial class SpectrometerPanel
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
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SpectrometerPanel));
            this.openCloseDeviceButton = new System.Windows.Forms.Button();
            this.devicePictureBox = new System.Windows.Forms.PictureBox();
            this.deviceNameLabel = new System.Windows.Forms.Label();
            this.deviceSerialNumberLabel = new System.Windows.Forms.Label();
            this.collapseButton = new System.Windows.Forms.Button();
            this.runOnceButton = new System.Windows.Forms.Button();
            this.runContinuouslyButton = new System.Windows.Forms.Button();
            this.stopButton = new System.Windows.Forms.Button();
            this.expTimeFloatBox = new AuxControls.FloatBox();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.wavelengthUnitComboBox = new System.Windows.Forms.ComboBox();
            this.subtractDarkCheckBox = new System.Windows.Forms.CheckBox();
            this.label9 = new System.Windows.Forms.Label();
            this.intensityUnitComboBox = new System.Windows.Forms.ComboBox();
            this.statusLabel = new System.Windows.Forms.Label();
            this.temperatureLabel = new System.Windows.Forms.Label();
            this.takeRefButton = new System.Windows.Forms.Button();
            this.takeDarkButton = new System.Windows.Forms.Button();
            this.label16 = new System.Windows.Forms.Label();
            this.label17 = new System.Windows.Forms.Label();
            this.triggerDelayFloatBox = new AuxControls.FloatBox();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.triggerModeLabel = new System.Windows.Forms.Label();
            this.edgeSelectionComboBox = new System.Windows.Forms.ComboBox();
            this.label8 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.triggerEachSpectrumCheckBox = new System.Windows.Forms.CheckBox();
            this.externalTriggerCheckBox = new System.Windows.Forms.CheckBox();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.lampEnableCheckBox = new System.Windows.Forms.CheckBox();
            this.groupBox4 = new System.Windows.Forms.GroupBox();
            this.baudRateIntBox = new AuxControls.FloatBox();
            this.turnOffLedsCheckBox = new System.Windows.Forms.CheckBox();
            this.label18 = new System.Windows.Forms.Label();
            this.label19 = new System.Windows.Forms.Label();
            this.averagingIntBox = new AuxControls.IntegerBox();
            this.readoutTimer = new System.Windows.Forms.Timer(this.components);
            this.label5 = new System.Windows.Forms.Label();
            this.autoExpTimeFloatBox = new AuxControls.FloatBox();
            this.temperatureTimer = new System.Windows.Forms.Timer(this.components);
            this.manualExpRadioButton = new System.Windows.Forms.RadioButton();
            this.autoExpRadioButton = new System.Windows.Forms.RadioButton();
            this.label10 = new System.Windows.Forms.Label();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.groupBox5 = new System.Windows.Forms.GroupBox();
            this.auxVoltageComboBox = new System.Windows.Forms.ComboBox();
            this.label11 = new System.Windows.Forms.Label();
            this.turnAuxVoltageOffForDarkCheckBox = new System.Windows.Forms.CheckBox();
            this.applySGFilterCheckBox = new System.Windows.Forms.CheckBox();
            this.ApplyFilterPanel = new System.Windows.Forms.Panel();
            this.sgDerivOrderIntegerBox = new AuxControls.IntegerBox();
            this.derivOrderLabel = new System.Windows.Forms.Label();
            this.sgPolynOrderIntegerBox = new AuxControls.IntegerBox();
            this.polynOrderLabel = new System.Windows.Forms.Label();
            this.label12 = new System.Windows.Forms.Label();
            this.sgNumPointsBox = new AuxControls.IntegerBox();
            this.label13 = new System.Windows.Forms.Label();
            this.sensorGainPanel = new System.Windows.Forms.Panel();
            this.highGainRadioButton = new System.Windows.Forms.RadioButton();
            this.lowGainRadioButton = new System.Windows.Forms.RadioButton();
            this.label14 = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.devicePictureBox)).BeginInit();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.groupBox4.SuspendLayout();
            this.groupBox5.SuspendLayout();
            this.ApplyFilterPanel.SuspendLayout();
            this.sensorGainPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // openCloseDeviceButton
            // 
            this.openCloseDeviceButton.ImageIndex = 2;
            this.openCloseDeviceButton.Location = new System.Drawing.Point(8, 5);
            this.openCloseDeviceButton.Name = "openCloseDeviceButton";
            this.openCloseDeviceButton.Size = new System.Drawing.Size(24, 24);
            this.openCloseDeviceButton.TabIndex = 0;
            this.openCloseDeviceButton.UseVisualStyleBackColor = true;
            this.openCloseDeviceButton.Click += new System.EventHandler(this.openCloseDeviceButton_Click);
            // 
            // devicePictureBox
            // 
            this.devicePictureBox.Location = new System.Drawing.Point(44, 6);
            this.devicePictureBox.Name = "devicePictureBox";
            this.devicePictureBox.Size = new System.Drawing.Size(64, 64);
            this.devicePictureBox.TabIndex = 2;
            this.devicePictureBox.TabStop = false;
            // 
            // deviceNameLabel
            // 
            this.deviceNameLabel.AutoSize = true;
            this.deviceNameLabel.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            this.deviceNameLabel.Location = new System.Drawing.Point(111, 6);
            this.deviceNameLabel.Name = "deviceNameLabel";
            this.deviceNameLabel.Size = new System.Drawing.Size(82, 15);
            this.deviceNameLabel.TabIndex = 4;
            this.deviceNameLabel.Text = "Product name";
            // 
            // deviceSerialNumberLabel
            // 
            this.deviceSerialNumberLabel.AutoSize = true;
            this.deviceSerialNumberLabel.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            this.deviceSerialNumberLabel.Location = new System.Drawing.Point(111, 22);
            this.deviceSerialNumberLabel.Name = "deviceSerialNumberLabel";
            this.deviceSerialNumberLabel.Size = new System.Drawing.Size(80, 15);
            this.deviceSerialNumberLabel.TabIndex = 5;
            this.deviceSerialNumberLabel.Text = "Serial number";
            // 
            // collapseButton
            // 
            this.collapseButton.ImageIndex = 0;
            this.collapseButton.Location = new System.Drawing.Point(8, 47);
            this.collapseButton.Name = "collapseButton";
            this.collapseButton.Size = new System.Drawing.Size(24, 24);
            this.collapseButton.TabIndex = 1;
            this.collapseButton.UseVisualStyleBackColor = true;
            this.collapseButton.Click += new System.EventHandler(this.collapseButton_Click);
            // 
            // runOnceButton
            // 
            this.runOnceButton.Image = ((System.Drawing.Image)(resources.GetObject("runOnceButton.Image")));
            this.runOnceButton.Location = new System.Drawing.Point(254, 5);
            this.runOnceButton.Name = "runOnceButton";
            this.runOnceButton.Size = new System.Drawing.Size(24, 24);
            this.runOnceButton.TabIndex = 2;
            this.toolTip1.SetToolTip(this.runOnceButton, "Run Once");
            this.runOnceButton.UseVisualStyleBackColor = true;
            this.runOnceButton.Click += new System.EventHandler(this.runOnceButton_Click);
            // 
            // runContinuouslyButton
            // 
            this.runContinuouslyButton.Image = ((System.Drawing.Image)(resources.GetObject("runContinuouslyButton.Image")));
            this.runContinuouslyButton.Location = new System.Drawing.Point(284, 5);
            this.runContinuouslyButton.Name = "runContinuouslyButton";
            this.runContinuouslyButton.Size = new System.Drawing.Size(24, 24);
            this.runContinuouslyButton.TabIndex = 3;
            this.toolTip1.SetToolTip(this.runContinuouslyButton, "Run Continuously");
            this.runContinuouslyButton.UseVisualStyleBackColor = true;
            this.runContinuouslyButton.Click += new System.EventHandler(this.runContinuouslyButton_Click);
            // 
            // stopButton
            // 
            this.stopButton.Image = ((System.Drawing.Image)(resources.GetObject("stopButton.Image")));
            this.stopButton.Location = new System.Drawing.Point(314, 5);
            this.stopButton.Name = "stopButton";
            this.stopButton.Size = new System.Drawing.Size(24, 24);
            this.stopButton.TabIndex = 4;
            this.toolTip1.SetToolTip(this.stopButton, "Stop");
            this.stopButton.UseVisualStyleBackColor = true;
            this.stopButton.Click += new System.EventHandler(this.stopButton_Click);
            // 
            // expTimeFloatBox
            // 
            this.expTimeFloatBox.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            this.expTimeFloatBox.Increment = 0F;
            this.expTimeFloatBox.Location = new System.Drawing.Point(414, 6);
            this.expTimeFloatBox.Maximum = 100F;
            this.expTimeFloatBox.Minimum = 0F;
            this.expTimeFloatBox.Name = "expTimeFloatBox";
            this.expTimeFloatBox.Size = new System.Drawing.Size(60, 23);
            this.expTimeFloatBox.TabIndex = 7;
            this.expTimeFloatBox.Text = "0";
            this.expTimeFloatBox.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.expTimeFloatBox.Value = 0F;
            this.expTimeFloatBox.ValueChangedByUser += new System.EventHandler(this.expTimeFloatBox_ValueChangedByUser);
            // 
            // label1
            // 
            this.label1.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            this.label1.Location = new System.Drawing.Point(337, 9);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(75, 17);
            this.label1.TabIndex = 11;
            this.label1.Text = "Time:";
            this.label1.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // label2
            // 
            this.label2.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            this.label2.Location = new System.Drawing.Point(337, 33);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(75, 17);
            this.label2.TabIndex = 12;
            this.label2.Text = "Averaging:";
            this.label2.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            this.label3.Location = new System.Drawing.Point(476, 9);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(23, 15);
            this.label3.TabIndex = 14;
            this.label3.Text = "ms";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            this.label4.Location = new System.Drawing.Point(476, 33);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(15, 15);
            this.label4.TabIndex = 15;
            this.label4.Text = "×";
            // 
            // label7
            // 
            this.label7.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            this.label7.Location = new System.Drawing.Point(499, 10);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(88, 17);
            this.label7.TabIndex = 21;
            this.label7.Text = "Wavelengths:";
            this.label7.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // wavelengthUnitComboBox
            // 
            this.wavelengthUnitComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.wavelengthUnitComboBox.Enabled = false;
            this.wavelengthUnitComboBox.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            this.wavelengthUnitComboBox.FormattingEnabled = true;
            this.wavelengthUnitComboBox.Items.AddRange(new object[] {
            "nm",
            "µm",
            "1/cm",
            "Raman shift",
            "eV",
            "THz",
            "pixel"});
            this.wavelengthUnitComboBox.Location = new System.Drawing.Point(589, 6);
            this.wavelengthUnitComboBox.Name = "wavelengthUnitComboBox";
            this.wavelengthUnitComboBox.Size = new System.Drawing.Size(100, 23);
            this.wavelengthUnitComboBox.TabIndex = 10;
            this.wavelengthUnitComboBox.SelectionChangeCommitted += new System.EventHandler(this.wavelengthUnitComboBox_SelectionChangeCommitted);
            // 
            // subtractDarkCheckBox
            // 
            this.subtractDarkCheckBox.AutoSize = true;
            this.subtractDarkCheckBox.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            this.subtractDarkCheckBox.Location = new System.Drawing.Point(589, 59);
            this.subtractDarkCheckBox.Name = "subtractDarkCheckBox";
            this.subtractDarkCheckBox.Size = new System.Drawing.Size(96, 19);
            this.subtractDarkCheckBox.TabIndex = 12;
            this.subtractDarkCheckBox.Text = "Subtract dark";
            this.subtractDarkCheckBox.UseVisualStyleBackColor = true;
            this.subtractDarkCheckBox.Click += new System.EventHandler(this.subtractDarkCheckBox_Click);
            // 
            // label9
            // 
            this.label9.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            this.label9.Location = new System.Drawing.Point(523, 36);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(64, 17);
            this.label9.TabIndex = 25;
            this.label9.Text = "Intensity:";
            this.label9.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // intensityUnitComboBox
            // 
            this.intensityUnitComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.intensityUnitComboBox.Enabled = false;
            this.intensityUnitComboBox.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            this.intensityUnitComboBox.FormattingEnabled = true;
            this.intensityUnitComboBox.Items.AddRange(new object[] {
            "counts",
            "counts/ms",
            "Transmittance",
            "Reflectance",
            "Absorbance",
            "Calibrated"});
            this.intensityUnitComboBox.Location = new System.Drawing.Point(589, 32);
            this.intensityUnitComboBox.Name = "intensityUnitComboBox";
            this.intensityUnitComboBox.Size = new System.Drawing.Size(100, 23);
            this.intensityUnitComboBox.TabIndex = 11;
            this.intensityUnitComboBox.SelectionChangeCommitted += new System.EventHandler(this.intensityUnitComboBox_SelectionChangeCommitted);
            // 
            // statusLabel
            // 
            this.statusLabel.AutoSize = true;
            this.statusLabel.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            this.statusLabel.Location = new System.Drawing.Point(111, 54);
            this.statusLabel.Name = "statusLabel";
            this.statusLabel.Size = new System.Drawing.Size(134, 15);
            this.statusLabel.TabIndex = 26;
            this.statusLabel.Text = "Waiting for temperature";
            // 
            // temperatureLabel
            // 
            this.temperatureLabel.AutoSize = true;
            this.temperatureLabel.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            this.temperatureLabel.Location = new System.Drawing.Point(111, 38);
            this.temperatureLabel.Name = "temperatureLabel";
            this.temperatureLabel.Size = new System.Drawing.Size(50, 15);
            this.temperatureLabel.TabIndex = 27;
            this.temperatureLabel.Text = "T = 0 °C";
            // 
            // takeRefButton
            // 
            this.takeRefButton.Image = ((System.Drawing.Image)(resources.GetObject("takeRefButton.Image")));
            this.takeRefButton.Location = new System.Drawing.Point(700, 44);
            this.takeRefButton.Name = "takeRefButton";
            this.takeRefButton.Size = new System.Drawing.Size(24, 24);
            this.takeRefButton.TabIndex = 14;
            this.toolTip1.SetToolTip(this.takeRefButton, "Take Reference Spectrum");
            this.takeRefButton.UseVisualStyleBackColor = true;
            this.takeRefButton.Click += new System.EventHandler(this.takeRefButton_Click);
            // 
            // takeDarkButton
            // 
            this.takeDarkButton.Image = ((System.Drawing.Image)(resources.GetObject("takeDarkButton.Image")));
            this.takeDarkButton.Location = new System.Drawing.Point(700, 15);
            this.takeDarkButton.Name = "takeDarkButton";
            this.takeDarkButton.Size = new System.Drawing.Size(24, 24);
            this.takeDarkButton.TabIndex = 13;
            this.toolTip1.SetToolTip(this.takeDarkButton, "Take Dark Spectrum");
            this.takeDarkButton.UseVisualStyleBackColor = true;
            this.takeDarkButton.Click += new System.EventHandler(this.takeDarkButton_Click);
            // 
            // label16
            // 
            this.label16.AutoSize = true;
            this.label16.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            this.label16.Location = new System.Drawing.Point(473, 47);
            this.label16.Name = "label16";
            this.label16.Size = new System.Drawing.Size(23, 15);
            this.label16.TabIndex = 45;
            this.label16.Text = "ms";
            // 
            // label17
            // 
            this.label17.AutoSize = true;
            this.label17.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point);
            this.label17.Location = new System.Drawing.Point(408, 20);
            this.label17.Name = "label17";
            this.label17.Size = new System.Drawing.Size(79, 15);
            this.label17.TabIndex = 44;
            this.label17.Text = "Trigger delay:";
            this.label17.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // triggerDelayFloatBox
            // 
            this.triggerDelayFloatBox.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            this.triggerDelayFloatBox.Increment = 0F;
            this.triggerDelayFloatBox.Location = new System.Drawing.Point(411, 44);
            this.triggerDelayFloatBox.Maximum = 100F;
            this.triggerDelayFloatBox.Minimum = 0F;
            this.triggerDelayFloatBox.Name = "triggerDelayFloatBox";
            this.triggerDelayFloatBox.Size = new System.Drawing.Size(60, 23);
            this.triggerDelayFloatBox.TabIndex = 43;
            this.triggerDelayFloatBox.Text = "0";
            this.triggerDelayFloatBox.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.triggerDelayFloatBox.Value = 0F;
            this.triggerDelayFloatBox.ValueChangedByUser += new System.EventHandler(this.triggerDelayFloatBox_ValueChangedByUser);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.triggerModeLabel);
            this.groupBox1.Controls.Add(this.edgeSelectionComboBox);
            this.groupBox1.Controls.Add(this.label8);
            this.groupBox1.Controls.Add(this.label6);
            this.groupBox1.Controls.Add(this.triggerEachSpectrumCheckBox);
            this.groupBox1.Controls.Add(this.externalTriggerCheckBox);
            this.groupBox1.Controls.Add(this.label16);
            this.groupBox1.Controls.Add(this.label17);
            this.groupBox1.Controls.Add(this.triggerDelayFloatBox);
            this.groupBox1.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            this.groupBox1.Location = new System.Drawing.Point(8, 86);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(504, 89);
            this.groupBox1.TabIndex = 46;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Trigger In";
            // 
            // triggerModeLabel
            // 
            this.triggerModeLabel.Location = new System.Drawing.Point(10, 40);
            this.triggerModeLabel.Name = "triggerModeLabel";
            this.triggerModeLabel.Size = new System.Drawing.Size(129, 38);
            this.triggerModeLabel.TabIndex = 61;
            this.triggerModeLabel.Text = "...";
            // 
            // edgeSelectionComboBox
            // 
            this.edgeSelectionComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.edgeSelectionComboBox.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            this.edgeSelectionComboBox.FormattingEnabled = true;
            this.edgeSelectionComboBox.Items.AddRange(new object[] {
            "Rising edge",
            "Falling edge"});
            this.edgeSelectionComboBox.Location = new System.Drawing.Point(284, 35);
            this.edgeSelectionComboBox.Name = "edgeSelectionComboBox";
            this.edgeSelectionComboBox.Size = new System.Drawing.Size(90, 23);
            this.edgeSelectionComboBox.TabIndex = 47;
            this.edgeSelectionComboBox.SelectionChangeCommitted += new System.EventHandler(this.edgeSelectionComboBox_SelectionChangeCommitted);
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point);
            this.label8.Location = new System.Drawing.Point(147, 20);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(90, 15);
            this.label8.TabIndex = 52;
            this.label8.Text = "External trigger:";
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point);
            this.label6.Location = new System.Drawing.Point(10, 20);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(39, 15);
            this.label6.TabIndex = 51;
            this.label6.Text = "Mode:";
            // 
            // triggerEachSpectrumCheckBox
            // 
            this.triggerEachSpectrumCheckBox.AutoSize = true;
            this.triggerEachSpectrumCheckBox.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            this.triggerEachSpectrumCheckBox.Location = new System.Drawing.Point(150, 59);
            this.triggerEachSpectrumCheckBox.Name = "triggerEachSpectrumCheckBox";
            this.triggerEachSpectrumCheckBox.Size = new System.Drawing.Size(242, 19);
            this.triggerEachSpectrumCheckBox.TabIndex = 50;
            this.triggerEachSpectrumCheckBox.Text = "Trigger each spectrum in averaging cycle";
            this.triggerEachSpectrumCheckBox.UseVisualStyleBackColor = true;
            this.triggerEachSpectrumCheckBox.Click += new System.EventHandler(this.triggerEachSpectrumCheckBox_Click);
            // 
            // externalTriggerCheckBox
            // 
            this.externalTriggerCheckBox.AutoSize = true;
            this.externalTriggerCheckBox.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            this.externalTriggerCheckBox.Location = new System.Drawing.Point(150, 39);
            this.externalTriggerCheckBox.Name = "externalTriggerCheckBox";
            this.externalTriggerCheckBox.Size = new System.Drawing.Size(127, 19);
            this.externalTriggerCheckBox.TabIndex = 46;
            this.externalTriggerCheckBox.Text = "Use external trigger";
            this.externalTriggerCheckBox.UseVisualStyleBackColor = true;
            this.externalTriggerCheckBox.Click += new System.EventHandler(this.externalTriggerCheckBox_Click);
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.lampEnableCheckBox);
            this.groupBox2.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            this.groupBox2.Location = new System.Drawing.Point(523, 86);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(201, 89);
            this.groupBox2.TabIndex = 46;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Trigger Out";
            // 
            // lampEnableCheckBox
            // 
            this.lampEnableCheckBox.AutoSize = true;
            this.lampEnableCheckBox.Enabled = false;
            this.lampEnableCheckBox.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            this.lampEnableCheckBox.Location = new System.Drawing.Point(12, 22);
            this.lampEnableCheckBox.Name = "lampEnableCheckBox";
            this.lampEnableCheckBox.Size = new System.Drawing.Size(94, 19);
            this.lampEnableCheckBox.TabIndex = 0;
            this.lampEnableCheckBox.Text = "Lamp enable";
            this.lampEnableCheckBox.UseVisualStyleBackColor = true;
            this.lampEnableCheckBox.Click += new System.EventHandler(this.lampEnableCheckBox_Click);
            // 
            // groupBox4
            // 
            this.groupBox4.Controls.Add(this.baudRateIntBox);
            this.groupBox4.Controls.Add(this.turnOffLedsCheckBox);
            this.groupBox4.Controls.Add(this.label18);
            this.groupBox4.Controls.Add(this.label19);
            this.groupBox4.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            this.groupBox4.Location = new System.Drawing.Point(388, 181);
            this.groupBox4.Name = "groupBox4";
            this.groupBox4.Size = new System.Drawing.Size(336, 47);
            this.groupBox4.TabIndex = 48;
            this.groupBox4.TabStop = false;
            this.groupBox4.Text = "Other";
            // 
            // baudRateIntBox
            // 
            this.baudRateIntBox.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            this.baudRateIntBox.Increment = 0F;
            this.baudRateIntBox.Location = new System.Drawing.Point(202, 16);
            this.baudRateIntBox.Maximum = 100F;
            this.baudRateIntBox.Minimum = 0F;
            this.baudRateIntBox.Name = "baudRateIntBox";
            this.baudRateIntBox.Size = new System.Drawing.Size(77, 23);
            this.baudRateIntBox.TabIndex = 53;
            this.baudRateIntBox.Text = "0";
            this.baudRateIntBox.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.baudRateIntBox.Value = 0F;
            // 
            // turnOffLedsCheckBox
            // 
            this.turnOffLedsCheckBox.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            this.turnOffLedsCheckBox.Location = new System.Drawing.Point(11, 18);
            this.turnOffLedsCheckBox.Name = "turnOffLedsCheckBox";
            this.turnOffLedsCheckBox.Size = new System.Drawing.Size(96, 19);
            this.turnOffLedsCheckBox.TabIndex = 52;
            this.turnOffLedsCheckBox.Text = "Turn off LEDs";
            this.turnOffLedsCheckBox.UseVisualStyleBackColor = true;
            this.turnOffLedsCheckBox.Click += new System.EventHandler(this.turnOffLedsCheckBox_Click);
            // 
            // label18
            // 
            this.label18.AutoSize = true;
            this.label18.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            this.label18.Location = new System.Drawing.Point(281, 19);
            this.label18.Name = "label18";
            this.label18.Size = new System.Drawing.Size(34, 15);
            this.label18.TabIndex = 51;
            this.label18.Text = "baud";
            // 
            // label19
            // 
            this.label19.AutoSize = true;
            this.label19.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            this.label19.Location = new System.Drawing.Point(135, 19);
            this.label19.Name = "label19";
            this.label19.Size = new System.Drawing.Size(63, 15);
            this.label19.TabIndex = 50;
            this.label19.Text = "Serial port:";
            this.label19.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // averagingIntBox
            // 
            this.averagingIntBox.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            this.averagingIntBox.Location = new System.Drawing.Point(414, 30);
            this.averagingIntBox.Minimum = 1;
            this.averagingIntBox.Name = "averagingIntBox";
            this.averagingIntBox.Size = new System.Drawing.Size(60, 23);
            this.averagingIntBox.TabIndex = 8;
            this.averagingIntBox.Text = "1";
            this.averagingIntBox.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.averagingIntBox.Value = 1;
            this.averagingIntBox.ValueChangedByUser += new System.EventHandler(this.averagingIntBox_ValueChangedByUser);
            // 
            // readoutTimer
            // 
            this.readoutTimer.Interval = 50;
            this.readoutTimer.Tick += new System.EventHandler(this.readoutTimer_Tick);
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            this.label5.Location = new System.Drawing.Point(476, 57);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(23, 15);
            this.label5.TabIndex = 54;
            this.label5.Text = "ms";
            // 
            // autoExpTimeFloatBox
            // 
            this.autoExpTimeFloatBox.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            this.autoExpTimeFloatBox.Increment = 0F;
            this.autoExpTimeFloatBox.Location = new System.Drawing.Point(414, 54);
            this.autoExpTimeFloatBox.Maximum = 100F;
            this.autoExpTimeFloatBox.Minimum = 0F;
            this.autoExpTimeFloatBox.Name = "autoExpTimeFloatBox";
            this.autoExpTimeFloatBox.Size = new System.Drawing.Size(60, 23);
            this.autoExpTimeFloatBox.TabIndex = 9;
            this.autoExpTimeFloatBox.Text = "0";
            this.autoExpTimeFloatBox.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.autoExpTimeFloatBox.Value = 0F;
            this.autoExpTimeFloatBox.ValueChangedByUser += new System.EventHandler(this.autoExpTimeFloatBox_ValueChangedByUser);
            // 
            // temperatureTimer
            // 
            this.temperatureTimer.Interval = 2000;
            this.temperatureTimer.Tick += new System.EventHandler(this.temperatureTimer_Tick);
            // 
            // manualExpRadioButton
            // 
            this.manualExpRadioButton.AutoSize = true;
            this.manualExpRadioButton.Checked = true;
            this.manualExpRadioButton.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            this.manualExpRadioButton.Location = new System.Drawing.Point(254, 35);
            this.manualExpRadioButton.Name = "manualExpRadioButton";
            this.manualExpRadioButton.Size = new System.Drawing.Size(65, 19);
            this.manualExpRadioButton.TabIndex = 5;
            this.manualExpRadioButton.TabStop = true;
            this.manualExpRadioButton.Text = "Manual";
            this.manualExpRadioButton.UseVisualStyleBackColor = true;
            this.manualExpRadioButton.Click += new System.EventHandler(this.expRadioButton_Clicked);
            // 
            // autoExpRadioButton
            // 
            this.autoExpRadioButton.AutoSize = true;
            this.autoExpRadioButton.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            this.autoExpRadioButton.Location = new System.Drawing.Point(254, 54);
            this.autoExpRadioButton.Name = "autoExpRadioButton";
            this.autoExpRadioButton.Size = new System.Drawing.Size(51, 19);
            this.autoExpRadioButton.TabIndex = 6;
            this.autoExpRadioButton.Text = "Auto";
            this.autoExpRadioButton.UseVisualStyleBackColor = true;
            this.autoExpRadioButton.Click += new System.EventHandler(this.expRadioButton_Clicked);
            // 
            // label10
            // 
            this.label10.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            this.label10.Location = new System.Drawing.Point(314, 57);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(98, 17);
            this.label10.TabIndex = 57;
            this.label10.Text = "Auto exp. time:";
            this.label10.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // groupBox5
            // 
            this.groupBox5.Controls.Add(this.auxVoltageComboBox);
            this.groupBox5.Controls.Add(this.label11);
            this.groupBox5.Controls.Add(this.turnAuxVoltageOffForDarkCheckBox);
            this.groupBox5.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            this.groupBox5.Location = new System.Drawing.Point(8, 181);
            this.groupBox5.Name = "groupBox5";
            this.groupBox5.Size = new System.Drawing.Size(367, 47);
            this.groupBox5.TabIndex = 48;
            this.groupBox5.TabStop = false;
            this.groupBox5.Text = "I/O";
            // 
            // auxVoltageComboBox
            // 
            this.auxVoltageComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.auxVoltageComboBox.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            this.auxVoltageComboBox.FormattingEnabled = true;
            this.auxVoltageComboBox.Items.AddRange(new object[] {
            "Off",
            "On",
            "On during exp."});
            this.auxVoltageComboBox.Location = new System.Drawing.Point(88, 15);
            this.auxVoltageComboBox.Name = "auxVoltageComboBox";
            this.auxVoltageComboBox.Size = new System.Drawing.Size(104, 23);
            this.auxVoltageComboBox.TabIndex = 57;
            this.auxVoltageComboBox.SelectedIndexChanged += new System.EventHandler(this.auxVoltageComboBox_SelectedIndexChanged);
            this.auxVoltageComboBox.SelectionChangeCommitted += new System.EventHandler(this.auxVoltageComboBox_SelectionChangeCommitted);
            // 
            // label11
            // 
            this.label11.AutoSize = true;
            this.label11.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            this.label11.Location = new System.Drawing.Point(13, 19);
            this.label11.Name = "label11";
            this.label11.Size = new System.Drawing.Size(72, 15);
            this.label11.TabIndex = 56;
            this.label11.Text = "Aux voltage:";
            // 
            // turnAuxVoltageOffForDarkCheckBox
            // 
            this.turnAuxVoltageOffForDarkCheckBox.AutoSize = true;
            this.turnAuxVoltageOffForDarkCheckBox.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            this.turnAuxVoltageOffForDarkCheckBox.Location = new System.Drawing.Point(213, 18);
            this.turnAuxVoltageOffForDarkCheckBox.Name = "turnAuxVoltageOffForDarkCheckBox";
            this.turnAuxVoltageOffForDarkCheckBox.Size = new System.Drawing.Size(113, 19);
            this.turnAuxVoltageOffForDarkCheckBox.TabIndex = 55;
            this.turnAuxVoltageOffForDarkCheckBox.Text = "Turn off for dark";
            this.turnAuxVoltageOffForDarkCheckBox.UseVisualStyleBackColor = true;
            this.turnAuxVoltageOffForDarkCheckBox.Click += new System.EventHandler(this.turnAuxVoltageOffForDarkCheckBox_Click);
            // 
            // applySGFilterCheckBox
            // 
            this.applySGFilterCheckBox.AutoSize = true;
            this.applySGFilterCheckBox.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            this.applySGFilterCheckBox.Location = new System.Drawing.Point(3, 3);
            this.applySGFilterCheckBox.Name = "applySGFilterCheckBox";
            this.applySGFilterCheckBox.Size = new System.Drawing.Size(244, 19);
            this.applySGFilterCheckBox.TabIndex = 58;
            this.applySGFilterCheckBox.Text = "Apply Savitzky-Golay filter to new spectra";
            this.applySGFilterCheckBox.UseVisualStyleBackColor = true;
            // 
            // ApplyFilterPanel
            // 
            this.ApplyFilterPanel.Controls.Add(this.sgDerivOrderIntegerBox);
            this.ApplyFilterPanel.Controls.Add(this.derivOrderLabel);
            this.ApplyFilterPanel.Controls.Add(this.sgPolynOrderIntegerBox);
            this.ApplyFilterPanel.Controls.Add(this.polynOrderLabel);
            this.ApplyFilterPanel.Controls.Add(this.label12);
            this.ApplyFilterPanel.Controls.Add(this.sgNumPointsBox);
            this.ApplyFilterPanel.Controls.Add(this.label13);
            this.ApplyFilterPanel.Controls.Add(this.applySGFilterCheckBox);
            this.ApplyFilterPanel.Location = new System.Drawing.Point(822, 3);
            this.ApplyFilterPanel.Name = "ApplyFilterPanel";
            this.ApplyFilterPanel.Size = new System.Drawing.Size(254, 115);
            this.ApplyFilterPanel.TabIndex = 59;
            this.ApplyFilterPanel.Visible = false;
            // 
            // sgDerivOrderIntegerBox
            // 
            this.sgDerivOrderIntegerBox.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            this.sgDerivOrderIntegerBox.Increment = 1;
            this.sgDerivOrderIntegerBox.Location = new System.Drawing.Point(114, 75);
            this.sgDerivOrderIntegerBox.Maximum = 63;
            this.sgDerivOrderIntegerBox.Name = "sgDerivOrderIntegerBox";
            this.sgDerivOrderIntegerBox.Size = new System.Drawing.Size(67, 23);
            this.sgDerivOrderIntegerBox.TabIndex = 65;
            this.sgDerivOrderIntegerBox.Text = "0";
            this.sgDerivOrderIntegerBox.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // derivOrderLabel
            // 
            this.derivOrderLabel.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            this.derivOrderLabel.Location = new System.Drawing.Point(7, 78);
            this.derivOrderLabel.Name = "derivOrderLabel";
            this.derivOrderLabel.Size = new System.Drawing.Size(105, 15);
            this.derivOrderLabel.TabIndex = 64;
            this.derivOrderLabel.Text = "Derivative order:";
            this.derivOrderLabel.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // sgPolynOrderIntegerBox
            // 
            this.sgPolynOrderIntegerBox.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            this.sgPolynOrderIntegerBox.Increment = 1;
            this.sgPolynOrderIntegerBox.Location = new System.Drawing.Point(114, 51);
            this.sgPolynOrderIntegerBox.Maximum = 64;
            this.sgPolynOrderIntegerBox.Minimum = 1;
            this.sgPolynOrderIntegerBox.Name = "sgPolynOrderIntegerBox";
            this.sgPolynOrderIntegerBox.Size = new System.Drawing.Size(67, 23);
            this.sgPolynOrderIntegerBox.TabIndex = 63;
            this.sgPolynOrderIntegerBox.Text = "3";
            this.sgPolynOrderIntegerBox.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.sgPolynOrderIntegerBox.Value = 3;
            // 
            // polynOrderLabel
            // 
            this.polynOrderLabel.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            this.polynOrderLabel.Location = new System.Drawing.Point(7, 54);
            this.polynOrderLabel.Name = "polynOrderLabel";
            this.polynOrderLabel.Size = new System.Drawing.Size(105, 15);
            this.polynOrderLabel.TabIndex = 62;
            this.polynOrderLabel.Text = "Polynomial order:";
            this.polynOrderLabel.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // label12
            // 
            this.label12.AutoSize = true;
            this.label12.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            this.label12.Location = new System.Drawing.Point(183, 30);
            this.label12.Name = "label12";
            this.label12.Size = new System.Drawing.Size(40, 15);
            this.label12.TabIndex = 61;
            this.label12.Text = "points";
            // 
            // sgNumPointsBox
            // 
            this.sgNumPointsBox.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            this.sgNumPointsBox.Increment = 2;
            this.sgNumPointsBox.Location = new System.Drawing.Point(114, 27);
            this.sgNumPointsBox.Maximum = 999999;
            this.sgNumPointsBox.Minimum = 2;
            this.sgNumPointsBox.Name = "sgNumPointsBox";
            this.sgNumPointsBox.Size = new System.Drawing.Size(67, 23);
            this.sgNumPointsBox.TabIndex = 60;
            this.sgNumPointsBox.Text = "15";
            this.sgNumPointsBox.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.sgNumPointsBox.Value = 15;
            // 
            // label13
            // 
            this.label13.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            this.label13.Location = new System.Drawing.Point(7, 30);
            this.label13.Name = "label13";
            this.label13.Size = new System.Drawing.Size(105, 15);
            this.label13.TabIndex = 59;
            this.label13.Text = "Average over:";
            this.label13.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // sensorGainPanel
            // 
            this.sensorGainPanel.Controls.Add(this.highGainRadioButton);
            this.sensorGainPanel.Controls.Add(this.lowGainRadioButton);
            this.sensorGainPanel.Controls.Add(this.label14);
            this.sensorGainPanel.Location = new System.Drawing.Point(736, 6);
            this.sensorGainPanel.Name = "sensorGainPanel";
            this.sensorGainPanel.Size = new System.Drawing.Size(78, 66);
            this.sensorGainPanel.TabIndex = 60;
            // 
            // highGainRadioButton
            // 
            this.highGainRadioButton.AutoSize = true;
            this.highGainRadioButton.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            this.highGainRadioButton.Location = new System.Drawing.Point(5, 37);
            this.highGainRadioButton.Name = "highGainRadioButton";
            this.highGainRadioButton.Size = new System.Drawing.Size(51, 19);
            this.highGainRadioButton.TabIndex = 61;
            this.highGainRadioButton.TabStop = true;
            this.highGainRadioButton.Text = "High";
            this.highGainRadioButton.UseVisualStyleBackColor = true;
            this.highGainRadioButton.Click += new System.EventHandler(this.gainRadioButton_Clicked);
            // 
            // lowGainRadioButton
            // 
            this.lowGainRadioButton.AutoSize = true;
            this.lowGainRadioButton.Checked = true;
            this.lowGainRadioButton.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            this.lowGainRadioButton.Location = new System.Drawing.Point(5, 19);
            this.lowGainRadioButton.Name = "lowGainRadioButton";
            this.lowGainRadioButton.Size = new System.Drawing.Size(47, 19);
            this.lowGainRadioButton.TabIndex = 61;
            this.lowGainRadioButton.TabStop = true;
            this.lowGainRadioButton.Text = "Low";
            this.lowGainRadioButton.UseVisualStyleBackColor = true;
            this.lowGainRadioButton.Click += new System.EventHandler(this.gainRadioButton_Clicked);
            // 
            // label14
            // 
            this.label14.AutoSize = true;
            this.label14.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            this.label14.Location = new System.Drawing.Point(2, 3);
            this.label14.Name = "label14";
            this.label14.Size = new System.Drawing.Size(71, 15);
            this.label14.TabIndex = 61;
            this.label14.Text = "Sensor gain:";
            // 
            // SpectrometerPanel
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.Controls.Add(this.sensorGainPanel);
            this.Controls.Add(this.ApplyFilterPanel);
            this.Controls.Add(this.groupBox4);
            this.Controls.Add(this.groupBox5);
            this.Controls.Add(this.autoExpRadioButton);
            this.Controls.Add(this.manualExpRadioButton);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.stopButton);
            this.Controls.Add(this.intensityUnitComboBox);
            this.Controls.Add(this.wavelengthUnitComboBox);
            this.Controls.Add(this.autoExpTimeFloatBox);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.averagingIntBox);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.takeRefButton);
            this.Controls.Add(this.takeDarkButton);
            this.Controls.Add(this.temperatureLabel);
            this.Controls.Add(this.statusLabel);
            this.Controls.Add(this.label9);
            this.Controls.Add(this.subtractDarkCheckBox);
            this.Controls.Add(this.label7);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.expTimeFloatBox);
            this.Controls.Add(this.runContinuouslyButton);
            this.Controls.Add(this.runOnceButton);
            this.Controls.Add(this.collapseButton);
            this.Controls.Add(this.deviceSerialNumberLabel);
            this.Controls.Add(this.deviceNameLabel);
            this.Controls.Add(this.devicePictureBox);
            this.Controls.Add(this.openCloseDeviceButton);
            this.Controls.Add(this.label10);
            this.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            this.Name = "SpectrometerPanel";
            this.Size = new System.Drawing.Size(1124, 230);
            this.Load += new System.EventHandler(this.SpectrometerPanel_Load);
            ((System.ComponentModel.ISupportInitialize)(this.devicePictureBox)).EndInit();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.groupBox4.ResumeLayout(false);
            this.groupBox4.PerformLayout();
            this.groupBox5.ResumeLayout(false);
            this.groupBox5.PerformLayout();
            this.ApplyFilterPanel.ResumeLayout(false);
            this.ApplyFilterPanel.PerformLayout();
            this.sensorGainPanel.ResumeLayout(false);
            this.sensorGainPanel.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private System.Windows.Forms.Button openCloseDeviceButton;
        private System.Windows.Forms.PictureBox devicePictureBox;
        private System.Windows.Forms.Label deviceNameLabel;
        private System.Windows.Forms.Label deviceSerialNumberLabel;
        private System.Windows.Forms.Button collapseButton;
        private AuxControls.FloatBox expTimeFloatBox;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.ComboBox wavelengthUnitComboBox;
        private System.Windows.Forms.CheckBox subtractDarkCheckBox;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.ComboBox intensityUnitComboBox;
        private System.Windows.Forms.Label statusLabel;
        private System.Windows.Forms.Label temperatureLabel;
        private System.Windows.Forms.Label label16;
        private System.Windows.Forms.Label label17;
        private AuxControls.FloatBox triggerDelayFloatBox;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.GroupBox groupBox4;
        private System.Windows.Forms.CheckBox turnOffLedsCheckBox;
        private System.Windows.Forms.Label label18;
        private System.Windows.Forms.Label label19;
        private AuxControls.IntegerBox averagingIntBox;
        private System.Windows.Forms.Timer readoutTimer;
        private System.Windows.Forms.Label label5;
        private AuxControls.FloatBox autoExpTimeFloatBox;
        private System.Windows.Forms.Timer temperatureTimer;
        private System.Windows.Forms.RadioButton manualExpRadioButton;
        private System.Windows.Forms.RadioButton autoExpRadioButton;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.ToolTip toolTip1;
        public System.Windows.Forms.Button runOnceButton;
        public System.Windows.Forms.Button runContinuouslyButton;
        public System.Windows.Forms.Button stopButton;
        public System.Windows.Forms.Button takeRefButton;
        public System.Windows.Forms.Button takeDarkButton;
        private System.Windows.Forms.CheckBox lampEnableCheckBox;
        private System.Windows.Forms.GroupBox groupBox5;
        private System.Windows.Forms.ComboBox edgeSelectionComboBox;
        private System.Windows.Forms.CheckBox externalTriggerCheckBox;
        private System.Windows.Forms.CheckBox triggerEachSpectrumCheckBox;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label label8;
        private AuxControls.FloatBox baudRateIntBox;
        private System.Windows.Forms.CheckBox applySGFilterCheckBox;
        private System.Windows.Forms.CheckBox turnAuxVoltageOffForDarkCheckBox;
        private System.Windows.Forms.ComboBox auxVoltageComboBox;
        private System.Windows.Forms.Label label11;
        private AuxControls.IntegerBox sgDerivOrderIntegerBox;
        private System.Windows.Forms.Label derivOrderLabel;
        private AuxControls.IntegerBox sgPolynOrderIntegerBox;
        private System.Windows.Forms.Label polynOrderLabel;
        private System.Windows.Forms.Label label12;
        private AuxControls.IntegerBox sgNumPointsBox;
        private System.Windows.Forms.Label label13;
        public System.Windows.Forms.Panel ApplyFilterPanel;
        private System.Windows.Forms.Panel sensorGainPanel;
        private System.Windows.Forms.Label label14;
        private System.Windows.Forms.RadioButton highGainRadioButton;
        private System.Windows.Forms.RadioButton lowGainRadioButton;
        private System.Windows.Forms.Label triggerModeLabel;
    }
}
