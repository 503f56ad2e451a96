using Inspective.UserControls;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Linq;

namespace Inspective {
    /// <summary>
    /// MainForm class
    /// </summary>
    public partial class MainForm : Form, IMessageFilter {
        /// <summary>
        /// Builds the menus, tool strips and split layout with layout suspended; splitContainer1 is
        /// added before menuStrip1 so the filled area docks below the menu.
        /// </summary>
        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this.menuStrip1 = new System.Windows.Forms.MenuStrip();
            this.fileMainMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.clearAllMainMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.openMainMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.openRecentFileMainMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.addSpectrumFileMainMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator = new System.Windows.Forms.ToolStripSeparator();
            this.saveMainMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.saveAsMainMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.exportToMainMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.exportToExcelMainMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.saveSelectedMainMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.saveAndOpenInWavesMainMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.saveAndOpenInSpectraGryphMainMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.printToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.printPreviewToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.exitMainMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.editMainMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.undoToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.redoToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.cutToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.copyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.pasteToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
            this.deleteSelectedMainMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.duplicateMainMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.selectAllMainMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.DeviceMainMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.openDeviceMainMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.closeDeviceMainMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator7 = new System.Windows.Forms.ToolStripSeparator();
            this.showTriggerSettingsMainMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.deviceSettingsMainMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.calibrateSensitivityMainMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem10 = new System.Windows.Forms.ToolStripSeparator();
            this.readCalibrationMainMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.readDarkSpectrumMainMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.ReadRefSpectrumMainMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.readSensCalMainMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.readReflecStandardMainMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.readEvalSpectrumMainMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.writeCalibrationMainMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.writeDarkSpectrumMainMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.writeRefSpectrumMainMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.writeSensCalMainMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.writeReflecStandardMainMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.writeEvalSpectrumMainMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.deleteCalibrationMainManu = new System.Windows.Forms.ToolStripMenuItem();
            this.deleteDarkSpectrumMainMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.deleteRefSpectrumMainMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.deleteSensCalMainMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.deleteReflecStandardMainMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.deleteEvalSpectrumMainMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.restoreFactoryCalMainMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.restoreFactoryDarkSpecMainMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.restoreFactorySensCalMainManu = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem2 = new System.Windows.Forms.ToolStripSeparator();
            this.readUserDataMainMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.saveUserDataMainMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem11 = new System.Windows.Forms.ToolStripSeparator();
            this.firmwareUpdateMainMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.acquireToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.runOnceMainMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.runContinuouslyMainMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.stopMainMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem9 = new System.Windows.Forms.ToolStripSeparator();
            this.takeDarkSpectrumMainMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.takeReferenceSpectrumMainMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem13 = new System.Windows.Forms.ToolStripSeparator();
            this.parameterSweepMainMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.fastAcquisitionMainMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.modifyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.adjustOffsetMainMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.scaleMainMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.arithmeticOperationsMainMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.applySmoothingMainMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.differentiateMainMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem3 = new System.Windows.Forms.ToolStripSeparator();
            this.addAverageSelectedSpectraMainMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.addMaximumSelectedSpectraMainMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.addStdDevSelectedSpectraMainMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem4 = new System.Windows.Forms.ToolStripSeparator();
            this.sortSpectraMainMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.sortByNameMainMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.sortByDateMainMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.sortByValueFromNameMainMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.resetDiagramColorsMainMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.changeWavelengthsMainMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.toolsMainMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.measureTemporalNoiseMainMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.spectrumValuesMainMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.spectrumPropertiesMainMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.peakWidthDiagramMainMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem6 = new System.Windows.Forms.ToolStripSeparator();
            this.optionsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.helpMainMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.quickStartGuideMainMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator5 = new System.Windows.Forms.ToolStripSeparator();
            this.systemInformationMainMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.diagnosticInformationMainMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripSeparator();
            this.aboutMainMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.debugToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.sweepSamplingPointMainMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.saveHistogramMainMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem5 = new System.Windows.Forms.ToolStripSeparator();
            this.measureOffsetSpectrumMainMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.measureAcquisitionSpeedMainMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.testWatchdogMainMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.devicePropertiesMainMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.calibrateWavelengthsMainMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem8 = new System.Windows.Forms.ToolStripSeparator();
            this.debugReadCalibrationMainMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.readOffsetSpecLowGainMainMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.readOffsetSpecHighGainMainMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.readFactoryDarkSpecMainMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.readFactorySensCalMainMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem12 = new System.Windows.Forms.ToolStripSeparator();
            this.readAllCalibrSpectraMainMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.debugWriteCalibrationMainMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.writeOffsetSpecLowGainMainMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.writeOffsetSpecHighGainMainMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.writeFactoryDarkSpecMainMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.writeFactorySensCalMainMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.debugDeleteCalibrationMainMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.deleteOffsetSpecLowGainMainMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.deleteOffsetSpecHighGainMainMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.deleteFactoryDarkSpecMainMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.deleteFactorySensCalMainMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem7 = new System.Windows.Forms.ToolStripSeparator();
            this.deviceTestSpectraMainMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.test2ndOrderMainMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.testImageLagMainMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.testCommunicationMainMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.testOpenDeviceMainMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.addSelectionAverageToNameMainMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.addColorimetricValuesMainMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.showTemperatureLogMainMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem14 = new System.Windows.Forms.ToolStripSeparator();
            this.saveFactoryDevicePropertiesMainMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.restoreFactoryDevicePropertiesMainMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.spectrumDiagram1 = new Inspective.SpectrumDiagram();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.splitContainer2 = new System.Windows.Forms.SplitContainer();
            this.spectraList1 = new Inspective.SpectraList();
            this.spectrumProperties1 = new Inspective.UserControls.SpectrumProperties();
            this.toolStrip2 = new System.Windows.Forms.ToolStrip();
            this.keepToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator9 = new System.Windows.Forms.ToolStripSeparator();
            this.DeleteToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.clearAllToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator11 = new System.Windows.Forms.ToolStripSeparator();
            this.showAllToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.hideAllToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.openToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.saveToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.saveAsToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator6 = new System.Windows.Forms.ToolStripSeparator();
            this.undoToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.redoToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator8 = new System.Windows.Forms.ToolStripSeparator();
            this.keepAllToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.spectrometerPanel1 = new Inspective.SpectrometerPanel();
            this.menuStrip1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer2)).BeginInit();
            this.splitContainer2.Panel1.SuspendLayout();
            this.splitContainer2.Panel2.SuspendLayout();
            this.splitContainer2.SuspendLayout();
            this.toolStrip2.SuspendLayout();
            this.toolStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // menuStrip1
            // 
            this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.fileMainMenu,
            this.editMainMenu,
            this.DeviceMainMenu,
            this.acquireToolStripMenuItem,
            this.modifyToolStripMenuItem,
            this.toolsMainMenu,
            this.helpMainMenu,
            this.debugToolStripMenuItem});
            this.menuStrip1.Location = new System.Drawing.Point(0, 0);
            this.menuStrip1.Name = "menuStrip1";
            this.menuStrip1.Size = new System.Drawing.Size(985, 24);
            this.menuStrip1.TabIndex = 0;
            this.menuStrip1.Text = "menuStrip1";
            // 
            // fileMainMenu
            // 
            this.fileMainMenu.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.clearAllMainMenu,
            this.openMainMenu,
            this.openRecentFileMainMenu,
            this.addSpectrumFileMainMenu,
            this.toolStripSeparator,
            this.saveMainMenu,
            this.saveAsMainMenu,
            this.exportToMainMenu,
            this.saveSelectedMainMenu,
            this.saveAndOpenInWavesMainMenu,
            this.saveAndOpenInSpectraGryphMainMenu,
            this.toolStripSeparator1,
            this.printToolStripMenuItem,
            this.printPreviewToolStripMenuItem,
            this.toolStripSeparator2,
            this.exitMainMenu});
            this.fileMainMenu.Name = "fileMainMenu";
            this.fileMainMenu.Size = new System.Drawing.Size(37, 20);
            this.fileMainMenu.Text = "&File";
            // 
            // clearAllMainMenu
            // 
            this.clearAllMainMenu.Enabled = false;
            this.clearAllMainMenu.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.clearAllMainMenu.Name = "clearAllMainMenu";
            this.clearAllMainMenu.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.N)));
            this.clearAllMainMenu.Size = new System.Drawing.Size(240, 22);
            this.clearAllMainMenu.Text = "Clear All";
            this.clearAllMainMenu.Click += new System.EventHandler(this.clearAllMainMenu_Click);
            // 
            // openMainMenu
            // 
            this.openMainMenu.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.openMainMenu.Name = "openMainMenu";
            this.openMainMenu.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.O)));
            this.openMainMenu.Size = new System.Drawing.Size(240, 22);
            this.openMainMenu.Text = "&Open...";
            this.openMainMenu.Click += new System.EventHandler(this.openMainMenu_Click);
            // 
            // openRecentFileMainMenu
            // 
            this.openRecentFileMainMenu.Name = "openRecentFileMainMenu";
            this.openRecentFileMainMenu.Size = new System.Drawing.Size(240, 22);
            this.openRecentFileMainMenu.Text = "Open Recent File";
            // 
            // addSpectrumFileMainMenu
            // 
            this.addSpectrumFileMainMenu.Name = "addSpectrumFileMainMenu";
            this.addSpectrumFileMainMenu.Size = new System.Drawing.Size(240, 22);
            this.addSpectrumFileMainMenu.Text = "Add Spectrum File to List...";
            this.addSpectrumFileMainMenu.Click += new System.EventHandler(this.addSpectrumFileMainMenu_Click);
            // 
            // toolStripSeparator
            // 
            this.toolStripSeparator.Name = "toolStripSeparator";
            this.toolStripSeparator.Size = new System.Drawing.Size(237, 6);
            // 
            // saveMainMenu
            // 
            this.saveMainMenu.Enabled = false;
            this.saveMainMenu.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.saveMainMenu.Name = "saveMainMenu";
            this.saveMainMenu.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.S)));
            this.saveMainMenu.Size = new System.Drawing.Size(240, 22);
            this.saveMainMenu.Text = "&Save";
            this.saveMainMenu.Click += new System.EventHandler(this.saveMainMenu_Click);
            // 
            // saveAsMainMenu
            // 
            this.saveAsMainMenu.Enabled = false;
            this.saveAsMainMenu.Name = "saveAsMainMenu";
            this.saveAsMainMenu.Size = new System.Drawing.Size(240, 22);
            this.saveAsMainMenu.Text = "Save &As...";
            this.saveAsMainMenu.Click += new System.EventHandler(this.saveAsMainMenu_Click);
            // 
            // exportToMainMenu
            // 
            this.exportToMainMenu.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.exportToExcelMainMenu});
            this.exportToMainMenu.Name = "exportToMainMenu";
            this.exportToMainMenu.Size = new System.Drawing.Size(240, 22);
            this.exportToMainMenu.Text = "Export to";
            // 
            // exportToExcelMainMenu
            // 
            this.exportToExcelMainMenu.Name = "exportToExcelMainMenu";
            this.exportToExcelMainMenu.Size = new System.Drawing.Size(100, 22);
            this.exportToExcelMainMenu.Text = "Excel";
            this.exportToExcelMainMenu.Click += new System.EventHandler(this.exportToExcelMainMenu_Click);
            // 
            // saveSelectedMainMenu
            // 
            this.saveSelectedMainMenu.Name = "saveSelectedMainMenu";
            this.saveSelectedMainMenu.Size = new System.Drawing.Size(240, 22);
            this.saveSelectedMainMenu.Text = "Save Selected Spectrum As...";
            this.saveSelectedMainMenu.Click += new System.EventHandler(this.saveSelectedMainMenu_Click);
            // 
            // saveAndOpenInWavesMainMenu
            // 
            this.saveAndOpenInWavesMainMenu.Name = "saveAndOpenInWavesMainMenu";
            this.saveAndOpenInWavesMainMenu.Size = new System.Drawing.Size(240, 22);
            this.saveAndOpenInWavesMainMenu.Text = "Save and Open in Waves";
            this.saveAndOpenInWavesMainMenu.Click += new System.EventHandler(this.saveAndOpenInOtherAppMainMenu_Click);
            // 
            // saveAndOpenInSpectraGryphMainMenu
            // 
            this.saveAndOpenInSpectraGryphMainMenu.Name = "saveAndOpenInSpectraGryphMainMenu";
            this.saveAndOpenInSpectraGryphMainMenu.Size = new System.Drawing.Size(240, 22);
            this.saveAndOpenInSpectraGryphMainMenu.Text = "Save and Open in SpectraGryph";
            this.saveAndOpenInSpectraGryphMainMenu.Click += new System.EventHandler(this.saveAndOpenInOtherAppMainMenu_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(237, 6);
            // 
            // printToolStripMenuItem
            // 
            this.printToolStripMenuItem.Enabled = false;
            this.printToolStripMenuItem.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.printToolStripMenuItem.Name = "printToolStripMenuItem";
            this.printToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.P)));
            this.printToolStripMenuItem.Size = new System.Drawing.Size(240, 22);
            this.printToolStripMenuItem.Text = "&Print";
            // 
            // printPreviewToolStripMenuItem
            // 
            this.printPreviewToolStripMenuItem.Enabled = false;
            this.printPreviewToolStripMenuItem.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.printPreviewToolStripMenuItem.Name = "printPreviewToolStripMenuItem";
            this.printPreviewToolStripMenuItem.Size = new System.Drawing.Size(240, 22);
            this.printPreviewToolStripMenuItem.Text = "Print Pre&view";
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(237, 6);
            // 
            // exitMainMenu
            // 
            this.exitMainMenu.Name = "exitMainMenu";
            this.exitMainMenu.ShortcutKeyDisplayString = "Alt+F4";
            this.exitMainMenu.Size = new System.Drawing.Size(240, 22);
            this.exitMainMenu.Text = "E&xit";
            this.exitMainMenu.Click += new System.EventHandler(this.exitMainMenu_Click);
            // 
            // editMainMenu
            // 
            this.editMainMenu.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.undoToolStripMenuItem,
            this.redoToolStripMenuItem,
            this.toolStripSeparator3,
            this.cutToolStripMenuItem,
            this.copyToolStripMenuItem,
            this.pasteToolStripMenuItem,
            this.toolStripSeparator4,
            this.deleteSelectedMainMenu,
            this.duplicateMainMenu,
            this.selectAllMainMenu});
            this.editMainMenu.Name = "editMainMenu";
            this.editMainMenu.Size = new System.Drawing.Size(39, 20);
            this.editMainMenu.Text = "&Edit";
            // 
            // undoToolStripMenuItem
            // 
            this.undoToolStripMenuItem.Enabled = false;
            this.undoToolStripMenuItem.Name = "undoToolStripMenuItem";
            this.undoToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Z)));
            this.undoToolStripMenuItem.Size = new System.Drawing.Size(168, 22);
            this.undoToolStripMenuItem.Text = "&Undo";
            this.undoToolStripMenuItem.Click += new System.EventHandler(this.undoToolStripMenuItem_Click);
            // 
            // redoToolStripMenuItem
            // 
            this.redoToolStripMenuItem.Enabled = false;
            this.redoToolStripMenuItem.Name = "redoToolStripMenuItem";
            this.redoToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Y)));
            this.redoToolStripMenuItem.Size = new System.Drawing.Size(168, 22);
            this.redoToolStripMenuItem.Text = "&Redo";
            this.redoToolStripMenuItem.Click += new System.EventHandler(this.redoToolStripMenuItem_Click);
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            this.toolStripSeparator3.Size = new System.Drawing.Size(165, 6);
            // 
            // cutToolStripMenuItem
            // 
            this.cutToolStripMenuItem.Enabled = false;
            this.cutToolStripMenuItem.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.cutToolStripMenuItem.Name = "cutToolStripMenuItem";
            this.cutToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.X)));
            this.cutToolStripMenuItem.Size = new System.Drawing.Size(168, 22);
            this.cutToolStripMenuItem.Text = "Cu&t";
            // 
            // copyToolStripMenuItem
            // 
            this.copyToolStripMenuItem.Enabled = false;
            this.copyToolStripMenuItem.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.copyToolStripMenuItem.Name = "copyToolStripMenuItem";
            this.copyToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.C)));
            this.copyToolStripMenuItem.Size = new System.Drawing.Size(168, 22);
            this.copyToolStripMenuItem.Text = "&Copy";
            // 
            // pasteToolStripMenuItem
            // 
            this.pasteToolStripMenuItem.Enabled = false;
            this.pasteToolStripMenuItem.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.pasteToolStripMenuItem.Name = "pasteToolStripMenuItem";
            this.pasteToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.V)));
            this.pasteToolStripMenuItem.Size = new System.Drawing.Size(168, 22);
            this.pasteToolStripMenuItem.Text = "&Paste";
            // 
            // toolStripSeparator4
            // 
            this.toolStripSeparator4.Name = "toolStripSeparator4";
            this.toolStripSeparator4.Size = new System.Drawing.Size(165, 6);
            // 
            // deleteSelectedMainMenu
            // 
            this.deleteSelectedMainMenu.Name = "deleteSelectedMainMenu";
            this.deleteSelectedMainMenu.ShortcutKeys = System.Windows.Forms.Keys.Delete;
            this.deleteSelectedMainMenu.Size = new System.Drawing.Size(168, 22);
            this.deleteSelectedMainMenu.Text = "Delete";
            this.deleteSelectedMainMenu.Click += new System.EventHandler(this.DeleteSpectrumMainMenu_Click);
            // 
            // duplicateMainMenu
            // 
            this.duplicateMainMenu.Name = "duplicateMainMenu";
            this.duplicateMainMenu.Size = new System.Drawing.Size(168, 22);
            this.duplicateMainMenu.Text = "Duplicate";
            this.duplicateMainMenu.Click += new System.EventHandler(this.duplicateMainMenu_Click);
            // 
            // selectAllMainMenu
            // 
            this.selectAllMainMenu.Name = "selectAllMainMenu";
            this.selectAllMainMenu.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.A)));
            this.selectAllMainMenu.Size = new System.Drawing.Size(168, 22);
            this.selectAllMainMenu.Text = "Select &All";
            this.selectAllMainMenu.Click += new System.EventHandler(this.selectAllMainMenu_Click);
            // 
            // DeviceMainMenu
            // 
            this.DeviceMainMenu.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.openDeviceMainMenu,
            this.closeDeviceMainMenu,
            this.toolStripSeparator7,
            this.showTriggerSettingsMainMenu,
            this.deviceSettingsMainMenu,
            this.calibrateSensitivityMainMenu,
            this.toolStripMenuItem10,
            this.readCalibrationMainMenu,
            this.writeCalibrationMainMenu,
            this.deleteCalibrationMainManu,
            this.restoreFactoryCalMainMenu,
            this.toolStripMenuItem2,
            this.readUserDataMainMenu,
            this.saveUserDataMainMenu,
            this.toolStripMenuItem11,
            this.firmwareUpdateMainMenu});
            this.DeviceMainMenu.Name = "DeviceMainMenu";
            this.DeviceMainMenu.Size = new System.Drawing.Size(54, 20);
            this.DeviceMainMenu.Text = "Device";
            // 
            // openDeviceMainMenu
            // 
            this.openDeviceMainMenu.Image = ((System.Drawing.Image)(resources.GetObject("openDeviceMainMenu.Image")));
            this.openDeviceMainMenu.Name = "openDeviceMainMenu";
            this.openDeviceMainMenu.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.D)));
            this.openDeviceMainMenu.Size = new System.Drawing.Size(231, 22);
            this.openDeviceMainMenu.Text = "Open Device...";
            this.openDeviceMainMenu.Click += new System.EventHandler(this.openDeviceMainMenu_Click);
            // 
            // closeDeviceMainMenu
            // 
            this.closeDeviceMainMenu.Enabled = false;
            this.closeDeviceMainMenu.Image = ((System.Drawing.Image)(resources.GetObject("closeDeviceMainMenu.Image")));
            this.closeDeviceMainMenu.Name = "closeDeviceMainMenu";
            this.closeDeviceMainMenu.Size = new System.Drawing.Size(231, 22);
            this.closeDeviceMainMenu.Text = "Close Device";
            this.closeDeviceMainMenu.Click += new System.EventHandler(this.closeDeviceMainMenu_Click);
            // 
            // toolStripSeparator7
            // 
            this.toolStripSeparator7.Name = "toolStripSeparator7";
            this.toolStripSeparator7.Size = new System.Drawing.Size(228, 6);
            // 
            // showTriggerSettingsMainMenu
            // 
            this.showTriggerSettingsMainMenu.Name = "showTriggerSettingsMainMenu";
            this.showTriggerSettingsMainMenu.Size = new System.Drawing.Size(231, 22);
            this.showTriggerSettingsMainMenu.Text = "Show Trigger and I/O Settings";
            this.showTriggerSettingsMainMenu.Click += new System.EventHandler(this.showTriggerSettingsMainMenu_Click);
            // 
            // deviceSettingsMainMenu
            // 
            this.deviceSettingsMainMenu.Name = "deviceSettingsMainMenu";
            this.deviceSettingsMainMenu.Size = new System.Drawing.Size(231, 22);
            this.deviceSettingsMainMenu.Text = "All Device Settings";
            this.deviceSettingsMainMenu.Click += new System.EventHandler(this.deviceSettingsMainMenu_Click);
            // 
            // calibrateSensitivityMainMenu
            // 
            this.calibrateSensitivityMainMenu.Name = "calibrateSensitivityMainMenu";
            this.calibrateSensitivityMainMenu.Size = new System.Drawing.Size(231, 22);
            this.calibrateSensitivityMainMenu.Text = "Calibrate Sensitivity...";
            this.calibrateSensitivityMainMenu.Click += new System.EventHandler(this.calibrateSensitivityMainMenu_Click);
            // 
            // toolStripMenuItem10
            // 
            this.toolStripMenuItem10.Name = "toolStripMenuItem10";
            this.toolStripMenuItem10.Size = new System.Drawing.Size(228, 6);
            // 
            // readCalibrationMainMenu
            // 
            this.readCalibrationMainMenu.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.readDarkSpectrumMainMenu,
            this.ReadRefSpectrumMainMenu,
            this.readSensCalMainMenu,
            this.readReflecStandardMainMenu,
            this.readEvalSpectrumMainMenu});
            this.readCalibrationMainMenu.Name = "readCalibrationMainMenu";
            this.readCalibrationMainMenu.Size = new System.Drawing.Size(231, 22);
            this.readCalibrationMainMenu.Text = "Read Calibration from Device";
            // 
            // readDarkSpectrumMainMenu
            // 
            this.readDarkSpectrumMainMenu.Name = "readDarkSpectrumMainMenu";
            this.readDarkSpectrumMainMenu.Size = new System.Drawing.Size(188, 22);
            this.readDarkSpectrumMainMenu.Text = "Dark Spectrum";
            this.readDarkSpectrumMainMenu.Click += new System.EventHandler(this.readCalibration_Click);
            // 
            // ReadRefSpectrumMainMenu
            // 
            this.ReadRefSpectrumMainMenu.Name = "ReadRefSpectrumMainMenu";
            this.ReadRefSpectrumMainMenu.Size = new System.Drawing.Size(188, 22);
            this.ReadRefSpectrumMainMenu.Text = "Reference Spectrum";
            this.ReadRefSpectrumMainMenu.Click += new System.EventHandler(this.readCalibration_Click);
            // 
            // readSensCalMainMenu
            // 
            this.readSensCalMainMenu.Name = "readSensCalMainMenu";
            this.readSensCalMainMenu.Size = new System.Drawing.Size(188, 22);
            this.readSensCalMainMenu.Text = "Sensitivity Calibration";
            this.readSensCalMainMenu.Click += new System.EventHandler(this.readCalibration_Click);
            // 
            // readReflecStandardMainMenu
            // 
            this.readReflecStandardMainMenu.Name = "readReflecStandardMainMenu";
            this.readReflecStandardMainMenu.Size = new System.Drawing.Size(188, 22);
            this.readReflecStandardMainMenu.Text = "Reflectance Standard";
            this.readReflecStandardMainMenu.Click += new System.EventHandler(this.readCalibration_Click);
            // 
            // readEvalSpectrumMainMenu
            // 
            this.readEvalSpectrumMainMenu.Name = "readEvalSpectrumMainMenu";
            this.readEvalSpectrumMainMenu.Size = new System.Drawing.Size(188, 22);
            this.readEvalSpectrumMainMenu.Text = "Evaluation Spectrum";
            this.readEvalSpectrumMainMenu.Click += new System.EventHandler(this.readCalibration_Click);
            // 
            // writeCalibrationMainMenu
            // 
            this.writeCalibrationMainMenu.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.writeDarkSpectrumMainMenu,
            this.writeRefSpectrumMainMenu,
            this.writeSensCalMainMenu,
            this.writeReflecStandardMainMenu,
            this.writeEvalSpectrumMainMenu});
            this.writeCalibrationMainMenu.Name = "writeCalibrationMainMenu";
            this.writeCalibrationMainMenu.Size = new System.Drawing.Size(231, 22);
            this.writeCalibrationMainMenu.Text = "Write Calibration to Device";
            // 
            // writeDarkSpectrumMainMenu
            // 
            this.writeDarkSpectrumMainMenu.Name = "writeDarkSpectrumMainMenu";
            this.writeDarkSpectrumMainMenu.Size = new System.Drawing.Size(188, 22);
            this.writeDarkSpectrumMainMenu.Text = "Dark Spectrum";
            this.writeDarkSpectrumMainMenu.Click += new System.EventHandler(this.writeCalibration_Click);
            // 
            // writeRefSpectrumMainMenu
            // 
            this.writeRefSpectrumMainMenu.Name = "writeRefSpectrumMainMenu";
            this.writeRefSpectrumMainMenu.Size = new System.Drawing.Size(188, 22);
            this.writeRefSpectrumMainMenu.Text = "Reference Spectrum";
            this.writeRefSpectrumMainMenu.Click += new System.EventHandler(this.writeCalibration_Click);
            // 
            // writeSensCalMainMenu
            // 
            this.writeSensCalMainMenu.Name = "writeSensCalMainMenu";
            this.writeSensCalMainMenu.Size = new System.Drawing.Size(188, 22);
            this.writeSensCalMainMenu.Text = "Sensitivity Calibration";
            this.writeSensCalMainMenu.Click += new System.EventHandler(this.writeCalibration_Click);
            // 
            // writeReflecStandardMainMenu
            // 
            this.writeReflecStandardMainMenu.Name = "writeReflecStandardMainMenu";
            this.writeReflecStandardMainMenu.Size = new System.Drawing.Size(188, 22);
            this.writeReflecStandardMainMenu.Text = "Reflectance Standard";
            this.writeReflecStandardMainMenu.Click += new System.EventHandler(this.writeCalibration_Click);
            // 
            // writeEvalSpectrumMainMenu
            // 
            this.writeEvalSpectrumMainMenu.Name = "writeEvalSpectrumMainMenu";
            this.writeEvalSpectrumMainMenu.Size = new System.Drawing.Size(188, 22);
            this.writeEvalSpectrumMainMenu.Text = "Evaluation Spectrum";
            this.writeEvalSpectrumMainMenu.Click += new System.EventHandler(this.writeCalibration_Click);
            // 
            // deleteCalibrationMainManu
            // 
            this.deleteCalibrationMainManu.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.deleteDarkSpectrumMainMenu,
            this.deleteRefSpectrumMainMenu,
            this.deleteSensCalMainMenu,
            this.deleteReflecStandardMainMenu,
            this.deleteEvalSpectrumMainMenu});
            this.deleteCalibrationMainManu.Name = "deleteCalibrationMainManu";
            this.deleteCalibrationMainManu.Size = new System.Drawing.Size(231, 22);
            this.deleteCalibrationMainManu.Text = "Delete Calibration in Device";
            // 
            // deleteDarkSpectrumMainMenu
            // 
            this.deleteDarkSpectrumMainMenu.Name = "deleteDarkSpectrumMainMenu";
            this.deleteDarkSpectrumMainMenu.Size = new System.Drawing.Size(188, 22);
            this.deleteDarkSpectrumMainMenu.Text = "Dark Spectrum";
            this.deleteDarkSpectrumMainMenu.Click += new System.EventHandler(this.deleteCalibration_Click);
            // 
            // deleteRefSpectrumMainMenu
            // 
            this.deleteRefSpectrumMainMenu.Name = "deleteRefSpectrumMainMenu";
            this.deleteRefSpectrumMainMenu.Size = new System.Drawing.Size(188, 22);
            this.deleteRefSpectrumMainMenu.Text = "Reference Spectrum";
            this.deleteRefSpectrumMainMenu.Click += new System.EventHandler(this.deleteCalibration_Click);
            // 
            // deleteSensCalMainMenu
            // 
            this.deleteSensCalMainMenu.Name = "deleteSensCalMainMenu";
            this.deleteSensCalMainMenu.Size = new System.Drawing.Size(188, 22);
            this.deleteSensCalMainMenu.Text = "Sensitivity Calibration";
            this.deleteSensCalMainMenu.Click += new System.EventHandler(this.deleteCalibration_Click);
            // 
            // deleteReflecStandardMainMenu
            // 
            this.deleteReflecStandardMainMenu.Name = "deleteReflecStandardMainMenu";
            this.deleteReflecStandardMainMenu.Size = new System.Drawing.Size(188, 22);
            this.deleteReflecStandardMainMenu.Text = "Reflectance Standard";
            this.deleteReflecStandardMainMenu.Click += new System.EventHandler(this.deleteCalibration_Click);
            // 
            // deleteEvalSpectrumMainMenu
            // 
            this.deleteEvalSpectrumMainMenu.Name = "deleteEvalSpectrumMainMenu";
            this.deleteEvalSpectrumMainMenu.Size = new System.Drawing.Size(188, 22);
            this.deleteEvalSpectrumMainMenu.Text = "Evaluation Spectrum";
            this.deleteEvalSpectrumMainMenu.Click += new System.EventHandler(this.deleteCalibration_Click);
            // 
            // restoreFactoryCalMainMenu
            // 
            this.restoreFactoryCalMainMenu.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.restoreFactoryDarkSpecMainMenu,
            this.restoreFactorySensCalMainManu});
            this.restoreFactoryCalMainMenu.Name = "restoreFactoryCalMainMenu";
            this.restoreFactoryCalMainMenu.Size = new System.Drawing.Size(231, 22);
            this.restoreFactoryCalMainMenu.Text = "Restore Factory Calibration";
            // 
            // restoreFactoryDarkSpecMainMenu
            // 
            this.restoreFactoryDarkSpecMainMenu.Name = "restoreFactoryDarkSpecMainMenu";
            this.restoreFactoryDarkSpecMainMenu.Size = new System.Drawing.Size(188, 22);
            this.restoreFactoryDarkSpecMainMenu.Text = "Dark Spectrum";
            this.restoreFactoryDarkSpecMainMenu.Click += new System.EventHandler(this.restoreFactoryCalibration_Click);
            // 
            // restoreFactorySensCalMainManu
            // 
            this.restoreFactorySensCalMainManu.Name = "restoreFactorySensCalMainManu";
            this.restoreFactorySensCalMainManu.Size = new System.Drawing.Size(188, 22);
            this.restoreFactorySensCalMainManu.Text = "Sensitivity Calibration";
            this.restoreFactorySensCalMainManu.Click += new System.EventHandler(this.restoreFactoryCalibration_Click);
            // 
            // toolStripMenuItem2
            // 
            this.toolStripMenuItem2.Name = "toolStripMenuItem2";
            this.toolStripMenuItem2.Size = new System.Drawing.Size(228, 6);
            // 
            // readUserDataMainMenu
            // 
            this.readUserDataMainMenu.Name = "readUserDataMainMenu";
            this.readUserDataMainMenu.Size = new System.Drawing.Size(231, 22);
            this.readUserDataMainMenu.Text = "Read User Data from Device...";
            this.readUserDataMainMenu.Click += new System.EventHandler(this.readUserDataMainMenu_Click);
            // 
            // saveUserDataMainMenu
            // 
            this.saveUserDataMainMenu.Name = "saveUserDataMainMenu";
            this.saveUserDataMainMenu.Size = new System.Drawing.Size(231, 22);
            this.saveUserDataMainMenu.Text = "Write User Data to Device...";
            this.saveUserDataMainMenu.Click += new System.EventHandler(this.writeUserDataMainMenu_Click);
            // 
            // toolStripMenuItem11
            // 
            this.toolStripMenuItem11.Name = "toolStripMenuItem11";
            this.toolStripMenuItem11.Size = new System.Drawing.Size(228, 6);
            // 
            // firmwareUpdateMainMenu
            // 
            this.firmwareUpdateMainMenu.Name = "firmwareUpdateMainMenu";
            this.firmwareUpdateMainMenu.Size = new System.Drawing.Size(231, 22);
            this.firmwareUpdateMainMenu.Text = "Firmware Update...";
            this.firmwareUpdateMainMenu.Click += new System.EventHandler(this.firmwareUpdateMainMenu_Click);
            // 
            // acquireToolStripMenuItem
            // 
            this.acquireToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.runOnceMainMenu,
            this.runContinuouslyMainMenu,
            this.stopMainMenu,
            this.toolStripMenuItem9,
            this.takeDarkSpectrumMainMenu,
            this.takeReferenceSpectrumMainMenu,
            this.toolStripMenuItem13,
            this.parameterSweepMainMenu,
            this.fastAcquisitionMainMenu});
            this.acquireToolStripMenuItem.Name = "acquireToolStripMenuItem";
            this.acquireToolStripMenuItem.Size = new System.Drawing.Size(60, 20);
            this.acquireToolStripMenuItem.Text = "Acquire";
            // 
            // runOnceMainMenu
            // 
            this.runOnceMainMenu.Enabled = false;
            this.runOnceMainMenu.Image = ((System.Drawing.Image)(resources.GetObject("runOnceMainMenu.Image")));
            this.runOnceMainMenu.Name = "runOnceMainMenu";
            this.runOnceMainMenu.Size = new System.Drawing.Size(207, 22);
            this.runOnceMainMenu.Text = "Run Once";
            this.runOnceMainMenu.Click += new System.EventHandler(this.runOnceMainMenu_Click);
            // 
            // runContinuouslyMainMenu
            // 
            this.runContinuouslyMainMenu.Enabled = false;
            this.runContinuouslyMainMenu.Image = ((System.Drawing.Image)(resources.GetObject("runContinuouslyMainMenu.Image")));
            this.runContinuouslyMainMenu.Name = "runContinuouslyMainMenu";
            this.runContinuouslyMainMenu.Size = new System.Drawing.Size(207, 22);
            this.runContinuouslyMainMenu.Text = "Run Continuously";
            this.runContinuouslyMainMenu.Click += new System.EventHandler(this.runContinuouslyMainMenu_Click);
            // 
            // stopMainMenu
            // 
            this.stopMainMenu.Enabled = false;
            this.stopMainMenu.Image = ((System.Drawing.Image)(resources.GetObject("stopMainMenu.Image")));
            this.stopMainMenu.Name = "stopMainMenu";
            this.stopMainMenu.Size = new System.Drawing.Size(207, 22);
            this.stopMainMenu.Text = "Stop";
            this.stopMainMenu.Click += new System.EventHandler(this.stopMainMenu_Click);
            // 
            // toolStripMenuItem9
            // 
            this.toolStripMenuItem9.Name = "toolStripMenuItem9";
            this.toolStripMenuItem9.Size = new System.Drawing.Size(204, 6);
            // 
            // takeDarkSpectrumMainMenu
            // 
            this.takeDarkSpectrumMainMenu.Name = "takeDarkSpectrumMainMenu";
            this.takeDarkSpectrumMainMenu.Size = new System.Drawing.Size(207, 22);
            this.takeDarkSpectrumMainMenu.Text = "Take Dark Spectrum";
            this.takeDarkSpectrumMainMenu.Click += new System.EventHandler(this.takeDarkSpectrumMainMenu_Click);
            // 
            // takeReferenceSpectrumMainMenu
            // 
            this.takeReferenceSpectrumMainMenu.Name = "takeReferenceSpectrumMainMenu";
            this.takeReferenceSpectrumMainMenu.Size = new System.Drawing.Size(207, 22);
            this.takeReferenceSpectrumMainMenu.Text = "Take Reference Spectrum";
            this.takeReferenceSpectrumMainMenu.Click += new System.EventHandler(this.takeReferenceSpectrumMainMenu_Click);
            // 
            // toolStripMenuItem13
            // 
            this.toolStripMenuItem13.Name = "toolStripMenuItem13";
            this.toolStripMenuItem13.Size = new System.Drawing.Size(204, 6);
            // 
            // parameterSweepMainMenu
            // 
            this.parameterSweepMainMenu.Name = "parameterSweepMainMenu";
            this.parameterSweepMainMenu.Size = new System.Drawing.Size(207, 22);
            this.parameterSweepMainMenu.Text = "Parameter Sweep...";
            this.parameterSweepMainMenu.Click += new System.EventHandler(this.parameterSweepMainMenu_Click);
            // 
            // fastAcquisitionMainMenu
            // 
            this.fastAcquisitionMainMenu.Enabled = false;
            this.fastAcquisitionMainMenu.Name = "fastAcquisitionMainMenu";
            this.fastAcquisitionMainMenu.Size = new System.Drawing.Size(207, 22);
            this.fastAcquisitionMainMenu.Text = "Fast Acquisition...";
            // 
            // modifyToolStripMenuItem
            // 
            this.modifyToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.adjustOffsetMainMenu,
            this.scaleMainMenu,
            this.arithmeticOperationsMainMenu,
            this.applySmoothingMainMenu,
            this.differentiateMainMenu,
            this.toolStripMenuItem3,
            this.addAverageSelectedSpectraMainMenu,
            this.addMaximumSelectedSpectraMainMenu,
            this.addStdDevSelectedSpectraMainMenu,
            this.toolStripMenuItem4,
            this.sortSpectraMainMenu,
            this.resetDiagramColorsMainMenu,
            this.changeWavelengthsMainMenu});
            this.modifyToolStripMenuItem.Name = "modifyToolStripMenuItem";
            this.modifyToolStripMenuItem.Size = new System.Drawing.Size(57, 20);
            this.modifyToolStripMenuItem.Text = "Modify";
            // 
            // adjustOffsetMainMenu
            // 
            this.adjustOffsetMainMenu.Name = "adjustOffsetMainMenu";
            this.adjustOffsetMainMenu.Size = new System.Drawing.Size(302, 22);
            this.adjustOffsetMainMenu.Text = "Adjust Offset...";
            this.adjustOffsetMainMenu.Click += new System.EventHandler(this.adjustOffsetMainMenu_Click);
            // 
            // scaleMainMenu
            // 
            this.scaleMainMenu.Name = "scaleMainMenu";
            this.scaleMainMenu.Size = new System.Drawing.Size(302, 22);
            this.scaleMainMenu.Text = "Scale...";
            this.scaleMainMenu.Click += new System.EventHandler(this.scaleMainMenu_Click);
            // 
            // arithmeticOperationsMainMenu
            // 
            this.arithmeticOperationsMainMenu.Name = "arithmeticOperationsMainMenu";
            this.arithmeticOperationsMainMenu.Size = new System.Drawing.Size(302, 22);
            this.arithmeticOperationsMainMenu.Text = "Arithmetic Operations...";
            this.arithmeticOperationsMainMenu.Click += new System.EventHandler(this.arithmeticOperationsMainMenu_Click);
            // 
            // applySmoothingMainMenu
            // 
            this.applySmoothingMainMenu.Name = "applySmoothingMainMenu";
            this.applySmoothingMainMenu.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.M)));
            this.applySmoothingMainMenu.Size = new System.Drawing.Size(302, 22);
            this.applySmoothingMainMenu.Text = "Apply Smoothing...";
            this.applySmoothingMainMenu.Click += new System.EventHandler(this.applySmoothingMainMenu_Click);
            // 
            // differentiateMainMenu
            // 
            this.differentiateMainMenu.Name = "differentiateMainMenu";
            this.differentiateMainMenu.Size = new System.Drawing.Size(302, 22);
            this.differentiateMainMenu.Text = "Differentiate";
            this.differentiateMainMenu.Click += new System.EventHandler(this.differentiateMainMenu_Click);
            // 
            // toolStripMenuItem3
            // 
            this.toolStripMenuItem3.Name = "toolStripMenuItem3";
            this.toolStripMenuItem3.Size = new System.Drawing.Size(299, 6);
            // 
            // addAverageSelectedSpectraMainMenu
            // 
            this.addAverageSelectedSpectraMainMenu.Name = "addAverageSelectedSpectraMainMenu";
            this.addAverageSelectedSpectraMainMenu.Size = new System.Drawing.Size(302, 22);
            this.addAverageSelectedSpectraMainMenu.Text = "Add Average of Selected Spectra";
            this.addAverageSelectedSpectraMainMenu.Click += new System.EventHandler(this.addAverageSelectedSpectraMainMenu_Click);
            // 
            // addMaximumSelectedSpectraMainMenu
            // 
            this.addMaximumSelectedSpectraMainMenu.Name = "addMaximumSelectedSpectraMainMenu";
            this.addMaximumSelectedSpectraMainMenu.Size = new System.Drawing.Size(302, 22);
            this.addMaximumSelectedSpectraMainMenu.Text = "Add Maximum of Selected Spectra";
            this.addMaximumSelectedSpectraMainMenu.Click += new System.EventHandler(this.addMaximumSelectedSpectraMainMenu_Click);
            // 
            // addStdDevSelectedSpectraMainMenu
            // 
            this.addStdDevSelectedSpectraMainMenu.Name = "addStdDevSelectedSpectraMainMenu";
            this.addStdDevSelectedSpectraMainMenu.Size = new System.Drawing.Size(302, 22);
            this.addStdDevSelectedSpectraMainMenu.Text = "Add Standard Deviation of Selected Spectra";
            this.addStdDevSelectedSpectraMainMenu.Click += new System.EventHandler(this.addStdDevSelectedSpectraMainMenu_Click);
            // 
            // toolStripMenuItem4
            // 
            this.toolStripMenuItem4.Name = "toolStripMenuItem4";
            this.toolStripMenuItem4.Size = new System.Drawing.Size(299, 6);
            // 
            // sortSpectraMainMenu
            // 
            this.sortSpectraMainMenu.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.sortByNameMainMenu,
            this.sortByDateMainMenu,
            this.sortByValueFromNameMainMenu});
            this.sortSpectraMainMenu.Name = "sortSpectraMainMenu";
            this.sortSpectraMainMenu.Size = new System.Drawing.Size(302, 22);
            this.sortSpectraMainMenu.Text = "Sort Spectra";
            // 
            // sortByNameMainMenu
            // 
            this.sortByNameMainMenu.Name = "sortByNameMainMenu";
            this.sortByNameMainMenu.Size = new System.Drawing.Size(184, 22);
            this.sortByNameMainMenu.Text = "by Name";
            this.sortByNameMainMenu.Click += new System.EventHandler(this.sortSpectraMainMenu_Click);
            // 
            // sortByDateMainMenu
            // 
            this.sortByDateMainMenu.Name = "sortByDateMainMenu";
            this.sortByDateMainMenu.Size = new System.Drawing.Size(184, 22);
            this.sortByDateMainMenu.Text = "by Date";
            this.sortByDateMainMenu.Click += new System.EventHandler(this.sortSpectraMainMenu_Click);
            // 
            // sortByValueFromNameMainMenu
            // 
            this.sortByValueFromNameMainMenu.Name = "sortByValueFromNameMainMenu";
            this.sortByValueFromNameMainMenu.Size = new System.Drawing.Size(184, 22);
            this.sortByValueFromNameMainMenu.Text = "by Value From Name";
            this.sortByValueFromNameMainMenu.Click += new System.EventHandler(this.sortSpectraMainMenu_Click);
            // 
            // resetDiagramColorsMainMenu
            // 
            this.resetDiagramColorsMainMenu.Name = "resetDiagramColorsMainMenu";
            this.resetDiagramColorsMainMenu.Size = new System.Drawing.Size(302, 22);
            this.resetDiagramColorsMainMenu.Text = "Reset Diagram Colors";
            this.resetDiagramColorsMainMenu.Click += new System.EventHandler(this.resetDiagramColorsMainMenu_Click);
            // 
            // changeWavelengthsMainMenu
            // 
            this.changeWavelengthsMainMenu.Name = "changeWavelengthsMainMenu";
            this.changeWavelengthsMainMenu.Size = new System.Drawing.Size(302, 22);
            this.changeWavelengthsMainMenu.Text = "Change Wavelengths...";
            this.changeWavelengthsMainMenu.Click += new System.EventHandler(this.changeWavelengthsMainMenu_Click);
            // 
            // toolsMainMenu
            // 
            this.toolsMainMenu.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.measureTemporalNoiseMainMenu,
            this.spectrumValuesMainMenu,
            this.spectrumPropertiesMainMenu,
            this.peakWidthDiagramMainMenu,
            this.toolStripMenuItem6,
            this.optionsToolStripMenuItem});
            this.toolsMainMenu.Name = "toolsMainMenu";
            this.toolsMainMenu.Size = new System.Drawing.Size(47, 20);
            this.toolsMainMenu.Text = "&Tools";
            // 
            // measureTemporalNoiseMainMenu
            // 
            this.measureTemporalNoiseMainMenu.Name = "measureTemporalNoiseMainMenu";
            this.measureTemporalNoiseMainMenu.Size = new System.Drawing.Size(224, 22);
            this.measureTemporalNoiseMainMenu.Text = "Measure Temporal Noise";
            this.measureTemporalNoiseMainMenu.Click += new System.EventHandler(this.measureTemporalNoiseMainMenu_Click);
            // 
            // spectrumValuesMainMenu
            // 
            this.spectrumValuesMainMenu.Name = "spectrumValuesMainMenu";
            this.spectrumValuesMainMenu.Size = new System.Drawing.Size(224, 22);
            this.spectrumValuesMainMenu.Text = "Spectrum Values";
            this.spectrumValuesMainMenu.Click += new System.EventHandler(this.spectrumValuesMainMenu_Click);
            // 
            // spectrumPropertiesMainMenu
            // 
            this.spectrumPropertiesMainMenu.Name = "spectrumPropertiesMainMenu";
            this.spectrumPropertiesMainMenu.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.I)));
            this.spectrumPropertiesMainMenu.Size = new System.Drawing.Size(224, 22);
            this.spectrumPropertiesMainMenu.Text = "Spectrum Properties";
            this.spectrumPropertiesMainMenu.Click += new System.EventHandler(this.spectrumPropertiesMainMenu_Click);
            // 
            // peakWidthDiagramMainMenu
            // 
            this.peakWidthDiagramMainMenu.Name = "peakWidthDiagramMainMenu";
            this.peakWidthDiagramMainMenu.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.E)));
            this.peakWidthDiagramMainMenu.Size = new System.Drawing.Size(224, 22);
            this.peakWidthDiagramMainMenu.Text = "Peak Width Diagram";
            this.peakWidthDiagramMainMenu.Click += new System.EventHandler(this.peakWidthDiagramMainMenu_Click);
            // 
            // toolStripMenuItem6
            // 
            this.toolStripMenuItem6.Name = "toolStripMenuItem6";
            this.toolStripMenuItem6.Size = new System.Drawing.Size(221, 6);
            // 
            // optionsToolStripMenuItem
            // 
            this.optionsToolStripMenuItem.Name = "optionsToolStripMenuItem";
            this.optionsToolStripMenuItem.Size = new System.Drawing.Size(224, 22);
            this.optionsToolStripMenuItem.Text = "&Options...";
            this.optionsToolStripMenuItem.Click += new System.EventHandler(this.optionsToolStripMenuItem_Click);
            // 
            // helpMainMenu
            // 
            this.helpMainMenu.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.quickStartGuideMainMenu,
            this.toolStripSeparator5,
            this.systemInformationMainMenu,
            this.diagnosticInformationMainMenu,
            this.toolStripMenuItem1,
            this.aboutMainMenu});
            this.helpMainMenu.Name = "helpMainMenu";
            this.helpMainMenu.Size = new System.Drawing.Size(44, 20);
            this.helpMainMenu.Text = "&Help";
            // 
            // quickStartGuideMainMenu
            // 
            this.quickStartGuideMainMenu.Name = "quickStartGuideMainMenu";
            this.quickStartGuideMainMenu.ShortcutKeyDisplayString = "F1";
            this.quickStartGuideMainMenu.ShortcutKeys = System.Windows.Forms.Keys.F1;
            this.quickStartGuideMainMenu.Size = new System.Drawing.Size(262, 22);
            this.quickStartGuideMainMenu.Text = "Quick Start Guide";
            this.quickStartGuideMainMenu.Click += new System.EventHandler(this.quickStartGuideMainMenu_Click);
            // 
            // toolStripSeparator5
            // 
            this.toolStripSeparator5.Name = "toolStripSeparator5";
            this.toolStripSeparator5.Size = new System.Drawing.Size(259, 6);
            // 
            // systemInformationMainMenu
            // 
            this.systemInformationMainMenu.Name = "systemInformationMainMenu";
            this.systemInformationMainMenu.Size = new System.Drawing.Size(262, 22);
            this.systemInformationMainMenu.Text = "System Information";
            this.systemInformationMainMenu.Click += new System.EventHandler(this.systemInformationMainMenu_Click);
            // 
            // diagnosticInformationMainMenu
            // 
            this.diagnosticInformationMainMenu.Name = "diagnosticInformationMainMenu";
            this.diagnosticInformationMainMenu.Size = new System.Drawing.Size(262, 22);
            this.diagnosticInformationMainMenu.Text = "Write Diagnostic Information to File";
            this.diagnosticInformationMainMenu.Click += new System.EventHandler(this.diagnosticInformationMainMenu_Click);
            // 
            // toolStripMenuItem1
            // 
            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            this.toolStripMenuItem1.Size = new System.Drawing.Size(259, 6);
            // 
            // aboutMainMenu
            // 
            this.aboutMainMenu.Name = "aboutMainMenu";
            this.aboutMainMenu.Size = new System.Drawing.Size(262, 22);
            this.aboutMainMenu.Text = "&About";
            this.aboutMainMenu.Click += new System.EventHandler(this.aboutMainMenu_Click);
            // 
            // debugToolStripMenuItem
            // 
            this.debugToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.sweepSamplingPointMainMenu,
            this.saveHistogramMainMenu,
            this.toolStripMenuItem5,
            this.measureOffsetSpectrumMainMenu,
            this.measureAcquisitionSpeedMainMenu,
            this.testWatchdogMainMenu,
            this.devicePropertiesMainMenu,
            this.calibrateWavelengthsMainMenu,
            this.toolStripMenuItem8,
            this.debugReadCalibrationMainMenu,
            this.debugWriteCalibrationMainMenu,
            this.debugDeleteCalibrationMainMenu,
            this.toolStripMenuItem7,
            this.deviceTestSpectraMainMenu,
            this.test2ndOrderMainMenu,
            this.testImageLagMainMenu,
            this.testCommunicationMainMenu,
            this.testOpenDeviceMainMenu,
            this.addSelectionAverageToNameMainMenu,
            this.addColorimetricValuesMainMenu,
            this.showTemperatureLogMainMenu,
            this.toolStripMenuItem14,
            this.saveFactoryDevicePropertiesMainMenu,
            this.restoreFactoryDevicePropertiesMainMenu});
            this.debugToolStripMenuItem.Name = "debugToolStripMenuItem";
            this.debugToolStripMenuItem.Size = new System.Drawing.Size(54, 20);
            this.debugToolStripMenuItem.Text = "Debug";
            // 
            // sweepSamplingPointMainMenu
            // 
            this.sweepSamplingPointMainMenu.Name = "sweepSamplingPointMainMenu";
            this.sweepSamplingPointMainMenu.Size = new System.Drawing.Size(277, 22);
            this.sweepSamplingPointMainMenu.Text = "Sweep Sampling Point";
            this.sweepSamplingPointMainMenu.Click += new System.EventHandler(this.sweepSamplingPointMainMenu_Click);
            // 
            // saveHistogramMainMenu
            // 
            this.saveHistogramMainMenu.Name = "saveHistogramMainMenu";
            this.saveHistogramMainMenu.Size = new System.Drawing.Size(277, 22);
            this.saveHistogramMainMenu.Text = "Save Histogram";
            this.saveHistogramMainMenu.Click += new System.EventHandler(this.saveHistogramMainMenu_Click);
            // 
            // toolStripMenuItem5
            // 
            this.toolStripMenuItem5.Name = "toolStripMenuItem5";
            this.toolStripMenuItem5.Size = new System.Drawing.Size(274, 6);
            // 
            // measureOffsetSpectrumMainMenu
            // 
            this.measureOffsetSpectrumMainMenu.Name = "measureOffsetSpectrumMainMenu";
            this.measureOffsetSpectrumMainMenu.Size = new System.Drawing.Size(277, 22);
            this.measureOffsetSpectrumMainMenu.Text = "Measure Offset Spectrum";
            this.measureOffsetSpectrumMainMenu.Click += new System.EventHandler(this.measureOffsetSpectrumMainMenu_Click);
            // 
            // measureAcquisitionSpeedMainMenu
            // 
            this.measureAcquisitionSpeedMainMenu.Name = "measureAcquisitionSpeedMainMenu";
            this.measureAcquisitionSpeedMainMenu.Size = new System.Drawing.Size(277, 22);
            this.measureAcquisitionSpeedMainMenu.Text = "Measure Acquisition Speed";
            this.measureAcquisitionSpeedMainMenu.Click += new System.EventHandler(this.measureAcquisitionSpeedMainMenu_Click);
            // 
            // testWatchdogMainMenu
            // 
            this.testWatchdogMainMenu.Name = "testWatchdogMainMenu";
            this.testWatchdogMainMenu.Size = new System.Drawing.Size(277, 22);
            this.testWatchdogMainMenu.Text = "Test Watchdog";
            this.testWatchdogMainMenu.Click += new System.EventHandler(this.testWatchdogMainMenu_Click);
            // 
            // devicePropertiesMainMenu
            // 
            this.devicePropertiesMainMenu.Enabled = false;
            this.devicePropertiesMainMenu.Name = "devicePropertiesMainMenu";
            this.devicePropertiesMainMenu.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.I)));
            this.devicePropertiesMainMenu.Size = new System.Drawing.Size(277, 22);
            this.devicePropertiesMainMenu.Text = "Device Properties...";
            // 
            // calibrateWavelengthsMainMenu
            // 
            this.calibrateWavelengthsMainMenu.Name = "calibrateWavelengthsMainMenu";
            this.calibrateWavelengthsMainMenu.Size = new System.Drawing.Size(277, 22);
            this.calibrateWavelengthsMainMenu.Text = "Calibrate Wavelengths...";
            this.calibrateWavelengthsMainMenu.Click += new System.EventHandler(this.calibrateWavelengthsMainMenu_Click);
            // 
            // toolStripMenuItem8
            // 
            this.toolStripMenuItem8.Name = "toolStripMenuItem8";
            this.toolStripMenuItem8.Size = new System.Drawing.Size(274, 6);
            // 
            // debugReadCalibrationMainMenu
            // 
            this.debugReadCalibrationMainMenu.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.readOffsetSpecLowGainMainMenu,
            this.readOffsetSpecHighGainMainMenu,
            this.readFactoryDarkSpecMainMenu,
            this.readFactorySensCalMainMenu,
            this.toolStripMenuItem12,
            this.readAllCalibrSpectraMainMenu});
            this.debugReadCalibrationMainMenu.Name = "debugReadCalibrationMainMenu";
            this.debugReadCalibrationMainMenu.Size = new System.Drawing.Size(277, 22);
            this.debugReadCalibrationMainMenu.Text = "Read from Device";
            // 
            // readOffsetSpecLowGainMainMenu
            // 
            this.readOffsetSpecLowGainMainMenu.Name = "readOffsetSpecLowGainMainMenu";
            this.readOffsetSpecLowGainMainMenu.Size = new System.Drawing.Size(230, 22);
            this.readOffsetSpecLowGainMainMenu.Text = "Offset Spectrum (low gain)";
            this.readOffsetSpecLowGainMainMenu.Click += new System.EventHandler(this.readCalibration_Click);
            // 
            // readOffsetSpecHighGainMainMenu
            // 
            this.readOffsetSpecHighGainMainMenu.Name = "readOffsetSpecHighGainMainMenu";
            this.readOffsetSpecHighGainMainMenu.Size = new System.Drawing.Size(230, 22);
            this.readOffsetSpecHighGainMainMenu.Text = "Offset Spectrum (high gain)";
            this.readOffsetSpecHighGainMainMenu.Click += new System.EventHandler(this.readCalibration_Click);
            // 
            // readFactoryDarkSpecMainMenu
            // 
            this.readFactoryDarkSpecMainMenu.Name = "readFactoryDarkSpecMainMenu";
            this.readFactoryDarkSpecMainMenu.Size = new System.Drawing.Size(230, 22);
            this.readFactoryDarkSpecMainMenu.Text = "Factory Dark Spectrum";
            this.readFactoryDarkSpecMainMenu.Click += new System.EventHandler(this.readCalibration_Click);
            // 
            // readFactorySensCalMainMenu
            // 
            this.readFactorySensCalMainMenu.Name = "readFactorySensCalMainMenu";
            this.readFactorySensCalMainMenu.Size = new System.Drawing.Size(230, 22);
            this.readFactorySensCalMainMenu.Text = "Factory Sensitivity Calibration";
            this.readFactorySensCalMainMenu.Click += new System.EventHandler(this.readCalibration_Click);
            // 
            // toolStripMenuItem12
            // 
            this.toolStripMenuItem12.Name = "toolStripMenuItem12";
            this.toolStripMenuItem12.Size = new System.Drawing.Size(227, 6);
            // 
            // readAllCalibrSpectraMainMenu
            // 
            this.readAllCalibrSpectraMainMenu.Name = "readAllCalibrSpectraMainMenu";
            this.readAllCalibrSpectraMainMenu.Size = new System.Drawing.Size(230, 22);
            this.readAllCalibrSpectraMainMenu.Text = "All Calibration Spectra";
            this.readAllCalibrSpectraMainMenu.Click += new System.EventHandler(this.readAllCalibrSpectraMainMenu_Click);
            // 
            // debugWriteCalibrationMainMenu
            // 
            this.debugWriteCalibrationMainMenu.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.writeOffsetSpecLowGainMainMenu,
            this.writeOffsetSpecHighGainMainMenu,
            this.writeFactoryDarkSpecMainMenu,
            this.writeFactorySensCalMainMenu});
            this.debugWriteCalibrationMainMenu.Name = "debugWriteCalibrationMainMenu";
            this.debugWriteCalibrationMainMenu.Size = new System.Drawing.Size(277, 22);
            this.debugWriteCalibrationMainMenu.Text = "Write to Device";
            // 
            // writeOffsetSpecLowGainMainMenu
            // 
            this.writeOffsetSpecLowGainMainMenu.Name = "writeOffsetSpecLowGainMainMenu";
            this.writeOffsetSpecLowGainMainMenu.Size = new System.Drawing.Size(230, 22);
            this.writeOffsetSpecLowGainMainMenu.Text = "Offset Spectrum (low gain)";
            this.writeOffsetSpecLowGainMainMenu.Click += new System.EventHandler(this.writeCalibration_Click);
            // 
            // writeOffsetSpecHighGainMainMenu
            // 
            this.writeOffsetSpecHighGainMainMenu.Name = "writeOffsetSpecHighGainMainMenu";
            this.writeOffsetSpecHighGainMainMenu.Size = new System.Drawing.Size(230, 22);
            this.writeOffsetSpecHighGainMainMenu.Text = "Offset Spectrum (high gain)";
            this.writeOffsetSpecHighGainMainMenu.Click += new System.EventHandler(this.writeCalibration_Click);
            // 
            // writeFactoryDarkSpecMainMenu
            // 
            this.writeFactoryDarkSpecMainMenu.Name = "writeFactoryDarkSpecMainMenu";
            this.writeFactoryDarkSpecMainMenu.Size = new System.Drawing.Size(230, 22);
            this.writeFactoryDarkSpecMainMenu.Text = "Factory Dark Spectrum";
            this.writeFactoryDarkSpecMainMenu.Click += new System.EventHandler(this.writeCalibration_Click);
            // 
            // writeFactorySensCalMainMenu
            // 
            this.writeFactorySensCalMainMenu.Name = "writeFactorySensCalMainMenu";
            this.writeFactorySensCalMainMenu.Size = new System.Drawing.Size(230, 22);
            this.writeFactorySensCalMainMenu.Text = "Factory Sensitivity Calibration";
            this.writeFactorySensCalMainMenu.Click += new System.EventHandler(this.writeCalibration_Click);
            // 
            // debugDeleteCalibrationMainMenu
            // 
            this.debugDeleteCalibrationMainMenu.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.deleteOffsetSpecLowGainMainMenu,
            this.deleteOffsetSpecHighGainMainMenu,
            this.deleteFactoryDarkSpecMainMenu,
            this.deleteFactorySensCalMainMenu});
            this.debugDeleteCalibrationMainMenu.Name = "debugDeleteCalibrationMainMenu";
            this.debugDeleteCalibrationMainMenu.Size = new System.Drawing.Size(277, 22);
            this.debugDeleteCalibrationMainMenu.Text = "Delete in Device";
            // 
            // deleteOffsetSpecLowGainMainMenu
            // 
            this.deleteOffsetSpecLowGainMainMenu.Name = "deleteOffsetSpecLowGainMainMenu";
            this.deleteOffsetSpecLowGainMainMenu.Size = new System.Drawing.Size(230, 22);
            this.deleteOffsetSpecLowGainMainMenu.Text = "Offset Spectrum (low gain)";
            this.deleteOffsetSpecLowGainMainMenu.Click += new System.EventHandler(this.deleteCalibration_Click);
            // 
            // deleteOffsetSpecHighGainMainMenu
            // 
            this.deleteOffsetSpecHighGainMainMenu.Name = "deleteOffsetSpecHighGainMainMenu";
            this.deleteOffsetSpecHighGainMainMenu.Size = new System.Drawing.Size(230, 22);
            this.deleteOffsetSpecHighGainMainMenu.Text = "Offset Spectrum (high gain)";
            this.deleteOffsetSpecHighGainMainMenu.Click += new System.EventHandler(this.deleteCalibration_Click);
            // 
            // deleteFactoryDarkSpecMainMenu
            // 
            this.deleteFactoryDarkSpecMainMenu.Name = "deleteFactoryDarkSpecMainMenu";
            this.deleteFactoryDarkSpecMainMenu.Size = new System.Drawing.Size(230, 22);
            this.deleteFactoryDarkSpecMainMenu.Text = "Factory Dark Spectrum";
            this.deleteFactoryDarkSpecMainMenu.Click += new System.EventHandler(this.deleteCalibration_Click);
            // 
            // deleteFactorySensCalMainMenu
            // 
            this.deleteFactorySensCalMainMenu.Name = "deleteFactorySensCalMainMenu";
            this.deleteFactorySensCalMainMenu.Size = new System.Drawing.Size(230, 22);
            this.deleteFactorySensCalMainMenu.Text = "Factory Sensitivity Calibration";
            this.deleteFactorySensCalMainMenu.Click += new System.EventHandler(this.deleteCalibration_Click);
            // 
            // toolStripMenuItem7
            // 
            this.toolStripMenuItem7.Name = "toolStripMenuItem7";
            this.toolStripMenuItem7.Size = new System.Drawing.Size(274, 6);
            // 
            // deviceTestSpectraMainMenu
            // 
            this.deviceTestSpectraMainMenu.Name = "deviceTestSpectraMainMenu";
            this.deviceTestSpectraMainMenu.Size = new System.Drawing.Size(277, 22);
            this.deviceTestSpectraMainMenu.Text = "Take Device Test Spectra";
            this.deviceTestSpectraMainMenu.Click += new System.EventHandler(this.deviceTestSpectraMainMenu_Click);
            // 
            // test2ndOrderMainMenu
            // 
            this.test2ndOrderMainMenu.Name = "test2ndOrderMainMenu";
            this.test2ndOrderMainMenu.Size = new System.Drawing.Size(277, 22);
            this.test2ndOrderMainMenu.Text = "Test for 2nd order";
            this.test2ndOrderMainMenu.Click += new System.EventHandler(this.test2ndOrderMainMenu_Click);
            // 
            // testImageLagMainMenu
            // 
            this.testImageLagMainMenu.Name = "testImageLagMainMenu";
            this.testImageLagMainMenu.Size = new System.Drawing.Size(277, 22);
            this.testImageLagMainMenu.Text = "Test image lag";
            this.testImageLagMainMenu.Click += new System.EventHandler(this.testImageLagMainMenu_Click);
            // 
            // testCommunicationMainMenu
            // 
            this.testCommunicationMainMenu.Name = "testCommunicationMainMenu";
            this.testCommunicationMainMenu.Size = new System.Drawing.Size(277, 22);
            this.testCommunicationMainMenu.Text = "Test Device Communication";
            this.testCommunicationMainMenu.Click += new System.EventHandler(this.testCommunicationMainMenu_Click);
            // 
            // testOpenDeviceMainMenu
            // 
            this.testOpenDeviceMainMenu.Name = "testOpenDeviceMainMenu";
            this.testOpenDeviceMainMenu.Size = new System.Drawing.Size(277, 22);
            this.testOpenDeviceMainMenu.Text = "Test Open Device";
            this.testOpenDeviceMainMenu.Click += new System.EventHandler(this.testOpenDeviceMainMenu_Click);
            // 
            // addSelectionAverageToNameMainMenu
            // 
            this.addSelectionAverageToNameMainMenu.Name = "addSelectionAverageToNameMainMenu";
            this.addSelectionAverageToNameMainMenu.Size = new System.Drawing.Size(277, 22);
            this.addSelectionAverageToNameMainMenu.Text = "Add Selection Average to Name";
            this.addSelectionAverageToNameMainMenu.Click += new System.EventHandler(this.addSelectionAverageToNameMainMenu_Click);
            // 
            // addColorimetricValuesMainMenu
            // 
            this.addColorimetricValuesMainMenu.Name = "addColorimetricValuesMainMenu";
            this.addColorimetricValuesMainMenu.Size = new System.Drawing.Size(277, 22);
            this.addColorimetricValuesMainMenu.Text = "Add Colorimetric Values to Comments";
            this.addColorimetricValuesMainMenu.Click += new System.EventHandler(this.addColorimetricValuesMainMenu_Click);
            // 
            // showTemperatureLogMainMenu
            // 
            this.showTemperatureLogMainMenu.Name = "showTemperatureLogMainMenu";
            this.showTemperatureLogMainMenu.Size = new System.Drawing.Size(277, 22);
            this.showTemperatureLogMainMenu.Text = "Show Temperature Log";
            this.showTemperatureLogMainMenu.Click += new System.EventHandler(this.showTemperatureLogMainMenu_Click);
            // 
            // toolStripMenuItem14
            // 
            this.toolStripMenuItem14.Name = "toolStripMenuItem14";
            this.toolStripMenuItem14.Size = new System.Drawing.Size(274, 6);
            // 
            // saveFactoryDevicePropertiesMainMenu
            // 
            this.saveFactoryDevicePropertiesMainMenu.Name = "saveFactoryDevicePropertiesMainMenu";
            this.saveFactoryDevicePropertiesMainMenu.Size = new System.Drawing.Size(277, 22);
            this.saveFactoryDevicePropertiesMainMenu.Text = "Save Factory Device Properties";
            this.saveFactoryDevicePropertiesMainMenu.Click += new System.EventHandler(this.saveFactoryDevicePropertiesMainMenu_Click);
            // 
            // restoreFactoryDevicePropertiesMainMenu
            // 
            this.restoreFactoryDevicePropertiesMainMenu.Name = "restoreFactoryDevicePropertiesMainMenu";
            this.restoreFactoryDevicePropertiesMainMenu.Size = new System.Drawing.Size(277, 22);
            this.restoreFactoryDevicePropertiesMainMenu.Text = "Restore Factory Device Properties";
            this.restoreFactoryDevicePropertiesMainMenu.Click += new System.EventHandler(this.restoreFactoryDevicePropertiesMainMenu_Click);
            // 
            // spectrumDiagram1
            // 
            this.spectrumDiagram1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.spectrumDiagram1.Location = new System.Drawing.Point(0, 78);
            this.spectrumDiagram1.Name = "spectrumDiagram1";
            this.spectrumDiagram1.SelectedTool = 1;
            this.spectrumDiagram1.ShowGrid = false;
            this.spectrumDiagram1.ShowReferenceLines = true;
            this.spectrumDiagram1.Size = new System.Drawing.Size(815, 461);
            this.spectrumDiagram1.SpectraSet = null;
            this.spectrumDiagram1.TabIndex = 5;
            // 
            // splitContainer1
            // 
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
            this.splitContainer1.Location = new System.Drawing.Point(0, 24);
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.splitContainer2);
            this.splitContainer1.Panel1.Controls.Add(this.toolStrip2);
            this.splitContainer1.Panel1.Controls.Add(this.toolStrip1);
            this.splitContainer1.Panel1.Padding = new System.Windows.Forms.Padding(0, 0, 2, 0);
            this.splitContainer1.Panel1MinSize = 166;
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.spectrumDiagram1);
            this.splitContainer1.Panel2.Controls.Add(this.spectrometerPanel1);
            this.splitContainer1.Panel2MinSize = 100;
            this.splitContainer1.Size = new System.Drawing.Size(985, 539);
            this.splitContainer1.SplitterDistance = 166;
            this.splitContainer1.TabIndex = 6;
            // 
            // splitContainer2
            // 
            this.splitContainer2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer2.FixedPanel = System.Windows.Forms.FixedPanel.Panel2;
            this.splitContainer2.Location = new System.Drawing.Point(0, 50);
            this.splitContainer2.Name = "splitContainer2";
            this.splitContainer2.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // splitContainer2.Panel1
            // 
            this.splitContainer2.Panel1.Controls.Add(this.spectraList1);
            this.splitContainer2.Panel1.Padding = new System.Windows.Forms.Padding(4, 4, 0, 1);
            this.splitContainer2.Panel1MinSize = 80;
            // 
            // splitContainer2.Panel2
            // 
            this.splitContainer2.Panel2.Controls.Add(this.spectrumProperties1);
            this.splitContainer2.Panel2MinSize = 80;
            this.splitContainer2.Size = new System.Drawing.Size(164, 489);
            this.splitContainer2.SplitterDistance = 190;
            this.splitContainer2.TabIndex = 5;
            // 
            // spectraList1
            // 
            this.spectraList1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.spectraList1.Location = new System.Drawing.Point(4, 4);
            this.spectraList1.Margin = new System.Windows.Forms.Padding(0);
            this.spectraList1.Name = "spectraList1";
            this.spectraList1.Size = new System.Drawing.Size(160, 185);
            this.spectraList1.SpectraSet = null;
            this.spectraList1.TabIndex = 0;
            // 
            // spectrumProperties1
            // 
            this.spectrumProperties1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.spectrumProperties1.Location = new System.Drawing.Point(0, 0);
            this.spectrumProperties1.Name = "spectrumProperties1";
            this.spectrumProperties1.Padding = new System.Windows.Forms.Padding(4, 2, 0, 4);
            this.spectrumProperties1.Size = new System.Drawing.Size(164, 295);
            this.spectrumProperties1.SpectraSet = null;
            this.spectrumProperties1.TabIndex = 0;
            // 
            // toolStrip2
            // 
            this.toolStrip2.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.keepToolStripButton,
            this.toolStripSeparator9,
            this.DeleteToolStripButton,
            this.clearAllToolStripButton,
            this.toolStripSeparator11,
            this.showAllToolStripButton,
            this.hideAllToolStripButton});
            this.toolStrip2.Location = new System.Drawing.Point(0, 25);
            this.toolStrip2.Name = "toolStrip2";
            this.toolStrip2.Size = new System.Drawing.Size(164, 25);
            this.toolStrip2.TabIndex = 6;
            this.toolStrip2.Text = "toolStrip2";
            // 
            // keepToolStripButton
            // 
            this.keepToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.keepToolStripButton.Image = ((System.Drawing.Image)(resources.GetObject("keepToolStripButton.Image")));
            this.keepToolStripButton.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.keepToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.keepToolStripButton.Name = "keepToolStripButton";
            this.keepToolStripButton.Size = new System.Drawing.Size(23, 22);
            this.keepToolStripButton.Text = "toolStripButton1";
            this.keepToolStripButton.ToolTipText = "Keep current spectrum";
            this.keepToolStripButton.Click += new System.EventHandler(this.keepToolStripButton_Click);
            // 
            // toolStripSeparator9
            // 
            this.toolStripSeparator9.Name = "toolStripSeparator9";
            this.toolStripSeparator9.Size = new System.Drawing.Size(6, 25);
            // 
            // DeleteToolStripButton
            // 
            this.DeleteToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.DeleteToolStripButton.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.DeleteToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.DeleteToolStripButton.Name = "DeleteToolStripButton";
            this.DeleteToolStripButton.Size = new System.Drawing.Size(23, 22);
            this.DeleteToolStripButton.Text = "toolStripButton1";
            this.DeleteToolStripButton.ToolTipText = "Delete selected spectrum";
            this.DeleteToolStripButton.Click += new System.EventHandler(this.DeleteSpectrumMainMenu_Click);
            // 
            // clearAllToolStripButton
            // 
            this.clearAllToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.clearAllToolStripButton.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.clearAllToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.clearAllToolStripButton.Name = "clearAllToolStripButton";
            this.clearAllToolStripButton.Size = new System.Drawing.Size(23, 22);
            this.clearAllToolStripButton.Text = "&New";
            this.clearAllToolStripButton.ToolTipText = "Clear all spectra";
            this.clearAllToolStripButton.Click += new System.EventHandler(this.clearAllMainMenu_Click);
            // 
            // toolStripSeparator11
            // 
            this.toolStripSeparator11.Name = "toolStripSeparator11";
            this.toolStripSeparator11.Size = new System.Drawing.Size(6, 25);
            // 
            // showAllToolStripButton
            // 
            this.showAllToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.showAllToolStripButton.Image = ((System.Drawing.Image)(resources.GetObject("showAllToolStripButton.Image")));
            this.showAllToolStripButton.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.showAllToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.showAllToolStripButton.Name = "showAllToolStripButton";
            this.showAllToolStripButton.Size = new System.Drawing.Size(23, 22);
            this.showAllToolStripButton.Text = "toolStripButton1";
            this.showAllToolStripButton.ToolTipText = "Show all spectra";
            this.showAllToolStripButton.Click += new System.EventHandler(this.showAllToolStripButton_Click);
            // 
            // hideAllToolStripButton
            // 
            this.hideAllToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.hideAllToolStripButton.Image = ((System.Drawing.Image)(resources.GetObject("hideAllToolStripButton.Image")));
            this.hideAllToolStripButton.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.hideAllToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.hideAllToolStripButton.Name = "hideAllToolStripButton";
            this.hideAllToolStripButton.Size = new System.Drawing.Size(23, 22);
            this.hideAllToolStripButton.Text = "toolStripButton2";
            this.hideAllToolStripButton.ToolTipText = "Hide all spectra";
            this.hideAllToolStripButton.Click += new System.EventHandler(this.hideAllToolStripButton_Click);
            // 
            // toolStrip1
            // 
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.openToolStripButton,
            this.saveToolStripButton,
            this.saveAsToolStripButton,
            this.toolStripSeparator6,
            this.undoToolStripButton,
            this.redoToolStripButton,
            this.toolStripSeparator8,
            this.keepAllToolStripButton});
            this.toolStrip1.Location = new System.Drawing.Point(0, 0);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.Size = new System.Drawing.Size(164, 25);
            this.toolStrip1.TabIndex = 4;
            this.toolStrip1.Text = "toolStrip1";
            // 
            // openToolStripButton
            // 
            this.openToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.openToolStripButton.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.openToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.openToolStripButton.Name = "openToolStripButton";
            this.openToolStripButton.Size = new System.Drawing.Size(23, 22);
            this.openToolStripButton.Text = "&Open";
            this.openToolStripButton.ToolTipText = "Open spectrum file";
            this.openToolStripButton.Click += new System.EventHandler(this.openMainMenu_Click);
            // 
            // saveToolStripButton
            // 
            this.saveToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.saveToolStripButton.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.saveToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.saveToolStripButton.Name = "saveToolStripButton";
            this.saveToolStripButton.Size = new System.Drawing.Size(23, 22);
            this.saveToolStripButton.Text = "&Save";
            this.saveToolStripButton.ToolTipText = "Save spectrum file";
            this.saveToolStripButton.Click += new System.EventHandler(this.saveMainMenu_Click);
            // 
            // saveAsToolStripButton
            // 
            this.saveAsToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.saveAsToolStripButton.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.saveAsToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.saveAsToolStripButton.Name = "saveAsToolStripButton";
            this.saveAsToolStripButton.Size = new System.Drawing.Size(23, 22);
            this.saveAsToolStripButton.Text = "&Save";
            this.saveAsToolStripButton.ToolTipText = "Save spectrum file as...";
            this.saveAsToolStripButton.Click += new System.EventHandler(this.saveAsMainMenu_Click);
            // 
            // toolStripSeparator6
            // 
            this.toolStripSeparator6.Name = "toolStripSeparator6";
            this.toolStripSeparator6.Size = new System.Drawing.Size(6, 25);
            // 
            // undoToolStripButton
            // 
            this.undoToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.undoToolStripButton.Image = ((System.Drawing.Image)(resources.GetObject("undoToolStripButton.Image")));
            this.undoToolStripButton.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.undoToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.undoToolStripButton.Name = "undoToolStripButton";
            this.undoToolStripButton.Size = new System.Drawing.Size(23, 22);
            this.undoToolStripButton.Text = "Undo";
            this.undoToolStripButton.ToolTipText = "Undo";
            this.undoToolStripButton.Click += new System.EventHandler(this.undoToolStripMenuItem_Click);
            // 
            // redoToolStripButton
            // 
            this.redoToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.redoToolStripButton.Image = ((System.Drawing.Image)(resources.GetObject("redoToolStripButton.Image")));
            this.redoToolStripButton.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.redoToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.redoToolStripButton.Name = "redoToolStripButton";
            this.redoToolStripButton.Size = new System.Drawing.Size(23, 22);
            this.redoToolStripButton.Text = "Redo";
            this.redoToolStripButton.ToolTipText = "Redo";
            this.redoToolStripButton.Click += new System.EventHandler(this.redoToolStripMenuItem_Click);
            // 
            // toolStripSeparator8
            // 
            this.toolStripSeparator8.Name = "toolStripSeparator8";
            this.toolStripSeparator8.Size = new System.Drawing.Size(6, 25);
            // 
            // keepAllToolStripButton
            // 
            this.keepAllToolStripButton.CheckOnClick = true;
            this.keepAllToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.keepAllToolStripButton.Image = ((System.Drawing.Image)(resources.GetObject("keepAllToolStripButton.Image")));
            this.keepAllToolStripButton.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.keepAllToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.keepAllToolStripButton.Name = "keepAllToolStripButton";
            this.keepAllToolStripButton.Size = new System.Drawing.Size(23, 22);
            this.keepAllToolStripButton.Text = "toolStripButton1";
            this.keepAllToolStripButton.ToolTipText = "Keep all new spectra";
            this.keepAllToolStripButton.CheckedChanged += new System.EventHandler(this.keepAllToolStripButton_CheckedChanged);
            // 
            // spectrometerPanel1
            // 
            this.spectrometerPanel1.Collapsed = true;
            this.spectrometerPanel1.Dock = System.Windows.Forms.DockStyle.Top;
            this.spectrometerPanel1.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            this.spectrometerPanel1.KeepAllSpectra = false;
            this.spectrometerPanel1.Location = new System.Drawing.Point(0, 0);
            this.spectrometerPanel1.Name = "spectrometerPanel1";
            this.spectrometerPanel1.Size = new System.Drawing.Size(815, 78);
            this.spectrometerPanel1.Spectr = null;
            this.spectrometerPanel1.SpectraList = null;
            this.spectrometerPanel1.SpectraSet = null;
            this.spectrometerPanel1.TabIndex = 6;
            this.spectrometerPanel1.CollapsedChanged += new System.EventHandler(this.SpectrometerPanel1_CollapsedChanged);
            this.spectrometerPanel1.TemperatureMeasured += new System.EventHandler(this.spectrometerPanel1_TemperatureMeasured);
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(985, 563);
            this.Controls.Add(this.splitContainer1);
            this.Controls.Add(this.menuStrip1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.KeyPreview = true;
            this.Margin = new System.Windows.Forms.Padding(1);
            this.MinimumSize = new System.Drawing.Size(316, 300);
            this.Name = "MainForm";
            this.Text = "Spectrometer";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MainForm_FormClosing);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.MainForm_FormClosed);
            this.Load += new System.EventHandler(this.MainForm_Load);
            this.Shown += new System.EventHandler(this.MainForm_Shown);
            this.SizeChanged += new System.EventHandler(this.MainForm_SizeChanged);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.MainForm_KeyDown);
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel1.PerformLayout();
            this.splitContainer1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            this.splitContainer2.Panel1.ResumeLayout(false);
            this.splitContainer2.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer2)).EndInit();
            this.splitContainer2.ResumeLayout(false);
            this.toolStrip2.ResumeLayout(false);
            this.toolStrip2.PerformLayout();
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
