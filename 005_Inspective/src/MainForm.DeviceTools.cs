/*
 * Menu and toolbar handlers on the main form that talk to the attached spectrometer and reshape
 * the spectra set. Most device handlers work the same way: show a wait cursor, select a
 * calibration slot from which menu item raised the event, call the device object, and report any
 * exception in a message box. Spectra that come back from the device are converted, passed through
 * AcquisitionTools.MergeWavelengthsAddMetadata, and applied together with an add command as one
 * CombinedCmd through spectraSet.Do. Other handlers write a histogram or diagnostics file, scale
 * the splitter minimum sizes, and run development tests.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

using AuxClasses;
using AuxControls;
using DeviceClasses;
using DeviceForms;
using SpectralData;
using SpectralAcquisition;

using Inspective.Dialogs;

namespace Inspective
{
	public partial class MainForm : Form, IMessageFilter
	{
        /// <summary>
        /// Steps a device register through the values 1 to 78 and takes one spectrum at each value.
        /// It then writes the original value back and adds all the spectra to the set as one
        /// combined command.
        /// </summary>
        private void sweepSamplingPointMainMenu_Click(object sender, EventArgs e)
        {
            Cursor.Current = Cursors.WaitCursor;
            try
            {
            	// The "as" cast yields null for any other spectrometer type. The first device call
            	// then throws, and the catch block below reports that error.
            	GalsafenLinkSpectrometer galsafenSpec = spectr as GalsafenLinkSpectrometer;

                // Device specific part
                byte[] writedata = new byte[12];
                // The 12-byte message holds three ints. Offsets 0 and 4 hold fixed values, and
                // offset 8 holds the value to write. Only the 4-byte reply buffer is reused
                // between calls.
                byte[] readdata = new byte[4];

                // Write address and register to writedata.
                BitConverter.GetBytes(8469).CopyTo(writedata, 0);
                BitConverter.GetBytes(12441).CopyTo(writedata, 4);

                // The current value is read first so that it can be restored after the sweep.
                int prevSamplingPoint = galsafenSpec.ReadInt(8213);

                int sampleTimes = 78;
                Spectrum[] spectra = new Spectrum[sampleTimes];
                // The loop counter starts at 1 because it is also the value written to the device.
                // The array index is therefore i - 1. For example, the first pass writes 1, fills
                // spectra[0] and names it "Sampling point 1".
                for (int i = 1; i <= sampleTimes; i++)
                {
                    BitConverter.GetBytes(i).CopyTo(writedata, 8);
                    galsafenSpec.SendReceiveMessage(writedata, readdata);
                    spectra[i - 1] = AcquisitionTools.TakeSpectrum(spectr, ("Sampling point " + i.ToString()), spectrometerPanel1.DeviceWavelengths);
                }

                // Restores the value read before the sweep. If an exception escapes the loop, this
                // write is skipped, which is why the error message asks the user to check the
                // current value in the device.
                BitConverter.GetBytes(prevSamplingPoint).CopyTo(writedata, 8);
                galsafenSpec.SendReceiveMessage(writedata, readdata);

                Spectrum[] sweep = spectra.ToArray();
                // The wavelength merge and metadata commands come first in the list, so they run
                // before the add command.
                List<SpectrumCmd> spectrumCmds = AcquisitionTools.MergeWavelengthsAddMetadata(spectr, spectraSet, sweep);
                spectrumCmds.Add(new AddMultipleSpectraCmd(sweep, true, spectraSet));
                spectraSet.Do(new CombinedCmd(spectrumCmds, "Sweep sampling point", spectraSet));
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message + Environment.NewLine + Environment.NewLine + "Please check current value in device.", "Cannot sweep sample time", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            Cursor.Current = Cursors.Default;
        }

		private void diagnosticInformationMainMenu_Click(object sender, EventArgs e)
		{
            Cursor.Current = Cursors.WaitCursor;
            try
            {
                // The diagnostics text is written to the user's desktop under the assembly title.
                // File.WriteAllText replaces any earlier file with the same name.
                string text = DiagnosticTools.GetDiagnosticsFile(spectr);
                File.WriteAllText(Path.Combine
                    (Environment.GetFolderPath(Environment.SpecialFolder.Desktop), AboutBox.AssemblyTitle + " diagnostics.txt"), text);
                MessageBox.Show("Diagnostic data has been written to a file on the desktop.",
                    "Write Diagnostic Information", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Cannot Write Diagnostic Information", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
			Cursor.Current = Cursors.Default;
		}

		/// <summary>
		/// Counts every non-NaN value of every spectrum into 65536 integer bins of width 1 and
		/// writes a tab-separated table with one line per bin.
		/// </summary>
		private void saveHistogramMainMenu_Click(object sender, EventArgs e)
		{
			using (SaveFileDialog dialog = new SaveFileDialog())
			{
				dialog.Title = (spectraSet.Count == 1)? "Save histogram of spectrum" : "Save histogram of all spectra";
				dialog.Filter = "ASCII data files(*.dat)|*.dat|All files|*.*";
				dialog.DefaultExt = "dat";
				// The dialog starts in the folder of the most recently used file, but only if that
				// folder still exists.
				if (recentFiles.Count != 0)
				{
					string directory = Path.GetDirectoryName(recentFiles[0]);
					if (Directory.Exists(directory))
					{
						dialog.InitialDirectory = directory;
					}
				}
				dialog.FileName = "Histogram";

				if (dialog.ShowDialog() == DialogResult.OK)
				{
				    // bins holds the highest bin index, 65535, so the array has 65536 entries,
				    // indexed 0 to 65535.
				    int bins = 65536 - 1;
				    int[] histogram = new int[bins + 1];					

					// Only the first spectraSet.Wavelengths.Length values of each spectrum are
					// read, so every spectrum is expected to have at least that many values.
					int wavelengths = spectraSet.Wavelengths.Length;
					for (int spectrum = 0; spectrum < spectraSet.Count; spectrum++)
					{
						double[] values = spectraSet[spectrum].Values;
						for (int i = 0; i < wavelengths; i++)
						{
							// Convert.ToInt32 rounds halves to even, so 2.5 goes to bin 2 and 3.5
							// to bin 4. It throws OverflowException for NaN, and for values
							// outside the int range, so NaN is not counted and the value is
							// limited to -1 ... 65536 first.
							if (double.IsNaN(values[i]))
								continue;
							// Values below zero clamp to -1 and land in bin 0, and values above
							// 65535 clamp to 65536 and land in bin 65535. For example, -3.2 counts
							// in bin 0 and 70000 counts in bin 65535.
							int bin = Convert.ToInt32(Math.Max(-1, Math.Min(values[i], bins + 1)));
							if (bin < 0)
								histogram[0]++;
							else if (bin > bins)
								histogram[bins]++;
							else
								histogram[bin]++;
						}
					}

                    var text = new System.Text.StringBuilder();

					text.AppendLine("bin\tfrequency");
					// Every bin is written, including empty ones, so the file always has a header
					// line plus 65536 data lines.
					for (int i = 0; i <= bins; i++)
					{
						text.AppendLine(i.ToString() + '\t' + histogram[i].ToString());
					}
					
					File.WriteAllText(dialog.FileName, text.ToString());
				}
			}
		}

		private void keepToolStripButton_Click(object sender, EventArgs e)
		{
			spectraSet.Do(new KeepCurrentSpectrumCmd(spectraSet));
		}

		private void keepAllToolStripButton_CheckedChanged(object sender, EventArgs e)
		{
			spectrometerPanel1.KeepAllSpectra = keepAllToolStripButton.Checked;
			// Keeping a single spectrum by hand makes sense only when keep-all is off and the last
			// spectrum is still the current one.
			keepToolStripButton.Enabled = !keepAllToolStripButton.Checked && spectraSet.LastSpectrumIsCurrent;
		}

        private void showAllToolStripButton_Click(object sender, EventArgs e)
        {
            spectraSet.ShowAll();
        }

        private void hideAllToolStripButton_Click(object sender, EventArgs e)
        {
            spectraSet.HideAll();
        }

		/// <summary>
		/// While the quick start guide box exists, every size change calls the guide's menu handler
		/// again.
		/// </summary>
		private void MainForm_SizeChanged(object sender, EventArgs e)
		{
			if (quickStartGuideBox != null)
			{
				quickStartGuideMainMenu_Click(sender, EventArgs.Empty);
			}
		}

		/// <summary>
		/// After the base scaling, the minimum panel sizes of both splitters are scaled by the same
		/// factor. splitContainer1 uses the horizontal factor and splitContainer2 the vertical one.
		/// Adding 0.5 before the int cast rounds to the nearest pixel: 100 × 1.25 + 0.5 = 125.5,
		/// which becomes 125.
		/// </summary>
		protected override void ScaleControl(SizeF factor, BoundsSpecified specified)
		{
			SizeF oldScale = factor;
			base.ScaleControl(factor, specified);
			splitContainer1.Panel1MinSize = (int)(splitContainer1.Panel1MinSize * oldScale.Width + 0.5f);
			splitContainer1.Panel2MinSize = (int) (splitContainer1.Panel2MinSize * oldScale.Width + 0.5f);
			splitContainer2.Panel1MinSize = (int)(splitContainer2.Panel1MinSize * oldScale.Height + 0.5f);
			splitContainer2.Panel2MinSize = (int)(splitContainer2.Panel2MinSize * oldScale.Height + 0.5f);
		}

		/// <summary>
		/// Measures a new offset spectrum on the device after the user confirms, then refreshes the
		/// settings display.
		/// </summary>
		private void measureOffsetSpectrumMainMenu_Click(object sender, EventArgs e)
		{
			Cursor.Current = Cursors.WaitCursor;
			try
			{
				// This is an exact type check, so a class derived from GalsafenLinkSpectrometer is
				// rejected here, unlike the "is" checks in the calibration handlers.
				if (spectr.GetType() != typeof(GalsafenLinkSpectrometer)) throw new Exception("This feature is not available for this spectrometer.");
				// Answering No returns at once, so neither UpdateSettings nor the cursor reset
				// below runs in that case.
				if (MessageBox.Show("This will reset all device parameters, delete the old offset spectrum, measure a new offset spectrum and save it in the device.  If this process gets interrupted, you may need to contact customer support." + Environment.NewLine
					+ Environment.NewLine + "Do you wish to continue?", "Measure Offset Spectrum", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.No) return;
				// The value 12441 passed here is the same value written at offset 4 in the sweep
				// message above.
				AcquisitionTools.MeasureOffsetSpectrum(spectr as GalsafenLinkSpectrometer, spectrometerPanel1.DeviceWavelengths, spectraSet, 12441, null);
			}
			catch (Exception exc)
			{
				MessageBox.Show(exc.Message, "Cannot measure offset spectrum", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			// Runs after a successful measurement and also after a caught error.
			UpdateSettings();
			Cursor.Current = Cursors.Default;
		}

        private void measureAcquisitionSpeedMainMenu_Click(object sender, EventArgs e)
        {
            DevelopmentTools.MeasureAcquisitionSpeed(spectr);
        }

        /// <summary>
        /// Reads one device register. The value read is discarded; only a failure produces a
        /// message.
        /// </summary>
        private void testWatchdogMainMenu_Click(object sender, EventArgs e)
        {
            try
            {
                (spectr as GalsafenLinkSpectrometer).ReadInt(254);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Cannot Test Watchdog", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

		/// <summary>
		/// One handler serves every "read calibration spectrum" menu item. The sender decides the
		/// slot, and the spectrum found there is added to the set.
		/// </summary>
		private void readCalibration_Click(object sender, EventArgs e)
		{
			if (spectr is not GalsafenLinkSpectrometer)
			{
				MessageBox.Show("This feature is not available for this kind of spectrometer.", "Cannot Read Calibration Spectrum", MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}

			Cursor.Current = Cursors.WaitCursor;
			try
			{
				// The low-gain offset slot is the default when the sender matches none of the
				// items below.
				GalsafenLinkSpectrometer.CalibrSpectra calibrSpec = GalsafenLinkSpectrometer.CalibrSpectra.OffsetSpectrum_LowGain;
				if (sender == readOffsetSpecLowGainMainMenu) calibrSpec = GalsafenLinkSpectrometer.CalibrSpectra.OffsetSpectrum_LowGain;
               	else if (sender == readOffsetSpecHighGainMainMenu) calibrSpec = GalsafenLinkSpectrometer.CalibrSpectra.OffsetSpectrum_HighGain;
               	else if (sender == readFactoryDarkSpecMainMenu) calibrSpec = GalsafenLinkSpectrometer.CalibrSpectra.FactoryDark;
               	else if (sender == readFactorySensCalMainMenu) calibrSpec = GalsafenLinkSpectrometer.CalibrSpectra.FactorySensCal;
				else if (sender == readDarkSpectrumMainMenu) calibrSpec = GalsafenLinkSpectrometer.CalibrSpectra.DarkSpectrum;
				else if (sender == readSensCalMainMenu) calibrSpec = GalsafenLinkSpectrometer.CalibrSpectra.SensitivityCal;
				else if (sender == ReadRefSpectrumMainMenu) calibrSpec = GalsafenLinkSpectrometer.CalibrSpectra.RefSpectrum;
				else if (sender == readReflecStandardMainMenu) calibrSpec = GalsafenLinkSpectrometer.CalibrSpectra.ReflectionStandard;
				else if (sender == readEvalSpectrumMainMenu) calibrSpec = GalsafenLinkSpectrometer.CalibrSpectra.EvalSpectrum0;

				SpectrumData specData = (spectr as GalsafenLinkSpectrometer).ReadCalibrSpectrum(calibrSpec);
				// A null result means the slot is empty. The error text uses the menu item's
				// caption as the name of the slot.
				if (specData == null)
				{
					MessageBox.Show((sender as System.Windows.Forms.ToolStripMenuItem).Text + " is not present in the device.", "Cannot Read Calibration Spectrum", MessageBoxButtons.OK, MessageBoxIcon.Error);
					return;
				}
				// An empty name, or the generic name "current spectrum", is replaced by the menu
				// caption so that the new spectrum can be told apart in the list.
				if ((specData.Name == "") || (specData.Name == "current spectrum"))
				{
					specData.Name = (sender as System.Windows.Forms.ToolStripMenuItem).Text;
				}
				if ((calibrSpec == GalsafenLinkSpectrometer.CalibrSpectra.SensitivityCal) || (calibrSpec == GalsafenLinkSpectrometer.CalibrSpectra.FactorySensCal))
				{
					// The mask keeps only the intensity unit bits. If they hold counts/ms, as written
					// below, all of those bits are set, so sensitivity calibrations read back are
					// flagged with the sensitivity calibration unit.
					if (((specData.AppliedProcessing & SpectrumData.ProcessingValues.IntensityUnit_Mask) == SpectrumData.ProcessingValues.IntensityUnit_CountsPerMs))
					{
						specData.AppliedProcessing |= SpectrumData.ProcessingValues.IntensityUnit_SensitivityCalibration;
					}
				}

				Spectrum spectrum = AcquisitionTools.ConvertSpectrumFromDevice(specData, specData.Name, spectraSet.GetNewColor(), spectrometerPanel1.DeviceWavelengths);

				Spectrum[] toAdd = new Spectrum[] { spectrum };
				List<SpectrumCmd> commands = AcquisitionTools.MergeWavelengthsAddMetadata(spectr, spectraSet, toAdd);
				commands.Add(new AddMultipleSpectraCmd(toAdd, true, spectraSet));
				spectraSet.Do(new CombinedCmd(commands, "Read " + (sender as System.Windows.Forms.ToolStripMenuItem).Text + " from device", spectraSet));
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message, "Cannot Read Calibration Spectrum", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			Cursor.Current = Cursors.Default;
		}

		/// <summary>
		/// Reads every slot of the calibration enum in declaration order and adds each one the
		/// device returns, all inside a single combined command.
		/// </summary>
		private void readAllCalibrSpectraMainMenu_Click(object sender, EventArgs e)
		{
			Cursor.Current = Cursors.WaitCursor;
			try
			{
				List<SpectrumCmd> commands = null;

				foreach (GalsafenLinkSpectrometer.CalibrSpectra calibrSpec in Enum.GetValues(typeof(GalsafenLinkSpectrometer.CalibrSpectra)))
				{
					SpectrumData specData = (spectr as GalsafenLinkSpectrometer).ReadCalibrSpectrum(calibrSpec);
					if (specData != null)
					{
						// The slot name is put in front of the stored name, giving "SlotName:
						// storedName".
						specData.Name = calibrSpec.ToString() + ": " + specData.Name;
						Spectrum spectrum = AcquisitionTools.ConvertSpectrumFromDevice(specData, specData.Name, spectraSet.GetNewColor(), spectrometerPanel1.DeviceWavelengths);

						Spectrum[] toAdd = new Spectrum[] { spectrum };
						// The wavelength merge and metadata commands are built only from the first
						// spectrum found. Later spectra add only their own add commands to the
						// same list.
						if (commands == null) commands = AcquisitionTools.MergeWavelengthsAddMetadata(spectr, spectraSet, toAdd);
						commands.Add(new AddMultipleSpectraCmd(toAdd, true, spectraSet));
					}
				}
				spectraSet.Do(new CombinedCmd(commands, "Read all calibration spectra from device", spectraSet));
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message, "Cannot Read Calibration Spectra", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			Cursor.Current = Cursors.Default;
		}

		/// <summary>
		/// Writes the single selected spectrum to the calibration slot chosen by the menu item. A
		/// reflection standard is first resampled and its unit adjusted, and the name is trimmed to
		/// fit the device.
		/// </summary>
		private void writeCalibration_Click(object sender, EventArgs e)
		{
			if (spectr is not GalsafenLinkSpectrometer)
			{
				MessageBox.Show("This feature is not available for this kind of spectrometer.", "Cannot Write Calibration Spectrum", MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}
			// SelectedIndex uses -1 for no selection and values below -1 for a multiple selection.
			// Both cases stop here with a message.
			if (spectraSet.SelectedIndex == -1)
			{
				MessageBox.Show("No spectrum selected. Please select the spectrum you would like to send to the device.", "Cannot Write Calibration Spectrum", MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}
			if (spectraSet.SelectedIndex < -1)
			{
				MessageBox.Show("Several spectra are currently selected. Please select only the one spectrum you would like to send to the device.", "Cannot Write Calibration Spectrum", MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}

			Cursor.Current = Cursors.WaitCursor;
			try
			{
				GalsafenLinkSpectrometer.CalibrSpectra calibrSpec = GalsafenLinkSpectrometer.CalibrSpectra.OffsetSpectrum_LowGain;
				if (sender == writeOffsetSpecLowGainMainMenu) calibrSpec = GalsafenLinkSpectrometer.CalibrSpectra.OffsetSpectrum_LowGain;
               	else if (sender == writeOffsetSpecHighGainMainMenu) calibrSpec = GalsafenLinkSpectrometer.CalibrSpectra.OffsetSpectrum_HighGain;
               	else if (sender == writeFactoryDarkSpecMainMenu) calibrSpec = GalsafenLinkSpectrometer.CalibrSpectra.FactoryDark;
               	else if (sender == writeFactorySensCalMainMenu) calibrSpec = GalsafenLinkSpectrometer.CalibrSpectra.FactorySensCal;
				else if (sender == writeDarkSpectrumMainMenu) calibrSpec = GalsafenLinkSpectrometer.CalibrSpectra.DarkSpectrum;
				else if (sender == writeSensCalMainMenu) calibrSpec = GalsafenLinkSpectrometer.CalibrSpectra.SensitivityCal;
				else if (sender == writeRefSpectrumMainMenu) calibrSpec = GalsafenLinkSpectrometer.CalibrSpectra.RefSpectrum;
				else if (sender == writeReflecStandardMainMenu) calibrSpec = GalsafenLinkSpectrometer.CalibrSpectra.ReflectionStandard;
				else if (sender == writeEvalSpectrumMainMenu) calibrSpec = GalsafenLinkSpectrometer.CalibrSpectra.EvalSpectrum0;
				
				// The comparison uses the enum's underlying values. Every slot whose value is not
				// above FactorySensCal asks for a passcode confirmation first.
				bool needsAuthentication = calibrSpec <= GalsafenLinkSpectrometer.CalibrSpectra.FactorySensCal;
				int authentication = -1;
				if (needsAuthentication)
				{
					if (MessageBox.Show("Do you have the passcode?", "Passcode Required for Writing " +
                        (sender as System.Windows.Forms.ToolStripMenuItem).Text,
                        MessageBoxButtons.YesNo, MessageBoxIcon.Information) == DialogResult.No) return;
					// Confirming changes the value from -1 to -1 + 12442 = 12441. Slots that need
					// no passcode keep -1.
					authentication += 12442;
				}

				Spectrum spectrum = spectraSet[spectraSet.SelectedIndex];
				if (calibrSpec == GalsafenLinkSpectrometer.CalibrSpectra.ReflectionStandard)
				{
					// The spectrum is cloned before it is changed, so the spectrum in the set
					// keeps its own wavelengths and values.
					if (spectrum.Wavelengths != spectrometerPanel1.DeviceWavelengths)
					{
						spectrum = (Spectrum)spectrum.Clone();
						spectrum.Wavelengths = spectrometerPanel1.DeviceWavelengths;
						// The values are interpolated from the set's wavelength grid onto the
						// device grid. The spectrum is therefore taken to lie on the set's grid.
						Interpolation interpolation = new Interpolation(spectraSet.Wavelengths.Lambdas, spectrum.Wavelengths.Lambdas);
						spectrum.Values = interpolation.Interpolate(spectrum.Values);
						spectrum.CalculateSpectrumValues();
					}
					// If the set's wavelength range does not span the device range, the user is
					// warned and can cancel the write.
					if ((spectraSet.Wavelengths.Maximum < spectrum.Wavelengths.Maximum) ||
						(spectraSet.Wavelengths.Minimum > spectrum.Wavelengths.Minimum))
					{
						if (MessageBox.Show("The reflectance standard spectrum does not cover the full wavelength range of the spectrometer." + Environment.NewLine
							+ Environment.NewLine + "Do you wish to continue writing this spectrum to the device?", "Wavelength Range Too Small",
							MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.No) return;
					}
					// Clears the low four processing bits and then sets bits 0 and 1, giving a
					// fixed low nibble of 3 whatever the earlier value was.
					spectrum.AppliedProcessing &= ~15;
					spectrum.AppliedProcessing |= 3;
					// Any unit other than "%" or "x" is replaced. A maximum above 2 is taken as
					// percent and anything else as a factor. For example, a maximum of 95 gives
					// "%", and a maximum of 0.9 gives "x".
					if ((spectrum.IntensityUnit != new Unit("%")) && (spectrum.IntensityUnit != new Unit("x")))
					{
						if (spectrum.Maximum > 2) spectrum.IntensityUnit = new Unit("%");
						else spectrum.IntensityUnit = new Unit("x");
					}
				}
				SpectrumData specData = AcquisitionTools.ConvertSpectrumToDevice(spectrum);
				
				if ((calibrSpec == GalsafenLinkSpectrometer.CalibrSpectra.SensitivityCal) ||
					(calibrSpec == GalsafenLinkSpectrometer.CalibrSpectra.FactorySensCal))
				{
					// A name of the form "SensUnit=<unit>" carries the intensity unit. For
					// example, "SensUnit=abc" sets the unit to "abc" and leaves the name empty.
					if (specData.Name.StartsWith("SensUnit="))
					{
						specData.IntensityUnit = specData.Name.Substring("SensUnit=".Length);
						specData.Name = "";
					}
					// Sensitivity calibrations are always stored with the dark-subtracted and
					// counts/ms flags. This is the combination the read handler checks for before
					// it adds the sensitivity calibration unit.
					specData.AppliedProcessing =
						SpectrumData.ProcessingValues.DarkSpectrum_Subtracted |
						SpectrumData.ProcessingValues.IntensityUnit_CountsPerMs;
				}
				specData.Sample = "";
                // 22 is the maximum length for Name + IntensityUnit, so assure that NameLength >= 0.
                int maxNameLength = 22 - specData.IntensityUnit.Length;
                // Example: a 5-character unit leaves room for 17 name characters. A unit of 22 or
                // more characters leaves no room, so the name is cut to empty.
                if (maxNameLength < 0) maxNameLength = 0;
                if (specData.Name.Length > maxNameLength) specData.Name = specData.Name.Substring(0, maxNameLength);
				
				(spectr as GalsafenLinkSpectrometer).WriteCalibrSpectrum(calibrSpec, specData, authentication);

				// The message shows the spectrum's full name from the set, not the name as trimmed
				// for the device.
				MessageBox.Show("The spectrum '" + spectrum.Name + "' was written to the device as " + (sender as System.Windows.Forms.ToolStripMenuItem).Text + ".", "Calibration spectrum written successfully", MessageBoxButtons.OK, MessageBoxIcon.Information);
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message, "Cannot Write Calibration Spectrum", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			Cursor.Current = Cursors.Default;
		}

        private void restoreFactoryCalibration_Click(object sender, EventArgs e)
        {
            if (spectr is not GalsafenLinkSpectrometer)
            {
                MessageBox.Show("This feature is not available for this kind of spectrometer.", "Cannot Restore Factory Calibration", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            Cursor.Current = Cursors.WaitCursor;
            try
            {
            	// The factory dark item restores the dark spectrum slot and the factory
            	// sensitivity item restores the sensitivity slot. Any other sender falls back to
            	// the low-gain offset slot.
            	GalsafenLinkSpectrometer.CalibrSpectra calibrSpec = GalsafenLinkSpectrometer.CalibrSpectra.OffsetSpectrum_LowGain;
            	if (sender == restoreFactoryDarkSpecMainMenu) calibrSpec = GalsafenLinkSpectrometer.CalibrSpectra.DarkSpectrum;
               		else if (sender == restoreFactorySensCalMainManu) calibrSpec = GalsafenLinkSpectrometer.CalibrSpectra.SensitivityCal;
                (spectr as GalsafenLinkSpectrometer).RestoreFactoryCalibration(calibrSpec);
                
                MessageBox.Show("The factory calibration for the " + (sender as System.Windows.Forms.ToolStripMenuItem).Text + " was restored.", "Restore Factory Calibration", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Cannot Restore Factory Calibration", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            Cursor.Current = Cursors.Default;
        }

        /// <summary>
        /// Deletes a calibration slot by writing a null spectrum to it. This uses the same slot
        /// selection and passcode step as the write handler.
        /// </summary>
        private void deleteCalibration_Click(object sender, EventArgs e)
        {
            if (spectr is not GalsafenLinkSpectrometer)
            {
                MessageBox.Show("This feature is not available for this kind of spectrometer.", "Cannot Delete Calibration Spectrum", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            Cursor.Current = Cursors.WaitCursor;
            try
            {
            	GalsafenLinkSpectrometer.CalibrSpectra calibrSpec = GalsafenLinkSpectrometer.CalibrSpectra.OffsetSpectrum_LowGain;
            	if (sender == deleteOffsetSpecLowGainMainMenu) calibrSpec = GalsafenLinkSpectrometer.CalibrSpectra.OffsetSpectrum_LowGain;
               		else if (sender == deleteOffsetSpecHighGainMainMenu) calibrSpec = GalsafenLinkSpectrometer.CalibrSpectra.OffsetSpectrum_HighGain;
               		else if (sender == deleteFactoryDarkSpecMainMenu) calibrSpec = GalsafenLinkSpectrometer.CalibrSpectra.FactoryDark;
               		else if (sender == deleteFactorySensCalMainMenu) calibrSpec = GalsafenLinkSpectrometer.CalibrSpectra.FactorySensCal;
				else if (sender == deleteDarkSpectrumMainMenu) calibrSpec = GalsafenLinkSpectrometer.CalibrSpectra.DarkSpectrum;
				else if (sender == deleteSensCalMainMenu) calibrSpec = GalsafenLinkSpectrometer.CalibrSpectra.SensitivityCal;
				else if (sender == deleteRefSpectrumMainMenu) calibrSpec = GalsafenLinkSpectrometer.CalibrSpectra.RefSpectrum;
				else if (sender == deleteReflecStandardMainMenu) calibrSpec = GalsafenLinkSpectrometer.CalibrSpectra.ReflectionStandard;
				else if (sender == deleteEvalSpectrumMainMenu) calibrSpec = GalsafenLinkSpectrometer.CalibrSpectra.EvalSpectrum0;
				
				// As in the write handler, slots whose value is not above FactorySensCal need
				// confirmation, which turns the -1 into 12441.
				bool needsAuthentication = calibrSpec <= GalsafenLinkSpectrometer.CalibrSpectra.FactorySensCal;
				int authentication = -1;
				if (needsAuthentication)
				{
					if (MessageBox.Show("Do you have the passcode?", "Passcode Required for Writing " +
                        (sender as System.Windows.Forms.ToolStripMenuItem).Text,
                        MessageBoxButtons.YesNo, MessageBoxIcon.Information) == DialogResult.No) return;
					authentication += 12442;
				}
				
				(spectr as GalsafenLinkSpectrometer).WriteCalibrSpectrum(calibrSpec, null, authentication);

				MessageBox.Show("The " + (sender as System.Windows.Forms.ToolStripMenuItem).Text + " was deleted in the device.", "Calibration spectrum deleted successfully", MessageBoxButtons.OK, MessageBoxIcon.Information);
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message, "Cannot Delete Calibration Spectrum", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			Cursor.Current = Cursors.Default;
        }

        private void test2ndOrderMainMenu_Click(object sender, EventArgs e)
		{
            DevelopmentTools.TestSecondOrder(spectr, spectraSet);
		}

		private void deviceTestSpectraMainMenu_Click(object sender, EventArgs e)
		{
            DevelopmentTools.DeviceTestSpectra(spectr, spectraSet, spectrometerPanel1.DeviceWavelengths);
		}

		private void testCommunicationMainMenu_Click(object sender, EventArgs e)
		{
            DevelopmentTools.DeviceCommunicationTest(spectr);
		}

		private void testImageLagMainMenu_Click(object sender, EventArgs e)
		{
				DevelopmentTools.TestImageLag(spectr, spectraSet, spectrometerPanel1.DeviceWavelengths);
		}

		/// <summary>
		/// Opens each enumerated device whose ID matches the constant, sends an empty line and then
		/// the "*IDN?" identification query, and reads the reply up to a carriage return.
		/// </summary>
		private void testOpenDeviceMainMenu_Click(object sender, EventArgs e)
		{
            FtdiDllInterface.FT_DEVICE_INFO_NODE[] devArr;
            devArr = FtdiDllInterface.GetDeviceList();

            for (int i = 0; i < devArr.Length; i++)
            {
                if (devArr[i].ID == 67330049u)
                {
                    FtdiDllInterface ftdiDll = new(devArr[i].SerialNumber);
                    ftdiDll.Open();

                    ftdiDll.BaudRate = 921600;

                    var model = new StringBuilder();

                    try
                    {
                        // A carriage return is used as the line terminator for writes. The read
                        // loop below stops on byte 13, the same character.
                        ftdiDll.NewLine = "\r";

                        ftdiDll.WriteLine("");

                        ftdiDll.WriteLine("*IDN?");

                        while (true)
                        {
                            byte character = ftdiDll.ReadByte();
                            if (character == 13) break;
                            model.Append((char)character);
                        }
                    }
                    finally
                    {
                        // The device is closed in the finally block, so it is released even if a
                        // write or read throws.
                        ftdiDll.Close();
                    }
                    model.ToString();
                }
            }
        }

		/// <summary>
		/// Puts each spectrum's average over the selected range in front of its name, all inside
		/// one combined command.
		/// </summary>
		private void addSelectionAverageToNameMainMenu_Click(object sender, EventArgs e)
		{
			if (spectraSet.Count == 0) return;
			var commands = new List<SpectrumCmd>();
			for (int i = 0; i < spectraSet.Count; i++)
			{
				spectraSet[i].CalculateSelectedRangeValues();
				// The cast to float shortens the printed digits, and the invariant culture always
				// uses a dot as the decimal separator. For example, an average of 12.5 turns
				// "Lamp" into "12.5 Lamp".
				var name = ((float)spectraSet[i].SelectedRangeAverage).ToString(System.Globalization.NumberFormatInfo.InvariantInfo) + ' ' + spectraSet[i].Name;
				commands.Add (new ChangeNameSpectrumCmd(name, i, spectraSet));
			}
			spectraSet.Do(new CombinedCmd(commands, "Add selection average to name", spectraSet));
		}

        private void calibrateWavelengthsMainMenu_Click(object sender, EventArgs e)
		{
			using (var dialog = new CalibrateWavelengthsForm(spectr, spectraSet[spectraSet.SelectedIndex]))
			{
				dialog.ShowDialog();
			}
		}

        private void addColorimetricValuesMainMenu_Click(object sender, EventArgs e)
		{
            // This works only when the spectrometer is of the type tested here. Its colorimetric
            // text is then added to the end of the set's comments through an undoable-style
            // command.
            if((spectr as SekonicSpectrometer) == null) return;
			spectraSet.Do(new ChangeCommentsCmd(spectraSet.Comments + (spectr as SekonicSpectrometer).ColorimetricValues, spectraSet));
		}

		private void showTemperatureLogMainMenu_Click(object sender, EventArgs e)
		{
			// One temperature log window is reused. A new one is created only when none exists or
			// the previous one has been disposed, for example after it was closed.
			if ((temperatureLogForm == null) || (temperatureLogForm.IsDisposed))
			{
				temperatureLogForm = new TemperatureLogForm();
				// Setting the owner ties the log window to the main form, so it stays above the
				// main form and is minimized with it.
				temperatureLogForm.Owner = this;
			}
			temperatureLogForm.Show();			
		}
	}
}
