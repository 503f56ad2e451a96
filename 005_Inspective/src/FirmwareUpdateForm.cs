/*
 * Runs a dialog that writes firmware to a spectrometer through its bootloader, using either the
 * image embedded in the assembly or a file the user picks. The constructor looks at the passed
 * device and at any devices already in bootloader mode, and enables the action buttons only when
 * exactly one target is clear. Writing first switches the spectrometer into its bootloader if no
 * bootloader device is known yet, then erases, writes, reads back and compares the image before
 * starting it. Afterwards it polls for the spectrometer to reappear and stores it where the Spectr
 * property exposes it. The spectr and dfuDevice fields carry the device state from the constructor
 * into the button handlers.
 */
using System;
using System.IO;
using System.Reflection;
using System.Text.Json;
using System.Threading;
using System.Windows.Forms;
using DeviceClasses;

namespace Inspective
{
    public partial class FirmwareUpdateForm : Form
    {
        #region Variables

        /// <summary>
        /// Read as a manifest resource in the constructor; its version decides the wording and
        /// availability of the first radio button.
        /// </summary>
        private const string embeddedFirmwareName = "Inspective.Firmware.Spectrometer4.4.4.0.bin";
        /// <summary>
        /// Copied once in the constructor and written as-is when the latest-version option is
        /// checked.
        /// </summary>
        private byte[] embeddedFirmware;

        /// <summary>
        /// Selected and initialized device.
        /// </summary>
        private GalsafenLinkSpectrometer spectr;
        /// <summary>
        /// Set only when exactly one bootloader device is found; while it is null,
        /// writeFirmwareButton_Click first has to enter the bootloader.
        /// </summary>
        private GalsafenLinkFirmwareUpdate dfuDevice;

        #endregion Variables

        #region Construction

        public static bool IsSupported(Device device)
        {
            // Null is accepted because the constructor's null branch looks for a device that is
            // already running its bootloader.
            if (device == null) return true;
            // The type is compared exactly, so a subclass of GalsafenLinkSpectrometer is rejected here.
            // The device path must be a USB path.
            if (device.GetType() == typeof(GalsafenLinkSpectrometer) &&
                device.DevicePath.StartsWith(@"\\?\usb#", StringComparison.InvariantCultureIgnoreCase)) return true;
            // A QseriesSpectrometer qualifies only with this narrower USB path prefix.
            if (device.GetType() == typeof(QseriesSpectrometer) &&
                device.DevicePath.StartsWith(@"\\?\usb#vid_354f", StringComparison.InvariantCultureIgnoreCase)) return true;
            return false;
        }

        /// <summary>
        /// Updates the firmware of a <see cref="Device"/> .
        /// </summary>
        /// <param name="device">Null or a useable <see cref="GalsafenLinkSpectrometer"/>.</param>
        public FirmwareUpdateForm(Device device)
        {
            InitializeComponent();

            // The designer text is a placeholder, and only some branches below set this label.
            label2.Text = "";
            // Both action buttons start disabled; only the branches below that find a single
            // target enable them.
            enterBootloaderButton.Enabled = false;
            writeFirmwareButton.Enabled = false;

            GalsafenLinkFirmwareUpdate[] devices = GalsafenLinkFirmwareUpdate.FindDevices();

            if (device == null)// start update without a pre-selected device
            {
                // With no device given, only a device already in bootloader mode can be written,
                // and with two or more the form refuses rather than choose one.
                switch (devices.Length)
                {
                    case 0:
                        label1.Text = "No supported device found.";
                        break;
                    case 1:
                        dfuDevice = devices[0];
                        label1.Text = "Device with activated bootloader found: " + dfuDevice.DeviceName;
                        label2.Text = "Bootloader version: 0x" + dfuDevice.SoftwareVersion;
                        writeFirmwareButton.Enabled = true;
                        break;
                    default:
                        label1.Text = devices.Length.ToString() + " devices with activated bootloader found.";
                        label2.Text = "Please disconnect all other devices.";
                        break;
                }
            }
            else if (device is GalsafenLinkSpectrometer)
            {
                label1.Text = "Device: " + device.ToString();
                // If another device is already in bootloader mode, the search after entering the
                // bootloader would find more than one and stop at the disconnect message, so the
                // spectrometer is not taken as target.
                if (devices.Length == 0)
                {
                    spectr = device as GalsafenLinkSpectrometer;
                    label2.Text = "Current firmware: " + spectr.SoftwareVersion;
                    enterBootloaderButton.Enabled = true;
                    writeFirmwareButton.Enabled = true;
                }
                else
                    label2.Text = (devices.Length == 1 ? "There is already a device" : "There are already devices") +
                        " with an activated bootloader.";
            }
            else
                label1.Text = "Device: " + device.DeviceName + " is not supported for firmware update.";

            // The embedded image is read every time the form is built, whatever the device.
            Stream st = Assembly.GetExecutingAssembly().GetManifestResourceStream(embeddedFirmwareName);
            MemoryStream ms = new MemoryStream();
            st.CopyTo(ms);
            embeddedFirmware = ms.ToArray();
            Version embeddedFirmwareVersion = GetVersion(embeddedFirmware);
            if (embeddedFirmwareVersion == null)
            {
                // Checking this radio also raises its CheckedChanged event, which shows the file
                // controls.
                customFileRadioButton.Checked = true;
                latestVersionRadioButton.Enabled = false;
            }
            else if ((device is GalsafenLinkSpectrometer) &&
                (embeddedFirmwareVersion == (device as GalsafenLinkSpectrometer).SoftwareVersion))
            {
                latestVersionRadioButton.Text = "Rewrite firmware version " + embeddedFirmwareVersion.ToString();
            }
            else if ((device is GalsafenLinkSpectrometer) &&
                (embeddedFirmwareVersion < (device as GalsafenLinkSpectrometer).SoftwareVersion))
            {
                latestVersionRadioButton.Text = "Downgrade to firmware version " + embeddedFirmwareVersion.ToString();
            }
            else
            {
                latestVersionRadioButton.Text = "Update to latest version " + embeddedFirmwareVersion.ToString();
            }

        }
        /// <summary>
        /// Null after a write if the device did not come back; after a restart it holds the object
        /// newly opened from FindDevices, not the one passed in.
        /// </summary>
        public GalsafenLinkSpectrometer Spectr
        {
            get { return spectr; }
        }
        private void FirmwareUpdateForm_Shown(object sender, EventArgs e)
        {
            // The path is restored only if the file still exists; it is stored only after a custom
            // file has passed the size checks in writeFirmwareButton_Click.
            if (File.Exists(Inspective.Properties.Settings.Default.RecentFirmwareFile))
            {
                customFilenameTextBox.Text = Inspective.Properties.Settings.Default.RecentFirmwareFile;
            }
        }
        #endregion Construction

        #region Event handlers

        private void customFileSelectButton_Click(object sender, EventArgs e)
        {
            using (OpenFileDialog dialog = new OpenFileDialog())
            {
                dialog.Title = "Load custom firmware file";
                dialog.Filter = "Binary files (*.bin)|*.bin|All files|*.*";
                dialog.DefaultExt = "bin";
                string fileName = customFilenameTextBox.Text;
                // Empty text skips Path.GetDirectoryName; Directory.Exists returns false for an
                // empty string, so the dialog keeps its default folder.
                string dirName = fileName == "" ? "" : Path.GetDirectoryName(fileName);
                if (Directory.Exists(dirName)) dialog.InitialDirectory = dirName;
                if (File.Exists(fileName)) dialog.FileName = Path.GetFileName(fileName);
                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    customFilenameTextBox.Text = dialog.FileName;
                }
            }
        }

        /// <summary>
        /// Bootloader activation button has been clicked.
        /// </summary>
        private void enterBootloaderButton_Click(object sender, EventArgs e)
        {
            Cursor.Current = Cursors.WaitCursor;
            logBox1.LogText(@"Entering bootloader ... ");

            try
            {
                // The log text around it says this register write starts the bootloader; spectr is
                // closed afterwards whether or not the switch happens.
                spectr.WriteInt(0xFF, 0x3099);
                spectr.Close();

                logBox1.LogTextLine("OK");
                logBox1.LogTextLine("Bootloader should now be active.");
            }
            catch (Exception ex)
            {
                // Failures are only logged, and the wait below still runs, so a device that
                // switched despite an error is still picked up.
                logBox1.LogError(ex.Message);
            }

            logBox1.LogText("Waiting for device ... ");
            // Polls every 200 ms for up to 16 seconds, about 80 searches, and stops at the first
            // non-empty result.
            DateTime timeout = DateTime.Now + TimeSpan.FromSeconds(16);
            GalsafenLinkFirmwareUpdate[] devices;
            do
            {
                devices = GalsafenLinkFirmwareUpdate.FindDevices();
                if (devices.Length > 0) break;
                Thread.Sleep(200);
            } while (DateTime.Now < timeout);

            // Same three outcomes as in the constructor: only a single bootloader device becomes
            // dfuDevice and enables writing.
            switch (devices.Length)
            {
                case 0:
                    label1.Text = "No device with activated bootloader found.";
                    logBox1.LogTextLine("not found.");
                    break;
                case 1:
                    dfuDevice = devices[0];
                    logBox1.LogTextLine("OK.");
                    label1.Text = "Device with activated bootloader found: " + dfuDevice.DeviceName;
                    label2.Text = "Bootloader version: 0x" + dfuDevice.SoftwareVersion;
                    writeFirmwareButton.Enabled = true;
                    break;
                default:
                    label1.Text = devices.Length.ToString() + " devices with activated bootloader found.";
                    label2.Text = "Please disconnect all other devices.";
                    break;
            }
            // Disabled whatever the outcome; writeFirmwareButton_Click can still call this handler
            // directly while dfuDevice is null.
            enterBootloaderButton.Enabled = false;
            Cursor.Current = Cursors.Default;
        }

        private void writeFirmwareButton_Click(object sender, EventArgs e)
        {
            Cursor.Current = Cursors.WaitCursor;
            try
            {
                logBox1.LogText("Loading firmware file ... ");
                byte[] firmware;
                if (customFileRadioButton.Checked)
                {
                    // ReadAllBytes throws for empty text or a missing file, and the outer catch
                    // reports the error.
                    firmware = File.ReadAllBytes(customFilenameTextBox.Text);
                    // Accepted sizes run from 0x100 (256) to 0x200000 (2,097,152) bytes inclusive.
                    if (firmware.Length < 0x100) throw new Exception("Firmware file is too small.");
                    if (firmware.Length > 0x200000) throw new Exception("Firmware file is too large.");
                    Inspective.Properties.Settings.Default.RecentFirmwareFile = customFilenameTextBox.Text;
                    logBox1.LogTextLine("OK.");
                    // For example, 45 seconds gives "45 seconds ago", 90 seconds falls through to
                    // the minutes branch and gives 1 minute, and files older than 2 hours log
                    // nothing.
                    TimeSpan fileAge = DateTime.Now - File.GetLastWriteTime(customFilenameTextBox.Text);
                    if (fileAge < TimeSpan.FromMinutes(1))
                        logBox1.LogTextLine("Firmware file written " + fileAge.Seconds.ToString() + " seconds ago.");
                    else if (fileAge < TimeSpan.FromHours(2))
                        logBox1.LogTextLine("Firmware file written " + ((int)fileAge.TotalMinutes).ToString() + " minutes ago.");
                }
                else
                {
                    firmware = embeddedFirmware;
                    logBox1.LogTextLine("OK.");
                }

                // The version check is only advisory: if the marker is missing, the user is asked,
                // and Yes continues with the unrecognised image.
                Version firmwareVersion = GetVersion(firmware);
                if (firmwareVersion == null)
                {
                    logBox1.LogWarning("Selected file does not seem to be a valid firmware.");
                    if (MessageBox.Show("The selected file does not seem to be a vaild firmware for your device." +
                        Environment.NewLine + Environment.NewLine + "Do you want to continue? (not recommended)"
                        , "Check Firmware File",
                        MessageBoxButtons.YesNo, MessageBoxIcon.Information) == DialogResult.No)
                        return;
                }
                else
                {
                    logBox1.LogTextLine("New firmware version: " + firmwareVersion.ToString());
                }
                // After enterBootloaderButton_Click the device is closed and its register cannot
                // be read.
                bool keepButtonPressed = spectr != null && spectr.IsOpen &&
                    spectr.SoftwareVersion >= new Version(4, 3, 2, 0) && spectr.ReadInt(0x2034) == 1;
                // Cancel here exits before the bootloader is entered or anything is erased; the
                // finally block still resets the cursor.
                if (keepButtonPressed &&
                    MessageBox.Show("Please press the button on the device and keep it down until the firmware update has finished." +
                    Environment.NewLine + Environment.NewLine + "It is IMPORTANT that you don't release the button too early!",
                    "Keep Button Pressed", MessageBoxButtons.OKCancel, MessageBoxIcon.Exclamation) == DialogResult.Cancel)
                    return;

                // Goes through the same handler as the button, which sets dfuDevice only if
                // exactly one bootloader device appears.
                if (dfuDevice == null) enterBootloaderButton_Click(this, EventArgs.Empty);

                // Repaints the form so the log and labels written so far are visible before the
                // blocking calls below.
                Update();
                if (dfuDevice == null) return;
                logBox1.LogTextLine("Connecting to bootloader:");
                dfuDevice.Open();
                logBox1.LogTextLine("Device name:   " + dfuDevice.DeviceName);
                logBox1.LogTextLine("Serial number: " + dfuDevice.SerialNumber);
                logBox1.LogTextLine("Bootloader:    0x" + dfuDevice.SoftwareVersion);

                // Nothing after this in the method enables the button again, even if erasing or
                // writing throws.
                writeFirmwareButton.Enabled = false;

                logBox1.LogText("Erasing memory ... ");
                // If a step after the erase throws, control goes to the outer catch and
                // JumpToApplication is not called.
                dfuDevice.MassErase();
                logBox1.LogTextLine("OK.");
                logBox1.LogText("Writing firmware ... ");
                dfuDevice.WriteFirmware(0x08000000, firmware);
                logBox1.LogTextLine("OK.");
                logBox1.LogText("Verifying firmware ... ");
                // Reads back exactly firmware.Length bytes from the address used for writing; the
                // first differing byte aborts before the new firmware is started.
                byte[] readBack = dfuDevice.ReadFirmware(0x08000000, firmware.Length);
                for (int i = 0; i < firmware.Length; i++)
                    if (readBack[i] != firmware[i])
                        throw new Exception("Verifying firmware failed.");
                logBox1.LogTextLine("OK.");
                logBox1.LogText("Starting new firmware ... ");
                dfuDevice.JumpToApplication();
                logBox1.LogTextLine("OK.");
                if (keepButtonPressed)
                {
                    // The release prompt comes only after the jump, so the button stays held
                    // through erase, write and verify.
                    MessageBox.Show("Please release the button now.", "Firmware Update Has Finished", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }

                // restart
                if (spectr != null)
                {
                    logBox1.LogText("Waiting for device ... ");
                    try
                    {
                        // Types are compared exactly, so each branch searches with its own
                        // FindDevices; any other type logs "skipped" and keeps spectr as it was.
                        if (spectr.GetType() == typeof(GalsafenLinkSpectrometer))
                        {
                            spectr.Close();
                            GalsafenLinkSpectrometer theDevice = null;
                            // Polls every 500 ms for up to 16 seconds, about 32 searches, and
                            // opens the first match that equals the old device.
                            DateTime timeout = DateTime.Now + TimeSpan.FromSeconds(16);
                            do
                            {
                                GalsafenLinkSpectrometer[] deviceList = GalsafenLinkSpectrometer.FindDevices();
                                if (deviceList.Length > 0)
                                {
                                    foreach (GalsafenLinkSpectrometer device in deviceList)
                                    {
                                        if (device == spectr)
                                        {
                                            theDevice = device;
                                            theDevice.Open();
                                        }
                                    }
                                }
                                if (theDevice != null) break;

                                Thread.Sleep(500);
                            } while (DateTime.Now < timeout);
                            // Assigned even when nothing was found, so Spectr reports null if the
                            // device did not come back.
                            spectr = theDevice;

                            logBox1.LogTextLine(spectr == null ? "not found." : "OK.");
                        }
                        else if (spectr.GetType() == typeof(QseriesSpectrometer))
                        {
                            spectr.Close();
                            QseriesSpectrometer theDevice = null;
                            // This branch waits up to 10 seconds, about 20 searches.
                            DateTime timeout = DateTime.Now + TimeSpan.FromSeconds(10);
                            do
                            {
                                QseriesSpectrometer[] deviceList = QseriesSpectrometer.FindDevices();
                                if (deviceList.Length > 0)
                                {
                                    foreach (QseriesSpectrometer device in deviceList)
                                    {
                                        if (device == spectr)
                                        {
                                            theDevice = device;
                                            theDevice.Open();
                                        }
                                    }
                                }
                                if (theDevice != null) break;

                                Thread.Sleep(500);
                            } while (DateTime.Now < timeout);
                            spectr = theDevice;

                            logBox1.LogTextLine(spectr == null ? "not found." : "OK.");
                        }
                        else
                        {
                            logBox1.LogTextLine("skipped.");
                        }
                    }
                    catch (Exception ex)
                    {
                        // A restart failure is shown but not rethrown, so the success line below
                        // is still logged.
                        logBox1.LogError(ex.Message);
                        MessageBox.Show(ex.Message, "Device not found after restart", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                }

                // finish
                logBox1.LogTextLine("Firmware update finished successfully.");
                label1.Text = "";
                label2.Text = "";
            }
            catch (Exception ex)
            {
                // Any failure in loading, checking, entering the bootloader or writing ends here,
                // and the labels stay as they were.
                logBox1.LogError(ex.Message);
                MessageBox.Show(ex.Message, "Cannot write firmware", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            finally
            {
                Cursor.Current = Cursors.Default;
            }
            // Runs after a completed write and after a caught failure.
            if (dfuDevice != null) dfuDevice.Close();
        }

        /// <summary>
        /// Looks for a two-word marker in the image, read as 32-bit words in machine byte order.
        /// The word after the marker is taken as the version, one byte per component from high to
        /// low, so 0x04040400 gives 4.4.4.0. Trailing bytes beyond a multiple of 4 are ignored. The
        /// result is null if the marker is not found, or if no version word follows it.
        /// </summary>
        private Version GetVersion(byte[] firmware)
        {
            Version firmwareVersion = null;
            int len = firmware.Length / 4;
            uint[] words = new uint[len];
            Buffer.BlockCopy(firmware, 0, words, 0, len * 4);
            // The bound i + 2 < len keeps words[i + 2] in range; with 5 words the marker is tested
            // at i = 0, 1 and 2.
            for (int i = 0; i + 2 < len; i++)
            {
                if (words[i] == 0x68507641 && words[i + 1] == 0xBC34A24C)
                {
                    // Masking with 0xFF removes the sign extension from the int shift, so a top
                    // byte of 0xFF gives 255 and not -1.
                    firmwareVersion = new Version(((int)words[i + 2] >> 24) & 0xFF,
                        ((int)words[i + 2] >> 16) & 0xFF, ((int)words[i + 2] >> 8) & 0xFF, (int)words[i + 2] & 0xFF);
                    break;
                }
            }

            return firmwareVersion;
        }

        private void customFileRadioButton_CheckedChanged(object sender, EventArgs e)
        {
            customFilenameTextBox.Visible = customFileRadioButton.Checked;
            customFileSelectButton.Visible = customFileRadioButton.Checked;
            // The bootloader-only button is shown only in custom-file mode; whether it is enabled
            // is set separately by the constructor and its click handler.
            enterBootloaderButton.Visible = customFileRadioButton.Checked;
        }

        #endregion Event handlers
    }
}
