/*
 * Shows a panel that connects to one spectrometer and runs acquisitions on it. OpenDevice picks
 * and opens a device; DoSpectrometerChanged then reads every device setting into the controls, and
 * statusChanged enables buttons from the last reported SpectrStatus. The run, dark, reference and
 * sweep actions start an exposure and enable readoutTimer. Each tick of that timer polls the
 * device, converts every unread spectrum, adds it to spectraSet through commands applied with
 * spectraSet.Do, and turns the timer off once the device reports Idle. Control handlers write user
 * edits straight to the device, converting milliseconds in the UI to seconds on the device, while
 * temperatureTimer logs temperature readings.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using SpectralData;
using SpectralAcquisition;
using DeviceClasses;
using System.Globalization;

namespace Inspective
{
    public partial class SpectrometerPanel : UserControl
    {
        /// <summary>
        /// Collapse state and the two heights it switches between. Both heights are kept in logical
        /// units and are scaled to the current DPI only when Height is set.
        /// </summary>
        private bool collapsed;
        private int fullHeight_logicalUnits;
        private int collapsedHeight_logicalUnits;
        private int buttonIconSize;

        /// <summary>
        /// Acquisition mode flags set by the button handlers. readoutTimer_Tick reads them to
        /// choose between replacing and keeping spectra, auto-saving, and advancing a parameter
        /// sweep.
        /// </summary>
        private bool takingContinuously;
        private bool sweeping;
        private DateTime autoSaveNextTime;

        /// <summary>
        /// deviceWavelengths_nm is read from the device in nanometres. deviceWavelengths_Current
        /// caches a converted copy for the selected unit, and null means it must be rebuilt.
        /// </summary>
        private Spectrometer spectr;
        private Wavelengths deviceWavelengths_Current;
        private Wavelengths deviceWavelengths_nm;
        private SpectraSet spectraSet;

        /// <summary>
        /// This starts as NotConnected and not Idle, so that the first real status always counts
        /// as a change and refreshes the buttons.
        /// </summary>
        private SpectrStatus lastStatus = SpectrStatus.NotConnected;
        /// <summary>
        /// Indexed by (int)SpectrStatus in statusChanged, so every status value must be in the
        /// range 0 to 10 to have an entry in this array.
        /// </summary>
        private string[] statusStr = new string[]
        {
            "Idle",
            "Waiting for trigger",
            "Taking spectrum",
            "Waiting for temperature",
            "?",
            "?",
            "?",
            "?",
            "PoweredOff",
            "SleepMode",
            ""
        };

        /// <summary>
        /// Set by StartSweep and used only while sweeping is true, to name spectra, step the sweep
        /// and report its end.
        /// </summary>
        private ParameterSweepForm parameterSweepForm;

        /// <summary>
        /// keepAllSpectraHasJustChanged records a KeepAllSpectra change made during a continuous
        /// run. readoutTimer_Tick then restarts the exposure in the matching mode and clears the
        /// flag.
        /// </summary>
        private bool keepAllSpectra;
        private bool keepAllSpectraHasJustChanged;

        /// <summary>
        /// Non-null only while OpenDevice has the selection form alive, so DeviceChangeNotified can
        /// refresh it.
        /// </summary>
        private DeviceForms.SelectDeviceForm selectDeviceForm;

        Stopwatch sw = Stopwatch.StartNew();

        /// <summary>
        /// Set by takeDarkButton_Click when it switched auto exposure or aux voltage off for the
        /// dark spectrum. restoreSettingsAfterDark undoes that and clears the flag.
        /// </summary>
        bool turnAutoExpOnAfterDark;
        bool turnAuxVoltageOnAfterDark;
        /// <summary>
        /// Re-entrancy guard for readoutTimer_Tick, which pumps messages through
        /// Application.DoEvents and message boxes while it is still running.
        /// </summary>
        bool insideReadoutTimer;
        /// <summary>
        /// Environment.TickCount of the last auto-exposure display refresh, used to limit those
        /// refreshes to one every 250 ms when no spectra arrive.
        /// </summary>
        int updateValuesOldTick;

        /// <summary>
        /// Both buffers are created with 15 × 60 = 900 slots and are filled in step, one time and
        /// one temperature per reading. At the 2000 ms temperatureTimer interval that is 30 minutes
        /// of readings.
        /// </summary>
        public AuxClasses.RingBuffer<DateTime> TemperatureLog_Time = new(15 * 60);
        public AuxClasses.RingBuffer<float> TemperatureLog_Temp = new(15 * 60);


        /// <summary>
        /// Maps wavelengthUnitComboBox indexes, and the stored SelectedWavelengthUnit setting, to
        /// units. The order must match the combo box items: nm, µm, 1/cm, Raman shift, eV, THz,
        /// pixel.
        /// </summary>
        internal static SpectralData.Unit[] WavelengthUnitComboBoxItems = new SpectralData.Unit[]
        {
            Unit.nm,
            Unit.um,
            Unit.cm_1,
            Unit.RamanShift,
            Unit.eV,
            Unit.THz,
            Unit.Pixels
        };


        /// <summary>
        /// Builds the controls, scales images for the screen DPI, records the panel heights, and
        /// puts the UI into its no-device state.
        /// </summary>
        public SpectrometerPanel()
        {
            InitializeComponent();

            deviceNameLabel.Text = "";
            deviceSerialNumberLabel.Text = "";

            expTimeFloatBox.SetHeight_LogicalUnits(21);
            averagingIntBox.SetHeight_LogicalUnits(21);
            autoExpTimeFloatBox.SetHeight_LogicalUnits(21);
            triggerDelayFloatBox.SetHeight_LogicalUnits(21);
            sgNumPointsBox.SetHeight_LogicalUnits(21);
            sgPolynOrderIntegerBox.SetHeight_LogicalUnits(21);
            sgDerivOrderIntegerBox.SetHeight_LogicalUnits(21);

            // The button bitmaps come from resources at their 96 DPI size, so at any other DPI
            // they are rescaled to match the scaled layout.
            if (this.DeviceDpi != 96)
            {
                if (runOnceButton.Image is Bitmap)
                {
                    Bitmap img = runOnceButton.Image as Bitmap;
                    this.ScaleBitmapLogicalToDevice(ref img);
                    runOnceButton.Image = img;
                }
                if (runContinuouslyButton.Image is Bitmap)
                {
                    Bitmap img = runContinuouslyButton.Image as Bitmap;
                    this.ScaleBitmapLogicalToDevice(ref img);
                    runContinuouslyButton.Image = img;
                }
                if (stopButton.Image is Bitmap)
                {
                    Bitmap img = stopButton.Image as Bitmap;
                    this.ScaleBitmapLogicalToDevice(ref img);
                    stopButton.Image = img;
                }
            }
            // Icon size in device pixels, for example 16 logical units become 24 pixels at 144
            // DPI.
            buttonIconSize = this.LogicalToDeviceUnits(16);

            // Taken right after InitializeComponent, so it holds the designer height of the whole
            // panel.
            fullHeight_logicalUnits = this.Height;
            // The Trigger In and Trigger Out group boxes start at y = 86, so 78 units keep only
            // the top row of controls and hide those boxes and the I/O and Other boxes below them.
            collapsedHeight_logicalUnits = 78;

            // spectr is still null here, so this clears the labels, disables device controls, and
            // sets the status to NotConnected.
            DoSpectrometerChanged(this, null);

            label18.Visible = false;  // controls for serial port (not supported on new GALSAFEN Link interface)
            label19.Visible = false;
            baudRateIntBox.Visible = false;
        }

        /// <summary>
        /// Restores the collapsed state and the dark aux-voltage option from user settings once the
        /// control loads. Setting Collapsed also raises CollapsedChanged.
        /// </summary>
        private void SpectrometerPanel_Load(object sender, EventArgs e)
        {
            Collapsed = Properties.Settings.Default.SpectrometerPanelSettingsCollapsed;
            turnAuxVoltageOffForDarkCheckBox.Checked = Properties.Settings.Default.TurnAuxVoltageOffForDark;
        }

        /// <summary>
        /// Setting this resizes the panel, swaps the collapse button icon and tooltip, and raises
        /// CollapsedChanged.
        /// </summary>
        public bool Collapsed
        {
            get
            {
                return collapsed;
            }
            set
            {
                collapsed = value;

                // The stored heights are logical, so they are scaled here. For example 78 becomes
                // 117 pixels at 144 DPI.
                Height = this.LogicalToDeviceUnits(collapsed ? collapsedHeight_logicalUnits : fullHeight_logicalUnits);
                if (collapsed)
                {
                    collapseButton.Image = Icons.Icons.GetIcon("ExpandDownGroup.png", buttonIconSize);
                    toolTip1.SetToolTip(collapseButton, "Show Trigger and I/O Settings");
                } else
                {
                    collapseButton.Image = Icons.Icons.GetIcon("CollapseUpGroup.png", buttonIconSize);
                    toolTip1.SetToolTip(collapseButton, "Hide Trigger and I/O Settings");
                }

                if (CollapsedChanged != null)
                    CollapsedChanged(this, EventArgs.Empty);
            }
        }

        public event EventHandler CollapsedChanged;
        public event EventHandler TemperatureMeasured;

        /// <summary>
        /// Toggles the collapsed state and saves it, so SpectrometerPanel_Load restores it on the
        /// next start.
        /// </summary>
        public void collapseButton_Click(object sender, EventArgs e)
        {
            Collapsed = !collapsed;
            Properties.Settings.Default.SpectrometerPanelSettingsCollapsed = Collapsed;
        }

        /// <summary>
        /// Assigning an open spectrometer shows its picture and reloads all controls from it.
        /// Assigning null or a closed one goes through CloseDevice, which closes that value and
        /// leaves spectr null.
        /// </summary>
        public Spectrometer Spectr
        {
            get
            {
                return spectr;
            }
            set
            {
                spectr = value;
                if (spectr != null && spectr.IsOpen)
                {
                    devicePictureBox.Image = DeviceForms.DevicePictures.GetImage(spectr, devicePictureBox.Width, devicePictureBox.Height);
                    DoSpectrometerChanged(this, EventArgs.Empty);
                }
                else
                {
                    CloseDevice();
                }
            }
        }

        /// <summary>
        /// Returns the device wavelengths in the unit chosen in settings. For nm it returns the
        /// stored array itself. For any other unit it clones the nm array once, converts the clone,
        /// and reuses it until the selected unit changes. With no device both arrays are null and
        /// null is returned.
        /// </summary>
        public Wavelengths DeviceWavelengths
        {
            get
            {
                SpectralData.Unit wlUnit = WavelengthUnitComboBoxItems[Properties.Settings.Default.SelectedWavelengthUnit];
                if (wlUnit == Unit.nm)
                {
                    return deviceWavelengths_nm;
                } else
                {
                    // A cached copy is reused only while its unit still matches the selection;
                    // DoSpectrometerChanged resets it to null whenever the device changes.
                    if (deviceWavelengths_Current == null || deviceWavelengths_Current.Unit != wlUnit)
                    {
                        deviceWavelengths_Current = (Wavelengths)deviceWavelengths_nm?.Clone();
                        if (wlUnit != Unit.nm)
                        {
                            deviceWavelengths_Current?.ConvertTo(wlUnit);
                        }
                    }
                    return deviceWavelengths_Current;
                }
            }
        }


        public SpectraSet SpectraSet
        {
            get
            {
                return spectraSet;
            }
            set
            {
                spectraSet = value;
            }
        }

        public SpectraList SpectraList { get; set; }

        /// <summary>
        /// True only while a spectrometer is assigned and reports IsOpen.
        /// </summary>
        public bool IsOpen
        {
            get
            {
                return spectr?.IsOpen ?? false;
            }
        }

        /// <summary>
        /// Based on the last status passed to statusChanged, not on a fresh device query. Idle and
        /// NotConnected both count as not in progress.
        /// </summary>
        public bool InProgress
        {
            get
            {
                return lastStatus == SpectrStatus.TakingSpectrum || lastStatus == SpectrStatus.WaitingForTrigger || lastStatus == SpectrStatus.WaitingForTemperature;
            }
        }

        public bool IsIdle
        {
            get
            {
                return lastStatus == SpectrStatus.Idle;
            }
        }

        public event EventHandler SpectrometerChanged;
        public event EventHandler SpectrStatusChanged;

        /// <summary>
        /// Requires SpectraSet to be assigned before it is set.
        /// </summary>
        public bool KeepAllSpectra
        {
            get
            {
                return keepAllSpectra;
            }
            set
            {
                // Flags a change so that a running continuous acquisition is restarted in the new
                // mode on the next tick that reads spectra.
                if (keepAllSpectra != value)
                    keepAllSpectraHasJustChanged = true;
                keepAllSpectra = value;
                // When keeping is switched on, a spectrum that is still marked current is kept at
                // once, so the next reading is added instead of replacing it.
                if (keepAllSpectra && spectraSet.LastSpectrumIsCurrent)
                {
                    spectraSet.Do(new SpectralData.KeepCurrentSpectrumCmd(spectraSet));
                }
            }
        }

        /// <summary>
        /// Opens a device when none is open; otherwise closes the open one.
        /// </summary>
        private void openCloseDeviceButton_Click(object sender, EventArgs e)
        {
            if (spectr == null || !spectr.IsOpen)
            {
                OpenDevice(false);
            }
            else
            {
                CloseDevice();
            }
        }

        /// <summary>
        /// Chooses a device and opens it. Unless alwaysShowDialog is set, an automatic search runs
        /// first, and if it picks a device no dialog is shown. When the search does not pick one,
        /// the dialog is shown unless silentOnly is set, in which case the method returns without
        /// changing anything. Any failure while opening shows an error and closes the device.
        /// </summary>
        public void OpenDevice(bool silentOnly = false, bool alwaysShowDialog = false)
        {
            // try to open device ...
            // The chosen device takes the place of spectr only after the open one is closed.
            Spectrometer selectedSpectr;
            try
            {
                // The manual-configuration values are loaded from settings into the form and
                // written back in the finally block below, so edits made in the dialog are kept
                // even when it is cancelled.
                selectDeviceForm = new DeviceForms.SelectDeviceForm(typeof(Spectrometer));
                selectDeviceForm.ManualConfigDeviceType = Properties.Settings.Default.ManualConfigDeviceType;
                selectDeviceForm.ManualConfigInterfaceType = Properties.Settings.Default.ManualConfigInterfaceType;
                selectDeviceForm.ManualConfigDevicePath = Properties.Settings.Default.ManualConfigDevicePath;
                selectDeviceForm.ManualConfigSpeed = Properties.Settings.Default.ManualConfigSpeed;
                try
                {
                    // Places the dialog at the open/close button's screen position.
                    selectDeviceForm.Location = PointToScreen(openCloseDeviceButton.Location);
                    selectDeviceForm.StartPosition = FormStartPosition.Manual;

                    if (!alwaysShowDialog && selectDeviceForm.SearchDevices())
                    {
                        selectedSpectr = (Spectrometer)selectDeviceForm.SelectedDevice;
                    }
                    else if (!silentOnly && (selectDeviceForm.ShowDialog() == DialogResult.OK))
                    {
                        selectedSpectr = (Spectrometer)selectDeviceForm.SelectedDevice;
                    } else
                    {
                        // Nothing was chosen, so the current device, open or not, stays as it is.
                        return;
                    }
                }
                finally
                {
                    Properties.Settings.Default.ManualConfigDeviceType = selectDeviceForm.ManualConfigDeviceType;
                    Properties.Settings.Default.ManualConfigInterfaceType = selectDeviceForm.ManualConfigInterfaceType;
                    Properties.Settings.Default.ManualConfigDevicePath = selectDeviceForm.ManualConfigDevicePath;
                    Properties.Settings.Default.ManualConfigSpeed = selectDeviceForm.ManualConfigSpeed;

                    selectDeviceForm.Dispose();
                    selectDeviceForm = null;
                }


                // The wait cursor is set only after selection, so the early return above leaves
                // the cursor unchanged.
                Cursor.Current = Cursors.WaitCursor;

                // close existing connection first (if any)
                if (IsOpen)
                {
                    CloseDevice();
                }
                // The old device is closed before the new one replaces spectr, so CloseDevice
                // never acts on the newly selected device.
                spectr = selectedSpectr;

                // open port and get basic parameters
                devicePictureBox.Image = DeviceForms.DevicePictures.GetImage(spectr, devicePictureBox.Width, devicePictureBox.Height);
                devicePictureBox.Update();
                deviceNameLabel.Text = "Opening device ...";
                deviceNameLabel.Update();
                deviceSerialNumberLabel.Update();
                // The labels are repainted first with Update, so "Opening device ..." is visible
                // while Open blocks the UI thread.
                spectr.Open();

                // update firmware?
                if (spectr is GalsafenLinkSpectrometer)
                {
                    Version swVer = (spectr as GalsafenLinkSpectrometer).SoftwareVersion;
                    if (swVer >= new Version(4, 0, 0, 0) && swVer < new Version(4, 1, 2, 1) && MessageBox.Show("This spectrometer has an older firmware version that is not fully compatible with this software." + Environment.NewLine + Environment.NewLine + "It is recommended that you update the device firmware." + Environment.NewLine + Environment.NewLine + "Do you wish to update the firmware now?", "Firmware Update Recommended", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes)
                    {
                        using (var f = new FirmwareUpdateForm(spectr))
                        {
                            f.ShowDialog();
                            // The update form may replace or close the connection, so spectr is
                            // taken from it, and a closed or null result goes to the catch block
                            // below.
                            spectr = f.Spectr;
                            if (spectr is null || !spectr.IsOpen)
                                throw new Exception("Please open the device connection again.");
                        }
                    }
                }

                // update UI
                DoSpectrometerChanged(this, null);
            }
            catch (Exception e)
            {
                // CloseDevice here also closes a device that was opened but failed a later step,
                // returning the UI to the no-device state.
                MessageBox.Show(e.Message, "Cannot open Spectrometer", MessageBoxButtons.OK, MessageBoxIcon.Error);
                CloseDevice();
            }

            Cursor.Current = Cursors.Default;


        }

        /// <summary>
        /// Lets the owner pass on a device arrival or removal; while the selection form is open it
        /// searches again and refreshes its list.
        /// </summary>
        public void DeviceChangeNotified()
        {
            if (selectDeviceForm != null)
            {
                selectDeviceForm.SearchDevices();
                selectDeviceForm.UpdateUI();
            }
        }

        /// <summary>
        /// The timer is stopped first so that no readout tick runs against a closed device.
        /// DoSpectrometerChanged then resets the UI and reports NotConnected.
        /// </summary>
        public void CloseDevice()
        {
            readoutTimer.Enabled = false;
            spectr?.Close();
            spectr = null;
            DoSpectrometerChanged(this, null);
        }

        /// <summary>
        /// Reloads every control from the current device, or resets them all when none is open, and
        /// then raises SpectrometerChanged. It is called after opening, closing, and assigning a
        /// device, and also from the constructor.
        /// </summary>
        public void DoSpectrometerChanged(object sender, EventArgs e)
        {
            bool deviceOpen = spectr?.IsOpen ?? false;
            bool isGalsafen = deviceOpen && spectr is GalsafenLinkSpectrometer;
            // The exact-type check leaves out subclasses of GalsafenLinkSpectrometer. Those subclasses
            // get the basic GALSAFEN controls but not trigger delay or aux voltage.
            bool isGalsafen4or5 = deviceOpen && spectr.GetType() == typeof(GalsafenLinkSpectrometer);

            // exposure controls
            manualExpRadioButton.Enabled = deviceOpen;
            // Auto exposure is offered only for devices that implement IAutoExposure.
            autoExpRadioButton.Enabled = deviceOpen && spectr is IAutoExposure;

            // temperature
            temperatureTimer.Enabled = deviceOpen;
            // The temperature history restarts with each device change, so readings from different
            // devices are never mixed.
            TemperatureLog_Temp.Clear();
            TemperatureLog_Time.Clear();

            // I/O controls
            bool isCalib = deviceOpen && spectr is ICalibrationSpectra;
            intensityUnitComboBox.Enabled = isCalib;
            subtractDarkCheckBox.Enabled = isCalib;
            // The wavelength unit can be changed only with ExperimentalFeatures on. With it off
            // the unit is forced back to index 0 (nm) and that choice is saved.
            wavelengthUnitComboBox.Enabled = deviceOpen && Properties.Settings.Default.ExperimentalFeatures;

            if (!deviceOpen)
            {
                wavelengthUnitComboBox.SelectedIndex = -1;
                wavelengthUnitComboBox.Enabled = false;
            }
            else if (Properties.Settings.Default.ExperimentalFeatures)
            {
                wavelengthUnitComboBox.SelectedIndex = Properties.Settings.Default.SelectedWavelengthUnit;
                wavelengthUnitComboBox.Enabled = true;
            }
            else
            {
                wavelengthUnitComboBox.SelectedIndex = 0;
                Properties.Settings.Default.SelectedWavelengthUnit = wavelengthUnitComboBox.SelectedIndex;
                wavelengthUnitComboBox.Enabled = false;
            }

            bool isOOI = deviceOpen && spectr is OceanOoiSpectrometer;
            lampEnableCheckBox.Enabled = isOOI;
            // Reads the lamp state only for an OceanOoiSpectrometer; for any other device the box
            // is unchecked.
            lampEnableCheckBox.Checked = isOOI && (spectr as OceanOoiSpectrometer).LampEnable;
            turnOffLedsCheckBox.Enabled = isGalsafen;
            triggerDelayFloatBox.Enabled = isGalsafen4or5;  // old driver didn't support delayed trigger
            auxVoltageComboBox.Enabled = isGalsafen4or5;  // also includes trigger output for v5

            if (deviceOpen)
            {
                try
                {
                    openCloseDeviceButton.Image = Icons.Icons.GetIcon("Disconnect.png", buttonIconSize);
                    toolTip1.SetToolTip(openCloseDeviceButton, "Close Device");

                    deviceNameLabel.Text = spectr.DeviceName;
                    deviceSerialNumberLabel.Text = spectr.SerialNumber != "" ? "s/n: " + spectr.SerialNumber : "";

                    // The device reports times in seconds and the boxes show milliseconds, for
                    // example 0.05 s becomes 50 ms.
                    expTimeFloatBox.Minimum = spectr.MinExposureTime * 1000.0F;
                    expTimeFloatBox.Maximum = spectr.MaxExposureTime * 1000.0F;
                    expTimeFloatBox.Value = spectr.ExposureTime * 1000.0F;

                    averagingIntBox.Maximum = spectr.MaxAveraging;
                    averagingIntBox.Value = spectr.Averaging;

                    if (spectr is IAutoExposure)
                    {
                        autoExpTimeFloatBox.Minimum = spectr.MinExposureTime * 1000.0F;
                        autoExpTimeFloatBox.Maximum = spectr.MaxExposureTime * 1000.0F;
                        autoExpTimeFloatBox.Value = (spectr as IAutoExposure).AutoExposureTime * 1000.0F;
                    }

                    // The radio buttons follow the device's own auto-exposure state, not the last
                    // choice made in the UI.
                    if ((spectr is IAutoExposure) && (spectr as IAutoExposure).AutoExposure)
                        autoExpRadioButton.Checked = true;
                    else
                        manualExpRadioButton.Checked = true;

                    if (spectr is ICalibrationSpectra)
                    {
                        // Maps the device unit onto the combo box indexes in item order: counts,
                        // counts/ms, Transmittance, Reflectance, Absorbance, Calibrated. Any other
                        // unit clears the selection.
                        switch ((spectr as ICalibrationSpectra).IntensityUnit)
                        {
                            case SpectrIntensityUnits.Counts:
                                intensityUnitComboBox.SelectedIndex = 0;
                                break;
                            case SpectrIntensityUnits.CountsPerMs:
                                intensityUnitComboBox.SelectedIndex = 1;
                                break;
                            case SpectrIntensityUnits.Transmittance:
                                intensityUnitComboBox.SelectedIndex = 2;
                                break;
                            case SpectrIntensityUnits.Reflectance:
                                intensityUnitComboBox.SelectedIndex = 3;
                                break;
                            case SpectrIntensityUnits.Absorbance:
                                intensityUnitComboBox.SelectedIndex = 4;
                                break;
                            case SpectrIntensityUnits.Calibrated:
                                intensityUnitComboBox.SelectedIndex = 5;
                                break;
                            default:
                                intensityUnitComboBox.SelectedIndex = -1;
                                break;
                        }
                        subtractDarkCheckBox.Checked = (spectr as ICalibrationSpectra).SubtractDark;
                    }
                    else
                    {
                        intensityUnitComboBox.SelectedIndex = 0;
                        subtractDarkCheckBox.Checked = false;

                    }

                    // The gain panel appears only when the device reports a nonzero MaxSensorGain.
                    // Gain 0 shows as Low and any other value as High.
                    if (spectr.MaxSensorGain > 0)
                    {
                        sensorGainPanel.Visible = true;
                        if (spectr.SensorGain == 0)
                            lowGainRadioButton.Checked = true;
                        else
                            highGainRadioButton.Checked = true;

                    }
                    else
                    {
                        sensorGainPanel.Visible = false;
                        lowGainRadioButton.Checked = true;
                    }

                    // The nm wavelengths are read once per device change. The converted copy is
                    // cleared so DeviceWavelengths rebuilds it for the new device.
                    deviceWavelengths_nm = AcquisitionTools.GetWavelengthsFromDevice(spectr);
                    deviceWavelengths_Current = null;

                    // Reads the temperature at once rather than waiting for the first 2 s timer
                    // tick, then takes the device's present status so the buttons match it.
                    temperatureTimer_Tick(this, null);
                    statusChanged(spectr.GetStatus());
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message, "Cannot read device information", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            else
            {
                devicePictureBox.Image = null;
                openCloseDeviceButton.Image = Icons.Icons.GetIcon("AddConnection.png", buttonIconSize);
                toolTip1.SetToolTip(openCloseDeviceButton, "Open Device");

                deviceNameLabel.Text = "";
                deviceSerialNumberLabel.Text = "";

                expTimeFloatBox.Value = 10;
                averagingIntBox.Value = 1;
                autoExpRadioButton.Checked = false;
                manualExpRadioButton.Checked = false;

                deviceWavelengths_nm = null;
                deviceWavelengths_Current = null;

                temperatureLabel.Text = "";

                intensityUnitComboBox.SelectedIndex = -1;
                subtractDarkCheckBox.Checked = false;

                sensorGainPanel.Visible = false;
                lowGainRadioButton.Checked = true;

                statusChanged(SpectrStatus.NotConnected);
                
            }

            // extended trigger control (GALSAFEN Link only)
            if (isGalsafen)
            {
                switch ((spectr as GalsafenLinkSpectrometer).TriggerMode)
                {
                    case GalsafenLinkSpectrometer.TriggerModes.FreeRunningTriggerEnd:
                        triggerModeLabel.Text = "Free-running (trigger on end of exposure)";
                        break;
                    case GalsafenLinkSpectrometer.TriggerModes.FreeRunningTriggerStart:
                        triggerModeLabel.Text = "Free-running (trigger on start of exposure)";
                        break;
                    default:
                        triggerModeLabel.Text = "Hardware trigger";
                        break;
                }

                externalTriggerCheckBox.Checked = (spectr as GalsafenLinkSpectrometer).UseExternalTrigger;
                triggerEachSpectrumCheckBox.Checked = (spectr as GalsafenLinkSpectrometer).TriggerEachSpectrumInAvgCycle;


                // The enum value is used directly as the index, so the combo box items must be in
                // enum order, starting with Rising edge.
                edgeSelectionComboBox.SelectedIndex = (int)(spectr as GalsafenLinkSpectrometer).TriggerEdge;

                triggerDelayFloatBox.Maximum = (spectr as GalsafenLinkSpectrometer).MaxTriggerDelay * 1000;
                triggerDelayFloatBox.Minimum = (spectr as GalsafenLinkSpectrometer).MinTriggerDelay * 1000;
                triggerDelayFloatBox.Value = (spectr as GalsafenLinkSpectrometer).TriggerDelay * 1000;

                turnOffLedsCheckBox.Checked = (spectr as GalsafenLinkSpectrometer).TurnOffLeds;

            }
            else
            {
                triggerModeLabel.Text = "(n/a)";

                externalTriggerCheckBox.Checked = false;
                triggerEachSpectrumCheckBox.Checked = false;

                edgeSelectionComboBox.SelectedIndex = -1;

                triggerDelayFloatBox.Value = 0;

                turnOffLedsCheckBox.Checked = false;

            }

            // combined trigger output / auxiliary voltage control (GALSAFEN Link 5 only)
            if (isGalsafen4or5)
            {
                // AuxVoltageEnable is used directly as the index into Off, On, and On during exp.
                auxVoltageComboBox.SelectedIndex = (spectr as GalsafenLinkSpectrometer).AuxVoltageEnable;
            }
            else
            {
                auxVoltageComboBox.SelectedIndex = -1;

            }

            // Raised on every call, whether a device was opened, closed, or only reloaded.
            if (SpectrometerChanged != null)
                SpectrometerChanged(this, EventArgs.Empty);

        }

        /// <summary>
        /// Records the status and re-applies all status-dependent enabling. It also runs when the
        /// status is unchanged (expRadioButton_Clicked passes lastStatus) just to refresh the
        /// controls.
        /// </summary>
        private void statusChanged(SpectrStatus Status)
        {
            lastStatus = Status;

            // Starting a run is allowed only from Idle. The dark and reference buttons depend only
            // on the device type, and Stop is enabled only while InProgress.
            runOnceButton.Enabled = (lastStatus == SpectrStatus.Idle);
            runContinuouslyButton.Enabled = (lastStatus == SpectrStatus.Idle);
            takeDarkButton.Enabled = (spectr is ICalibrationSpectra);
            takeRefButton.Enabled = (spectr is ICalibrationSpectra);
            stopButton.Enabled = InProgress;

            // Looks up the status text by enum value; see statusStr.
            statusLabel.Text = statusStr[(int)lastStatus];

            if (SpectrStatusChanged != null)
                SpectrStatusChanged(this, EventArgs.Empty);

            // enable/disable controls
            // manual exposure
            bool deviceOpen = spectr?.IsOpen ?? false;
            // The manual exposure boxes can be edited only in manual mode and the auto-exposure
            // time box only in auto mode.
            expTimeFloatBox.Enabled = deviceOpen && manualExpRadioButton.Checked;
            averagingIntBox.Enabled = deviceOpen && manualExpRadioButton.Checked;
            autoExpTimeFloatBox.Enabled = deviceOpen && autoExpRadioButton.Checked;

            // trigger controls (GALSAFEN Link only)
            bool isGalsafen = deviceOpen && spectr is GalsafenLinkSpectrometer && lastStatus == SpectrStatus.Idle;
            // Trigger settings can be changed only on an open GALSAFEN Link device that is Idle.
            externalTriggerCheckBox.Enabled = isGalsafen;
            edgeSelectionComboBox.Enabled = isGalsafen;
            triggerEachSpectrumCheckBox.Enabled = isGalsafen && (spectr as GalsafenLinkSpectrometer).SoftwareVersion >= new Version(4, 4, 1, 3);
        }

        /// <summary>
        /// Takes a single spectrum. The readoutTimer then polls every 50 ms and converts the
        /// result.
        /// </summary>
        public void runOnceButton_Click(object sender, EventArgs e)
        {
            takingContinuously = false;
            sweeping = false;

            try
            {
                // If StartExposure throws, the timer is never enabled and the status stays as it
                // was.
                spectr.StartExposure(1);  // take one spectrum
                readoutTimer.Enabled = true;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Cannot start exposure", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Starts continuous acquisition, either replacing the current spectrum or keeping all of
        /// them, depending on keepAllSpectra.
        /// </summary>
        public void runContinuouslyButton_Click(object sender, EventArgs e)
        {
            takingContinuously = true;
            // The mode chosen here already matches keepAllSpectra, so no restart is pending.
            keepAllSpectraHasJustChanged = false;
            sweeping = false;

            // The first auto-save falls one interval after the start. For example a 10 minute
            // setting started at t saves first at t + 10 min.
            autoSaveNextTime = DateTime.Now + TimeSpan.FromMinutes(Properties.Settings.Default.TakeContAutoSaveMinutes);

            try
            {
                // call StartExposure function
                if (keepAllSpectra == true)
                    spectr.StartExposure(-2);  // "running parallel", i.e. multiple spectra, accumulates all spectra
                else
                    spectr.StartExposure(-1);  // "running" i.e. continuously taking spectra
                readoutTimer.Enabled = true;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Cannot start exposure", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Called by the sweep form to take the first sweep spectrum. It has no try/catch, so a
        /// failing StartExposure is thrown to the caller. readoutTimer_Tick takes each later step.
        /// </summary>
        public void StartSweep(ParameterSweepForm sender)
        {
            takingContinuously = false;
            sweeping = true;
            parameterSweepForm = sender;
            spectr.StartExposure(1);
            readoutTimer.Enabled = true;
        }

        /// <summary>
        /// Starts a dark spectrum. Auto exposure and aux voltage may be switched off first; each
        /// switch sets a flag so that restoreSettingsAfterDark undoes it once the dark data arrives
        /// or the run is stopped.
        /// </summary>
        public void takeDarkButton_Click(object sender, EventArgs e)
        {
            takingContinuously = false;
            sweeping = false;

            // take dark spectrum
            try
            {
                // Flags are cleared first, so a failure below never leaves a restore pending from
                // an earlier dark run.
                turnAutoExpOnAfterDark = false;
                if ((spectr is IAutoExposure) && autoExpRadioButton.Checked)
                {
                    (spectr as IAutoExposure).AutoExposure = false;
                    manualExpRadioButton.Checked = true;
                    autoExpRadioButton.Enabled = false;
                    turnAutoExpOnAfterDark = true;
                }

                // turn off aux voltage/buzzer prior to taking dark spectrum.
                // QC note: there's no GUI element to turn this feature on/off any more; it's controlled by
                // the Turn Off for Dark checkbox under the Aux Voltage drop-down.
                turnAuxVoltageOnAfterDark = false;
                // Only applies when aux voltage is selected as on (index above 0) and the Turn off
                // for dark box is checked. The combo box keeps its selection so it can be
                // restored.
                if ((spectr is GalsafenLinkSpectrometer) && (auxVoltageComboBox.SelectedIndex > 0) && turnAuxVoltageOffForDarkCheckBox.Checked)
                {
                    (spectr as GalsafenLinkSpectrometer).AuxVoltageEnable = 0;
                    auxVoltageComboBox.Enabled = false;
                    turnAuxVoltageOnAfterDark = true;

                    // Gives the output 200 ms to switch off before the exposure starts; the UI
                    // thread is blocked for that time.
                    System.Threading.Thread.Sleep(200); // 200 ms
                }


                // take dark spectrum
                (spectr as ICalibrationSpectra).TakeDarkSpectrum();

                readoutTimer.Enabled = true;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Cannot start dark spectrum", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Undoes what takeDarkButton_Click switched off. It is called on every tick that reads
        /// spectra and on stop, and each flag is cleared after its restore, so later calls do
        /// nothing.
        /// </summary>
        void restoreSettingsAfterDark()
        {
            try
            {
                // Turns auto exposure on again on the device and in the UI, and re-enables the
                // Auto button that was disabled for the dark run.
                if (turnAutoExpOnAfterDark)
                {
                    (spectr as IAutoExposure).AutoExposure = true;
                    autoExpRadioButton.Checked = true;
                    autoExpRadioButton.Enabled = true;
                    turnAutoExpOnAfterDark = false;
                }
                if (turnAuxVoltageOnAfterDark)
                {
                    (spectr as GalsafenLinkSpectrometer).AuxVoltageEnable = auxVoltageComboBox.SelectedIndex;
                    auxVoltageComboBox.Enabled = true;
                    turnAuxVoltageOnAfterDark = false;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Cannot restore settings after dark spectrum", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Starts a reference spectrum on an ICalibrationSpectra device; readoutTimer collects it.
        /// </summary>
        public void takeRefButton_Click(object sender, EventArgs e)
        {
            takingContinuously = false;
            sweeping = false;

            // take reference/blank spectrum
            try
            {
                (spectr as ICalibrationSpectra).TakeReferenceSpectrum();

                readoutTimer.Enabled = true;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Cannot start reference spectrum", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Cancels the exposure, stops polling, refreshes the status, restores any settings changed
        /// for a dark run, and reports an unfinished sweep with false.
        /// </summary>
        public void stopButton_Click(object sender, EventArgs e)
        {
            // cancel exposure
            try
            {
                // Stop is disabled and repainted at once so the click shows before CancelExposure,
                // which may take time.
                stopButton.Enabled = false;
                stopButton.Update();
                spectr.CancelExposure();

                // Spectra that were not yet read are not collected after this point.
                readoutTimer.Enabled = false;
                statusChanged(spectr.GetStatus());
                restoreSettingsAfterDark();
                if (sweeping == true)
                    parameterSweepForm.SweepStopped(false);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Cannot stop exposure", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Polls the device while an acquisition runs. Each tick reads the status and unread count
        /// once, converts and stores every unread spectrum, refreshes auto-exposure values, steps
        /// any sweep, and stops the timer when the device is Idle.
        /// </summary>
        private void readoutTimer_Tick(object sender, EventArgs e)
        {
            // A tick that arrives while an earlier one is still pumping messages is dropped, not
            // queued.
            if (insideReadoutTimer)
                return;

            insideReadoutTimer = true;

            // Stays Idle if the status cannot be read. The catch block below then sets it
            // explicitly.
            SpectrStatus Status = SpectrStatus.Idle;

            // read spectrum
            try
            {
                // get spectral data
                Status = spectr.GetStatus(out int numUnreadSpectra);  // GetStatus is a command, so need to call only once
                // Zero unread spectra just means the exposure is still running; the status is
                // still checked below.
                if (numUnreadSpectra > 0)
                {
                    // Arriving data means any dark exposure has finished, so the settings switched
                    // off for it can be restored.
                    restoreSettingsAfterDark();

                    Stopwatch sw = Stopwatch.StartNew();

                    // use the multiple-spectra reading function if available
                    SpectrumData[] sd = new SpectrumData[numUnreadSpectra];
                    // A single spectrum, and any device other than GalsafenLinkSpectrometer, goes
                    // through the per-spectrum loop. In that loop sd has exactly numUnreadSpectra
                    // slots.
                    if (spectr is GalsafenLinkSpectrometer && numUnreadSpectra > 1)  // only Galsafen Link supports getting multiple spectra at once
                    {
                        // The array that comes back replaces sd. It holds every spectrum finished
                        // by now, which may be more than GetStatus counted; all of them are taken.
                        sd = (spectr as GalsafenLinkSpectrometer).GetAllSpectrumData();
                    } else
                    {
                        for (int i = 0; i < numUnreadSpectra; i++)
                        {
                            sd[i] = spectr.GetSpectrumData();
                        }
                    }
                    // Restarted without being read later, so this timer has no effect on the
                    // result.
                    sw.Restart();

                    // convert the spectra (if more than one, they are in the buffer in reverse order (i.e. last spectrum read comes first))
                    // convert GetSpectrumData result to SpectralData.SpectraSet)
                    spectraSet.SuspendEvents = true;
                    // Events are suspended while the batch is added and are resumed in the finally
                    // block, even when a conversion throws.
                    try
                    {
                        {
                            // Iterates over sd.Length rather than numUnreadSpectra, because the
                            // bulk read may return a different count.
                            for (int i = 0; i < sd.Length; i++)
                            {
                                // read spectrum data
                                // conversion call
                                SpectralData.Spectrum sp = AcquisitionTools.ConvertSpectrumFromDevice(sd[i], "current spectrum", spectraSet.GetNewColor(), DeviceWavelengths);
                                List<SpectrumCmd> cmds;

                                // The filter uses the current window, polynomial order, and
                                // derivative order from the filter panel, for example 15 points,
                                // order 3, derivative 0, and it is applied before the spectrum is
                                // stored.
                                if (applySGFilterCheckBox.Checked == true)
                                {
                                    
                                    AuxClasses.SavitzkyGolay SGfilter = new
                                        AuxClasses.SavitzkyGolay(sgNumPointsBox.Value, sgPolynOrderIntegerBox.Value, sgDerivOrderIntegerBox.Value);
                                    sp.Values = SGfilter.Apply(sp.Values);
                                    // A derivative has no defined intensity unit, so a new default
                                    // Unit is set.
                                    if (sgDerivOrderIntegerBox.Value > 0)   // derivative spectra don't have units defined
                                    {
                                        sp.IntensityUnit = new SpectralData.Unit();
                                    }
                                }

                                // check if device type, serial no. and user name have been changed -> prepare metadata change
                                cmds = AcquisitionTools.MergeWavelengthsAddMetadata(spectr, spectraSet, 
                                    new Spectrum[]{ sp } );

                                // During a sweep the sweep form names the spectrum, for example
                                // after the parameter value being stepped.
                                if (sweeping)
                                {
                                    sp.Name = parameterSweepForm.GetCurrentSpectrumName(sp);
                                }

                                // check if a "current" spectrum exists that we can replace
                                if (spectraSet.LastSpectrumIsCurrent)
                                {
                                    // A spectrum still marked current is replaced in place at the
                                    // last index, so single and non-keeping runs show one updating
                                    // spectrum instead of a growing list.
                                    cmds.Add(new ReplaceSpectrumCmd(sp, spectraSet.Count - 1, spectraSet, "Replace spectrum"));
                                }
                                else
                                {
                                    cmds.Add(new AddSpectrumCmd(sp, spectraSet));
                                }

                                // Keeping marks the spectrum as no longer current, so the next one
                                // is added rather than replacing it.
                                if (keepAllSpectra || sweeping)
                                {
                                    cmds.Add(new KeepCurrentSpectrumCmd(spectraSet));
                                }

                                // With the only-show-last setting on, every spectrum in the set is
                                // hidden before the new one is added, so only the newest remains
                                // visible.
                                if (keepAllSpectra && takingContinuously && Properties.Settings.Default.TakeContOnlyShowLast)
                                {
                                    // hide all other spectra before showing the current one
                                    for (int n = 0; n < spectraSet.Count; n++)
                                        spectraSet[n].Visible = false;
                                }

                                // The metadata, add or replace, and keep steps are applied
                                // together as one command named "Add new spectrum".
                                spectraSet.Do(new SpectralData.CombinedCmd(cmds, "Add new spectrum", spectraSet));

                                // auto-save spectra?
                                if (takingContinuously && Properties.Settings.Default.TakeContAutoSaveSpectra)
                                {
                                    // The next save time advances from the previous scheduled
                                    // time, not from now. With a 5 minute interval, a save due at
                                    // t + 5 that runs at t + 5.2 sets the next one to t + 10.
                                    if (DateTime.Now >= autoSaveNextTime)
                                    {
                                        // The file name uses dots instead of colons in the time
                                        // because Windows file names cannot contain colons.
                                        // SaveAsZipFile chooses the storage form.
                                        Cursor.Current = Cursors.WaitCursor;

                                        // prepare file name
                                        string fn = Path.Combine(Properties.Settings.Default.TakeContAutoSaveFolder,
                                            DateTime.Now.ToString("yyyy-MM-dd HH.mm.ss", CultureInfo.InvariantCulture) + " auto-saved spectra.spz");

                                        // save file
                                        try
                                        {
                                            spectraSet.Save(fn, Properties.Settings.Default.SaveAsZipFile);
                                            // After a successful save the set is emptied, so each
                                            // auto-saved file holds only spectra from its own
                                            // interval.
                                            spectraSet.Do(new DeleteAllSpectraCmd(spectraSet));

                                        }
                                        catch (Exception e2)
                                        {
                                            // On a save error the remaining spectra of this
                                            // batch are still added and the handler runs to its
                                            // end. Setting autoSaveNextTime to DateTime.MaxValue
                                            // stops further auto-saves for this run, but
                                            // acquisition continues.
                                            autoSaveNextTime = DateTime.MaxValue;
                                            Cursor.Current = Cursors.Default;
                                            MessageBox.Show(e2.Message, "Cannot Save Spectra Automatically", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                            continue;
                                        }

                                        // increment auto-save timestamp
                                        autoSaveNextTime = autoSaveNextTime + TimeSpan.FromMinutes(Properties.Settings.Default.TakeContAutoSaveMinutes);

                                        Cursor.Current = Cursors.Default;
                                    }
                                }

                            } // for i
                            sw.Restart();
                        }
                    }
                    finally { spectraSet.SuspendEvents = false; }
                    // if we have received new spectra and something has changed -> send command again
                    if (keepAllSpectraHasJustChanged)
                    {
                        // The exposure is restarted only if the run is still going and is
                        // continuous. The flag is cleared in either case.
                        if (Status != SpectrStatus.Idle && takingContinuously)
                        {
                            if (keepAllSpectra == true)
                                spectr.StartExposure(-2);  // "running parallel", i.e. multiple spectra, accumulates all spectra
                            else
                                spectr.StartExposure(-1);  // "running" i.e. continuously taking spectra
                        }

                        keepAllSpectraHasJustChanged = false;
                    }

                } // if (numUnreadSpectra > 0)

                // update exposure time controls (if automatic exposure)
                if ((spectr is IAutoExposure) && (spectr as IAutoExposure).AutoExposure)
                {
                    // Refreshes the exposure and averaging the device chose on its own, on each
                    // tick with new data or otherwise at most every 250 ms.
                    if (numUnreadSpectra > 0 || Environment.TickCount - updateValuesOldTick > 250)
                    {
                        expTimeFloatBox.Value = spectr.ExposureTime * 1000.0F;  // in ms
                        averagingIntBox.Value = spectr.Averaging;
                        updateValuesOldTick = Environment.TickCount;
                    }
                }

                // handle sweeps
                if (numUnreadSpectra > 0 && sweeping)
                {
                    // After each sweep spectrum the sweep form sets the next parameter value on
                    // the device, and the displayed exposure time and trigger delay are reloaded
                    // from it.
                    bool sweepDone = parameterSweepForm.SetNextSweepValue();
                    expTimeFloatBox.Value = spectr.ExposureTime * 1000.0F;
                    if (spectr is GalsafenLinkSpectrometer)
                    {
                        triggerDelayFloatBox.Value = (spectr as GalsafenLinkSpectrometer).TriggerDelay * 1000.0F;
                    }
                    // When SetNextSweepValue returns true another single exposure starts.
                    // Otherwise the sweep form is told the sweep stopped, passing true.
                    if (sweepDone)
                    {
                        spectr.StartExposure(1);
                        Status = spectr.GetStatus(out numUnreadSpectra);
                        // If spectra are already waiting after the restart, the status is forced
                        // to TakingSpectrum so the timer keeps running and reads them next tick.
                        if (numUnreadSpectra > 0)
                            Status = SpectrStatus.TakingSpectrum;
                    } else
                    {
                        parameterSweepForm.SweepStopped(true);
                    }
                }


                // stop timer if exposure is done
                if (Status == SpectrStatus.Idle)
                {
                    // Polling stops once the device is Idle. Any spectra counted on this tick have
                    // already been read above.
                    readoutTimer.Enabled = false;
                }
            }
            catch (Exception ex)
            {
                readoutTimer.Enabled = false;
                MessageBox.Show(ex.Message, "Cannot read spectrum from device", MessageBoxButtons.OK, MessageBoxIcon.Error);
                // When an error occurs with a device connected, the exposure is cancelled and the
                // status is set to Idle so the run buttons become usable again. A device that is
                // gone cannot cancel either, so that error is ignored. Without a device, the status
                // cannot be read and NotConnected is used instead.
                if (spectr == null)
                    Status = SpectrStatus.NotConnected;  // (without device, we cannot get the status...)
                else
                {
                    try
                    {
                        spectr.CancelExposure();
                    }
                    catch
                    {
                    }
                    Status = SpectrStatus.Idle;
                }
                if (sweeping)
                {
                    parameterSweepForm.SweepStopped(false);
                }
            }

            // update status?
            if (Status != lastStatus)
                statusChanged(Status);

            // The tick runs on the UI thread, so pending input and paint messages are processed
            // before the guard is released.
            Application.DoEvents();  // let the GUI handle events to not slow down GUI massively !!

            insideReadoutTimer = false;
        }

        /// <summary>
        /// Builds a ChangeMetaDataCmd when the set's device name, manufacturer, serial number, or
        /// user name differs from the current device and user. Returns null when all four already
        /// match, so callers must handle null.
        /// </summary>
        public SpectrumCmd AddSpectraSetMetaData()
        {
            string user = Properties.Settings.Default.UseWindowsUserName ? Environment.UserName : Properties.Settings.Default.CustomUserName;

            // The user is the Windows user name or a custom name, depending on UseWindowsUserName.
            if (spectraSet.DeviceName != spectr.DeviceName ||
                spectraSet.DeviceManufacturer != spectr.Manufacturer ||
                spectraSet.DeviceSerialNo != spectr.SerialNumber ||
                 spectraSet.UserName != user)
                return new ChangeMetaDataCmd(spectr.DeviceName, spectr.Manufacturer, spectr.SerialNumber, user, spectraSet);
            else
                return null;
        }

        /// <summary>
        /// Sends an exposure time typed by the user to the open device.
        /// </summary>
        private void expTimeFloatBox_ValueChangedByUser(object sender, EventArgs e)
        {
            if (spectr == null || !spectr.IsOpen)
                return;

            try
            {
                // Milliseconds become seconds, for example 50 ms becomes 0.05 s.
                spectr.ExposureTime = expTimeFloatBox.Value * 0.001F;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Cannot set exposure time", MessageBoxButtons.OK, MessageBoxIcon.Error);
                // When the device refuses the value, the box is reset to the time the device
                // actually has.
                expTimeFloatBox.Value = spectr.ExposureTime * 1000.0F;
            }
        }

        /// <summary>
        /// Sends the averaging count to the device and, on refusal, shows the device's value again.
        /// A failure while reading it back is ignored so only one message is shown.
        /// </summary>
        private void averagingIntBox_ValueChangedByUser(object sender, EventArgs e)
        {
            if (spectr == null || !spectr.IsOpen)
                return;
            try
            {
                spectr.Averaging = averagingIntBox.Value;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Cannot set averaging", MessageBoxButtons.OK, MessageBoxIcon.Error);
                try
                {
                    averagingIntBox.Value = spectr.Averaging;
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Sends the target auto-exposure time in seconds to an IAutoExposure device; on failure it
        /// re-reads the device value the same way the averaging handler does.
        /// </summary>
        private void autoExpTimeFloatBox_ValueChangedByUser(object sender, EventArgs e)
        {
            if (spectr == null || !spectr.IsOpen)
                return;
            if (!(spectr is IAutoExposure))
                return;

            try
            {
                (spectr as IAutoExposure).AutoExposureTime = autoExpTimeFloatBox.Value * 0.001F;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Cannot set auto exposure time", MessageBoxButtons.OK, MessageBoxIcon.Error);
                try
                {
                    autoExpTimeFloatBox.Value = (spectr as IAutoExposure).AutoExposureTime * 1000.0F;
                }
                catch
                {
                }
            }
        }


        /// <summary>
        /// Switches the device between auto and manual exposure. The device may change exposure
        /// time and averaging when switching, so both are reloaded afterwards.
        /// </summary>
        private void expRadioButton_Clicked(object sender, EventArgs e)
        {
            if (spectr == null || !spectr.IsOpen)
                return;
            if (!(spectr is IAutoExposure))
                return;

            try
            {
                (spectr as IAutoExposure).AutoExposure = autoExpRadioButton.Checked;
                expTimeFloatBox.Value = spectr.ExposureTime * 1000.0F;
                averagingIntBox.Value = spectr.Averaging;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Cannot set exposure mode", MessageBoxButtons.OK, MessageBoxIcon.Error);

                // If switching failed, the radio buttons are reset to the mode the device reports.
                if ((spectr as IAutoExposure).AutoExposure)
                    autoExpRadioButton.Checked = true;
                else
                    manualExpRadioButton.Checked = true;
            }

            // Re-enables only the boxes that match the new mode without changing the status.
            statusChanged(lastStatus);  // call to enable/disable relevant controls
        }

        /// <summary>
        /// Reads the device temperature in degrees Celsius, shows it, appends it to the temperature
        /// log, and raises TemperatureMeasured.
        /// </summary>
        private void temperatureTimer_Tick(object sender, EventArgs e)
        {
            if (spectr == null || !spectr.IsOpen)
                return;

            try
            {
                float T = spectr.ActualTemperature;  // in Celcius
                // Values below absolute zero mean unknown and show as an empty label, but they are
                // still logged.
                if (T < -273.15F)  // means unknown
                {
                    temperatureLabel.Text = "";
                }
                else
                {
                    temperatureLabel.Text = "T = " + T.ToString("0.0") + " °C";
                }
                TemperatureLog_Time.Add(DateTime.Now);
                TemperatureLog_Temp.Add(T);
                TemperatureMeasured?.Invoke(this, EventArgs.Empty);
            }
            catch
            {
                temperatureLabel.Text = "T = ?";
                // After one failed read the timer stays off until the next DoSpectrometerChanged
                // enables it again, and the label keeps showing "T = ?".
                temperatureTimer.Enabled = false;
            }
        }

        /// <summary>
        /// Maps the committed combo box index to the device unit in the same order that
        /// DoSpectrometerChanged uses. Indexes outside 0 to 5 leave the device unchanged.
        /// </summary>
        private void intensityUnitComboBox_SelectionChangeCommitted(object sender, EventArgs e)
        {
            try
            {
                if (spectr is ICalibrationSpectra)
                    switch (intensityUnitComboBox.SelectedIndex)
                    {
                        case 0:
                            (spectr as ICalibrationSpectra).IntensityUnit = SpectrIntensityUnits.Counts;
                            break;
                        case 1:
                            (spectr as ICalibrationSpectra).IntensityUnit = SpectrIntensityUnits.CountsPerMs;
                            break;
                        case 2:
                            (spectr as ICalibrationSpectra).IntensityUnit = SpectrIntensityUnits.Transmittance;
                            break;
                        case 3:
                            (spectr as ICalibrationSpectra).IntensityUnit = SpectrIntensityUnits.Reflectance;
                            break;
                        case 4:
                            (spectr as ICalibrationSpectra).IntensityUnit = SpectrIntensityUnits.Absorbance;
                            break;
                        case 5:
                            (spectr as ICalibrationSpectra).IntensityUnit = SpectrIntensityUnits.Calibrated;
                            break;
                    }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Cannot set intensity unit", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Sets dark subtraction on ICalibrationSpectra devices; other devices are left unchanged.
        /// </summary>
        private void subtractDarkCheckBox_Click(object sender, EventArgs e)
        {
            try
            {
                if (spectr is ICalibrationSpectra)
                    (spectr as ICalibrationSpectra).SubtractDark = subtractDarkCheckBox.Checked;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Cannot set dark compensation", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Sets the lamp output on an OceanOoiSpectrometer; for any other device nothing is sent.
        /// </summary>
        private void lampEnableCheckBox_Click(object sender, EventArgs e)
        {
            try
            {
                if (spectr is OceanOoiSpectrometer)
                    (spectr as OceanOoiSpectrometer).LampEnable = lampEnableCheckBox.Checked;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Cannot Set Lamp", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Reachable only when the box is enabled, which DoSpectrometerChanged limits to GALSAFEN
        /// Link devices.
        /// </summary>
        private void turnOffLedsCheckBox_Click(object sender, EventArgs e)
        {
            try
            {
                (spectr as GalsafenLinkSpectrometer).TurnOffLeds = turnOffLedsCheckBox.Checked;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Cannot change LEDs", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Enabled only for an Idle GALSAFEN Link device (see statusChanged). The device error
        /// message is shown if the change is refused.
        /// </summary>
        private void externalTriggerCheckBox_Click(object sender, EventArgs e)
        {
            try
            {
                (spectr as GalsafenLinkSpectrometer).UseExternalTrigger = externalTriggerCheckBox.Checked;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Cannot set external trigger", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void triggerEachSpectrumCheckBox_Click(object sender, EventArgs e)
        {
            try
            {
                (spectr as GalsafenLinkSpectrometer).TriggerEachSpectrumInAvgCycle = triggerEachSpectrumCheckBox.Checked;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Cannot set external trigger", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

        }

        /// <summary>
        /// Casts the index back to TriggerEdges, the reverse of the mapping in
        /// DoSpectrometerChanged, so item order must match the enum.
        /// </summary>
        private void edgeSelectionComboBox_SelectionChangeCommitted(object sender, EventArgs e)
        {
            try
            {
                (spectr as GalsafenLinkSpectrometer).TriggerEdge = (GalsafenLinkSpectrometer.TriggerEdges)edgeSelectionComboBox.SelectedIndex;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Cannot configure trigger", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// The delay is shown in milliseconds and sent in seconds, for example 2.5 ms becomes
        /// 0.0025 s.
        /// </summary>
        private void triggerDelayFloatBox_ValueChangedByUser(object sender, EventArgs e)
        {
            try
            {
                (spectr as GalsafenLinkSpectrometer).TriggerDelay = triggerDelayFloatBox.Value * 0.001F;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Cannot set trigger in delay", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Only stores the option; takeDarkButton_Click reads the checkbox itself when it starts a
        /// dark spectrum.
        /// </summary>
        private void turnAuxVoltageOffForDarkCheckBox_Click(object sender, EventArgs e)
        {
            Properties.Settings.Default.TurnAuxVoltageOffForDark = turnAuxVoltageOffForDarkCheckBox.Checked;
        }

        /// <summary>
        /// Fires only on user changes, so setting the index from code does not write to the device.
        /// The index is sent as is: 0 off, 1 on, 2 on during exposure.
        /// </summary>
        private void auxVoltageComboBox_SelectionChangeCommitted(object sender, EventArgs e)
        {
            try
            {
                (spectr as GalsafenLinkSpectrometer).AuxVoltageEnable = auxVoltageComboBox.SelectedIndex;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Cannot change Aux Voltage", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

        }

        /// <summary>
        /// Unlike SelectionChangeCommitted, SelectedIndexChanged also fires when code sets the
        /// index, so the dark option follows both. It is disabled for Off and for no selection
        /// (-1).
        /// </summary>
        private void auxVoltageComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            turnAuxVoltageOffForDarkCheckBox.Enabled = auxVoltageComboBox.SelectedIndex > 0; // grey it out if Aux voltage off
        }


        /// <summary>
        /// Both gain buttons share this handler. Low sets gain 0, and any other sender sets gain 1.
        /// </summary>
        private void gainRadioButton_Clicked(object sender, EventArgs e)
        {

            try
            {
                
                if (sender == lowGainRadioButton)
                {
                    spectr.SensorGain = 0;

                }
                else
                {
                    spectr.SensorGain = 1;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Cannot set sensor gain", MessageBoxButtons.OK, MessageBoxIcon.Error);

            }
        }

        /// <summary>
        /// Changes the wavelength unit only while no stored spectra would be left in the old unit.
        /// A lone spectrum still marked current is deleted so the next reading is taken in the new
        /// unit; any other non-empty list refuses the change and restores the previous selection.
        /// </summary>
        private void wavelengthUnitComboBox_SelectionChangeCommitted(object sender, EventArgs e)
        {
            if (spectraSet.Count > 0)
            {
                if (spectraSet.Count == 1 && spectraSet.LastSpectrumIsCurrent)
                {
                    spectraSet.Do(new DeleteSpectrumCmd(new int[] { 0 }, spectraSet));
                }
                else {
                    MessageBox.Show("It is currently not possible to change the wavelength unit while there are spectra in the list. To continue, please delete all spectra and try again.", "Spectrum list is not empty", 
                        MessageBoxButtons.OK, MessageBoxIcon.Error);
                    wavelengthUnitComboBox.SelectedIndex = Properties.Settings.Default.SelectedWavelengthUnit;
                    return;
                }
            }

            // DeviceWavelengths reads this setting on the next conversion and rebuilds its cached
            // copy for the new unit.
            Properties.Settings.Default.SelectedWavelengthUnit = wavelengthUnitComboBox.SelectedIndex;
        }
    }
}
