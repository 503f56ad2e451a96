namespace DeviceForms
{
	partial class SelectDeviceForm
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
			this.tabControl = new System.Windows.Forms.TabControl();
			this.foundTabPage = new System.Windows.Forms.TabPage();
			this.deviceListView = new System.Windows.Forms.ListView();
			this.nameColumnHeader = new System.Windows.Forms.ColumnHeader();
			this.typeColumnHeader = new System.Windows.Forms.ColumnHeader();
			this.serialNumberColumnHeader = new System.Windows.Forms.ColumnHeader();
			this.pathColumnHeader = new System.Windows.Forms.ColumnHeader();
			this.manualTabPage = new System.Windows.Forms.TabPage();
			this.deviceTypeLabel = new System.Windows.Forms.Label();
			this.deviceTypeComboBox = new System.Windows.Forms.ComboBox();
			this.interfaceTypeLabel = new System.Windows.Forms.Label();
			this.interfaceTypeComboBox = new System.Windows.Forms.ComboBox();
			this.devicePathLabel = new System.Windows.Forms.Label();
			this.devicePathTextBox = new System.Windows.Forms.TextBox();
			this.speedLabel = new System.Windows.Forms.Label();
			this.speedComboBox = new System.Windows.Forms.ComboBox();
			this.okButton = new System.Windows.Forms.Button();
			this.cancelButton = new System.Windows.Forms.Button();
			this.tabControl.SuspendLayout();
			this.foundTabPage.SuspendLayout();
			this.manualTabPage.SuspendLayout();
			this.SuspendLayout();
			// 
			// tabControl
			// 
			this.tabControl.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.tabControl.Controls.Add(this.foundTabPage);
			this.tabControl.Controls.Add(this.manualTabPage);
			this.tabControl.Location = new System.Drawing.Point(12, 12);
			this.tabControl.Name = "tabControl";
			this.tabControl.SelectedIndex = 0;
			this.tabControl.Size = new System.Drawing.Size(536, 220);
			this.tabControl.TabIndex = 0;
			this.tabControl.SelectedIndexChanged += new System.EventHandler(this.anythingChanged);
			// 
			// foundTabPage
			// 
			this.foundTabPage.Controls.Add(this.deviceListView);
			this.foundTabPage.Name = "foundTabPage";
			this.foundTabPage.Padding = new System.Windows.Forms.Padding(3);
			this.foundTabPage.TabIndex = 0;
			this.foundTabPage.Text = "Found Devices";
			this.foundTabPage.UseVisualStyleBackColor = true;
			// 
			// deviceListView
			// 
			this.deviceListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
			this.nameColumnHeader,
			this.typeColumnHeader,
			this.serialNumberColumnHeader,
			this.pathColumnHeader});
			this.deviceListView.Dock = System.Windows.Forms.DockStyle.Fill;
			this.deviceListView.FullRowSelect = true;
			this.deviceListView.HideSelection = false;
			this.deviceListView.MultiSelect = false;
			this.deviceListView.Name = "deviceListView";
			this.deviceListView.TabIndex = 0;
			this.deviceListView.UseCompatibleStateImageBehavior = false;
			this.deviceListView.View = System.Windows.Forms.View.Details;
			this.deviceListView.SelectedIndexChanged += new System.EventHandler(this.anythingChanged);
			this.deviceListView.DoubleClick += new System.EventHandler(this.deviceListView_DoubleClick);
			// 
			// nameColumnHeader
			// 
			this.nameColumnHeader.Text = "Device";
			this.nameColumnHeader.Width = 160;
			// 
			// typeColumnHeader
			// 
			this.typeColumnHeader.Text = "Type";
			this.typeColumnHeader.Width = 150;
			// 
			// serialNumberColumnHeader
			// 
			this.serialNumberColumnHeader.Text = "Serial No.";
			this.serialNumberColumnHeader.Width = 80;
			// 
			// pathColumnHeader
			// 
			this.pathColumnHeader.Text = "Path";
			this.pathColumnHeader.Width = 120;
			// 
			// manualTabPage
			// 
			this.manualTabPage.Controls.Add(this.deviceTypeLabel);
			this.manualTabPage.Controls.Add(this.deviceTypeComboBox);
			this.manualTabPage.Controls.Add(this.interfaceTypeLabel);
			this.manualTabPage.Controls.Add(this.interfaceTypeComboBox);
			this.manualTabPage.Controls.Add(this.devicePathLabel);
			this.manualTabPage.Controls.Add(this.devicePathTextBox);
			this.manualTabPage.Controls.Add(this.speedLabel);
			this.manualTabPage.Controls.Add(this.speedComboBox);
			this.manualTabPage.Name = "manualTabPage";
			this.manualTabPage.Padding = new System.Windows.Forms.Padding(3);
			this.manualTabPage.TabIndex = 1;
			this.manualTabPage.Text = "Manual Configuration";
			this.manualTabPage.UseVisualStyleBackColor = true;
			// 
			// deviceTypeLabel
			// 
			this.deviceTypeLabel.AutoSize = true;
			this.deviceTypeLabel.Location = new System.Drawing.Point(12, 18);
			this.deviceTypeLabel.Name = "deviceTypeLabel";
			this.deviceTypeLabel.Text = "Device type:";
			// 
			// deviceTypeComboBox
			// 
			this.deviceTypeComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.deviceTypeComboBox.Location = new System.Drawing.Point(120, 15);
			this.deviceTypeComboBox.Name = "deviceTypeComboBox";
			this.deviceTypeComboBox.Size = new System.Drawing.Size(240, 23);
			this.deviceTypeComboBox.TabIndex = 1;
			this.deviceTypeComboBox.SelectedIndexChanged += new System.EventHandler(this.anythingChanged);
			// 
			// interfaceTypeLabel
			// 
			this.interfaceTypeLabel.AutoSize = true;
			this.interfaceTypeLabel.Location = new System.Drawing.Point(12, 50);
			this.interfaceTypeLabel.Name = "interfaceTypeLabel";
			this.interfaceTypeLabel.Text = "Interface:";
			// 
			// interfaceTypeComboBox
			// 
			this.interfaceTypeComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.interfaceTypeComboBox.Location = new System.Drawing.Point(120, 47);
			this.interfaceTypeComboBox.Name = "interfaceTypeComboBox";
			this.interfaceTypeComboBox.Size = new System.Drawing.Size(240, 23);
			this.interfaceTypeComboBox.TabIndex = 3;
			this.interfaceTypeComboBox.SelectedIndexChanged += new System.EventHandler(this.anythingChanged);
			// 
			// devicePathLabel
			// 
			this.devicePathLabel.AutoSize = true;
			this.devicePathLabel.Location = new System.Drawing.Point(12, 82);
			this.devicePathLabel.Name = "devicePathLabel";
			this.devicePathLabel.Text = "Device path:";
			// 
			// devicePathTextBox
			// 
			this.devicePathTextBox.Location = new System.Drawing.Point(120, 79);
			this.devicePathTextBox.Name = "devicePathTextBox";
			this.devicePathTextBox.Size = new System.Drawing.Size(240, 23);
			this.devicePathTextBox.TabIndex = 5;
			this.devicePathTextBox.TextChanged += new System.EventHandler(this.anythingChanged);
			// 
			// speedLabel
			// 
			this.speedLabel.AutoSize = true;
			this.speedLabel.Location = new System.Drawing.Point(12, 114);
			this.speedLabel.Name = "speedLabel";
			this.speedLabel.Text = "Speed (baud):";
			// 
			// speedComboBox
			// 
			this.speedComboBox.Items.AddRange(new object[] {
			"9600",
			"19200",
			"38400",
			"57600",
			"115200",
			"230400",
			"460800",
			"921600"});
			this.speedComboBox.Location = new System.Drawing.Point(120, 111);
			this.speedComboBox.Name = "speedComboBox";
			this.speedComboBox.Size = new System.Drawing.Size(120, 23);
			this.speedComboBox.TabIndex = 7;
			// 
			// okButton
			// 
			this.okButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
			this.okButton.Location = new System.Drawing.Point(12, 242);
			this.okButton.Name = "okButton";
			this.okButton.Size = new System.Drawing.Size(75, 23);
			this.okButton.TabIndex = 1;
			this.okButton.Text = "OK";
			this.okButton.UseVisualStyleBackColor = true;
			this.okButton.Click += new System.EventHandler(this.okButton_Click);
			// 
			// cancelButton
			// 
			this.cancelButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.Location = new System.Drawing.Point(93, 242);
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.Size = new System.Drawing.Size(75, 23);
			this.cancelButton.TabIndex = 2;
			this.cancelButton.Text = "Cancel";
			this.cancelButton.UseVisualStyleBackColor = true;
			// 
			// SelectDeviceForm
			// 
			this.AcceptButton = this.okButton;
			this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.cancelButton;
			this.ClientSize = new System.Drawing.Size(560, 277);
			this.Controls.Add(this.tabControl);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.cancelButton);
			this.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "SelectDeviceForm";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Open Device";
			this.Load += new System.EventHandler(this.SelectDeviceForm_Load);
			this.tabControl.ResumeLayout(false);
			this.foundTabPage.ResumeLayout(false);
			this.manualTabPage.ResumeLayout(false);
			this.manualTabPage.PerformLayout();
			this.ResumeLayout(false);

		}

		#endregion

		private System.Windows.Forms.TabControl tabControl;
		private System.Windows.Forms.TabPage foundTabPage;
		private System.Windows.Forms.ListView deviceListView;
		private System.Windows.Forms.ColumnHeader nameColumnHeader;
		private System.Windows.Forms.ColumnHeader typeColumnHeader;
		private System.Windows.Forms.ColumnHeader serialNumberColumnHeader;
		private System.Windows.Forms.ColumnHeader pathColumnHeader;
		private System.Windows.Forms.TabPage manualTabPage;
		private System.Windows.Forms.Label deviceTypeLabel;
		private System.Windows.Forms.ComboBox deviceTypeComboBox;
		private System.Windows.Forms.Label interfaceTypeLabel;
		private System.Windows.Forms.ComboBox interfaceTypeComboBox;
		private System.Windows.Forms.Label devicePathLabel;
		private System.Windows.Forms.TextBox devicePathTextBox;
		private System.Windows.Forms.Label speedLabel;
		private System.Windows.Forms.ComboBox speedComboBox;
		private System.Windows.Forms.Button okButton;
		private System.Windows.Forms.Button cancelButton;
	}
}
