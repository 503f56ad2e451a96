using System;
using AuxClasses;
using SpectralData;
using SpectralAcquisition;
using DeviceClasses;


namespace Inspective
    {
    /// <summary>
    /// Developments tools.
    /// </summary>
    internal class DevelopmentTools
        {


        /// <summary>
        /// Creates spectra of the second diffraction order.
        /// </summary>
        /// <param name="spectr">Device.</param>
        /// <param name="spectraSet">Related set of spectra.</param>
        public static void TestSecondOrder(Spectrometer spectr, SpectraSet spectraSet)
            {
            // An empty set yields no spectra and leaves the undo history untouched.
            if (spectraSet.Count == 0)
                return;
            // Determine maximum wavelength of second order (= double of the smallest wavelength).
            int pixels = spectraSet.Wavelengths.Length;
            // Every measured wavelength is halved, so the second-order wavelength is looked up
            // where the first order left it. Example: a pixel at 800 nm looks up the value at 400
            // nm.
            double[] slambdas = new double[pixels];
            for (int i = 0; i < pixels; i++)
                slambdas[i] = spectraSet.Wavelengths.Lambdas[i] / 2.0;
            // Create spectra of the second diffraction order.
            foreach (int i in spectraSet.GetSelectedIndices())
                {
                // The spectrum is cloned, so the selected originals stay unchanged and the result
                // is added as a new spectrum.
                Spectrum s = (Spectrum)spectraSet[i].Clone();
                // Only the upper half of the pixels is rewritten, since a halved wavelength from
                // the lower half usually falls below the measured range.
                for (int j = pixels / 2; j < pixels; j++)
                    {
                    double ycurrent = s.Values[j];
                    // The value at half the wavelength is interpolated from the original array, so
                    // it is taken from the same spectrum before it is overwritten.
                    double yshorter = Interpolation.InterpolateSinglePoint(spectraSet.Wavelengths.Lambdas, s.Values, spectraSet.Wavelengths.Lambdas[j] / 2.0);
                    // This is a ratio of the shorter-wavelength value to the current value. A
                    // current value of zero has no ratio, so the pixel keeps its value of 0.
                    s.Values[j] = ycurrent != 0 ? yshorter / ycurrent : 0;
                    }
                s.Name = "Test 2nd order " + s.Name;
                s.Color = spectraSet.GetNewColor();
                // The spectrum is added through a command, so each one can be undone on its own.
                spectraSet.Do(new AddSpectrumCmd(s, spectraSet));
                }
            }


        /// <summary>
        /// Takes spectra using specific parameters and light sources
        /// in order to test device performance and compare between device samples.
        /// </summary>
        /// <param name="spectr">Device into which a spectrum should be taken.</param>
        /// <param name="spectraSet">Spectral data to which the spectrum should be added.</param>
        /// <param name="wavelengths">Wavelengths of the device.</param>
        public static void DeviceTestSpectra(Spectrometer spectr, SpectraSet spectraSet, Wavelengths wavelengths)
            {
            // The type is compared exactly, so subclasses of GalsafenLinkSpectrometer are refused as
            // well.
            if (spectr.GetType() != typeof(GalsafenLinkSpectrometer))
                {
                System.Windows.Forms.MessageBox.Show("This feature is not available for this spectrometer.", "Cannot take device test spectra",
                        System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                return;
                }
            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
            // Remember current spectrometer parameters.
            float etime = spectr.ExposureTime;
            int averaging = spectr.Averaging;
            // The cast is never checked for null. A GalsafenLinkSpectrometer is assumed to implement
            // IAutoExposure.
            IAutoExposure expSpectr = spectr as IAutoExposure;
            bool autoExp = expSpectr.AutoExposure;
            float autoExpTime = expSpectr.AutoExposureTime;
            // Each early return on Cancel still passes through the finally block, so the
            // parameters are restored. Spectra taken before the cancel are discarded and never
            // merged.
            try
                {
                System.Collections.Generic.List<Spectrum> spectra = new(); // take spectra and merge them at the end
                if (System.Windows.Forms.MessageBox.Show("Please close the optical entrance.", "Change light source",
                    System.Windows.Forms.MessageBoxButtons.OKCancel, System.Windows.Forms.MessageBoxIcon.Information) != System.Windows.Forms.DialogResult.OK)
                    return;
                // Acquisition of the dark spectrum.
                spectr.ExposureTime = spectr.MinExposureTime;
                spectr.Averaging = 1;
                expSpectr.AutoExposure = false;
                // Fifty throw-away frames are taken after the parameters change, so the device
                // settles before measuring.
                AcquisitionTools.TakeDummySpectra(spectr, 50);
                AcquisitionTools.MeasureTemporalNoise(spectr, spectraSet, false);
                // The wait cursor is set again because the message box and the noise measurement
                // may have reset it.
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
                // Measure a dark spectrum with minimal exposure time.
                spectra.Add(AcquisitionTools.TakeSpectrum(spectr, "Dark " + (spectr.ExposureTime * 1000f).ToString("0.###") + " ms", wavelengths));
                // Dark with 1 s.
                spectr.ExposureTime = 1.0f;
                // Fewer dummy frames are needed at longer exposure times. Four frames at 1 s and
                // two at 4 s each take about 4 s.
                AcquisitionTools.TakeDummySpectra(spectr, 4);
                spectra.Add(AcquisitionTools.TakeSpectrum(spectr, "Dark 1 s", wavelengths));
                // Dark with 4 s.
                spectr.ExposureTime = 4f;
                AcquisitionTools.TakeDummySpectra(spectr, 2);
                spectra.Add(AcquisitionTools.TakeSpectrum(spectr, "Dark 4 s", wavelengths));
                // Ask for connecting HgAr lamp.
                if (System.Windows.Forms.MessageBox.Show("Please connect the HgAr lamp.", "Change light source",
                    System.Windows.Forms.MessageBoxButtons.OKCancel, System.Windows.Forms.MessageBoxIcon.Information) != System.Windows.Forms.DialogResult.OK)
                    return;
                // Acquisition of HgAr spectrum.
                spectr.ExposureTime = 0.1f;
                // Auto exposure finds a suitable exposure for the lamp within 2 s, and the next
                // step builds on that value.
                expSpectr.AutoExposure = true;
                expSpectr.AutoExposureTime = 2f;
                spectra.Add(AcquisitionTools.TakeSpectrum(spectr, "HgAr lamp", wavelengths));
                // Acquire quickly so that the spectrum gets overloaded.
                expSpectr.AutoExposure = false;
                // Doubling the exposure that auto exposure chose pushes the peaks into saturation.
                // Example: 0.3 s becomes 0.6 s. Halving the averaging keeps the acquisition time
                // about the same.
                spectr.ExposureTime *= 2f;
                if (spectr.Averaging > 1)
                    spectr.Averaging /= 2;
                spectra.Add(AcquisitionTools.TakeSpectrum(spectr, "HgAr lamp overloaded", wavelengths));
                // Ask for connecting Tungsten lamp.
                if (System.Windows.Forms.MessageBox.Show("Please connect the tungsten lamp without any filter.", "Change light source",
                    System.Windows.Forms.MessageBoxButtons.OKCancel, System.Windows.Forms.MessageBoxIcon.Information) != System.Windows.Forms.DialogResult.OK)
                    return;
                // Acquisition of Tungsten spectrum.
                expSpectr.AutoExposure = true;
                expSpectr.AutoExposureTime = 4;
                spectra.Add(AcquisitionTools.TakeSpectrum(spectr, "Tungsten lamp", wavelengths));
                // With auto exposure off, all filter spectra keep the exposure chosen for the bare
                // tungsten lamp, so they stay directly comparable.
                expSpectr.AutoExposure = false;
                // with filter 407 nm LP
                if (System.Windows.Forms.MessageBox.Show("Please insert the 407 nm LP filter.", "Change light source",
                    System.Windows.Forms.MessageBoxButtons.OKCancel, System.Windows.Forms.MessageBoxIcon.Information) != System.Windows.Forms.DialogResult.OK)
                    return;
                spectra.Add(AcquisitionTools.TakeSpectrum(spectr, "Tungsten with 407 nm LP", wavelengths));
                // with filter 454 nm LP
                if (System.Windows.Forms.MessageBox.Show("Please insert the 454 nm LP filter.", "Change light source",
                    System.Windows.Forms.MessageBoxButtons.OKCancel, System.Windows.Forms.MessageBoxIcon.Information) != System.Windows.Forms.DialogResult.OK)
                    return;
                spectra.Add(AcquisitionTools.TakeSpectrum(spectr, "Tungsten with 454 nm LP", wavelengths));
                // with filter 530 nm LP
                if (System.Windows.Forms.MessageBox.Show("Please insert the 530 nm LP filter.", "Change light source",
                    System.Windows.Forms.MessageBoxButtons.OKCancel, System.Windows.Forms.MessageBoxIcon.Information) != System.Windows.Forms.DialogResult.OK)
                    return;
                spectra.Add(AcquisitionTools.TakeSpectrum(spectr, "Tungsten with 530 nm LP", wavelengths));
                // with filter 590 nm LP
                if (System.Windows.Forms.MessageBox.Show("Please insert the 590 nm LP filter.", "Change light source",
                    System.Windows.Forms.MessageBoxButtons.OKCancel, System.Windows.Forms.MessageBoxIcon.Information) != System.Windows.Forms.DialogResult.OK)
                    return;
                spectra.Add(AcquisitionTools.TakeSpectrum(spectr, "Tungsten with 590 nm LP", wavelengths));
                // with filter 645 nm LP
                if (System.Windows.Forms.MessageBox.Show("Please insert the 645 nm LP filter.", "Change light source",
                    System.Windows.Forms.MessageBoxButtons.OKCancel, System.Windows.Forms.MessageBoxIcon.Information) != System.Windows.Forms.DialogResult.OK)
                    return;
                spectra.Add(AcquisitionTools.TakeSpectrum(spectr, "Tungsten with 645 nm LP", wavelengths));
                // with filter BG36
                if (System.Windows.Forms.MessageBox.Show("Please insert the BG36 filter.", "Change light source",
                    System.Windows.Forms.MessageBoxButtons.OKCancel, System.Windows.Forms.MessageBoxIcon.Information) != System.Windows.Forms.DialogResult.OK)
                    return;
                spectra.Add(AcquisitionTools.TakeSpectrum(spectr, "Tungsten with BG36 filter", wavelengths));
                // Ask for connecting green LED.
                if (System.Windows.Forms.MessageBox.Show("Please connect the green LED with intensity 33.", "Change light source",
                    System.Windows.Forms.MessageBoxButtons.OKCancel, System.Windows.Forms.MessageBoxIcon.Information) != System.Windows.Forms.DialogResult.OK)
                    return;
                // Acquisition of green LED spectrum.
                expSpectr.AutoExposure = false;
                // A fixed 1 ms exposure with no averaging makes the LED spectrum repeatable from
                // one device to the next.
                spectr.ExposureTime = 0.001f;
                spectr.Averaging = 1;
                AcquisitionTools.TakeDummySpectra(spectr, 10);
                spectra.Add(AcquisitionTools.TakeSpectrum(spectr, "green LED 33", wavelengths));

                // Merge all acquired spectra into the spectraSet.
                Spectrum[] sprcs = spectra.ToArray();
                // The wavelengths are merged and metadata is added before the add command, and all
                // of it runs as one combined command. A single undo removes the whole test series.
                var lstCmds = AcquisitionTools.MergeWavelengthsAddMetadata(spectr, spectraSet, sprcs);
                lstCmds.Add(new AddMultipleSpectraCmd(sprcs, true, spectraSet));
                spectraSet.Do(new CombinedCmd(lstCmds, "Take device test spectra", spectraSet));
                }
            catch (Exception ex)
                {
                System.Windows.Forms.MessageBox.Show(ex.Message, "Cannot take device test spectra",
                    System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                }
            finally
                {
                // Restore original device parameters.
                // (They may have been invalid and the following assignment could thus raise an exception...)
                try
                    {
                    // The restore order sets the manual values first and auto exposure last, so an
                    // auto exposure setting that was on is not overwritten by the manual values.
                    spectr.ExposureTime = etime;
                    spectr.Averaging = averaging;
                    expSpectr.AutoExposure = autoExp;
                    expSpectr.AutoExposureTime = autoExpTime;
                    }
                catch { }
                }
            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
            }


        /// <summary>
        /// Tests the communication with the device an reports the result.
        /// </summary>
        /// <param name="spectr">Device to be tested.</param>
        public static void DeviceCommunicationTest(Spectrometer spectr)
            {
            // No check is made and no communication takes place. The user always gets an error
            // message.
            System.Windows.Forms.MessageBox.Show("This feature is currently not available for this kind of spectrometer.", "Cannot test device communication",
                        System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
            }


        /// <summary>
        /// Takes many spectra with certain exposure time to test the device for image lag effect.
        /// </summary>
        /// <param name="spectr">Device into which a spectrum should be taken.</param>
        /// <param name="spectraSet">Spectral data to which the spectrum should be added.</param>
        /// <param name="wavelengths">Wavelengths of the device.</param>
        public static void TestImageLag(Spectrometer spectr, SpectraSet spectraSet, Wavelengths wavelengths)
            {
            if (spectr.GetType() != typeof(GalsafenLinkSpectrometer))
                {
                System.Windows.Forms.MessageBox.Show("This feature is not available for this spectrometer.", "Cannot take device test spectra",
                        System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                return;
                }
            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
            // Remember current spectrometer parameters.
            float etime = spectr.ExposureTime;
            int averaging = spectr.Averaging;
            IAutoExposure expSpectr = spectr as IAutoExposure;
            bool autoExp = expSpectr.AutoExposure;
            float autoExpTime = expSpectr.AutoExposureTime;
            try
                {
                System.Collections.Generic.List<Spectrum> spectra = new(); // take spectra and merge them at the end
                // Off
                (spectr as GalsafenLinkSpectrometer).WriteInt(0x1108, 1);
                // One hundred frames per phase show how long the previous light state takes to
                // decay, so the lag is visible.
                for (int i = 0; i < 100; i++)
                    spectra.Add(AcquisitionTools.TakeSpectrum(spectr, "LEDs off " + (i + 1).ToString(), wavelengths));
                // On
                (spectr as GalsafenLinkSpectrometer).WriteInt(0x1108, 0);
                for (int i = 0; i < 100; i++)
                    spectra.Add(AcquisitionTools.TakeSpectrum(spectr, "LEDs on" + (i + 1).ToString(), wavelengths));
                // Off
                (spectr as GalsafenLinkSpectrometer).WriteInt(0x1108, 1);
                for (int i = 0; i < 100; i++)
                    spectra.Add(AcquisitionTools.TakeSpectrum(spectr, "LEDs off " + (i + 1).ToString(), wavelengths));

                // Merge all acquired spectra into the spectraSet.
                Spectrum[] sprcs = spectra.ToArray();
                var lstCmds = AcquisitionTools.MergeWavelengthsAddMetadata(spectr, spectraSet, sprcs);
                lstCmds.Add(new AddMultipleSpectraCmd(sprcs, true, spectraSet));
                spectraSet.Do(new CombinedCmd(lstCmds, "Take device test spectra", spectraSet));
                }
            catch (Exception ex)
                {
                System.Windows.Forms.MessageBox.Show(ex.Message, "Cannot take device test spectra",
                    System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                }
            finally
                {
                // Restore original device parameters.
                // (They may have been invalid and the following assignment could thus raise an exception...)
                try
                    {
                    spectr.ExposureTime = etime;
                    spectr.Averaging = averaging;
                    expSpectr.AutoExposure = autoExp;
                    expSpectr.AutoExposureTime = autoExpTime;
                    }
                catch { }
                }
            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
            }


        /// <summary>
        /// Measure acquisition speed by starting a fixed number of exposures in a row
        /// and retrieving the number of unread spectra and the time stamp of the first
        /// and last spectra.
        /// </summary>
        internal static void MeasureAcquisitionSpeed(Spectrometer spectr)
            {
            if (spectr.GetType() != typeof(GalsafenLinkSpectrometer))
                {
                System.Windows.Forms.MessageBox.Show("This feature is not available for this kind of spectrometer.", "Cannot test device communication",
                        System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                return;
                }
            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
            try
                {
                // Safe way to empty the spectrometer buffer.
                int recorded;
                // The number of exposures is read from register 0x3007 and is used for both runs.
                int n = (spectr as GalsafenLinkSpectrometer).ReadInt(0x3007);
                DateTime dtime0 = System.DateTime.Now;
                // The first run drains every spectrum, so the buffer is empty before the timed
                // run. The loop polls without sleeping until n spectra have been read.
                spectr.StartExposure(n);
                int cnt = 0;
                while (cnt < n)
                    {
                    spectr.GetStatus(out recorded);
                    while (recorded > 0)
                        {
                        DateTime tm = spectr.GetSpectrumData().TimeStamp;
                        cnt++;
                        recorded--;
                        }
                    }
                // Measure acquisition time.
                DateTime dtime = System.DateTime.Now;
                spectr.StartExposure(n);
                DateTime acqu_start = dtime;
                // The deadline is exposure time times averaging times n plus 1 s, with the
                // exposure time at least 10 ms. Example: 0.005 s, averaging 2 and n = 100 give
                // 0.01 × 2 × 100 + 1 = 3 s.
                DateTime acqu_end = acqu_start + TimeSpan.FromSeconds(Math.Max(spectr.ExposureTime, 0.010f) * spectr.Averaging * n + 1.0f);
                while (System.DateTime.Now < acqu_end)
                    System.Threading.Thread.Sleep(1);
                // The count is read once after the deadline. Spectra that arrive later stay in the
                // device buffer.
                spectr.GetStatus(out recorded);
                DateTime dtime2 = System.DateTime.Now;
                for (int i = 0; i < recorded; i++)
                    {
                    DateTime tm = spectr.GetSpectrumData().TimeStamp;
                    }
                // The measured times are never shown. Only "Done." is reported.
                System.Windows.Forms.MessageBox.Show("Done.", "Measure acquisition speed",
                        System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
                }
            catch (Exception ex)
                {
                System.Windows.Forms.MessageBox.Show(ex.Message, "Cannot measure acquisition speed",
                        System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                }
            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
            }

        }


    }
