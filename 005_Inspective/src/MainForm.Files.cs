/*
 * Handles the main window's file work and keeps its menus and toolbar in step with the loaded
 * spectra and the connected spectrometer. Open, add, save and export commands run through file
 * dialogs that start in the folder of the most recent file, and each successful open or save moves
 * that file to the front of the recent-files list. Whenever the data, the selection or the
 * spectrometer changes, UpdateUI recomputes which commands are enabled from the spectraSet and
 * spectr fields. Before the data is replaced or the form closes, AskSaveModifiedData lets the user
 * save or cancel. Closing writes the window layout, the recent files and the diagram options to
 * the settings. Window messages forward list notifications to the spectra set and report device
 * arrival or removal to the spectrometer panel.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Windows.Forms;
using AuxClasses;
using AuxControls;
using SpectralData;
using DeviceClasses;
using DeviceForms;
using SpectralAcquisition;
using Inspective.Properties;

namespace Inspective
{
  public partial class MainForm : System.Windows.Forms.Form, System.Windows.Forms.IMessageFilter
  {
    void UpdateRecentFiles()
    {
      // Rebuilds the submenu from recentFiles on every call, so it always matches the list's
      // current order. Each item shows only the file name, and its tooltip holds the full path,
      // which openRecentFileMainMenu_Click reads back to open the file.
      openRecentFileMainMenu.DropDownItems.Clear();
      for (int i = 0; i < recentFiles.Count; i++)
      {
        ToolStripMenuItem item = new ToolStripMenuItem();
        item.Text = Path.GetFileName(recentFiles[i]);
        item.ToolTipText = recentFiles[i];
        item.Click += new EventHandler(openRecentFileMainMenu_Click);
        openRecentFileMainMenu.DropDownItems.Add(item);
      }
      // With an empty list the submenu is disabled instead of opening onto nothing.
      openRecentFileMainMenu.Enabled = openRecentFileMainMenu.DropDownItems.Count != 0;
    }

    void AddRecentFile(string FileName)
    {
      // Removing the name first means a file that is already listed moves to the top rather than
      // appearing twice. The removal uses exact string equality, so the same path in different
      // letter case counts as a different entry.
      recentFiles.Remove(FileName);
      recentFiles.Insert(0, FileName);
      // Keeps at most 16 entries. Inserting a 17th name drops the oldest one at the end, while
      // moving an existing name leaves the count unchanged.
      if (recentFiles.Count > 16) recentFiles.RemoveAt(recentFiles.Count - 1);

      UpdateRecentFiles();
    }

    private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
    {
      // Cancelling the close keeps the application open when the user picks Cancel or when the
      // save leaves the data still modified.
      if (!AskSaveModifiedData("Closing Application"))
        e.Cancel = true;
    }

    /// <summary>
    /// Returns true when the caller may go on and discard the current data, and false when the
    /// caller should stop.
    /// </summary>
    bool AskSaveModifiedData(string Context)
    {
      if (!spectraSet.Modified) 
        return true;

      // The file name is added to the question only when the set has a file on disk. Otherwise the
      // prompt ends with a plain question mark.
      string message = "Would you like to save the modified spectrum data";

      if (File.Exists(spectraSet.Filename))
        message += " to" + Environment.NewLine + spectraSet.Filename + " ?";
      else
        message += "?";

      switch (MessageBox.Show(message, Context, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Information))
      {
          case DialogResult.Cancel: return false;
          case DialogResult.No: return true;
          default:
            // Reuses the Save command, which can fall back to a Save As dialog. The caller
            // continues only if the data is no longer marked modified afterwards, so cancelling
            // that dialog also stops the operation.
            saveMainMenu_Click(this, null);
            return !spectraSet.Modified;
      }
    }


    private void MainForm_FormClosed(object sender, FormClosedEventArgs e)
    {
      // WindowState is saved separately because the bounds stored below are always the
      // normal-state bounds.
      Settings.Default.WindowState = this.WindowState;
      if (WindowState == FormWindowState.Normal)
      {
        // The location is a screen position and is stored without DPI conversion, as the start
        // reads it back; only the size is stored in logical units.
        Settings.Default.WindowLocation = this.Location;
        Settings.Default.WindowSize = DpiConverter.DeviceToLogicalUnits(this.Size);
      }
      else
      {
        // RestoreBounds gives the normal-state bounds of a minimised or maximised window. As in
        // the Normal branch, the location is stored without DPI conversion.
        Settings.Default.WindowLocation = this.RestoreBounds.Location;
        Settings.Default.WindowSize = DpiConverter.DeviceToLogicalUnits(this.RestoreBounds.Size);
      }

      // Splitter positions are stored in logical units, like the window size, so they scale when
      // the display DPI changes.
      Settings.Default.WindowVerticalSplitterPos = DpiConverter.DeviceToLogicalUnits(splitContainer1.SplitterDistance);
      Settings.Default.WindowHorizontalSplitterPos = DpiConverter.DeviceToLogicalUnits(splitContainer2.SplitterDistance);

      // Joins the recent files with an asterisk, which Windows does not allow in file names. For
      // example, ["a.spz", "b.spz"] becomes "a.spz*b.spz", and an empty list stores null.
      string s = null;
      foreach (string r in recentFiles)
      {
        s = s + (s == null ? "" : "*") + r;
      }
      Settings.Default.RecentSpectrumFiles = s;

      Settings.Default.DiagramShowGrid = spectrumDiagram1.ShowGrid;
      Settings.Default.DiagramShowReferenceLines = spectrumDiagram1.ShowReferenceLines;
      Settings.Default.DiagramSelectedTool = spectrumDiagram1.SelectedTool;

      // close open forms

      spectrumValuesForm?.Close();
      // Closes the auxiliary windows and the spectrometer before saving the settings, so the
      // settings are written as the last step.
      spectrumPropertiesForm?.Close();
      parameterSweepForm?.Close();
      peakWidthDiagram?.Close();
      temperatureLogForm?.Close();

      spectr?.Close();

      Settings.Default.Save();
    }

    protected override void WndProc(ref Message m)
    {
      // These two messages come from the spectra list and are checked before the base handler
      // runs. The spectra set then raises its visibility and selection events.
      if (m.Msg == SpectraList.UWM_DOVISIBILITYCHANGED)
        spectraSet.DoVisibilityChanged();

      if (m.Msg == SpectraList.UWM_DOSELECTIONCHANGED)
        spectraSet.DoSelectionChanged();

      // The device-change handling runs only after the base WndProc has processed the message.
      base.WndProc(ref m);    // call base WndProc

      if (m.Msg == 0x0219)
      {
        switch ((int)m.WParam)
        {
          case 0x8004:
            // LParam is read as a device-interface broadcast structure, and its devicetype is
            // checked before the name is used.
            DeviceNotification.DEV_BROADCAST_DEVICEINTERFACE devinterface = (DeviceNotification.DEV_BROADCAST_DEVICEINTERFACE)
              Marshal.PtrToStructure(m.LParam, typeof(DeviceNotification.DEV_BROADCAST_DEVICEINTERFACE));
            if (devinterface.devicetype == DeviceNotification.DBT_DEVTYP_DEVICEINTERFACE)
            {
              // The panel is told about every interface change, even when it does not concern the
              // open device.
              spectrometerPanel1?.DeviceChangeNotified();
              if (spectr != null && spectr.IsOpen)
              {
                // Compares the part of the notified interface name before the first '{' with the
                // open device's path, ignoring case. For example, if '{' is at index 20, only the
                // first 20 characters of both strings are compared.
                int f = devinterface.name.IndexOf('{');
                if (f >= 0 && String.Compare(devinterface.name, 0, spectr.DevicePath, 0, f, true) == 0)
                {
                  // When the removed interface matches the open spectrometer, the panel closes it.
                  // The break then leaves the switch, just as the break after the if block would.
                  spectrometerPanel1.CloseDevice();
                  break;
                }
              }
            }
            break;
          case 0x8000:
            // For this message the panel is only notified and nothing is closed.
            devinterface = (DeviceNotification.DEV_BROADCAST_DEVICEINTERFACE)
              Marshal.PtrToStructure(m.LParam, typeof(DeviceNotification.DEV_BROADCAST_DEVICEINTERFACE));
            if (devinterface.devicetype == DeviceNotification.DBT_DEVTYP_DEVICEINTERFACE)
            {
              spectrometerPanel1?.DeviceChangeNotified();
            }
            break;
        }
      }
    }

    void SpectraSet_DataChanged(object sender, EventArgs e)
    {
      UpdateUI();
    }

    private void spectraList1_SelectedSpectraChanged(object sender, EventArgs e)
    {
      UpdateUI();
    }

    private void SpectrometerPanel1_SpectrometerChanged(object sender, EventArgs e)
    {
      // The form's spectr field is taken from the panel before UpdateUI runs, because many of the
      // enabled states below depend on it.
      spectr = spectrometerPanel1.Spectr;
      UpdateUI();
    }

    /// <summary>
    /// Central refresh of command states, called after data, selection or spectrometer changes. It
    /// only reads state and sets menu and toolbar properties.
    /// </summary>
    void UpdateUI()
    {
      bool anySpectra = spectraSet.Count != 0;

      clearAllMainMenu.Enabled = anySpectra;
      clearAllToolStripButton.Enabled = anySpectra;
      addSpectrumFileMainMenu.Enabled = anySpectra;
      saveMainMenu.Enabled = anySpectra;
      saveToolStripButton.Enabled = anySpectra;
      saveAsToolStripButton.Enabled = anySpectra;
      saveAsMainMenu.Enabled = anySpectra;
      exportToMainMenu.Enabled = anySpectra;
      // The external-viewer commands also need a configured program path. An empty string disables
      // them.
      saveAndOpenInWavesMainMenu.Enabled = anySpectra && wavesPath != "";
      saveAndOpenInSpectraGryphMainMenu.Enabled = anySpectra && spectraGryphPath != "";
      selectAllMainMenu.Enabled = anySpectra;
      showAllToolStripButton.Enabled = anySpectra;
      hideAllToolStripButton.Enabled = anySpectra;
      saveHistogramMainMenu.Enabled = anySpectra;

      // The warning layer is drawn only when the list is empty because the spectra were deleted,
      // not when nothing was loaded yet.
      if (!anySpectra && spectraSet.ModifiedDeleted)
        spectrumDiagram1.SingleCustomLayer(allDeletedWarning);

      sortSpectraMainMenu.Enabled = spectraSet.Count > 1;

      resetDiagramColorsMainMenu.Enabled = anySpectra;

      // A SelectedIndex below -1 is treated as several spectra selected, -1 as none, and 0 or more
      // as exactly one. The averaging commands and the plural wording need several selected
      // spectra.
      bool anySelectedSpectra = spectraSet.SelectedIndex < -1;
      saveSelectedMainMenu.Text = anySelectedSpectra ? "Save Selected Spectra As..." : "Save Selected Spectrum As...";
      DeleteToolStripButton.ToolTipText = deleteSelectedMainMenu.Text;

      addAverageSelectedSpectraMainMenu.Enabled = anySelectedSpectra;
      addMaximumSelectedSpectraMainMenu.Enabled = anySelectedSpectra;
      addStdDevSelectedSpectraMainMenu.Enabled = anySelectedSpectra;

      bool selected = spectraSet.SelectedIndex != -1;

      deleteSelectedMainMenu.Enabled = selected;
      DeleteToolStripButton.Enabled = selected;
      duplicateMainMenu.Enabled = selected;
      saveSelectedMainMenu.Enabled = selected;
      // This value is overwritten by SpectrometerPanel1_SpectrStatusChanged a few lines below,
      // which also requires that no acquisition is in progress. Keep that call after this line.
      applySmoothingMainMenu.Enabled = selected;
      adjustOffsetMainMenu.Enabled = selected;
      scaleMainMenu.Enabled = selected;
      differentiateMainMenu.Enabled = selected;

      arithmeticOperationsMainMenu.Enabled = spectraSet.Count > 1;

      changeWavelengthsMainMenu.Enabled = anySpectra;

      saveAndOpenInWavesMainMenu.Text = spectraSet.Modified ? "Save And Open In Waves" : "Open In Waves";
      saveAndOpenInSpectraGryphMainMenu.Text = spectraSet.Modified ? "Save And Open In SpectraGryph" : "Open In SpectraGryph";

      bool opened = spectr != null && spectr.IsOpen;
      // The "is" test also matches subclasses of GalsafenLinkSpectrometer. The exact type test on the
      // next line matches only the base class itself, so commands gated on ziolinksmall stay
      // disabled for derived models.
      bool ziolink = opened && spectr is GalsafenLinkSpectrometer;
      bool ziolinksmall = opened && spectr.GetType() == typeof(GalsafenLinkSpectrometer);

      closeDeviceMainMenu.Enabled = opened;
      parameterSweepMainMenu.Enabled = opened;
      measureTemporalNoiseMainMenu.Enabled = opened;
      // Sampling-point sweeps and user-data commands are limited to the exact base link class,
      // whereas the calibration commands accept any subclass.
      sweepSamplingPointMainMenu.Enabled = ziolinksmall;

      SpectrometerPanel1_SpectrStatusChanged(this, null);

      deviceSettingsMainMenu.Enabled = opened && (spectr is ClassicArraySpectrometer ||
                                                  spectr is GalsafenLinkSpectrometer ||
                                                  spectr is AvantesSpectrometer);

      // Sensitivity and wavelength calibration need exactly one selected spectrum (SelectedIndex
      // of 0 or more). A multiple selection does not qualify.
      calibrateSensitivityMainMenu.Enabled = ziolink && !(spectraSet.SelectedIndex < 0);
      readUserDataMainMenu.Enabled = ziolinksmall;
      saveUserDataMainMenu.Enabled = ziolinksmall;
      writeCalibrationMainMenu.Enabled = ziolink;
      readCalibrationMainMenu.Enabled = ziolink;
      deleteCalibrationMainManu.Enabled = ziolink;
      restoreFactoryCalMainMenu.Enabled = ziolink;
      // The non-short-circuit & on two bools gives the same result as &&.
      debugWriteCalibrationMainMenu.Enabled = ziolink & selected;
      debugReadCalibrationMainMenu.Enabled = ziolink;
      debugDeleteCalibrationMainMenu.Enabled = ziolink;
      testWatchdogMainMenu.Enabled = ziolink;
      calibrateWavelengthsMainMenu.Enabled = opened && !(spectraSet.SelectedIndex < 0);
      addColorimetricValuesMainMenu.Enabled = spectr is SekonicSpectrometer;

      // The title shows the file path and a "(modified)" marker only once the set has a file name.
      if (spectraSet.Filename == "")
        Text = AboutBox.AssemblyTitle;
      else
        Text = AboutBox.AssemblyTitle + " - " + spectraSet.Filename + (spectraSet.Modified ? " (modified)" : "");

      // Passes the current spectrometer, possibly null, to an open sweep window. A window that has
      // been closed and disposed is skipped.
      if (parameterSweepForm != null && !parameterSweepForm.IsDisposed)
        parameterSweepForm.Spectrometer = spectr;

      // Refreshes the Keep button here as well, because its state also depends on the Keep All
      // toggle.
      SpectraSet_LastSpectrumIsCurrentChanged(this, EventArgs.Empty);
    }


    private void SpectraSet_LastSpectrumIsCurrentChanged(object sender, EventArgs e)
    {
      // Keeping is possible only when the last spectrum is still the live one and Keep All is not
      // already keeping every acquisition.
      keepToolStripButton.Enabled = !keepAllToolStripButton.Checked && spectraSet.LastSpectrumIsCurrent;
    }

    private void SpectrometerPanel1_SpectrStatusChanged(object sender, EventArgs e)
    {
      runOnceMainMenu.Enabled = spectrometerPanel1.IsIdle;
      runContinuouslyMainMenu.Enabled = spectrometerPanel1.IsIdle;
      stopMainMenu.Enabled = spectrometerPanel1.InProgress;
      // Dark and reference spectra need an idle panel and a spectrometer that supports calibration
      // spectra.
      takeDarkSpectrumMainMenu.Enabled = spectrometerPanel1.IsIdle && spectr is ICalibrationSpectra;
      takeReferenceSpectrumMainMenu.Enabled = spectrometerPanel1.IsIdle && spectr is ICalibrationSpectra;
      // && binds tighter than ||, so firmware update is enabled with no spectrometer at all, or
      // with an idle, supported one.
      firmwareUpdateMainMenu.Enabled = spectr == null || spectrometerPanel1.IsIdle && FirmwareUpdateForm.IsSupported(spectr);
      bool selected = spectraSet.SelectedIndex != -1;
      applySmoothingMainMenu.Enabled = selected && !spectrometerPanel1.InProgress;
    }

    private void SpectraSet_UndoRedoChanged(object sender, EventArgs e)
    {
      undoToolStripMenuItem.Enabled = spectraSet.CanUndo;
      // When there is nothing to undo, the text becomes just "Undo " with a trailing space. The
      // toolbar buttons copy the menu texts so both always show the same wording.
      undoToolStripMenuItem.Text = "Undo " + (spectraSet.CanUndo ? spectraSet.UndoDescription : "");

      redoToolStripMenuItem.Enabled = spectraSet.CanRedo;
      redoToolStripMenuItem.Text = "Redo " + (spectraSet.CanRedo ? spectraSet.RedoDescription : "");

      undoToolStripButton.Enabled = spectraSet.CanUndo;
      undoToolStripButton.Text = undoToolStripMenuItem.Text;

      redoToolStripButton.Enabled = spectraSet.CanRedo;
      redoToolStripButton.Text = redoToolStripMenuItem.Text;
    }


    void UpdateSettings()
    {
      // Experimental features control the visibility of several controls each time the settings
      // are applied.
      spectrometerPanel1.ApplyFilterPanel.Visible = Settings.Default.ExperimentalFeatures;
      toolStripMenuItem13.Visible = Settings.Default.ExperimentalFeatures;

      spectrumDiagram1.dimUnselectedCheckBox.Visible = Settings.Default.ExperimentalFeatures;

      exportToMainMenu.Visible = Settings.Default.ExperimentalFeatures;

      AcquisitionTools.UserName = Settings.Default.UseWindowsUserName ? Environment.UserName : Settings.Default.CustomUserName;

      // Re-raises the spectrometer and data-change events so that controls depending on the new
      // settings refresh at once.
      spectrometerPanel1.DoSpectrometerChanged(this, EventArgs.Empty);
      spectrumDiagram1.SetReferenceLinesFile(Settings.Default.ReferenceLinesFile);

      spectraSet.DoDataChanged();

      Wavelengths.RamanLaserWavelength = Settings.Default.RamanLaserWavelength;
    }

    private void SpectraSet_SelectedSpectrumChanged(object sender, EventArgs e)
    {
    }

    private void SpectraSet_SelectedRangeChanged(object sender, EventArgs e)
    {
    }

    private void clearAllMainMenu_Click(object sender, EventArgs e)
    {
      // Runs through the command mechanism, so clearing the list can be undone.
      spectraSet.Do(new DeleteAllSpectraCmd(spectraSet));
    }

    private void openMainMenu_Click(object sender, EventArgs e)
    {
      // The save question comes before the file dialog, so cancelling it never shows the dialog.
      if (!AskSaveModifiedData("Opening New File")) return;

      using (OpenFileDialog dialog = new OpenFileDialog())
      {
        dialog.Title = "Open Spectrum File";
        dialog.Filter = "Spectrum files (*.spz)|*.spz|All files|*.*";
        dialog.DefaultExt = "spz";
        // The filter index is shared with the other spectrum dialogs in this form.
        dialog.FilterIndex = openSaveFileDialogFilterIndex;
        if (recentFiles.Count != 0)
        {
          string s = Path.GetDirectoryName(recentFiles[0]);
          // The dialog starts in the folder of the most recent file only if that folder still
          // exists.
          if (Directory.Exists(s)) dialog.InitialDirectory = s;
        }

        if (dialog.ShowDialog() == DialogResult.OK) OpenFile(dialog.FileName);
      }
    }

    private void openRecentFileMainMenu_Click(object sender, EventArgs e)
    {
      if (!AskSaveModifiedData("Opening New File")) return;

      // The sender is one of the items built in UpdateRecentFiles, whose tooltip is the full path.
      OpenFile((sender as ToolStripMenuItem).ToolTipText);
    }

    void OpenFile(string filename)
    {
      Cursor.Current = Cursors.WaitCursor;
      try
      {
        // The recent list is updated only after a successful load. A load failure is shown to the
        // user and leaves the list unchanged.
        spectraSet.Load(filename);
        AddRecentFile(filename);
      }
      catch (Exception f)
      {
        MessageBox.Show(f.Message, "Cannot open file", MessageBoxButtons.OK, MessageBoxIcon.Error);
      }
      // This line runs after the catch as well, because every exception is handled above.
      Cursor.Current = Cursors.Default;
    }

    private void addSpectrumFileMainMenu_Click(object sender, EventArgs e)
    {
      using (OpenFileDialog dialog = new OpenFileDialog())
      {
        dialog.Title = "Add spectrum file to list";
        dialog.Filter = "Spectrum files (*.spz)|*.spz|All files|*.*";
        dialog.DefaultExt = "spz";
        dialog.FilterIndex = openSaveFileDialogFilterIndex;
        if (recentFiles.Count != 0)
        {
          string s = Path.GetDirectoryName(recentFiles[0]);
          if (Directory.Exists(s)) dialog.InitialDirectory = s;
        }

        dialog.Multiselect = true;

        if (dialog.ShowDialog() == DialogResult.OK)
        {
          Cursor.Current = Cursors.WaitCursor;
          try
          {
            // If the last spectrum is still the live acquisition, it is kept before anything is
            // added, as the first command of the combined one. A single file goes through the
            // wavelength merge helper. With several files, each one must use the same unit as the
            // set and is interpolated onto the set's wavelength scale.
            int n = dialog.FileNames.Length;
            List<SpectrumCmd> cmds = new List<SpectrumCmd>();
            if (spectraSet.LastSpectrumIsCurrent)
              cmds.Add(new KeepCurrentSpectrumCmd(spectraSet));

            for (int i = 0; i < n; i++)
            {
              // Each file is loaded into a temporary set. Its spectra are then adjusted in place
              // before they are added to the main set.
              SpectraSet SpecSet = new SpectraSet();
              SpecSet.Load(dialog.FileNames[i]);
              if (SpecSet.Count == 0)
                throw new Exception("No spectra found in file " + Path.GetFileName(dialog.FileNames[i]));

              Spectrum[] spectra = SpecSet.ToArray();

              if (n == 1)
              {
                SpectrumCmd cmd = AcquisitionTools.MergeWavelengthsBeforeAdd(spectraSet, spectra);
                if (cmd != null) cmds.Add(cmd);
              }
              else
              {
                Wavelengths newWavelengths = spectra[0].Wavelengths;

                if (newWavelengths.Unit != spectraSet.Wavelengths.Unit)
                  throw new Exception("The new wavelength scale has a different unit. Please adjust the wavelength units accordingly before adding any new spectrum.");

                if (spectraSet.Wavelengths != newWavelengths)
                {
                  // Maps values from the file's wavelength grid onto the set's grid. Each spectrum
                  // then takes the set's Wavelengths and the interpolated values.
                  Interpolation interpolation = new Interpolation(newWavelengths.Lambdas, spectraSet.Wavelengths.Lambdas);

                  for (int j = 0; j < spectra.Length; j++)
                  {
                    spectra[j].Wavelengths = spectraSet.Wavelengths;
                    spectra[j].Values = interpolation.Interpolate(spectra[j].Values);
                  }
                }
              }

              cmds.Add(new AddMultipleSpectraCmd(spectra, false, spectraSet));
            }

            // All the steps run as one command, so a single undo removes every added file. The
            // description uses the count, for example "Add 3 spectra to list".
            spectraSet.Do(new CombinedCmd(cmds, "Add " + n + (n == 1 ? " spectrum to list" : " spectra to list"), spectraSet));
            // Only the first selected file goes into the recent list.
            AddRecentFile(dialog.FileNames[0]);
          }
          catch (Exception f)
          {
            MessageBox.Show(f.Message, "Cannot add spectrum file", MessageBoxButtons.OK, MessageBoxIcon.Error);
          }
          Cursor.Current = Cursors.Default;
        }
      }
    }

    private void saveMainMenu_Click(object sender, EventArgs e)
    {
      // Saves directly only to an existing file whose extension is exactly ".spz". The comparison
      // is case-sensitive, so ".SPZ" and new files go through Save As.
      if (File.Exists(spectraSet.Filename) && Path.GetExtension(spectraSet.Filename) == ".spz")
        SaveFile(spectraSet.Filename);
      else
        saveAsMainMenu_Click(sender, e);
    }

    private void saveAsMainMenu_Click(object sender, EventArgs e)
    {
      using (SaveFileDialog dialog = new SaveFileDialog())
      {
        dialog.Title = "Save Spectrum File";
        dialog.Filter = "Spectrum files (*.spz)|*.spz|All files|*.*";
        dialog.DefaultExt = "spz";
        dialog.FilterIndex = openSaveFileDialogFilterIndex;
        if (recentFiles.Count != 0)
        {
          string s = Path.GetDirectoryName(recentFiles[0]);
          if (Directory.Exists(s)) dialog.InitialDirectory = s;
        }
        // The proposed name has no extension, and the dialog adds the default "spz".
        if (File.Exists(spectraSet.Filename))
          dialog.FileName = Path.GetFileNameWithoutExtension(spectraSet.Filename);

        if (dialog.ShowDialog() == DialogResult.OK)
          SaveFile(dialog.FileName);
      }
    }

    void SaveFile(string filename)
    {
      Cursor.Current = Cursors.WaitCursor;
      try
      {
        // Whether the file is written as a zip archive comes from the settings. The recent list is
        // updated only if saving succeeds.
        spectraSet.Save(filename, Settings.Default.SaveAsZipFile);
        AddRecentFile(filename);
      }
      catch (Exception f)
      {
        MessageBox.Show(f.Message, "Cannot Save File", MessageBoxButtons.OK, MessageBoxIcon.Error);
      }
      finally
      {
        // The finally block restores the cursor on both success and failure.
        Cursor.Current = Cursors.Default;
      }
    }

    private void saveSelectedMainMenu_Click(object sender, EventArgs e)
    {
      using (SaveFileDialog dialog = new SaveFileDialog())
      {
        // The title uses the same multiple-selection rule as UpdateUI.
        dialog.Title = spectraSet.SelectedIndex < -1 ? "Save Selected Spectra As..." : "Save Selected Spectrum As...";
        dialog.Filter = "Spectrum files (*.spz)|*.spz|All files|*.*";
        dialog.DefaultExt = "spz";
        dialog.FilterIndex = openSaveFileDialogFilterIndex;
        if (recentFiles.Count != 0)
        {
          string s = Path.GetDirectoryName(recentFiles[0]);
          if (Directory.Exists(s)) dialog.InitialDirectory = s;
        }

        if (spectraSet.SelectedIndex >= 0)
        {
          string defaultName = spectraSet[spectraSet.GetSelectedIndices()[0]].Name;
          // Replaces each character that is not allowed in a file name with "-". For example, "Run
          // 1/2" becomes "Run 1-2".
          defaultName = string.Join("-", defaultName.Split(Path.GetInvalidFileNameChars()));

          dialog.FileName = defaultName;
        }
        else
          dialog.FileName = "Selected";

        if (File.Exists(spectraSet.Filename))
          dialog.FileName = Path.GetFileNameWithoutExtension(spectraSet.Filename) + " " + dialog.FileName;

        if (dialog.ShowDialog() == DialogResult.OK)
        {
          Cursor.Current = Cursors.WaitCursor;
          try
          {
            SpectraSet sset = new SpectraSet();
            // Builds a separate set without undo history. Wavelengths, device metadata and
            // comments are copied first, and then the selected spectra are added in list order.
            sset.UndoEnabled = false;

            sset.Do(new ChangeWavelengthsCmd(spectraSet.Wavelengths, false, sset));

            sset.Do(new ChangeMetaDataCmd(
                      spectraSet.DeviceName,
                      spectraSet.DeviceManufacturer,
                      spectraSet.DeviceSerialNo,
                      spectraSet.UserName, sset));

            sset.Do(new ChangeCommentsCmd(spectraSet.Comments, sset));

            for (int i = 0; i < spectraSet.Count; i++)
              if (spectraSet[i].Selected)
                sset.Do(new AddSpectrumCmd(spectraSet[i], sset));

            // The main set's file name and modified state stay as they were, but the new file goes
            // to the top of the recent list.
            sset.Save(dialog.FileName, Settings.Default.SaveAsZipFile);
            AddRecentFile(dialog.FileName);
          }
          catch (Exception f)
          {
            MessageBox.Show(f.Message, "Cannot Save File", MessageBoxButtons.OK, MessageBoxIcon.Error);
          }
          finally
          {
            Cursor.Current = Cursors.Default;
          }
        }
      }
    }

    private void exportToExcelMainMenu_Click(object sender, EventArgs e)
    {
      using (SaveFileDialog dialog = new SaveFileDialog())
      {
        dialog.Title = "Export To Excel";
        // This dialog does not use the shared filter index, because its filters differ from the
        // spectrum-file filters.
        dialog.Filter = "Excel files (*.xlsx)|*.xlsx|All files|*.*";
        dialog.DefaultExt = "xlsx";
        if (recentFiles.Count != 0)
        {
          string s = Path.GetDirectoryName(recentFiles[0]);
          if (Directory.Exists(s)) dialog.InitialDirectory = s;
        }

        if (File.Exists(spectraSet.Filename))
          dialog.FileName = Path.GetFileNameWithoutExtension(spectraSet.Filename);

        if (dialog.ShowDialog() == DialogResult.OK)
        {
          Cursor.Current = Cursors.WaitCursor;
          try
          {
            // Exports the whole set, not just the selection. The file is not added to the recent
            // list.
            ExportSpectra.ExportToExcel(spectraSet, dialog.FileName);
          }
          catch (Exception f)
          {
            MessageBox.Show(f.Message, "Cannot Export to Excel", MessageBoxButtons.OK, MessageBoxIcon.Error);
          }
          finally
          {
            Cursor.Current = Cursors.Default;
          }
        }
      }
    }
  }
}
