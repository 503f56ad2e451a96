/*
 * A settings dialog that shows three kinds of entries from one device: parameters, device
 * properties and measured values. Each kind is held in its own GalsafenLinkDeviceSettings object,
 * and each is shown in its own list view whose row i mirrors entry i. When the form is shown, all
 * three sets are read. Edits made in a list view go through SetValue and stay in memory until a
 * "Write To Device" button sends them. Writing device properties needs a numeric passcode, and
 * after a successful write the device is reset and the form closes. A one-second timer refreshes
 * measured values only while the third tab is selected. Device properties can also be saved to or
 * loaded from a JSON file, and the last path used is kept in application settings.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Text.Json;
using System.Windows.Forms;
using DeviceClasses;

namespace Inspective
{
	#region GalsafenLinkDeviceSettingsForm --------------------------------------------

	/// <summary>
	/// Form to modify all the parameters that the device offers
	/// </summary>
	public class GalsafenLinkDeviceSettingsForm : Form {

		#region Class private variables

		private System.Windows.Forms.TabControl tabControl1;
		private System.Windows.Forms.TabPage tabPage1;
		private System.Windows.Forms.TabPage tabPage2;
		private System.Windows.Forms.TabPage tabPage3;
		private System.Windows.Forms.Button writeParamButton;
		/// <summary>
		/// Value is the first column, so it is each item's Text, which is the only part that a
		/// ListView label edit changes. Its DisplayIndex moves it to third place on screen, after
		/// the index and the name.
		/// </summary>
		private System.Windows.Forms.ListView paramListView;
		private System.Windows.Forms.ColumnHeader valueColumnHeader;
		private System.Windows.Forms.ColumnHeader nameColumnHeader;
		private System.Windows.Forms.ColumnHeader unitColumnHeader;
		private System.Windows.Forms.ColumnHeader minColumnHeader;
		private System.Windows.Forms.ColumnHeader maxColumnHeader;
		private System.Windows.Forms.ColumnHeader defaultColumnHeader;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Button writeDevPropButton;
		/// <summary>
		/// This list has the same column layout as paramListView. Columns 4 to 6 (Minimum, Maximum,
		/// Default) are hidden by the constructor when the device cannot report them.
		/// </summary>
		private System.Windows.Forms.ListView devPropListView;
		private System.Windows.Forms.ColumnHeader columnHeader1;
		private System.Windows.Forms.ColumnHeader columnHeader2;
		private System.Windows.Forms.ColumnHeader columnHeader3;
		private System.Windows.Forms.ColumnHeader columnHeader4;
		private System.Windows.Forms.ColumnHeader columnHeader5;
		private System.Windows.Forms.ColumnHeader columnHeader6;
		/// <summary>
		/// This list has only four columns: Value, index, Name and Unit. Its rows are built once by
		/// ReadMeasuredValues, and after that only their Text is rewritten.
		/// </summary>
		private System.Windows.Forms.ListView measValuesListView;
		private System.Windows.Forms.ColumnHeader columnHeader7;
		private System.Windows.Forms.ColumnHeader columnHeader8;
		private System.Windows.Forms.ColumnHeader columnHeader9;
		/// <summary>
		/// The timer ticks into UpdateMeasuredValues every 1000 ms. It is enabled only while the
		/// "Measured Values" tab is selected, and it is disabled after any read failure.
		/// </summary>
		private System.Windows.Forms.Timer readValuesTimer;
		private System.Windows.Forms.Label paramStatusLabel;
		private System.Windows.Forms.Label devPropStatusLabel;
        private System.ComponentModel.IContainer components;
		/// <summary>
		/// The write button is enabled only while this box holds some text. Whether the text is a
		/// number is checked only when the button is clicked.
		/// </summary>
		private AuxControls.ScalingTextBox passCodeTextBox;
		private Button writeDefaultsButton;
		private ColumnHeader indexColumnHeader;
		private ColumnHeader columnHeader10;
		private ColumnHeader columnHeader11;
		/// <summary>
		/// The list view handlers use e.Item directly as an index into these settings objects, so
		/// rows must stay in the same order as the entries.
		/// </summary>
		private DeviceClasses.GalsafenLinkDeviceSettings devSettingsParam;
		private DeviceClasses.GalsafenLinkDeviceSettings devSettingsDevProp;
        private DeviceClasses.GalsafenLinkDeviceSettings devSettingsMeasVal;
        private ToolTip toolTip1;
		private Button saveToFileButton;
		private Button loadFromFileButton;

        #endregion

        /// <summary>
        /// Set up the form and get the parameter and property IDs and names from the device
        /// </summary>
        /// <param name="Device">Spectrometer object, must implement IGalsafenLinkProtocol</param>
        public GalsafenLinkDeviceSettingsForm(Device Device) {

			// InitializeComponent must run first, because the lines below rescale the controls it
			// creates.
			InitializeComponent();

			// This clears the designer text "Idle" so the labels start out empty.
			this.paramStatusLabel.Text = "";
			this.devPropStatusLabel.Text = "";
			// Designer widths are in logical 96-dpi units, and this converts them to pixels at the
			// current DPI. For example, a width of 96 becomes 144 at 144 dpi.
			foreach (ColumnHeader ch in this.paramListView.Columns)
				ch.Width = this.LogicalToDeviceUnits(ch.Width);
			foreach (ColumnHeader ch in this.devPropListView.Columns)
				ch.Width = this.LogicalToDeviceUnits(ch.Width);
			foreach (ColumnHeader ch in this.measValuesListView.Columns)
				ch.Width = this.LogicalToDeviceUnits(ch.Width);
			this.passCodeTextBox.SetHeight_LogicalUnits(21);
			// These positions repeat the designer values (190,391 and so on), now scaled to device
			// units, so the bottom row stays aligned with the scaled buttons.
			this.passCodeTextBox.Location = new Point(this.LogicalToDeviceUnits(190), this.LogicalToDeviceUnits(391));
			this.paramStatusLabel.Location = new Point(this.LogicalToDeviceUnits(120), this.LogicalToDeviceUnits(395));
			this.devPropStatusLabel.Location = new Point(this.LogicalToDeviceUnits(282), this.LogicalToDeviceUnits(395));

			// All three setting sets share one device cast to IGalsafenLinkProtocol. Each set reads
			// only its own kind of entry.
			this.devSettingsParam = new DeviceClasses.GalsafenLinkDeviceSettings(
				Device as DeviceClasses.IGalsafenLinkProtocol,
				DeviceClasses.DeviceSettingsType.Parameters);
			this.devSettingsDevProp = new DeviceClasses.GalsafenLinkDeviceSettings(
				Device as DeviceClasses.IGalsafenLinkProtocol,
				DeviceClasses.DeviceSettingsType.DeviceProperties);
			this.devSettingsMeasVal = new DeviceClasses.GalsafenLinkDeviceSettings(
				Device as DeviceClasses.IGalsafenLinkProtocol,
				DeviceClasses.DeviceSettingsType.MeasuredValues);

			// Columns 4, 5 and 6 are Minimum, Maximum and Default. Setting their width to zero
			// hides them, and the Value, index, Name and Unit columns stay visible.
			if (!devSettingsDevProp.CanReadMinMaxDef) {
				this.devPropListView.Columns[4].Width = 0;
				this.devPropListView.Columns[5].Width = 0;
				this.devPropListView.Columns[6].Width = 0;
			}

		}

		/// <summary>
		/// The event is raised after parameters are written, after defaults are written, and after
		/// the device is reset following a property write.
		/// </summary>
		public event EventHandler SpectrometerChanged;

        #region Class events handlers ------------------------------------------

        /// Read parameters and device properties whenever the form is shown
        private void DeviceSettingsForm_Shown(object sender, System.EventArgs e) {
			// The reads run on the UI thread, so the wait cursor is shown for their whole
			// duration.
			Cursor.Current = Cursors.WaitCursor;
			this.ReadParameters();
			// Update repaints the form now, so the parameter list appears before the device
			// properties and measured values are read.
			this.Update();
			this.ReadDeviceProperties();
			// This also performs the first value refresh. The timer is not started here; only
			// selecting the third tab starts it.
			this.ReadMeasuredValues();
			Cursor.Current = Cursors.Default;
		}

        #region Event handlers for "Parameters" tab page

        /// Read values, properties etc. from all device parameters and display them
        private void ReadParameters() {
			this.paramStatusLabel.Text = "Reading parameters from device ... ";
			// The read blocks the UI thread, so the label is repainted now; otherwise its text
			// would never appear.
			this.paramStatusLabel.Update();
			try {
				// read parameters and properties
				devSettingsParam.Read();
				// display parameters
				this.paramListView.Items.Clear();
				// Item idx is created with the value as its Text, and then its subitems are added
				// in column order. This keeps the row index equal to the settings index.
				for (int idx = 0; idx < devSettingsParam.Length; ++idx) {
					this.paramListView.Items.Add(devSettingsParam[idx].Value);
					this.paramListView.Items[idx].SubItems.Add(idx.ToString());
					this.paramListView.Items[idx].SubItems.Add(devSettingsParam[idx].Name);
					this.paramListView.Items[idx].SubItems.Add(devSettingsParam[idx].Unit);
					this.paramListView.Items[idx].SubItems.Add(devSettingsParam[idx].Minimum);
					this.paramListView.Items[idx].SubItems.Add(devSettingsParam[idx].Maximum);
					this.paramListView.Items[idx].SubItems.Add(devSettingsParam[idx].Default);
				}
			} catch (Exception ex) {
				MessageBox.Show(ex.Message, "Cannot read parameters", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			// The label is cleared whether the read succeeded or failed.
			this.paramStatusLabel.Text = "";
		}

        /// Write the parameters that have actually changed to the device
        private void WriteParameters(object sender, System.EventArgs e) {
			this.paramStatusLabel.Text = "Writing parameters to device ... ";
			this.paramStatusLabel.Update();
            System.Threading.Thread.Sleep(200);
            try {
				// A false return is reported as meaning that no value had been changed, so nothing
				// was written.
				if (devSettingsParam.Write()) {
                    SpectrometerChanged?.Invoke(this, EventArgs.Empty);
                } else {
                    MessageBox.Show("Nothing was written to the device, because you did not change any value.", "Write device properties", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
			} catch (Exception ex) {
				MessageBox.Show(ex.Message, "Cannot write parameters", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			// The parameters are read back after every attempt, including a failed one, so the
			// list shows what the device now holds.
			this.ReadParameters();
			this.paramStatusLabel.Text = "Done.";
		}

		#endregion

		#region Event handlers for "Device Properties" tab page

		/// Read values and properties from all device properties and display them
		private void ReadDeviceProperties() {
			this.devPropStatusLabel.Text = "Reading device properties from device ... ";
			this.devPropStatusLabel.Update();
			try {
				// read Galsafen device properties ----------------------------------
				devSettingsDevProp.Read();
				// display device properties in the list view ------------------
				this.devPropListView.Items.Clear();
				for (int idx = 0; idx < devSettingsDevProp.Length; ++idx) {
					this.devPropListView.Items.Add(devSettingsDevProp[idx].Value);
					this.devPropListView.Items[idx].ToolTipText = GalsafenLinkDeviceSettings.Explain(
						devSettingsDevProp[idx].Name,
						devSettingsDevProp[idx].ValueAsFourBytes
						);
					this.devPropListView.Items[idx].SubItems.Add(idx.ToString());
					this.devPropListView.Items[idx].SubItems.Add(devSettingsDevProp[idx].Name);
					this.devPropListView.Items[idx].SubItems.Add(devSettingsDevProp[idx].Unit);
					this.devPropListView.Items[idx].SubItems.Add(devSettingsDevProp[idx].Minimum);
					this.devPropListView.Items[idx].SubItems.Add(devSettingsDevProp[idx].Maximum);
					this.devPropListView.Items[idx].SubItems.Add(devSettingsDevProp[idx].Default);
				}
			} catch (Exception ex) {
				MessageBox.Show(ex.Message, "Cannot read device properties", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			this.devPropStatusLabel.Text = "";
		}

		private void WriteDeviceProperties(object sender, EventArgs e) {
			uint pc;
			// Text that is not a number, is negative, or is above 4294967295 is rejected before
			// the device is touched. For example, "123" passes and "-1" does not.
			if (!uint.TryParse(this.passCodeTextBox.Text, out pc)) {
				MessageBox.Show("The passcode you entered is not a number.", "Cannot write device properties", MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}
			Cursor.Current = Cursors.WaitCursor;
			this.devPropStatusLabel.Text = "Writing device properties ... ";
			this.devPropStatusLabel.Update();
            System.Threading.Thread.Sleep(200);
            bool rc = false;
			try {
                if (this.devSettingsDevProp != null)
                    devSettingsDevProp.Passcode = pc;
                // Write uses the passcode set just above. If it throws, the method returns at
                // once, and no reset or success message follows.
                rc = devSettingsDevProp.Write();
			} catch (Exception ex) {
				MessageBox.Show(ex.Message, "Cannot write device properties", MessageBoxButtons.OK, MessageBoxIcon.Error);
				rc = false;
				this.devPropStatusLabel.Text = "";
				Cursor.Current = Cursors.Default;
				return;
			}
			if (rc) {
				// reset device ------------------------------------------------
				if (this.devSettingsDevProp != null) {
					try {
						this.devPropStatusLabel.Text = "Resetting device ... ";
						this.devPropStatusLabel.Update();
						// Polling stops before the reset, so no timer tick reads from the device
						// while it restarts.
						readValuesTimer.Enabled = false;
						devSettingsDevProp.DeviceReset();
                        SpectrometerChanged?.Invoke(this, EventArgs.Empty);
                        MessageBox.Show("Device properties written successfully." + Environment.NewLine + Environment.NewLine +
							"Please re-open the device connection.", "Write device properties", MessageBoxButtons.OK, MessageBoxIcon.Information);
						// The form closes because the user is told to re-open the device
						// connection after the reset.
						this.Close();
					} catch (Exception ex) {
						// If the reset fails, the form stays open, and the values that were
						// written are kept.
						MessageBox.Show("Device properties were written successfully, but device reset failed:" + Environment.NewLine + ex.Message,
							"Cannot reset device", MessageBoxButtons.OK, MessageBoxIcon.Error);
					}
				}
			} else {
                MessageBox.Show("Nothing was written to the device, because you did not change any value.", "Write device properties", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            Cursor.Current = Cursors.Default;
		}

        /// <summary>
        /// This builds the rows for measured values once. UpdateMeasuredValues later rewrites only
        /// their Text, by index.
        /// </summary>
        private void ReadMeasuredValues() {
			try {
				// read Galsafen measured values ------------------------------------
				devSettingsMeasVal.Read();
				// display values in the list view -----------------------------
				this.measValuesListView.Items.Clear();
				for (int idx = 0; idx < devSettingsMeasVal.Length; ++idx) {
					this.measValuesListView.Items.Add(devSettingsMeasVal[idx].Value);
					this.measValuesListView.Items[idx].SubItems.Add(idx.ToString());
					this.measValuesListView.Items[idx].SubItems.Add(devSettingsMeasVal[idx].Name);
					this.measValuesListView.Items[idx].SubItems.Add(devSettingsMeasVal[idx].Unit);
				}
				this.UpdateMeasuredValues(this, EventArgs.Empty);
			} catch (Exception ex) {
				// Polling is turned off after a failure, so the error does not come back on every
				// tick.
				this.readValuesTimer.Enabled = false;
				MessageBox.Show(ex.Message, "Cannot read measured values", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		/// Read all measurement values from device and display them in the list view
		private void UpdateMeasuredValues(object sender, EventArgs e) {
			// This refreshes only the values. It depends on ReadMeasuredValues having created one
			// list item per entry, in the same order. If that read failed, or the device fails now,
			// the timer is turned off at the first failing tick, so the error is not repeated every
			// second; opening the tab again starts it again.
			try {
				devSettingsMeasVal.UpdateValues();
				for (int idx = 0; idx < devSettingsMeasVal.Length; ++idx)
					this.measValuesListView.Items[idx].Text = devSettingsMeasVal[idx].Value;
			} catch (Exception ex) {
				this.readValuesTimer.Enabled = false;
				MessageBox.Show(ex.Message, "Cannot read measured values", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		/// enable writing device properties only if the passcode text box contains anything
		private void passCodeTextBox_TextChanged(object sender, EventArgs e) {
			// Any text enables the button, even spaces. The numeric check happens in
			// WriteDeviceProperties.
			this.writeDevPropButton.Enabled = (this.passCodeTextBox.Text != "");
		}

		/// signal measured values to be read and displayed whenever that page is being opened
		private void tabControl1_SelectedIndexChanged(object sender, EventArgs e) {
			// Index 2 is the "Measured Values" tab. Leaving that tab stops polling.
			this.readValuesTimer.Enabled = (tabControl1.SelectedIndex == 2);
		}

        #endregion

        #region Event handlers for device parameter and property editing

        private void writeDefaultsButton_Click(object sender, EventArgs e) {
            Cursor.Current = Cursors.WaitCursor;
            try {
                this.paramStatusLabel.Text = "Setting default parameters in device ... ";
                // Update repaints the status label before WriteDefaults blocks the UI thread.
                this.Update();
				this.devSettingsParam.WriteDefaults();
                this.paramStatusLabel.Text = "Reading parameters from device ... ";
                this.Update();
                // ReadParameters catches its own errors and clears the status label, so "Done." is
                // set afterwards. The catch below receives failures from WriteDefaults.
                this.ReadParameters();
                SpectrometerChanged?.Invoke(this, EventArgs.Empty);
                this.paramStatusLabel.Text = "Done.";
			} catch (Exception ex) {
				this.paramStatusLabel.Text = "Error: " + ex.Message;
				MessageBox.Show(ex.Message, "Cannot set default parameters", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			Cursor.Current = Cursors.Default;
		}

        /// called when the button "Save to File" is clicked
        private void saveToFileButton_Click(object sender, EventArgs e) {
			// The using block disposes the dialog, whether or not the user confirms it.
			using (SaveFileDialog saveFileDialog1 = new SaveFileDialog()) {
				saveFileDialog1.Title = "Save device properties to file";
				saveFileDialog1.Filter = "JSON files (*.json)|*.json|All files|*.*";
				saveFileDialog1.DefaultExt = "json";
				// Set initial directory to the device properties file directory
				string devPropFile = Properties.Settings.Default.RecentDevicePropertyFile;
				// An empty setting gives an empty directory, which Directory.Exists rejects. For
				// example, "props\dev.json" gives the directory "props", and "dev.json" is used as
				// the suggested name.
				string devPropDir = devPropFile == "" ? "" : System.IO.Path.GetDirectoryName(devPropFile);
				if (System.IO.Directory.Exists(devPropDir)) {
					saveFileDialog1.InitialDirectory = devPropDir;
					saveFileDialog1.FileName =
						System.IO.Path.GetFileName(devPropFile);
				}
				var rc = saveFileDialog1.ShowDialog();
				if (rc == DialogResult.OK) {
					// read all properties and create a dictionary
					Cursor.Current = Cursors.WaitCursor;
					try {
						// Entries are keyed by their Name. Dictionary.Add throws if two entries
						// share a name, and the catch below reports that.
						var prop = new Dictionary<string, object>(devSettingsDevProp.Length);
						for (int i = 0; i < this.devSettingsDevProp.Length; ++i) {
							var value = this.devSettingsDevProp[i].GetValueAsObject();
							prop.Add(this.devSettingsDevProp[i].Name, value);
						}
						// The file holds one object, "DeviceProperties", which maps each name to
						// its value, written with indentation.
						string jsonString = JsonSerializer.Serialize(
							new DeviceSettingsJsonClass() { DeviceProperties = prop },
							new JsonSerializerOptions() { WriteIndented = true }
							);
						File.WriteAllText(saveFileDialog1.FileName, jsonString);
						// The path is remembered only after the file was written without an
						// exception.
						Properties.Settings.Default.RecentDevicePropertyFile = saveFileDialog1.FileName;
					} catch (Exception ex) {
						MessageBox.Show(ex.Message, "Cannot save device properties to file", MessageBoxButtons.OK, MessageBoxIcon.Error);
					}
					Cursor.Current = Cursors.Default;
				}
			}
		}

        /// called when the button "Load from File" is clicked
        private void loadFromFileButton_Click(object sender, EventArgs e) {
			using (OpenFileDialog openFileDialog1 = new OpenFileDialog()) {
				openFileDialog1.Title = "Load device properties from file";
				openFileDialog1.Filter = "JSON files (*.json)|*.json|All files|*.*";
				openFileDialog1.DefaultExt = "json";
				// Set initial directory to the device properties file directory
				string devPropFile = Properties.Settings.Default.RecentDevicePropertyFile;
				string devPropDir = devPropFile == "" ? "" : System.IO.Path.GetDirectoryName(devPropFile);
				if (System.IO.Directory.Exists(devPropDir))
					openFileDialog1.InitialDirectory = devPropDir;
				// The file name is pre-filled only if the remembered file still exists. The
				// directory is checked separately.
				if (System.IO.File.Exists(devPropFile))
					openFileDialog1.FileName =
						System.IO.Path.GetFileName(devPropFile);
				var rc = openFileDialog1.ShowDialog();
				if (rc == DialogResult.OK) {
					// read from JSON file and set device property values to spectrometer, but don't save to device
					Cursor.Current = Cursors.WaitCursor;
					try {
						string jsonString = File.ReadAllText(openFileDialog1.FileName);
						// Because the dictionary's values are typed as object, System.Text.Json
						// returns each value as a JsonElement. Its ToString gives the raw number
						// text, or the string's content.
						var des = JsonSerializer.Deserialize<DeviceSettingsJsonClass>(jsonString);
						var prop = des.DeviceProperties;
						// Each file entry is matched by name with a linear search. Names that
						// match no device property are skipped without a message.
						foreach (var kv in prop) {
							var name = kv.Key;
							var value = kv.Value;
							// find the index of the device parameter
							for (int i = 0; i < this.devSettingsDevProp.Length; ++i) {
								if (name != this.devSettingsDevProp[i].Name)
									continue;
                                // ignore read-only and serial number! We don't copy these
                                if (this.devSettingsDevProp[i].IsReadOnly || name == "SerialNumber")
									break;
								// A Hex value is read as a decimal unsigned number and shown as
								// eight hex digits. For example, 255 becomes "000000FF".
								if (this.devSettingsDevProp[i].Type == (int)SettingsDataType.Hex)
									this.devPropListView.Items[i].Text = uint.Parse(value.ToString()).ToString("X8");
                                else 
									this.devPropListView.Items[i].Text = value.ToString();
								// The value goes through the same SetValue as a manual edit. It
								// stays in memory until 'Write to Device' is clicked. A value that
								// SetValue rejects stops the loading, and the list shows the value kept.
								if (!this.devSettingsDevProp[i].SetValue(this.devPropListView.Items[i].Text)) {
									this.devPropListView.Items[i].Text = this.devSettingsDevProp[i].Value;
									// Entries applied before the rejected one stay set in memory,
									// and the path is not remembered.
									throw new Exception("The value " + value + " of " + name + " is not valid.");
								}
								break;
							}
						}
						// The path is kept only when every entry in the file has been applied.
						Properties.Settings.Default.RecentDevicePropertyFile = openFileDialog1.FileName;
                        MessageBox.Show("Device properties loaded from file successfully." + Environment.NewLine + Environment.NewLine +
                            "To save the changes to the device, click on 'Write to Device'.", "Device properties loaded from from file", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    } catch (Exception ex) {
						MessageBox.Show(ex.Message, "Cannot load device properties from file", MessageBoxButtons.OK, MessageBoxIcon.Error);
					}
					Cursor.Current = Cursors.Default;
				}
			}
		}

        /// only allow editing device properties that are not read-only
        private void devPropListView_BeforeLabelEdit(object sender, LabelEditEventArgs e) {
            // Cancelling here stops the user from editing the text. The check uses e.Item as the
            // settings index, because the rows mirror the entries.
            if (this.devSettingsDevProp[e.Item].IsReadOnly) {
                MessageBox.Show("This property is read-only.", "Cannot edit device property", MessageBoxButtons.OK, MessageBoxIcon.Error);
                e.CancelEdit = true;
            }
        }

        private void paramListView_AfterLabelEdit(object sender, LabelEditEventArgs e) {
			// Label is null when the user cancels the edit. Cancelling then keeps the current
			// text.
			if (e.Label == null) {
				e.CancelEdit = true;
				return;
			}
			// When SetValue rejects the text, CancelEdit restores the previous value in the list.
			bool rc = this.devSettingsParam[e.Item].SetValue(e.Label);
			if (!rc) {
				e.CancelEdit = true;
				return;
			}
		}

        private void devPropListView_AfterLabelEdit(object sender, LabelEditEventArgs e) {
            if (e.Label == null) {
				e.CancelEdit = true;
			} else {
	            // A value accepted here is only held in memory until "Write To Device" is clicked.
	            bool rc = this.devSettingsDevProp[e.Item].SetValue(e.Label);
	            if (!rc) {
	                e.CancelEdit = true;
	            }
			}
            // The tooltip is rebuilt after every edit attempt, so its explanation matches the
            // value now stored.
            this.devPropListView.Items[e.Item].ToolTipText = GalsafenLinkDeviceSettings.Explain(
				devSettingsDevProp[e.Item].Name,
				devSettingsDevProp[e.Item].ValueAsFourBytes
				);
        }

		#endregion

		#endregion

		#region Windows Form Designer generated code --------------------------

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing) {
			// components owns the timer and the tooltip, so disposing it releases both.
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

        /// <summary>
        /// This builds the three tabs with coordinates in 96-dpi logical units. The constructor
        /// later rescales the column widths and the bottom-row positions.
        /// </summary>
        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.writeDefaultsButton = new System.Windows.Forms.Button();
            this.paramStatusLabel = new System.Windows.Forms.Label();
            this.writeParamButton = new System.Windows.Forms.Button();
            this.paramListView = new System.Windows.Forms.ListView();
            this.valueColumnHeader = new System.Windows.Forms.ColumnHeader();
            this.indexColumnHeader = new System.Windows.Forms.ColumnHeader();
            this.nameColumnHeader = new System.Windows.Forms.ColumnHeader();
            this.unitColumnHeader = new System.Windows.Forms.ColumnHeader();
            this.minColumnHeader = new System.Windows.Forms.ColumnHeader();
            this.maxColumnHeader = new System.Windows.Forms.ColumnHeader();
            this.defaultColumnHeader = new System.Windows.Forms.ColumnHeader();
            this.tabPage2 = new System.Windows.Forms.TabPage();
            this.saveToFileButton = new System.Windows.Forms.Button();
            this.loadFromFileButton = new System.Windows.Forms.Button();
            this.devPropStatusLabel = new System.Windows.Forms.Label();
            this.passCodeTextBox = new AuxControls.ScalingTextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.writeDevPropButton = new System.Windows.Forms.Button();
            this.devPropListView = new System.Windows.Forms.ListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader10 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader4 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader5 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader6 = new System.Windows.Forms.ColumnHeader();
            this.tabPage3 = new System.Windows.Forms.TabPage();
            this.measValuesListView = new System.Windows.Forms.ListView();
            this.columnHeader7 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader11 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader8 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader9 = new System.Windows.Forms.ColumnHeader();
            this.readValuesTimer = new System.Windows.Forms.Timer(this.components);
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.tabControl1.SuspendLayout();
            this.tabPage1.SuspendLayout();
            this.tabPage2.SuspendLayout();
            this.tabPage3.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.tabPage1);
            this.tabControl1.Controls.Add(this.tabPage2);
            this.tabControl1.Controls.Add(this.tabPage3);
            this.tabControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControl1.Location = new System.Drawing.Point(0, 0);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(692, 450);
            this.tabControl1.TabIndex = 0;
            this.tabControl1.SelectedIndexChanged += new System.EventHandler(this.tabControl1_SelectedIndexChanged);
            // 
            // tabPage1
            // 
            this.tabPage1.Controls.Add(this.writeDefaultsButton);
            this.tabPage1.Controls.Add(this.paramStatusLabel);
            this.tabPage1.Controls.Add(this.writeParamButton);
            this.tabPage1.Controls.Add(this.paramListView);
            this.tabPage1.Location = new System.Drawing.Point(4, 24);
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage1.Size = new System.Drawing.Size(684, 422);
            this.tabPage1.TabIndex = 0;
            this.tabPage1.Text = "Parameters";
            this.tabPage1.UseVisualStyleBackColor = true;
            // 
            // writeDefaultsButton
            // 
            this.writeDefaultsButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.writeDefaultsButton.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.writeDefaultsButton.Location = new System.Drawing.Point(572, 391);
            this.writeDefaultsButton.Name = "writeDefaultsButton";
            this.writeDefaultsButton.Size = new System.Drawing.Size(104, 23);
            this.writeDefaultsButton.TabIndex = 8;
            this.writeDefaultsButton.Text = "Write Defaults";
            this.writeDefaultsButton.UseVisualStyleBackColor = true;
            this.writeDefaultsButton.Click += new System.EventHandler(this.writeDefaultsButton_Click);
            // 
            // paramStatusLabel
            // 
            this.paramStatusLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.paramStatusLabel.AutoSize = true;
            this.paramStatusLabel.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.paramStatusLabel.Location = new System.Drawing.Point(120, 395);
            this.paramStatusLabel.Name = "paramStatusLabel";
            this.paramStatusLabel.Size = new System.Drawing.Size(26, 15);
            this.paramStatusLabel.TabIndex = 7;
            this.paramStatusLabel.Text = "Idle";
            // 
            // writeParamButton
            // 
            this.writeParamButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.writeParamButton.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.writeParamButton.Location = new System.Drawing.Point(8, 391);
            this.writeParamButton.Name = "writeParamButton";
            this.writeParamButton.Size = new System.Drawing.Size(104, 23);
            this.writeParamButton.TabIndex = 1;
            this.writeParamButton.Text = "Write To Device";
            this.writeParamButton.UseVisualStyleBackColor = true;
            this.writeParamButton.Click += new System.EventHandler(this.WriteParameters);
            // 
            // paramListView
            // 
            this.paramListView.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.paramListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.valueColumnHeader,
            this.indexColumnHeader,
            this.nameColumnHeader,
            this.unitColumnHeader,
            this.minColumnHeader,
            this.maxColumnHeader,
            this.defaultColumnHeader});
            this.paramListView.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.paramListView.GridLines = true;
            this.paramListView.LabelEdit = true;
            this.paramListView.Location = new System.Drawing.Point(6, 6);
            this.paramListView.MultiSelect = false;
            this.paramListView.Name = "paramListView";
            this.paramListView.Size = new System.Drawing.Size(672, 379);
            this.paramListView.TabIndex = 0;
            this.paramListView.UseCompatibleStateImageBehavior = false;
            this.paramListView.View = System.Windows.Forms.View.Details;
            this.paramListView.AfterLabelEdit += new System.Windows.Forms.LabelEditEventHandler(this.paramListView_AfterLabelEdit);
            // 
            // valueColumnHeader
            // 
            this.valueColumnHeader.DisplayIndex = 2;
            this.valueColumnHeader.Text = "Value";
            this.valueColumnHeader.Width = 96;
            // 
            // indexColumnHeader
            // 
            this.indexColumnHeader.DisplayIndex = 0;
            this.indexColumnHeader.Text = "";
            this.indexColumnHeader.Width = 26;
            // 
            // nameColumnHeader
            // 
            this.nameColumnHeader.DisplayIndex = 1;
            this.nameColumnHeader.Text = "Name";
            this.nameColumnHeader.Width = 150;
            // 
            // unitColumnHeader
            // 
            this.unitColumnHeader.Text = "Unit";
            this.unitColumnHeader.Width = 80;
            // 
            // minColumnHeader
            // 
            this.minColumnHeader.Text = "Minimum";
            this.minColumnHeader.Width = 96;
            // 
            // maxColumnHeader
            // 
            this.maxColumnHeader.Text = "Maximum";
            this.maxColumnHeader.Width = 96;
            // 
            // defaultColumnHeader
            // 
            this.defaultColumnHeader.Text = "Default";
            this.defaultColumnHeader.Width = 96;
            // 
            // tabPage2
            // 
            this.tabPage2.Controls.Add(this.saveToFileButton);
            this.tabPage2.Controls.Add(this.loadFromFileButton);
            this.tabPage2.Controls.Add(this.devPropStatusLabel);
            this.tabPage2.Controls.Add(this.passCodeTextBox);
            this.tabPage2.Controls.Add(this.label1);
            this.tabPage2.Controls.Add(this.writeDevPropButton);
            this.tabPage2.Controls.Add(this.devPropListView);
            this.tabPage2.Location = new System.Drawing.Point(4, 24);
            this.tabPage2.Name = "tabPage2";
            this.tabPage2.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage2.Size = new System.Drawing.Size(684, 422);
            this.tabPage2.TabIndex = 1;
            this.tabPage2.Text = "Device Properties";
            this.tabPage2.UseVisualStyleBackColor = true;
            // 
            // saveToFileButton
            // 
            this.saveToFileButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.saveToFileButton.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.saveToFileButton.Location = new System.Drawing.Point(462, 391);
            this.saveToFileButton.Name = "saveToFileButton";
            this.saveToFileButton.Size = new System.Drawing.Size(104, 23);
            this.saveToFileButton.TabIndex = 8;
            this.saveToFileButton.Text = "Save To File";
            this.saveToFileButton.UseVisualStyleBackColor = true;
            this.saveToFileButton.Click += new System.EventHandler(this.saveToFileButton_Click);
            // 
            // loadFromFileButton
            // 
            this.loadFromFileButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.loadFromFileButton.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.loadFromFileButton.Location = new System.Drawing.Point(572, 391);
            this.loadFromFileButton.Name = "loadFromFileButton";
            this.loadFromFileButton.Size = new System.Drawing.Size(104, 23);
            this.loadFromFileButton.TabIndex = 7;
            this.loadFromFileButton.Text = "Load From File";
            this.loadFromFileButton.UseVisualStyleBackColor = true;
            this.loadFromFileButton.Click += new System.EventHandler(this.loadFromFileButton_Click);
            // 
            // devPropStatusLabel
            // 
            this.devPropStatusLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.devPropStatusLabel.AutoSize = true;
            this.devPropStatusLabel.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.devPropStatusLabel.Location = new System.Drawing.Point(282, 395);
            this.devPropStatusLabel.Name = "devPropStatusLabel";
            this.devPropStatusLabel.Size = new System.Drawing.Size(26, 15);
            this.devPropStatusLabel.TabIndex = 6;
            this.devPropStatusLabel.Text = "Idle";
            // 
            // passCodeTextBox
            // 
            this.passCodeTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.passCodeTextBox.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.passCodeTextBox.Location = new System.Drawing.Point(190, 391);
            this.passCodeTextBox.Name = "passCodeTextBox";
            this.passCodeTextBox.Size = new System.Drawing.Size(76, 23);
            this.passCodeTextBox.TabIndex = 5;
            this.passCodeTextBox.TextChanged += new System.EventHandler(this.passCodeTextBox_TextChanged);
            // 
            // label1
            // 
            this.label1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.Location = new System.Drawing.Point(129, 394);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(59, 15);
            this.label1.TabIndex = 4;
            this.label1.Text = "Passcode:";
            // 
            // writeDevPropButton
            // 
            this.writeDevPropButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.writeDevPropButton.Enabled = false;
            this.writeDevPropButton.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.writeDevPropButton.Location = new System.Drawing.Point(8, 391);
            this.writeDevPropButton.Name = "writeDevPropButton";
            this.writeDevPropButton.Size = new System.Drawing.Size(104, 23);
            this.writeDevPropButton.TabIndex = 3;
            this.writeDevPropButton.Text = "Write To Device";
            this.writeDevPropButton.UseVisualStyleBackColor = true;
            this.writeDevPropButton.Click += new System.EventHandler(this.WriteDeviceProperties);
            // 
            // devPropListView
            // 
            this.devPropListView.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.devPropListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1,
            this.columnHeader10,
            this.columnHeader2,
            this.columnHeader3,
            this.columnHeader4,
            this.columnHeader5,
            this.columnHeader6});
            this.devPropListView.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.devPropListView.GridLines = true;
            this.devPropListView.LabelEdit = true;
            this.devPropListView.Location = new System.Drawing.Point(6, 6);
            this.devPropListView.MultiSelect = false;
            this.devPropListView.Name = "devPropListView";
            this.devPropListView.ShowItemToolTips = true;
            this.devPropListView.Size = new System.Drawing.Size(672, 379);
            this.devPropListView.TabIndex = 2;
            this.devPropListView.UseCompatibleStateImageBehavior = false;
            this.devPropListView.View = System.Windows.Forms.View.Details;
            this.devPropListView.AfterLabelEdit += new System.Windows.Forms.LabelEditEventHandler(this.devPropListView_AfterLabelEdit);
            this.devPropListView.BeforeLabelEdit += new System.Windows.Forms.LabelEditEventHandler(this.devPropListView_BeforeLabelEdit);
            // 
            // columnHeader1
            // 
            this.columnHeader1.DisplayIndex = 2;
            this.columnHeader1.Text = "Value";
            this.columnHeader1.Width = 96;
            // 
            // columnHeader10
            // 
            this.columnHeader10.DisplayIndex = 0;
            this.columnHeader10.Text = "";
            this.columnHeader10.Width = 26;
            // 
            // columnHeader2
            // 
            this.columnHeader2.DisplayIndex = 1;
            this.columnHeader2.Text = "Name";
            this.columnHeader2.Width = 150;
            // 
            // columnHeader3
            // 
            this.columnHeader3.Text = "Unit";
            this.columnHeader3.Width = 80;
            // 
            // columnHeader4
            // 
            this.columnHeader4.Text = "Minimum";
            this.columnHeader4.Width = 96;
            // 
            // columnHeader5
            // 
            this.columnHeader5.Text = "Maximum";
            this.columnHeader5.Width = 96;
            // 
            // columnHeader6
            // 
            this.columnHeader6.Text = "Default";
            this.columnHeader6.Width = 96;
            // 
            // tabPage3
            // 
            this.tabPage3.Controls.Add(this.measValuesListView);
            this.tabPage3.Location = new System.Drawing.Point(4, 24);
            this.tabPage3.Name = "tabPage3";
            this.tabPage3.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage3.Size = new System.Drawing.Size(684, 422);
            this.tabPage3.TabIndex = 2;
            this.tabPage3.Text = "Measured Values";
            this.tabPage3.UseVisualStyleBackColor = true;
            // 
            // measValuesListView
            // 
            this.measValuesListView.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.measValuesListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader7,
            this.columnHeader11,
            this.columnHeader8,
            this.columnHeader9});
            this.measValuesListView.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.measValuesListView.GridLines = true;
            this.measValuesListView.LabelEdit = true;
            this.measValuesListView.Location = new System.Drawing.Point(6, 6);
            this.measValuesListView.MultiSelect = false;
            this.measValuesListView.Name = "measValuesListView";
            this.measValuesListView.Size = new System.Drawing.Size(672, 407);
            this.measValuesListView.TabIndex = 2;
            this.measValuesListView.UseCompatibleStateImageBehavior = false;
            this.measValuesListView.View = System.Windows.Forms.View.Details;
            // 
            // columnHeader7
            // 
            this.columnHeader7.DisplayIndex = 2;
            this.columnHeader7.Text = "Value";
            this.columnHeader7.Width = 96;
            // 
            // columnHeader11
            // 
            this.columnHeader11.DisplayIndex = 0;
            this.columnHeader11.Text = "";
            this.columnHeader11.Width = 26;
            // 
            // columnHeader8
            // 
            this.columnHeader8.DisplayIndex = 1;
            this.columnHeader8.Text = "Name";
            this.columnHeader8.Width = 150;
            // 
            // columnHeader9
            // 
            this.columnHeader9.Text = "Unit";
            this.columnHeader9.Width = 80;
            // 
            // readValuesTimer
            // 
            this.readValuesTimer.Interval = 1000;
            this.readValuesTimer.Tick += new System.EventHandler(this.UpdateMeasuredValues);
            // 
            // GalsafenLinkDeviceSettingsForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(692, 450);
            this.Controls.Add(this.tabControl1);
            this.Name = "GalsafenLinkDeviceSettingsForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Text = "All Device Settings";
            this.Shown += new System.EventHandler(this.DeviceSettingsForm_Shown);
            this.tabControl1.ResumeLayout(false);
            this.tabPage1.ResumeLayout(false);
            this.tabPage1.PerformLayout();
            this.tabPage2.ResumeLayout(false);
            this.tabPage2.PerformLayout();
            this.tabPage3.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion

        #region Nested types --------------------------------------------------

        /// the device properties in JSON format
        private class DeviceSettingsJsonClass
		{
			/// the device properties
			/// <remarks>
			/// Must only contain types that are supported by JsonSerializer.Serialize.
			/// </remarks>
			public Dictionary<string, object> DeviceProperties { get; set; }
		}

		#endregion
	} // public class GalsafenLinkDeviceSettingsForm : System.Windows.Forms.Form

	#endregion GalsafenLinkDeviceSettingsForm

} // namespace Inspective
