using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;

namespace DeviceClasses
{
	/// <summary>
	/// Represent an array spectrometer that uses the older commands for
	/// spectral acquisition, parameterization and calibration.
	/// </summary>
	public abstract class ClassicArraySpectrometer : Spectrometer, IAutoExposure
	{
		#region Declarations

		/// <summary>
		/// Number of pixels in this array.
		/// </summary>
		protected int pixelCount = 0;

		/// <summary>
		/// Array of wavelengths assigned to pixels.
		/// </summary>
		protected float[] wavelengths;

		/// <summary>
		/// The firmware version.
		/// </summary>
		protected Version softwareVersion;

		/// <summary>
		/// The hardware revision.
		/// </summary>
		protected Version hardwareVersion;

		/// <summary>
		/// Whether automatic exposure mode is enabled.
		/// </summary>
		protected bool autoExposure;

		/// <summary>
		/// The integration time, in seconds.
		/// </summary>
		protected float exposureTime;

		/// <summary>
		/// The integration time that has been programmed into the device. If
		/// automatic exposure is in use, this is being changed constantly by
		/// the firmware.
		/// </summary>
		protected float exposureTimeInDevice;

		/// <summary>
		/// The minimum integration time supported by this spectrometer.
		/// </summary>
		protected float minExposureTime;

		/// <summary>
		/// The maximum integration time supported by this spectrometer.
		/// </summary>
		protected float maxExposureTime;

		/// <summary>
		/// Holds the current reading exposure type.
		/// </summary>
		protected ExposureTypes exposureType;

		/// <summary>
		/// True if the next spectrum should be discarded because it just
		/// reflects a change in settings.
		/// </summary>
		protected bool skipNextSpectrum;

		/// <summary>
		/// The number of spectra remaining to be read before allowing the
		/// spectrometer to &quot;settle&quot; with new exposure time or
		/// averaging values.
		/// </summary>
		protected int numSpectraRemaining = 0;

		/// <summary>
		/// Holds each raw spectrum, retrieved from the device, before
		/// dark subtraction or correction.
		/// </summary>
		protected int[] rawspecbuffer;

		/// <summary>
		/// Holds the process in progress of getting the next spectrum.
		/// </summary>
		protected Task takeSpectrumTask = null;

		/// <summary>
		/// The first pixel index from rawspecbuffer to pay attention to.
		/// </summary>
		protected int firstSpectrumPixel;
		/// <summary>
		/// The first pixel index from rawspecbuffer to send to the offset average
		/// stored in secord part of the two-part dark correction.
		/// </summary>
		protected int firstOffsetPixel;
		/// <summary>
		/// The number of pixels to send to the offset average
		/// stored in secord part of the two-part dark correction.
		/// </summary>
		protected int numOffsetPixels;
		/// <summary>
		/// The first pixel index from rawspecbuffer that was exposed when the white light
		/// was turned off to measure the crosstalk due to diffraction of light off the baseline
		/// in the device.
		/// </summary>
		protected int firstDarkPixel;
		/// <summary>
		/// The number of tpixels that were exposred to crosstalk before the light was turned on,
		/// starting at firstDarkPixel.
		/// </summary>
		protected int numDarkPixels;

		/// <summary>
		/// The constant to add to each spectrum in the factory, computed when the spectrometer
		/// was optically benched prior to shipping.
		/// </summary>
		protected int fixedOffset;

		/// <summary>
		/// True if the device is doing averaging. False if we're expected to loop until enough raw spectra have
		/// been acquireed to do averaging.
		/// </summary>
		protected bool averagingInDevice;

		/// <summary>
		/// Smoothed offset average from the previous reading.
		/// </summary>
		private float oldOffsetAvg;

		/// <summary>
		/// Smoothed dark average from the previous reading.
		/// </summary>
		private float oldDarkAvg;

		/// <summary>
		/// The stored dark spectrum.
		/// </summary>
		private SpectrumData darkSpectrum;

		/// <summary>
		/// Average value of the stored dark spectrum.
		/// </summary>
		private float darkSpectrumAvg;

		/// <summary>
		/// The stored reference spectrum.
		/// </summary>
		private SpectrumData refSpectrum;

		/// <summary>
		/// True if the dark spectrum is subtracted from each reading.
		/// </summary>
		protected bool subtractDark;

		/// <summary>
		/// The intensity unit of the produced spectra.
		/// </summary>
		protected SpectrIntensityUnits intensityUnit;

		#endregion

		/// <summary>
		/// Gets the settings supported by this device.
		/// </summary>
		public abstract DeviceSettingsItem[] DeviceSettings
		{
			get;
		}

		/// <summary>
		/// Abstract method called by the actual support class for this
		/// specific kind of spectrometer to read a raw spectrum from
		/// the device.
		/// </summary>
		protected abstract void TakeSpectrumRaw();

		/// <summary>
		/// Gets the pixel count.
		/// </summary>
		public override int PixelCount
		{
			get
			{
				return pixelCount;
			}
		}

		/// <summary>
		/// Gets the wavelength array.
		/// </summary>
		public override float[] Wavelengths
		{
			get
			{
				return wavelengths;
			}
		}

		/// <summary>
		/// Gets the firmware version as a string.
		/// </summary>
		public virtual string SoftwareVersion
		{
			get
			{
				if (softwareVersion != null)
					return softwareVersion.ToString();
				else
					return "";
			}
		}

		/// <summary>
		/// Gets the hardware revision as a string.
		/// </summary>
		public virtual string HardwareVersion
		{
			get
			{
				if (hardwareVersion != null)
					return hardwareVersion.ToString();
				else
					return "";
			}
		}

		/// <summary>
		/// Enables/disables autonomous measurement.
		/// </summary>
		public virtual bool AutoExposure
		{
			get
			{
				return autoExposure;
			}
			set
			{
				autoExposure = value;
			}
		}

		/// <summary>
		/// Gets/sets the exposure time.
		/// </summary>
		/// <exception cref="ArgumentOutOfRangeException">Invalid integration time.</exception>
		/// <exception cref="InvalidOperationException">During automatic integration time.</exception>
		public override float ExposureTime
		{
			get
			{
				return exposureTime;
			}
			set
			{
				if (value < minExposureTime || value > maxExposureTime)
				{
					throw new ArgumentOutOfRangeException("Invalid exposure time.");
				}
				// Changes are refused only while auto exposure is mid-cycle; with
				// numSpectraRemaining at 0 they are accepted.
				if (autoExposure && (numSpectraRemaining != 0))
				{
					throw new InvalidOperationException("Cannot change exposure time during auto exposure.");
				}
				exposureTime = value;
				// While spectra remain to settle, the new time is stored but not pushed to the
				// device.
				if (numSpectraRemaining == 0)
				{
					UpdateExposureTimeInDevice();
				}
			}
		}

		/// <summary>
		/// Notifies the subclass that the exposure time in the class has changed and
		/// it needs to update the device if the device calculates the exposure time.
		/// </summary>
		protected virtual void UpdateExposureTimeInDevice()
		{
			exposureTimeInDevice = exposureTime;
		}

		/// <summary>
		/// Gets the shortest exposure time this spectrometer can do.
		/// </summary>
		public override float MinExposureTime
		{
			get
			{
				return minExposureTime;
			}
		}

		/// <summary>
		/// Gets the longest exposure time this spectrometer can do.
		/// </summary>
		public override float MaxExposureTime
		{
			get
			{
				return maxExposureTime;
			}
		}

		/// <summary>
		/// Gets/set the number of spectra to average
		/// </summary>
		/// <exception cref="ArgumentOutOfRangeException">If the value is
		/// zero or greater than will fit in the ring buffer.</exception>
		/// <exception cref="InvalidOperationException">If changing the
		/// value during auto exposure.</exception>
		public override int Averaging
		{
			get
			{
				return averaging;
			}
			set
			{
				if (value < 1 || value > maxAveraging)
				{
					throw new ArgumentOutOfRangeException("Invalid averaging value.");
				}
				if (autoExposure && numSpectraRemaining != 0)
				{
					throw new InvalidOperationException("Cannot change averaging during auto exposure.");
				}
				// Only the stored value changes; no device update is made here.
				if (value != averaging)
				{
					averaging = value;
				}
			}
		}

		/// <summary>
		/// Gets the maximum number of spectra that can be automatically averaged.
		/// </summary>
		public override int MaxAveraging
		{
			get
			{
				return maxAveraging;
			}
		}

		/// <summary>
		/// Gets/sets the rough amount of time between spectral readings when in automatic
		/// measurement mode (AutoExposure is true). The true amount of time may vary
		/// somewhat due to optimizations and averaging chosen automatically.
		/// </summary>
		/// <exception cref="ArgumentOutOfRangeException">Value out of range.</exception>
		public virtual float AutoExposureTime
		{
			get
			{
				return autoExposureTime;
			}
			set
			{
				if (value < minExposureTime || value > maxExposureTime)
				{
					throw new ArgumentOutOfRangeException("Invalid auto exposure time.");
				}
				autoExposureTime = value;
				// Keeps the manual exposure time no longer than the auto-exposure ceiling. With a
				// ceiling of 0.1 s and an exposure of 0.2 s, exposure becomes 0.1 s.
				if (exposureTime > autoExposureTime)
				{
					exposureTime = autoExposureTime;
					if (numSpectraRemaining == 0)
					{
						UpdateExposureTimeInDevice();
					}
				}
			}
		}

		/// <summary>
		/// Gets whatever exposure is specified.
		/// </summary>
		protected virtual ExposureTypes ExposureType
		{
			get
			{
				return exposureType;
			}
			set
			{
				exposureType = value;
			}
		}

		/// <summary>
		/// Gets the next spectrum. Private to this class; in a
		/// threaded environment called by SpectrometerThread once
		/// the full spectral reading is completed.
		/// </summary>
		/// <param name="cancel">To enable pausing the thread.</param>
		/// <returns>A spectrum that has complete processing and is ready to
		/// send to clients.</returns>
		protected SpectrumData TakeSpectrum(CancellationToken cancel)
		{
			SpectrumData spd = null;
			float SumOffsetAvg = 0;

			Stopwatch timer = Stopwatch.StartNew();

			// take number of spectra requested by the client
			bool done;
			// Loops until AveragingCycle reports a complete average; each pass reads one raw frame
			// into rawspecbuffer.
			do
			{
				TakeSpectrumRaw();

				// Checked after the raw read so a pending cancel drops the partial average and
				// returns null.
				if (cancel.IsCancellationRequested)
				{
					return null;
				}

				done = AveragingCycle(ref spd, ref SumOffsetAvg);

			} while (!done);

			// Division by the count, offset removal and unit conversion happen only once, on the
			// finished sum.
			ProcessSpectrum(ref spd, SumOffsetAvg);

			// return the result
			return spd;
		}

		/// <summary>
		/// Calculations needed for automatic exposure and averaging, plus storage
		/// of the running total for subsequent summing.
		/// </summary>
		/// <param name="spd">The SPD object being accumulated on exit. If the optimization, it is set to null.</param>
		/// <param name="SumOffsetAvg">The OffestAvg write-only output.</param>
		/// <returns>True if we're ready to go process the sum total and finish things up, false if more
		/// work is needed.</returns>
		protected bool AveragingCycle(ref SpectrumData spd, ref float SumOffsetAvg)
		{
			// if we just did an automatic exposure time change on
			// the last reading, the resulting averaged spectra may be
			// too long or short, so just throw it all away and start over
			if (skipNextSpectrum)
			{
				spd = null;
				skipNextSpectrum = false;
				return false;
			}

			// the offset average is thrown out above-dark-level pixels
			// of the spectrum, because some devices may have an illuminated
			// area following where the dark pixels should be. Yeah, this
			// is hackery.
			float OffsetAvg = 0;
			float DarkAvg;
			float[] buf;
			if (numOffsetPixels > 0)
			{
				// compute the average of the off-scale pixels at the
				// end of the buffer
				int val = 0;
				int idx = firstOffsetPixel;
				float offsetChange;
				// The offset window wraps to index 0 at the end of the buffer, so it may span the
				// end and start of rawspecbuffer.
				for (int i = numOffsetPixels; i != 0; i--)
				{
					val += rawspecbuffer[idx++];
					if (idx == rawspecbuffer.Length) idx = 0;
				}
				OffsetAvg = (float)val / numOffsetPixels;
				// Averages above 40000 are replaced by the previous smoothed value, so one stuck
				// reading does not disturb auto exposure.
				if (OffsetAvg > 40000)
				{
					// offset measurements with this device tend to be stuck; one
					// or two extremely high bad readings kills the auto-exposure algorithm
					OffsetAvg = oldOffsetAvg;
				}
				offsetChange = oldOffsetAvg - OffsetAvg;
				if (offsetChange < 0) offsetChange = -offsetChange;
				// Small changes (under 22.5 counts) are smoothed 75/25 with the previous value,
				// for example 100 and 110 give 102.5. Larger jumps are taken as they are so real
				// level changes follow at once.
				if (offsetChange < 22.5f)    // threshold chosen empirically
				{
					OffsetAvg = oldOffsetAvg * .75f + OffsetAvg * .25f;
				}
				oldOffsetAvg = OffsetAvg;
			}
			DarkAvg = 0;
			if (numDarkPixels > 0)
			{
				// compute the average of a few pixels at the end
				// of the buffer; they are projected off of a dark spot and
				// just reflect noise in the stack overnight
				int val = 0;
				int idx = firstDarkPixel;
				float darkChange;
				// Unlike the offset window, the dark window does not wrap, so firstDarkPixel +
				// numDarkPixels must stay within the buffer.
				for (int i = numDarkPixels; i != 0; i--)
				{
					val += rawspecbuffer[idx++];
				}
				DarkAvg = (float)val / numDarkPixels;
				darkChange = oldDarkAvg - DarkAvg;
				if (darkChange < 0) darkChange = -darkChange;
				if (darkChange < 22.5f)    // threshold chosen empirically
				{
					DarkAvg = oldDarkAvg * .75f + DarkAvg * .25f;
				}
				oldDarkAvg = DarkAvg;
			}

			// processing loop
			int specmax = 0;
			// The first frame of an average sets the metadata. Its timestamp is moved back by the
			// expected acquisition time, so later elapsed-time estimates cover the whole average.
			if (spd == null)
			{
				spd = new SpectrumData();
				buf = new float[pixelCount];
				for (int i = 0; i < pixelCount; i++)
				{
					// Needs firstSpectrumPixel + pixelCount <= rawspecbuffer.Length.
					int psamp = rawspecbuffer[i + firstSpectrumPixel];
					buf[i] = psamp;
					if (psamp > specmax) specmax = psamp;
				}
				spd.Values = buf;
				spd.ExposureTime = exposureTimeInDevice;
				// With device averaging one frame already holds the whole average; otherwise the
				// count starts at 1 and grows per frame.
				spd.Averaging = averagingInDevice ? averaging : 1;
				spd.TimeStamp = DateTime.Now - TimeSpan.FromSeconds(spd.ExposureTime * spd.Averaging);
				spd.SensorTemperature = ActualTemperature;
				spd.DarkAvg = DarkAvg;

				if (autoExposure)
				{
					spd.ExposureSettings |= ExposureSettings.AutoExposure;
				}

				// this will be returned to the caller who will pass it back here next time,
				// we make no assumptions about our environment having thread-local storage
				SumOffsetAvg = OffsetAvg;
			}
			else
			{
				buf = spd.Values;
				for (int i = 0; i < pixelCount; i++)
				{
					int psamp = rawspecbuffer[i + firstSpectrumPixel];
					buf[i] += psamp;
					if (psamp > specmax) specmax = psamp;
				}
				spd.Averaging++;

				// this will be returned to the caller who will pass it back here next time,
				// we make no assumptions about our environment having thread-local storage
				SumOffsetAvg += OffsetAvg;
				spd.DarkAvg += DarkAvg;
			}

			// figure out max because we don't keep it in the raw pixel buffer
			float sl = (float)specmax / (saturationLevel - 1);
			if (sl > spd.LoadLevel)
			{
				spd.LoadLevel = sl;
			}

			// enter here after averaging to see if we can get done
			if (autoExposure)
			{
				// calculate next integration time
				if (sl == 0)
				{
					// something very bad happened, do not write scary numbers to the log
					// file, just go to next dark measurement and sit back and wait
					return true;
				}
				// Scales exposure so the peak lands near 80% of saturation. At 0.1 s with sl 0.4
				// this gives 0.2 s. At or above saturation the true peak is unknown, so the
				// estimate is cut by a further factor of 4.
				float t = spd.ExposureTime / sl * .8f;

				// we cannot use .8 when sl >= 1; need to find a good formula
				if (sl >= 1) t /= 4;

				// limit calculated time to dynamic range of device
				if (t < minExposureTime) t = minExposureTime;
				if (t > autoExposureTime) t = autoExposureTime;

				// special check for all averaging in device; calc is based on
				// totals including averaging in device (timestamp is not valid)
				bool done;
				if (averagingInDevice)
				{
					// NOTE: this requires the FPGA device-side averaging optimization:
					//   The hardware integration time and software auto-exposure time interact in ways that are only
					// beginning to be understood. If the hardware integration time is set below a certain value (not yet
					// nailed down exactly for these FPGA-based spectrometers) * N,
					// where N is the averaging value but always &gt;= 1, then the actual integration time is artificially elevated
					// due to a combination of the readout time and various other delays in the analog path.
					//   You get around this by setting the initial / failsafe integration time to something above the
					// threshold, so that even when N=1 you always get consistent timing. Once you get into the regime of
					// dealing with consistent timing, the auto integration works as advertised.

					// NOTE: newer USB devices (those that use WinUsb_SetPipePolicy) allow the timeout for EZ-USB
					// to wait for the device to be ready for bulk writes to be set to zero, forever. Also, newer
					// firmware (0.2.4.30) in the FX2 microcontroller used in all EZ-USB Galsafen-RQ spectrometers files
					// cause the output pipe of the FX2 to be stalled by the microcontroller until the application
					// is ready to accept more data, allowing us to both increase averaging up to the maximum possible
					// before the ring buffer in the device overflows, and also letting us get close to 100% duty cycle;
					// the extra 5 ms delay in spec #19769 is mostly the result of old firmware and software interactions.
					// With the FPGA-based optimization there's no point to setting timings below 10 or 15 ms anymore.

					// figure out averaging based on desired total and single-exposure time in microseconds
					if (t < 0.01f)
					{
						// Adding 0.5 before truncating rounds to the nearest count.
						averaging = (int)(autoExposureTime / 0.01f + .5f);
					}
					else
					{
						averaging = (int)(autoExposureTime / t + .5f);
					}

					// check against averaging limits
					if (averaging > maxAveraging)
						averaging = maxAveraging;
					else if (averaging < 1)
						averaging = 1;

					// it won't work to get out early here, because the firmware needed to do this optimization
					// has a ring-buffer based on the averaging used for calculation.
					done = true;
				}
				else
				{
					// else figure out averaging based on actual elapsed time from timestamps of the first (in spd) and last (at head
					// of function)
					float elapsedTime = (float)((DateTime.Now - spd.TimeStamp).TotalSeconds / spd.Averaging);

					// figure out averaging based on desired total and single-exposure time in microseconds
					averaging = (int)(autoExposureTime / elapsedTime + .5f);

					// check against averaging limits
					if (averaging > maxAveraging)
						averaging = maxAveraging;
					else if (averaging < 1)
						averaging = 1;

					// Software averaging ends once the accumulated frames reach the recomputed
					// count.
					done = spd.Averaging >= averaging;
				}

				// if time change is too small, ignore it
				if (t == spd.ExposureTime)
				{
					// however, we're done averaging at this point and hence time to update the UI
					// and write to the log file.
					return done;
				}
				// if load level is too high, set up to discard spectrum just measured
				else if (sl >= 1)
				{
					// restart with new settings
					spd = null;
					exposureTime = t;
					UpdateExposureTimeInDevice();
					return false;
				}
				// if load level is in correct range, send spectrum but change exposure
				// time for next reading, so that clients can detect it
				else if (done)
				{
					// capture the last spectrum to be completed before changing
					// things.
					if (sl < 0.7f || sl > 0.85f)
					{
						// but if the reading was an exact match, no sense in doing this;
						// it breaks synchronization with the control's averaging code
						// that presumes the first spectrum has a usable exposure time,
						// important for an initial <1.0 exposure
						exposureTime = t;
						UpdateExposureTimeInDevice();
					}
					return true;
				}
				// load level is good but averaging is incomplete, just
				// change time but keep averaging
				else
				{
					// this is different because it's not the first exposure of the averaging; discard
					// the rest of this spectrum
					if (spd.Averaging == 1)
					{
						if (sl < .6f || sl > .9f)
						{
							// restart with new settings
							spd = null;
							exposureTime = t;
							UpdateExposureTimeInDevice();
						}
					}
					return false;
				}
			}

			if (spd.Averaging >= averaging)
			{
				// finished averaging fixed number of spectra
				// finish in ProcessSpectrum()
				return true;
			}

			return false;
		}

		/// <summary>
		/// Standard calculations applied to data after averaging is complete;
		/// honors previous calculations of offset/dark averaging which are supposed
		/// to be redone redone when SpectrumData is completed for edge case race
		/// condition avoidance.
		/// </summary>
		/// <param name="spd">Data already acquired to process.</param>
		/// <param name="SumOffsetAvg">Sum of offset averaging for all readings.</param>
		protected void ProcessSpectrum(ref SpectrumData spd, float SumOffsetAvg)
		{
			float[] buf = spd.Values;
			int numPixelsUsed = spd.PixelCount;
			float sl = saturationLevel;

			// post-averaging calc of offset and dark averages
			if (spd.Averaging > 1 && averagingInDevice == false)
			{
				int avg = spd.Averaging;

				SumOffsetAvg /= avg;
				spd.DarkAvg /= avg;
				spd.ReadoutNoise /= (float)Math.Sqrt(avg);

				for (int i = 0; i < numPixelsUsed; i++)
				{
					buf[i] /= avg;
				}
			}

			// calculate offset including dark stuff, and optical bench factory constant
			float offset = -fixedOffset;
			// The measured offset takes priority over the dark average; the fixed factory offset
			// is always removed.
			if (SumOffsetAvg != 0)
				offset -= SumOffsetAvg;
			else if (spd.DarkAvg != 0)
				offset -= spd.DarkAvg;
			// DarkAvg becomes the dark level above the offset floor.
			spd.DarkAvg -= SumOffsetAvg;

			// apply correction to scale spectrum and adjust saturation
			// level by the same offset constant so that all scaling results
			// are preserved for everyone downstream to get the same
			// answer
			if (offset != 0)
			{
				for (int i = 0; i < numPixelsUsed; i++)
				{
					buf[i] += offset;
				}

				// Saturation and peak are shifted by the same offset, so the load fraction matches
				// the corrected data. Example: sl 65535, load 0.5, offset -1000 gives 31767.5 /
				// 64535, about 0.49.
				float peak = spd.LoadLevel * sl;
				sl += offset;
				peak += offset;
				spd.LoadLevel = peak / sl;
			}

			// scale readings to full internal dynamic range of the spectrometer
			float scale = 65535 / sl;
			for (int i = 0; i < numPixelsUsed; i++)
			{
				buf[i] *= scale;
			}
			sl = 65535;

			// record dark and readout noise level for auto exposure purposes
			// and scale the measured levels
			spd.DarkAvg *= scale;
			spd.ReadoutNoise *= scale;

			// if it was a dark spectrum, store it and return
			if (exposureType == ExposureTypes.DarkSpectrum)
			{
				// The dark spectrum is stored after scaling but before dark subtraction, so it is
				// never subtracted from itself.
				WriteCalibrSpectrum(GalsafenLinkSpectrometer.CalibrSpectra.DarkSpectrum, spd, 0);
				ExposureType = ExposureTypes.Normal;
			}

			// software dark subtraction for legacy firmware
			if (subtractDark)
			{
				if (darkSpectrum != null)
				{
					// Dark is scaled linearly by the exposure ratio; a 0.2 s reading against a 0.1
					// s dark subtracts twice the stored dark.
					if (spd.ExposureTime == darkSpectrum.ExposureTime)
					{
						for (int i = 0; i < numPixelsUsed; i++)
						{
							spd.Values[i] -= darkSpectrum.Values[i];
						}
					}
					else
					{
						float exp = spd.ExposureTime / darkSpectrum.ExposureTime;
						for (int i = 0; i < numPixelsUsed; i++)
						{
							spd.Values[i] -= darkSpectrum.Values[i] * exp;
						}
					}
					spd.AppliedProcessing |= SpectrumData.ProcessingValues.DarkSpectrum_Subtracted;
				}
				else
				{
					// Dark subtraction with no stored dark throws, and this spectrum is lost.
					throw new Exception("No dark spectrum available.");
				}
			}

			// if it was a reference spectrum, store it and return
			if (exposureType == ExposureTypes.ReferenceSpectrum)
			{
				// The reference is stored after dark subtraction but before the counts/ms
				// conversion; WriteCalibrSpectrum converts it if it is flagged as counts.
				WriteCalibrSpectrum(GalsafenLinkSpectrometer.CalibrSpectra.RefSpectrum, spd, 0);
				ExposureType = ExposureTypes.Normal;
			}

			// scale to standard intensity unit of counts per millisecond
			float scaleToCountsPerMs;
			switch (intensityUnit)
			{
				case SpectrIntensityUnits.CountsPerMs:
				case SpectrIntensityUnits.Transmittance:
				case SpectrIntensityUnits.Reflectance:
				case SpectrIntensityUnits.Absorbance:
				case SpectrIntensityUnits.Calibrated:
					// Exposure is in seconds, so 0.0001 / t equals 0.1 / (t in ms). At 0.1 s each
					// value is multiplied by 0.001.
					scaleToCountsPerMs = 0.0001f / spd.ExposureTime;
					for (int i = 0; i < numPixelsUsed; i++)
					{
						spd.Values[i] *= scaleToCountsPerMs;
					}
					spd.ReadoutNoise *= scaleToCountsPerMs;
					break;
				default:
					break;
			}

			// for those transforms below, we are assured that ref
			// spectrum isn't null
			switch (intensityUnit)
			{
				case SpectrIntensityUnits.Transmittance:
					if (refSpectrum == null)
					{
						throw new Exception("No reference spectrum available.");
					}
					for (int i = 0; i < numPixelsUsed; i++)
					{
						// Sample and reference are both in counts/ms, so different exposure times
						// still give a valid ratio. A zero reference pixel yields infinity or NaN.
						spd.Values[i] = spd.Values[i] * 100 / refSpectrum.Values[i];
					}
					spd.IntensityUnit = "%";
					break;

				case SpectrIntensityUnits.Reflectance:
					if (refSpectrum == null)
					{
						throw new Exception("No reference spectrum available.");
					}
					throw new NotImplementedException();

				case SpectrIntensityUnits.Absorbance:
					if (refSpectrum == null)
					{
						throw new Exception("No reference spectrum available.");
					}
					// Non-positive ratios are clamped to the absorbance of a one-count signal,
					// 1/32767.5, adjusted for the exposure ratio. Equal exposures give about 4.52
					// AU.
					float lowLimit = (float)-Math.Log10(3.0518044E-5F * refSpectrum.ExposureTime / spd.ExposureTime);
					for (int i = 0; i < numPixelsUsed; i++)
					{
						float sub = buf[i] / refSpectrum.Values[i];
						if (sub > 0)
						{
							buf[i] = (float)-Math.Log10(sub);
						}
						else
						{
							buf[i] = lowLimit;
						}
					}
					spd.IntensityUnit = "AU";
					break;

				case SpectrIntensityUnits.Calibrated:
					throw new NotImplementedException();

				default:
					break;
			}

			// Assumes each SpectrIntensityUnits value matches the bit pattern of its
			// ProcessingValues flag.
			spd.AppliedProcessing |= (SpectrumData.ProcessingValues)intensityUnit;
		}

		/// <summary>
		/// Gets the next spectrum.
		/// </summary>
		/// <returns>The next spectrum.</returns>
		/// <exception cref="InvalidOperationException">No spectrum available.</exception>
		public override SpectrumData GetSpectrumData()
		{
			lock (spdQueue)
			{
				// Never blocks; the caller must poll or handle the exception when the queue is
				// empty.
				if (spdQueue.Count == 0)
				{
					throw new InvalidOperationException("No spectrum available.");
				}
				return spdQueue.Dequeue();
			}
		}

		/// <summary>
		/// Gets the next spectrum.
		/// </summary>
		/// <returns>The next spectrum.</returns>
		/// <exception cref="InvalidOperationException">No spectrum available.</exception>
		public override float[] GetSpectrum()
		{
			lock (spdQueue)
			{
				if (spdQueue.Count == 0)
				{
					throw new InvalidOperationException("No spectrum available.");
				}
				return spdQueue.Dequeue().Values;
			}
		}

		/// <summary>
		/// Gets a stored calibration spectrum.
		/// </summary>
		/// <param name="index">Which calibration spectrum to get.</param>
		/// <returns>The stored spectrum, or null if none is stored.</returns>
		public virtual SpectrumData ReadCalibrSpectrum(GalsafenLinkSpectrometer.CalibrSpectra index)
		{
			switch (index)
			{
				case GalsafenLinkSpectrometer.CalibrSpectra.DarkSpectrum:
					return darkSpectrum;
				case GalsafenLinkSpectrometer.CalibrSpectra.RefSpectrum:
					return refSpectrum;
				default:
					throw new NotImplementedException();
			}
		}

		/// <summary>
		/// Stores a calibration spectrum; a reference spectrum in counts is
		/// converted to counts per millisecond.
		/// </summary>
		/// <param name="index">Which calibration spectrum to store.</param>
		/// <param name="spd">The spectrum to store, or null to clear it.</param>
		/// <param name="passcode">Passcode for the write.</param>
		/// <exception cref="Exception">Reference spectrum is in an unsupported unit.</exception>
		public virtual void WriteCalibrSpectrum(GalsafenLinkSpectrometer.CalibrSpectra index, SpectrumData spd, int passcode)
		{
			switch (index)
			{
				case GalsafenLinkSpectrometer.CalibrSpectra.DarkSpectrum:
					if (spd == null)
					{
						darkSpectrum = null;
						break;
					}
					// A clone is stored so later changes to the caller's object do not alter the
					// calibration.
					darkSpectrum = (SpectrumData)spd.Clone();
					darkSpectrumAvg = 0;
					for (int i = 0; i < pixelCount; i++)
					{
						darkSpectrumAvg += darkSpectrum.Values[i];
					}
					// The dark average covers pixelCount values, so the stored spectrum must have
					// at least that many.
					darkSpectrumAvg /= pixelCount;
					break;

				case GalsafenLinkSpectrometer.CalibrSpectra.RefSpectrum:
					if (spd == null)
					{
						refSpectrum = null;
						break;
					}
					refSpectrum = (SpectrumData)spd.Clone();
					// The reference is always kept in counts/ms, so transmittance and absorbance
					// compare like with like; any other unit throws after the clone has already
					// replaced the old reference.
					switch (refSpectrum.AppliedProcessing & SpectrumData.ProcessingValues.IntensityUnit_SensitivityCalibration)
					{
						case SpectrumData.ProcessingValues.IntensityUnit_CountsPerMs:
							break;
						case SpectrumData.ProcessingValues.IntensityUnit_Counts:
							float scaleToCountsPerMs = 0.0001f / refSpectrum.ExposureTime;
							for (int i = 0; i < pixelCount; i++)
							{
								refSpectrum.Values[i] *= scaleToCountsPerMs;
							}
							refSpectrum.ReadoutNoise *= scaleToCountsPerMs;
							refSpectrum.AppliedProcessing &= ~SpectrumData.ProcessingValues.IntensityUnit_SensitivityCalibration;
							refSpectrum.AppliedProcessing |= SpectrumData.ProcessingValues.IntensityUnit_CountsPerMs;
							break;
						default:
							throw new Exception("Spectrum is not in counts or counts/ms.");
					}
					break;

				default:
					throw new NotImplementedException();
			}
		}

		/// <summary>
		/// Enables/disables subtraction of the stored dark spectrum.
		/// </summary>
		public virtual bool SubtractDark
		{
			get
			{
				return subtractDark;
			}
			set
			{
				subtractDark = value;
			}
		}

		/// <summary>
		/// Gets/sets the intensity unit of the produced spectra.
		/// </summary>
		public virtual SpectrIntensityUnits IntensityUnit
		{
			get
			{
				return intensityUnit;
			}
			set
			{
				intensityUnit = value;
			}
		}

		/// <summary>
		/// Number of spectra being averaged.
		/// </summary>
		protected int averaging = 1;

		/// <summary>
		/// Value of AveragingMax for this spectrometer.
		/// </summary>
		protected int maxAveraging = 1;

		/// <summary>
		/// Rough ceiling on integration time with averaging while
		/// autonomous measurement is in operation.
		/// </summary>
		protected float autoExposureTime = .2f;

		/// <summary>
		/// Queue of completed measurements ready for the client to request;
		/// must always be locked (via the lock statement) when referenced.
		/// </summary>
		protected Queue<SpectrumData> spdQueue = new Queue<SpectrumData>();

		/// <summary>
		/// Saturation level for this spectrometer, may not coincide with
		/// pixel saturation on the sensor.
		/// </summary>
		protected int saturationLevel = 65535;

		/// <summary>
		/// Protected constructor to prevent direct class instantiation.
		/// </summary>
		protected ClassicArraySpectrometer()
		{
		}

		/// <summary>
		/// Values of the exposureType variable.
		/// </summary>
		protected enum ExposureTypes
		{
			Normal = 0,
			DarkSpectrum = 1,
			ReferenceSpectrum = 2,
		}
	}
}
