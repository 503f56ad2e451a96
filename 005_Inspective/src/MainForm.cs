using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Media;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using AuxClasses;
using DeviceClasses;
using Inspective.Properties;
using Inspective.UserControls;
using Icons;
using Inspective.Dialogs;
using SpectralData;

namespace Inspective
{
	public partial class MainForm : Form, IMessageFilter
	{
		private Spectrometer spectr;
		private List<string> recentFiles;
		private DeviceNotification deviceNotifier;
		private SpectraSet spectraSet = new SpectraSet();

		private SpectrumValuesForm spectrumValuesForm;
		private SpectrumPropertiesForm spectrumPropertiesForm;
		private ParameterSweepForm parameterSweepForm;
		private PeakWidthDiagram peakWidthDiagram;
		private TemperatureLogForm temperatureLogForm;

		private int openSaveFileDialogFilterIndex = 1;

		private PictureBox quickStartGuideBox;

		private string wavesPath;
		private string spectraGryphPath;
		private int menuIconSize;
		private int toolbarIconSize;

		private string[] wavesPathCandidates = new string[]
		{
			"C:\\Program Files (x86)\\Minetia\\Waves\\Waves.exe",
			"C:\\Program Files\\Minetia\\Waves\\Waves.exe",
			"C:\\Program Files (x86)\\RalbeTec\\Waves\\Waves.exe",
			"C:\\Program Files\\RalbeTec\\Waves\\Waves.exe"
		};

		private string[] spectraGryphPathCandidates = new string[]
		{
			"c:\\Program Files (x86)\\Spectragryph 1.2\\SpectraGryph.exe",
			"c:\\Program Files\\Spectragryph 1.2\\SpectraGryph.exe"
		};

		private IContainer components;
		private MenuStrip menuStrip1;
		private ToolStripMenuItem fileMainMenu;
		private ToolStripMenuItem clearAllMainMenu;
		private ToolStripMenuItem openMainMenu;
		private ToolStripSeparator toolStripSeparator;
		private ToolStripSeparator toolStripSeparator1;
		private ToolStripMenuItem printToolStripMenuItem;
		private ToolStripMenuItem printPreviewToolStripMenuItem;
		private ToolStripSeparator toolStripSeparator2;
		private ToolStripMenuItem exitMainMenu;
		private ToolStripMenuItem undoToolStripMenuItem;
		private ToolStripMenuItem redoToolStripMenuItem;
		private ToolStripSeparator toolStripSeparator3;
		private ToolStripMenuItem cutToolStripMenuItem;
		private ToolStripMenuItem copyToolStripMenuItem;
		private ToolStripMenuItem pasteToolStripMenuItem;
		private ToolStripSeparator toolStripSeparator4;
		private ToolStripMenuItem selectAllMainMenu;
		private ToolStripMenuItem measureTemporalNoiseMainMenu;
		private ToolStripMenuItem optionsToolStripMenuItem;
		private ToolStripSeparator toolStripSeparator5;
		private ToolStripMenuItem editMainMenu;
		private ToolStripMenuItem toolsMainMenu;
		private ToolStripMenuItem helpMainMenu;
		private ToolStripMenuItem systemInformationMainMenu;
		private ToolStripMenuItem aboutMainMenu;
		private ToolStripMenuItem saveMainMenu;
		private ToolStripMenuItem saveAsMainMenu;
		private ToolStripMenuItem openRecentFileMainMenu;
		private SpectrumDiagram spectrumDiagram1;
		private SplitContainer splitContainer1;
		private SplitContainer splitContainer2;
		private ToolStrip toolStrip1;
		private SpectraList spectraList1;
		private ToolStripButton clearAllToolStripButton;
		private ToolStripButton openToolStripButton;
		private ToolStripButton saveToolStripButton;
		private ToolStripSeparator toolStripSeparator6;
		private ToolStripMenuItem deleteSelectedMainMenu;
		private SpectrometerPanel spectrometerPanel1;
		private ToolStripMenuItem DeviceMainMenu;
		private ToolStripMenuItem openDeviceMainMenu;
		private ToolStripMenuItem closeDeviceMainMenu;
		private ToolStripSeparator toolStripSeparator7;
		private SpectrumProperties spectrumProperties1;
		private ToolStripMenuItem deviceSettingsMainMenu;
		private ToolStripMenuItem spectrumValuesMainMenu;
		private ToolStripMenuItem quickStartGuideMainMenu;
		private ToolStripSeparator toolStripMenuItem1;
		private ToolStripMenuItem debugToolStripMenuItem;
		private ToolStripMenuItem sweepSamplingPointMainMenu;
		private ToolStripMenuItem readUserDataMainMenu;
		private ToolStripMenuItem saveUserDataMainMenu;
		private ToolStripMenuItem saveHistogramMainMenu;
		private ToolStrip toolStrip2;
		private ToolStripButton keepToolStripButton;
		private ToolStripSeparator toolStripSeparator11;
		private ToolStripButton showAllToolStripButton;
		private ToolStripButton hideAllToolStripButton;
		private ToolStripButton undoToolStripButton;
		private ToolStripButton redoToolStripButton;
		private ToolStripMenuItem addSpectrumFileMainMenu;
		private ToolStripMenuItem duplicateMainMenu;
		private ToolStripMenuItem modifyToolStripMenuItem;
		private ToolStripMenuItem arithmeticOperationsMainMenu;
		private ToolStripSeparator toolStripMenuItem3;
		private ToolStripMenuItem resetDiagramColorsMainMenu;
		private ToolStripMenuItem addAverageSelectedSpectraMainMenu;
		private ToolStripMenuItem addStdDevSelectedSpectraMainMenu;
		private ToolStripMenuItem spectrumPropertiesMainMenu;
		private ToolStripSeparator toolStripMenuItem5;
		private ToolStripMenuItem test2ndOrderMainMenu;
		private ToolStripSeparator toolStripMenuItem6;
		private ToolStripMenuItem deviceTestSpectraMainMenu;
		private ToolStripMenuItem testCommunicationMainMenu;
		private ToolStripSeparator toolStripMenuItem8;
		private ToolStripButton DeleteToolStripButton;
		private ToolStripSeparator toolStripSeparator8;
		private ToolStripButton keepAllToolStripButton;
		private ToolStripSeparator toolStripSeparator9;
		private ToolStripMenuItem testImageLagMainMenu;
		private ToolStripMenuItem measureAcquisitionSpeedMainMenu;
		private ToolStripMenuItem writeCalibrationMainMenu;
		private ToolStripMenuItem writeDarkSpectrumMainMenu;
		private ToolStripMenuItem writeRefSpectrumMainMenu;
		private ToolStripMenuItem writeSensCalMainMenu;
		private ToolStripMenuItem readCalibrationMainMenu;
		private ToolStripMenuItem readDarkSpectrumMainMenu;
		private ToolStripMenuItem ReadRefSpectrumMainMenu;
		private ToolStripMenuItem readSensCalMainMenu;
		private ToolStripMenuItem restoreFactoryCalMainMenu;
		private ToolStripMenuItem restoreFactoryDarkSpecMainMenu;
		private ToolStripMenuItem restoreFactorySensCalMainManu;
		private ToolStripMenuItem debugWriteCalibrationMainMenu;
		private ToolStripMenuItem writeOffsetSpecLowGainMainMenu;
		private ToolStripMenuItem writeFactoryDarkSpecMainMenu;
		private ToolStripMenuItem writeFactorySensCalMainMenu;
		private ToolStripMenuItem debugReadCalibrationMainMenu;
		private ToolStripMenuItem readOffsetSpecLowGainMainMenu;
		private ToolStripMenuItem readFactoryDarkSpecMainMenu;
		private ToolStripMenuItem readFactorySensCalMainMenu;
		private ToolStripMenuItem deleteCalibrationMainManu;
		private ToolStripMenuItem deleteDarkSpectrumMainMenu;
		private ToolStripMenuItem deleteRefSpectrumMainMenu;
		private ToolStripMenuItem deleteSensCalMainMenu;
		private ToolStripMenuItem debugDeleteCalibrationMainMenu;
		private ToolStripMenuItem deleteOffsetSpecLowGainMainMenu;
		private ToolStripMenuItem deleteFactoryDarkSpecMainMenu;
		private ToolStripMenuItem deleteFactorySensCalMainMenu;
		private ToolStripSeparator toolStripMenuItem10;
		private ToolStripSeparator toolStripMenuItem2;
		private ToolStripMenuItem acquireToolStripMenuItem;
		private ToolStripMenuItem runOnceMainMenu;
		private ToolStripMenuItem runContinuouslyMainMenu;
		private ToolStripMenuItem stopMainMenu;
		private ToolStripSeparator toolStripMenuItem9;
		private ToolStripMenuItem takeDarkSpectrumMainMenu;
		private ToolStripMenuItem takeReferenceSpectrumMainMenu;
		private ToolStripMenuItem devicePropertiesMainMenu;
		private ToolStripSeparator toolStripMenuItem4;
		private ToolStripMenuItem calibrateSensitivityMainMenu;
		private ToolStripSeparator toolStripMenuItem11;
		private ToolStripMenuItem firmwareUpdateMainMenu;
		private ToolStripMenuItem readReflecStandardMainMenu;
		private ToolStripMenuItem writeReflecStandardMainMenu;
		private ToolStripMenuItem deleteReflecStandardMainMenu;
		private ToolStripMenuItem saveSelectedMainMenu;
		private ToolStripMenuItem saveAndOpenInSpectraGryphMainMenu;
		private ToolStripMenuItem measureOffsetSpectrumMainMenu;
		private ToolStripMenuItem applySmoothingMainMenu;
		private ToolStripMenuItem sortSpectraMainMenu;
		private ToolStripMenuItem sortByNameMainMenu;
		private ToolStripMenuItem sortByDateMainMenu;
		private ToolStripMenuItem sortByValueFromNameMainMenu;
		private ToolStripMenuItem testWatchdogMainMenu;
		private ToolStripSeparator toolStripMenuItem7;
		private ToolStripMenuItem testOpenDeviceMainMenu;
		private ToolStripMenuItem peakWidthDiagramMainMenu;
		private ToolStripMenuItem addSelectionAverageToNameMainMenu;
		private ToolStripSeparator toolStripMenuItem12;
		private ToolStripMenuItem readAllCalibrSpectraMainMenu;
		private ToolStripMenuItem readOffsetSpecHighGainMainMenu;
		private ToolStripMenuItem writeOffsetSpecHighGainMainMenu;
		private ToolStripMenuItem deleteOffsetSpecHighGainMainMenu;
		private ToolStripMenuItem readEvalSpectrumMainMenu;
		private ToolStripMenuItem writeEvalSpectrumMainMenu;
		private ToolStripMenuItem deleteEvalSpectrumMainMenu;
		private ToolStripMenuItem diagnosticInformationMainMenu;
		private ToolStripSeparator toolStripMenuItem13;
		private ToolStripMenuItem parameterSweepMainMenu;
		private ToolStripMenuItem showTriggerSettingsMainMenu;
		private ToolStripMenuItem calibrateWavelengthsMainMenu;
		private ToolStripMenuItem addColorimetricValuesMainMenu;
		private ToolStripButton saveAsToolStripButton;
		private ToolStripMenuItem saveAndOpenInWavesMainMenu;
		private ToolStripMenuItem fastAcquisitionMainMenu;
		private ToolStripMenuItem adjustOffsetMainMenu;
		private ToolStripMenuItem scaleMainMenu;
		private ToolStripMenuItem differentiateMainMenu;
		private ToolStripMenuItem changeWavelengthsMainMenu;
		private ToolStripMenuItem addMaximumSelectedSpectraMainMenu;
		private ToolStripMenuItem exportToMainMenu;
		private ToolStripMenuItem exportToExcelMainMenu;
		private ToolStripMenuItem showTemperatureLogMainMenu;
		private ToolStripSeparator toolStripMenuItem14;
		private ToolStripMenuItem saveFactoryDevicePropertiesMainMenu;
		private ToolStripMenuItem restoreFactoryDevicePropertiesMainMenu;

		public MainForm()
		{
			AuxClasses.DpiConverter.DeviceDpi = this.DeviceDpi;

			InitializeComponent();

			Application.AddMessageFilter(this);

			menuIconSize = AuxClasses.DpiConverter.DeviceDpi == 96 ? 16 : 48;
			openMainMenu.Image = Icons.Icons.GetIcon("document-open.png", menuIconSize);
			saveMainMenu.Image = Icons.Icons.GetIcon("document-save.png", menuIconSize);
			saveAsMainMenu.Image = Icons.Icons.GetIcon("document-save-as.png", menuIconSize);
			clearAllMainMenu.Image = Icons.Icons.GetIcon("EmptySheet.png", menuIconSize);
			printToolStripMenuItem.Image = Icons.Icons.GetIcon("document-print.png", menuIconSize);
			printPreviewToolStripMenuItem.Image = Icons.Icons.GetIcon("document-print-preview.png", menuIconSize);
			undoToolStripMenuItem.Image = Icons.Icons.GetIcon("edit-undo.png", menuIconSize);
			redoToolStripMenuItem.Image = Icons.Icons.GetIcon("edit-redo.png", menuIconSize);
			cutToolStripMenuItem.Image = Icons.Icons.GetIcon("edit-cut.png", menuIconSize);
			copyToolStripMenuItem.Image = Icons.Icons.GetIcon("edit-copy.png", menuIconSize);
			pasteToolStripMenuItem.Image = Icons.Icons.GetIcon("edit-paste.png", menuIconSize);
			deleteSelectedMainMenu.Image = Icons.Icons.GetIcon("edit-delete.png", menuIconSize);
			selectAllMainMenu.Image = Icons.Icons.GetIcon("edit-select-all.png", menuIconSize);
			optionsToolStripMenuItem.Image = Icons.Icons.GetIcon("applications-system.png", menuIconSize);
			quickStartGuideMainMenu.Image = Icons.Icons.GetIcon("help-about.png", menuIconSize);
			openDeviceMainMenu.Image = Icons.Icons.GetIcon("AddConnection.png", menuIconSize);
			closeDeviceMainMenu.Image = Icons.Icons.GetIcon("Disconnect.png", menuIconSize);
			runOnceMainMenu.Image = Icons.Icons.GetIcon("RunOnceSmaller.png", menuIconSize);
			runContinuouslyMainMenu.Image = Icons.Icons.GetIcon("RunSmaller.png", menuIconSize);
			stopMainMenu.Image = Icons.Icons.GetIcon("StopSmaller.png", menuIconSize);
			deviceSettingsMainMenu.Image = Icons.Icons.GetIcon("DeviceSettings.png", menuIconSize);
			testWatchdogMainMenu.Image = Icons.Icons.GetIcon("TestWatchdog.png", menuIconSize);

			toolbarIconSize = this.LogicalToDeviceUnits(16);
			openToolStripButton.Image = Icons.Icons.GetIcon("document-open.png", toolbarIconSize);
			saveToolStripButton.Image = Icons.Icons.GetIcon("document-save.png", toolbarIconSize);
			saveAsToolStripButton.Image = Icons.Icons.GetIcon("document-save-as.png", toolbarIconSize);
			clearAllToolStripButton.Image = Icons.Icons.GetIcon("EmptySheet.png", toolbarIconSize);
			DeleteToolStripButton.Image = Icons.Icons.GetIcon("edit-delete.png", toolbarIconSize);
			undoToolStripButton.Image = Icons.Icons.GetIcon("edit-undo.png", toolbarIconSize);
			redoToolStripButton.Image = Icons.Icons.GetIcon("edit-redo.png", toolbarIconSize);
			keepToolStripButton.Image = Icons.Icons.GetIcon("Pushpin.png", toolbarIconSize);
			keepAllToolStripButton.Image = Icons.Icons.GetIcon("Pushpins.png", toolbarIconSize);
			takeDarkSpectrumMainMenu.Image = Icons.Icons.GetIcon("LightbulbDark.png", toolbarIconSize);
			takeReferenceSpectrumMainMenu.Image = Icons.Icons.GetIcon("Lightbulb.png", toolbarIconSize);

			spectrometerPanel1.runOnceButton.Image = Icons.Icons.GetIcon("RunOnce.png", toolbarIconSize);
			spectrometerPanel1.runContinuouslyButton.Image = Icons.Icons.GetIcon("Run.png", toolbarIconSize);
			spectrometerPanel1.stopButton.Image = Icons.Icons.GetIcon("Stop.png", toolbarIconSize);
			spectrometerPanel1.takeDarkButton.Image = Icons.Icons.GetIcon("LightbulbDark.png", toolbarIconSize);
			spectrometerPanel1.takeRefButton.Image = Icons.Icons.GetIcon("Lightbulb.png", toolbarIconSize);

			spectrumDiagram1.moveToolButton.Image = Icons.Icons.GetIcon("MoveTool.png", toolbarIconSize);
			spectrumDiagram1.selectToolButton.Image = Icons.Icons.GetIcon("SelectTool.png", toolbarIconSize);
			spectrumDiagram1.zoomToolButton.Image = Icons.Icons.GetIcon("ZoomTool.png", toolbarIconSize);

			if (AuxClasses.DpiConverter.DeviceDpi != 96)
			{
				if (showAllToolStripButton.Image is Bitmap)
				{
					Bitmap o = showAllToolStripButton.Image as Bitmap;
					this.ScaleBitmapLogicalToDevice(ref o);
					showAllToolStripButton.Image = o;
				}
				if (hideAllToolStripButton.Image is Bitmap)
				{
					Bitmap o = hideAllToolStripButton.Image as Bitmap;
					this.ScaleBitmapLogicalToDevice(ref o);
					hideAllToolStripButton.Image = o;
				}
			}

			//hidden buttons:
			debugToolStripMenuItem.Visible = false;
			cutToolStripMenuItem.Visible = false;
			copyToolStripMenuItem.Visible = false;
			pasteToolStripMenuItem.Visible = false;
			printToolStripMenuItem.Visible = false;
			printPreviewToolStripMenuItem.Visible = false;
			toolStripSeparator1.Visible = false;
			toolStripSeparator4.Visible = false;
			toolStripSeparator5.Visible = false;
			duplicateMainMenu.Visible = false;
			arithmeticOperationsMainMenu.Visible = false;
			fastAcquisitionMainMenu.Visible = false;
			differentiateMainMenu.Visible = false;
			changeWavelengthsMainMenu.Visible = false;
		}

		private void MainForm_Load(object sender, EventArgs e)
		{
			if (Settings.Default.FirstStart)
			{
				Settings.Default.Upgrade();
				Settings.Default.FirstStart = true;
			}
			if (Settings.Default.TakeContAutoSaveFolder == "")
			{
				Settings.Default.TakeContAutoSaveFolder = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
			}
			UpdateSettings();
			Size size = Settings.Default.WindowSize;
			if (size.Width > 0)
			{
				WindowState = Settings.Default.WindowState;
				if (WindowState == FormWindowState.Minimized)
					WindowState = FormWindowState.Normal;
				Location = Settings.Default.WindowLocation;
				Size = this.LogicalToDeviceUnits(Settings.Default.WindowSize);
				splitContainer1.SplitterDistance = this.LogicalToDeviceUnits(Settings.Default.WindowVerticalSplitterPos);
				splitContainer2.SplitterDistance = this.LogicalToDeviceUnits(Settings.Default.WindowHorizontalSplitterPos);
			}

			spectrumDiagram1.SpectraSet = spectraSet;
			spectraList1.SpectraSet = spectraSet;
			spectrometerPanel1.SpectraSet = spectraSet;
			spectrometerPanel1.SpectraList = spectraList1;
			spectraSet.DataChanged += new EventHandler(SpectraSet_DataChanged);
			spectraSet.SelectedSpectrumChanged += new EventHandler(SpectraSet_DataChanged);
			spectraSet.UndoRedoChanged += new EventHandler(SpectraSet_UndoRedoChanged);
			spectraSet.SelectedSpectrumChanged += new EventHandler(SpectraSet_SelectedSpectrumChanged);
			spectraSet.SelectedRangeChanged += new EventHandler(SpectraSet_SelectedRangeChanged);
			spectraSet.LastSpectrumIsCurrentChanged += new EventHandler(SpectraSet_LastSpectrumIsCurrentChanged);
			spectrometerPanel1.SpectrometerChanged += new EventHandler(SpectrometerPanel1_SpectrometerChanged);
			spectrometerPanel1.SpectrStatusChanged += new EventHandler(SpectrometerPanel1_SpectrStatusChanged);
			spectrumProperties1.SpectraSet = spectraSet;

			deviceNotifier = new DeviceNotification();
			deviceNotifier.Register(this.Handle);

			spectrumDiagram1.ShowGrid = Settings.Default.DiagramShowGrid;
			spectrumDiagram1.ShowReferenceLines = Settings.Default.DiagramShowReferenceLines;
			spectrumDiagram1.SelectedTool = Settings.Default.DiagramSelectedTool;

			spectrumDiagram1.SingleCustomLayer(drawQuickStartScreen);
			
			// Find out if Waves is installed, so we can add a menu item for launching it
			wavesPath = "";
			foreach (string candidate in wavesPathCandidates)
			{
				if (File.Exists(candidate))
				{
					wavesPath = candidate;
					break;
				}
			}
			saveAndOpenInWavesMainMenu.Visible = wavesPath != "";
			if (wavesPath != "")
			{
				saveAndOpenInWavesMainMenu.Image = System.Drawing.Icon.ExtractAssociatedIcon(wavesPath).ToBitmap();
			}

			// Find out if SpectraGryph is installed, so we can add a menu item for launching it
			spectraGryphPath = "";
			foreach (string candidate in spectraGryphPathCandidates)
			{
				if (File.Exists(candidate))
				{
					spectraGryphPath = candidate;
					break;
				}
			}
			saveAndOpenInSpectraGryphMainMenu.Visible = spectraGryphPath != "";
			if (spectraGryphPath != "")
			{
				saveAndOpenInSpectraGryphMainMenu.Image = System.Drawing.Icon.ExtractAssociatedIcon(spectraGryphPath).ToBitmap();
			}
		}

		private void drawQuickStartScreen(object sender, PaintEventArgs pe)
		{
			pe.Graphics.DrawString("Press F1 to show the quick start guide.", this.Font, Brushes.Gray, pe.ClipRectangle.Left + 20, pe.ClipRectangle.Bottom - 36);
		}

		private void allDeletedWarning(object sender, PaintEventArgs pe)
		{
			pe.Graphics.DrawString("Deleted spectra were not saved. To go back, use Undo.", this.Font, Brushes.Gray, pe.ClipRectangle.Left + 20, pe.ClipRectangle.Bottom - 36);
		}

		private void MainForm_Shown(object sender, EventArgs e)
		{
			// Read the recent file list and update the menus:
			recentFiles = new List<string>();

			string[] recentFilesFromSettings = Settings.Default.RecentSpectrumFiles.Split('*', StringSplitOptions.RemoveEmptyEntries);
			foreach (string fileName in recentFilesFromSettings)
			{
				recentFiles.Add(fileName);
			}
			UpdateRecentFiles();
			UpdateUI();
			SpectraSet_UndoRedoChanged(this, null);

			// Show help on first start (or after software update with new settings):
			if (Settings.Default.FirstStart)
			{
				Settings.Default.FirstStart = false;
				aboutMainMenu_Click(this, EventArgs.Empty);
			}

			// When a data file(name) is passed on the command line, open it instead of restoring the most recent file:
			string[] args = Environment.GetCommandLineArgs();
			if (args.Length > 1)
			{
				OpenFile(args[1]);
				if (args.Length > 2)
				{
					MessageBox.Show("Additional command line arguments were ignored.", "Command Line Arguments", MessageBoxButtons.OK, MessageBoxIcon.Information);
				}
			}

			// Auto open spectr:
			spectrometerPanel1.OpenDevice(true, false);
		}

		#region low-level Windows Message handling

#if true
		//
		// This code listens to the mouse scroll wheel actions globally and forwards them to the appropriate window.
		// If omitted, mouse wheel events always get sent to the window that has focus, even if the mouse is over another window.
		//

		public bool PreFilterMessage(ref Message m)
		{
			if (m.Msg == 0x20A)  // WM_MOUSEWHEEL
			{
				Point cursorPosition = new Point((short)(m.LParam.ToInt64() & 0xFFFF), (short)(m.LParam.ToInt64() >> 16));
				IntPtr hControl = WindowFromPoint(cursorPosition);
				if (hControl != IntPtr.Zero)
				{
					if (m.HWnd != hControl)
					{
						SendMessage(hControl, m.Msg, m.WParam, m.LParam);
						return true;
					}
				}
			}
			return false;
		}

		[DllImport("user32.dll")]
		private static extern IntPtr WindowFromPoint(Point pt);

		[DllImport("user32.dll")]
		private static extern IntPtr SendMessage(IntPtr hWnd, Int32 msg, IntPtr wp, IntPtr lp);
#endif
		#endregion

	}
}
