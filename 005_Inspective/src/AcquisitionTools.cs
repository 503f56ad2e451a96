using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using AuxClasses;
using DeviceClasses;
using SpectralData;

namespace SpectralAcquisition
{
    /// <summary>
    /// Acquisition helpers shared by the main window, the spectrometer panel and the dialogs: they
    /// take spectra synchronously, convert between the device's SpectrumData and the document's
    /// Spectrum, and prepare the commands that add new spectra to a SpectraSet.
    /// </summary>
    public static class AcquisitionTools
    {
        /// <summary>
        /// The user name stored with the set's metadata (Windows user name or custom name, see the
        /// options).
        /// </summary>
        public static string UserName { get; set; }

        /// <summary>
        /// Matches the wavelengths of the spectra to be added with those of the set.
        /// </summary>
        /// <returns>A command for the set's new wavelengths, or null when the set keeps its own.</returns>
        public static SpectrumCmd MergeWavelengthsBeforeAdd(SpectraSet spectraSet, Spectrum[] spectra)
        {
            WavelengthMerging wm = spectraSet.CheckWavelengthsBeforeAddingSpectrum(spectra[0].Wavelengths);
            if (wm == WavelengthMerging.NeedToMatchUnits)
                throw new Exception("The new wavelength scale has a different unit. Please adjust the wavelength units accordingly before adding any new spectrum.");
            return spectraSet.MergeWavelengths(wm, spectra);
        }

        /// <summary>
        /// Prepares the commands that must run before spectra from the spectrometer are added: the
        /// wavelength merge and, when the device or the user has changed, the set's metadata.
        /// </summary>
        public static List<SpectrumCmd> MergeWavelengthsAddMetadata(Spectrometer spectr, SpectraSet spectraSet, Spectrum[] spectra)
        {
            List<SpectrumCmd> cmds = new List<SpectrumCmd>();
            SpectrumCmd cmd = MergeWavelengthsBeforeAdd(spectraSet, spectra);
            if (cmd != null) cmds.Add(cmd);

            if (spectraSet.DeviceName != spectr.DeviceName ||
                spectraSet.DeviceManufacturer != spectr.Manufacturer ||
                spectraSet.DeviceSerialNo != spectr.SerialNumber ||
                spectraSet.UserName != UserName)
                cmds.Add(new ChangeMetaDataCmd(spectr.DeviceName, spectr.Manufacturer, spectr.SerialNumber, UserName, spectraSet));
            return cmds;
        }

        /// <summary>
        /// Takes one spectrum with the current settings and waits for it.
        /// </summary>
        public static Spectrum TakeSpectrum(Spectrometer spectr, string name, Wavelengths wavelengths)
        {
            return ConvertSpectrumFromDevice(TakeSpectrumData(spectr), name, Color.Black, wavelengths);
        }

        /// <summary>
        /// Takes spectra and discards them, so the device settles after a change of its settings.
        /// </summary>
        public static void TakeDummySpectra(Spectrometer spectr, int numSpectra)
        {
            for (int i = 0; i < numSpectra; i++)
                TakeSpectrumData(spectr);
        }

        private static SpectrumData TakeSpectrumData(Spectrometer spectr)
        {
            spectr.StartExposure(1);
            // The exposure may take the exposure time times the averaging; 10 s are added for the
            // readout and the communication.
            DateTime timeout = DateTime.Now + TimeSpan.FromSeconds(spectr.ExposureTime * spectr.Averaging + 10);
            int available;
            while (true)
            {
                spectr.GetStatus(out available);
                if (available > 0)
                    return spectr.GetSpectrumData();
                if (DateTime.Now > timeout)
                {
                    spectr.CancelExposure();
                    throw new TimeoutException("The spectrometer did not deliver a spectrum.");
                }
                Thread.Sleep(1);
            }
        }

        /// <summary>
        /// Takes 100 spectra with the current settings and adds their average and their temporal
        /// noise (standard deviation of each pixel) to the set, as one undoable step.
        /// </summary>
        /// <param name="showResult">Whether to show the average noise in a message box.</param>
        public static void MeasureTemporalNoise(Spectrometer spectr, SpectraSet spectraSet, bool showResult)
        {
            const int numSpectra = 100;
            // The spectra get the wavelength unit chosen in the spectrometer panel, as every new
            // spectrum does.
            Wavelengths wavelengths = GetWavelengthsFromDevice(spectr);
            Unit unit = Inspective.SpectrometerPanel.WavelengthUnitComboBoxItems[Inspective.Properties.Settings.Default.SelectedWavelengthUnit];
            if (unit != Unit.nm)
                wavelengths.ConvertTo(unit);
            SpectrumData sd = null;
            double[] sum = null, sumOfSquares = null;
            for (int n = 0; n < numSpectra; n++)
            {
                sd = TakeSpectrumData(spectr);
                if (sum == null)
                {
                    sum = new double[sd.Values.Length];
                    sumOfSquares = new double[sd.Values.Length];
                }
                for (int i = 0; i < sum.Length; i++)
                {
                    sum[i] += sd.Values[i];
                    sumOfSquares[i] += (double)sd.Values[i] * sd.Values[i];
                }
            }

            Spectrum average = ConvertSpectrumFromDevice(sd, "Average of " + numSpectra + " spectra", spectraSet.GetNewColor(), wavelengths);
            Spectrum noise = ConvertSpectrumFromDevice(sd, "Temporal noise of " + numSpectra + " spectra", spectraSet.GetNewColor(), wavelengths);
            double avgNoise = 0;
            for (int i = 0; i < sum.Length; i++)
            {
                average.Values[i] = sum[i] / numSpectra;
                noise.Values[i] = Spectrum.CalcStdDev(sum[i], sumOfSquares[i], numSpectra);
                avgNoise += noise.Values[i] / sum.Length;
            }

            Spectrum[] toAdd = new Spectrum[] { average, noise };
            List<SpectrumCmd> cmds = MergeWavelengthsAddMetadata(spectr, spectraSet, toAdd);
            // A live current spectrum is kept first, as File > Add Spectrum File does, so that it
            // does not stay behind under the reserved name.
            if (spectraSet.LastSpectrumIsCurrent)
                cmds.Add(new KeepCurrentSpectrumCmd(spectraSet));
            cmds.Add(new AddMultipleSpectraCmd(toAdd, true, spectraSet));
            spectraSet.Do(new CombinedCmd(cmds, "Measure temporal noise", spectraSet));

            if (showResult)
                MessageBox.Show("Temporal noise, averaged over all pixels: " + avgNoise.ToString("0.00") + " " + noise.IntensityUnit + " RMS",
                    "Temporal Noise", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        /// <summary>
        /// Resets the device parameters, deletes the offset spectrum in the device, measures a new one
        /// (in the dark, with the shortest exposure time) and writes it to the device. The measured
        /// spectrum is also added to the set.
        /// </summary>
        /// <param name="passcode">Passcode for writing the offset spectrum.</param>
        /// <param name="log">Receives the progress, may be null.</param>
        public static void MeasureOffsetSpectrum(GalsafenLinkSpectrometer spectr, Wavelengths wavelengths, SpectraSet spectraSet, int passcode, ILogging log)
        {
            log?.LogTextLine("Resetting device parameters.");
            spectr.AutoExposure = false;
            spectr.SubtractDark = false;
            spectr.IntensityUnit = SpectrIntensityUnits.Counts;
            if (spectr.MaxSensorGain > 0) spectr.SensorGain = 0;
            spectr.ExposureTime = spectr.MinExposureTime;
            spectr.Averaging = Math.Min(100, spectr.MaxAveraging);

            log?.LogTextLine("Deleting the old offset spectrum.");
            spectr.WriteCalibrSpectrum(GalsafenLinkSpectrometer.CalibrSpectra.OffsetSpectrum_LowGain, null, passcode);

            log?.LogTextLine("Measuring the offset spectrum.");
            TakeDummySpectra(spectr, 2);
            Spectrum offset = TakeSpectrum(spectr, "Offset spectrum", wavelengths);
            offset.Color = spectraSet.GetNewColor();

            log?.LogTextLine("Writing the offset spectrum to the device.");
            spectr.WriteCalibrSpectrum(GalsafenLinkSpectrometer.CalibrSpectra.OffsetSpectrum_LowGain, ConvertSpectrumToDevice(offset), passcode);

            Spectrum[] toAdd = new Spectrum[] { offset };
            List<SpectrumCmd> cmds = MergeWavelengthsAddMetadata(spectr, spectraSet, toAdd);
            cmds.Add(new AddMultipleSpectraCmd(toAdd, true, spectraSet));
            spectraSet.Do(new CombinedCmd(cmds, "Measure offset spectrum", spectraSet));
            log?.LogTextLine("Done.");
        }

        /// <summary>
        /// Makes a Spectrum of the set from a spectrum read from the device.
        /// </summary>
        public static Spectrum ConvertSpectrumFromDevice(SpectrumData spectrumData, string name, Color color, Wavelengths wavelengths)
        {
            Spectrum spectrum = new Spectrum(name, wavelengths, spectrumData.TimeStamp);
            double[] values = new double[spectrumData.Values.Length];
            for (int i = 0; i < values.Length; i++)
                values[i] = spectrumData.Values[i];
            spectrum.Values = values;
            spectrum.Color = color;
            spectrum.ExposureTime = spectrumData.ExposureTime;
            spectrum.Averaging = spectrumData.Averaging;
            spectrum.LoadLevel = spectrumData.LoadLevel;
            spectrum.SensorTemperature = spectrumData.SensorTemperature;
            spectrum.ExposureSettings = spectrumData.ExposureSettings;
            spectrum.AppliedProcessing = (int)spectrumData.AppliedProcessing;
            spectrum.Sample = spectrumData.Sample;
            spectrum.IntensityUnit = new Unit(spectrumData.IntensityUnit);
            spectrum.DarkAvg = spectrumData.DarkAvg;
            spectrum.NoiseLevel = spectrumData.ReadoutNoise;
            return spectrum;
        }

        /// <summary>
        /// Makes the device's SpectrumData from a Spectrum of the set, e.g. for writing a calibration
        /// spectrum to the device.
        /// </summary>
        public static SpectrumData ConvertSpectrumToDevice(Spectrum spectrum)
        {
            SpectrumData spectrumData = new SpectrumData();
            spectrumData.Values = new float[spectrum.Length];
            for (int i = 0; i < spectrumData.Values.Length; i++)
                spectrumData.Values[i] = (float)spectrum.Values[i];
            spectrumData.Name = spectrum.Name;
            spectrumData.TimeStamp = spectrum.TimeStamp;
            spectrumData.ExposureTime = spectrum.ExposureTime;
            spectrumData.Averaging = spectrum.Averaging;
            spectrumData.LoadLevel = spectrum.LoadLevel;
            spectrumData.SensorTemperature = spectrum.SensorTemperature;
            spectrumData.ExposureSettings = spectrum.ExposureSettings;
            spectrumData.AppliedProcessing = (SpectrumData.ProcessingValues)spectrum.AppliedProcessing;
            spectrumData.Sample = spectrum.Sample;
            spectrumData.IntensityUnit = spectrum.IntensityUnit.ToAsciiString();
            spectrumData.DarkAvg = spectrum.DarkAvg;
            spectrumData.ReadoutNoise = spectrum.NoiseLevel;
            return spectrumData;
        }

        /// <summary>
        /// Reads the device's wavelength scale (in nm).
        /// </summary>
        public static Wavelengths GetWavelengthsFromDevice(Spectrometer spectr)
        {
            float[] lambdas = spectr.Wavelengths;
            Wavelengths wavelengths = new Wavelengths(lambdas.Length);
            for (int i = 0; i < lambdas.Length; i++)
                wavelengths.Lambdas[i] = lambdas[i];
            wavelengths.Unit = Unit.nm;
            wavelengths.CalculateWavelengthValues();
            return wavelengths;
        }
    }
}
