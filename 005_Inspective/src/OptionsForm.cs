/*
 * Builds a settings dialog in code and moves values between its controls and Settings.Default.
 * InitializeComponent stacks the rows from the top with AddRow, which advances nextTop, then
 * places the buttons and sizes the form from the final nextTop. The constructor loads every
 * control from the settings, and StoreSettings writes the same settings back. OK and Apply both
 * call StoreSettings: OK then closes through its DialogResult, Apply keeps the dialog open and
 * runs UpdateCallback, and Cancel closes without writing.
 */
using System;
using System.Windows.Forms;
using AuxControls;
using Inspective.Properties;

namespace Inspective
{
    /// <summary>
    /// Tools > Options: edits the program settings that the user chooses. OK and Apply store
    /// them in Settings.Default; Apply also calls UpdateCallback, so that the main window shows
    /// the change while the dialog is still open. Cancel keeps what was stored before.
    /// </summary>
    public class OptionsForm : Form
    {
        private CheckBox experimentalCheckBox;
        private CheckBox windowsUserNameCheckBox;
        private TextBox userNameTextBox;
        private TextBox referenceLinesTextBox;
        private Button browseButton;
        private FloatBox ramanLaserBox;
        private FloatBox logDecadesBox;
        private CheckBox zipCheckBox;
        private CheckBox onlyShowLastCheckBox;
        private CheckBox autoSaveCheckBox;
        private FloatBox autoSaveMinutesBox;
        private TextBox autoSaveFolderTextBox;
        private Button okButton;
        private Button cancelButton;
        private Button applyButton;
        /// <summary>
        /// The top of the next row in pixels; each AddRow adds 29, so the rows start at 12, 41, 70
        /// and so on.
        /// </summary>
        private int nextTop = 12;

        public OptionsForm()
        {
            InitializeComponent();

            experimentalCheckBox.Checked = Settings.Default.ExperimentalFeatures;
            windowsUserNameCheckBox.Checked = Settings.Default.UseWindowsUserName;
            userNameTextBox.Text = Settings.Default.CustomUserName;
            // Set here as well as in the CheckedChanged handler, because that handler runs only
            // when the assignment above changes the state.
            userNameTextBox.Enabled = !windowsUserNameCheckBox.Checked;
            referenceLinesTextBox.Text = Settings.Default.ReferenceLinesFile;
            // The float boxes hold float values, so the stored numbers pass through float
            // precision here and are written back in that form by StoreSettings.
            ramanLaserBox.Value = (float)Settings.Default.RamanLaserWavelength;
            logDecadesBox.Value = (float)Settings.Default.LogAxisDefaultNumDecades;
            zipCheckBox.Checked = Settings.Default.SaveAsZipFile;
            onlyShowLastCheckBox.Checked = Settings.Default.TakeContOnlyShowLast;
            autoSaveCheckBox.Checked = Settings.Default.TakeContAutoSaveSpectra;
            autoSaveMinutesBox.Value = (float)Settings.Default.TakeContAutoSaveMinutes;
            autoSaveFolderTextBox.Text = Settings.Default.TakeContAutoSaveFolder;
        }

        /// <summary>
        /// Called by Apply after the settings are stored (the main window's UpdateSettings).
        /// </summary>
        public Action UpdateCallback { private get; set; }

        private void StoreSettings()
        {
            Settings.Default.ExperimentalFeatures = experimentalCheckBox.Checked;
            Settings.Default.UseWindowsUserName = windowsUserNameCheckBox.Checked;
            Settings.Default.CustomUserName = userNameTextBox.Text;
            Settings.Default.ReferenceLinesFile = referenceLinesTextBox.Text;
            Settings.Default.RamanLaserWavelength = ramanLaserBox.Value;
            Settings.Default.LogAxisDefaultNumDecades = logDecadesBox.Value;
            Settings.Default.SaveAsZipFile = zipCheckBox.Checked;
            Settings.Default.TakeContOnlyShowLast = onlyShowLastCheckBox.Checked;
            Settings.Default.TakeContAutoSaveSpectra = autoSaveCheckBox.Checked;
            Settings.Default.TakeContAutoSaveMinutes = autoSaveMinutesBox.Value;
            Settings.Default.TakeContAutoSaveFolder = autoSaveFolderTextBox.Text;
        }

        /// <summary>
        /// The Click handler runs before the dialog closes through the button's DialogResult, so
        /// the settings are stored first. Enter reaches this handler too, since okButton is the
        /// AcceptButton.
        /// </summary>
        private void okButton_Click(object sender, EventArgs e)
        {
            StoreSettings();
        }

        private void applyButton_Click(object sender, EventArgs e)
        {
            StoreSettings();
            // The callback is optional; when none is set, Apply only stores the settings.
            UpdateCallback?.Invoke();
        }

        private void browseButton_Click(object sender, EventArgs e)
        {
            using (var dialog = new OpenFileDialog())
            {
                dialog.Filter = "Text files (*.txt)|*.txt|All files (*.*)|*.*";
                // The file dialog opens at the current file, and the text changes only when the
                // user confirms with OK.
                dialog.FileName = referenceLinesTextBox.Text;
                if (dialog.ShowDialog(this) == DialogResult.OK)
                    referenceLinesTextBox.Text = dialog.FileName;
            }
        }

        /// <summary>
        /// Places a control in the next row, with a label in front of it when text is given.
        /// </summary>
        private T AddRow<T>(T control, string text, int width) where T : Control
        {
            // Controls without a label, such as checkboxes, start at the left margin; labelled
            // ones start at 220, right of the label column.
            int left = 12;
            if (text != null)
            {
                var label = new Label { Text = text, AutoSize = true, Location = new System.Drawing.Point(12, nextTop + 3) };
                this.Controls.Add(label);
                left = 220;
            }
            control.Location = new System.Drawing.Point(left, nextTop);
            control.Width = width;
            this.Controls.Add(control);
            nextTop += 29;
            return control;
        }

        /// <summary>
        /// The CheckedChanged lambda refers to userNameTextBox before that box exists; this works
        /// because the lambda runs only later, when the state changes. The browse button takes the
        /// reference-lines row (nextTop - 29) at x 395, just right of the 170 wide box that ends at
        /// 390. After the eleven rows nextTop is 331, so the buttons sit at 339 and the client
        /// height of 374 leaves 12 pixels below them.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            experimentalCheckBox = AddRow(new CheckBox { Text = "Show experimental features" }, null, 400);
            windowsUserNameCheckBox = AddRow(new CheckBox { Text = "Use the login user name as user name in files" }, null, 400);
            windowsUserNameCheckBox.CheckedChanged += (s, e) => userNameTextBox.Enabled = !windowsUserNameCheckBox.Checked;
            userNameTextBox = AddRow(new TextBox(), "Custom user name:", 200);
            referenceLinesTextBox = AddRow(new TextBox(), "Reference lines file:", 170);
            browseButton = new Button { Text = "...", Location = new System.Drawing.Point(395, nextTop - 29), Size = new System.Drawing.Size(25, 23) };
            browseButton.Click += browseButton_Click;
            this.Controls.Add(browseButton);
            ramanLaserBox = AddRow(new FloatBox { Maximum = 10000 }, "Raman laser wavelength [nm]:", 80);
            logDecadesBox = AddRow(new FloatBox { Maximum = 30, Minimum = 1 }, "Log axis: default decades:", 80);
            zipCheckBox = AddRow(new CheckBox { Text = "Save spectrum files compressed (ZIP)" }, null, 400);
            onlyShowLastCheckBox = AddRow(new CheckBox { Text = "Keeping all spectra of a continuous run: show only the newest" }, null, 400);
            autoSaveCheckBox = AddRow(new CheckBox { Text = "Auto-save the spectra of a continuous run" }, null, 400);
            autoSaveMinutesBox = AddRow(new FloatBox { Maximum = 100000, Minimum = 0.1f }, "Auto-save every [minutes]:", 80);
            autoSaveFolderTextBox = AddRow(new TextBox(), "Auto-save folder:", 200);

            okButton = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new System.Drawing.Point(183, nextTop + 8), Size = new System.Drawing.Size(75, 23) };
            okButton.Click += okButton_Click;
            cancelButton = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new System.Drawing.Point(264, nextTop + 8), Size = new System.Drawing.Size(75, 23) };
            applyButton = new Button { Text = "Apply", Location = new System.Drawing.Point(345, nextTop + 8), Size = new System.Drawing.Size(75, 23) };
            applyButton.Click += applyButton_Click;
            this.Controls.Add(okButton);
            this.Controls.Add(cancelButton);
            this.Controls.Add(applyButton);

            this.AcceptButton = okButton;
            this.CancelButton = cancelButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.ClientSize = new System.Drawing.Size(432, nextTop + 43);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "OptionsForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Options";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
