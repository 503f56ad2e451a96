/*
 * Drives Qseries spectrometers over a WinUSB link and falls back to the base class's on-device
 * processing when the device is in GalsafenLink mode. The constructor picks a device type from the
 * USB product ID, and every override branches on it: GalsafenLink devices delegate to the base
 * class, while the others keep dark and reference spectra in host memory and do the subtraction,
 * unit scaling and transmittance or absorbance math in GetSpectrumData. Open must run first, since
 * it caches the pixel count, wavelengths, exposure limits and settings that later reads depend on.
 * A shared counter, numSpectraRemaining, ties StartExposure, GetStatus and GetSpectrumData
 * together so that exposures are re-armed after each readout.
 */
using System;
using System.Collections.Generic;
using System.Net.Sockets;

namespace DeviceClasses
{
	/// <summary>
	/// Class for Qseries spectrometers.
	/// </summary>
	public class QseriesSpectrometer : GalsafenLinkSpectrometer
	{
		static Guid DeviceInterfaceGuid = new Guid("{95A48889-5E9F-4CB7-8BC6-0850288180F1}");

		/// <summary>
		/// Values line up with positions in devPID, so the constructor's array index doubles as the
		/// enum value; Unknown is -1, which is what Array.IndexOf returns for a PID not in the
		/// list.
		/// </summary>
		enum DeviceType
		{
			Unknown = -1,
			Default = 0,
			Qmini = 1,
			Qred = 2,
			Qwave = 3,
			Qneo = 4,
			Smini = 5,
			Sred = 6,
			Spectra = 7,
			GalsafenLink = 8
		}

		private DeviceType devType;
		/// <summary>
		/// Order matters: index 8 (0x0103) maps to GalsafenLink and index 0 to Default.
		/// </summary>
		private int [] devPID = { 0x0200, 0x0208, 0x0209, 0x020A, 0x020F, 0x020C, 0x020D, 0x020E, 0x0103 };

		/// <summary>
		/// Any exception during enumeration is swallowed, so the result holds the devices found
		/// before the failure, possibly none; devices whose IsAvailable is false are skipped.
		/// </summary>
		public static QseriesSpectrometer[] FindDevices()
		{
			var found = new List<QseriesSpectrometer>();
			try
			{
				var devs = WinUsbInterface.FindInterfaces(DeviceInterfaceGuid);
				foreach (var devname in devs)
				{
					var s = new QseriesSpectrometer(devname);
					if (s.IsAvailable)
						found.Add(s);
				}
			}
			catch (Exception)
			{
				;
			}
			return found.ToArray();
		}

		public QseriesSpectrometer(string devicePath) : base(devicePath)
		{
			// A port that is not a WinUsbInterface has no PID to look up, so the type falls to
			// Unknown and the device is handled like any non-GalsafenLink model.
			var wInterface = port as WinUsbInterface;
			if (wInterface != null)
				devType = (DeviceType)Array.IndexOf(devPID, wInterface.PID);
			else
				devType = DeviceType.Unknown;
		}

		/// <summary>
		/// Reopening closes first; on any failure after port.Open the port is closed again and the
		/// exception rethrown, so a half-initialised device is never left open.
		/// </summary>
		public override void Open()
		{
			if (IsOpen)
				Close();

			port.Open();

			try
			{
				Write((int)Cmd.Reset);    // device restart

				// Reset is sent before the reads, and SendReceiveMessage closes the port after a
				// reply to a restart command, so these reads depend on the port state that leaves.
				softwareVersion = ReadVersion((int)Cmd.GetSoftwareVersion);
				pixelCount = ReadInt((int)Cmd.GetPixelCount);
				wavelengths = new float[PixelCount];

				int n = ReadBulk((int)Cmd.GetWavelengths) / 4;
				for (int w = 0; w < pixelCount; w++)
				{
					// Each float starts at offset 4 because the first four reply bytes hold the
					// error code that SendReceiveMessage checks.
					wavelengths[w] = BitConverter.ToSingle(replyBuffer, w * 4 + 4);
				}
				minExposureTime = ReadInt((int)Cmd.GetMinExposureTime) * 1e-6F;
				// Device times are in microseconds; the maximum is floored to whole seconds, e.g.
				// 10,500,000 becomes 10.5 and then 10.
				maxExposureTime = (float)Math.Floor(ReadInt((int)Cmd.GetMaxExposureTime) * 1e-6F);
				exposureTime = ReadInt((int)Cmd.GetExposureTime) * 1e-6F;
				maxAveraging = ReadInt((int)Cmd.GetMaxAveraging);
				averaging = ReadInt((int)Cmd.GetAveraging);

				// Sensor gain is read only on firmware at or above minFirmwareSensorGain or below
				// 4.0.0.
				if (softwareVersion >= minFirmwareSensorGain  ||  softwareVersion < new Version(4, 0, 0))
				{
					maxSensorGain = ReadInt((int)Cmd.GetMaxSensorGain);
					sensorGain = ReadInt((int)Cmd.GetSensorGain);
				}
				numSpectraRemaining = 0;

				if (devType == DeviceType.GalsafenLink)
				{
					subtractDark = ReadInt((int)ExtendedCmd.GetSubtractDark) != 0;
					intensityUnit = (SpectrIntensityUnits)ReadInt((int)ExtendedCmd.GetIntensityUnit);

					try
					{
						// A failure reading the stored calibration spectra is ignored so that Open
						// still succeeds; the fields then keep their previous values.
						darkSpectrum = ReadCalibrSpectrum(CalibrSpectra.DarkSpectrum);
						refSpectrum = ReadCalibrSpectrum(CalibrSpectra.RefSpectrum);
					}
					catch (Exception)
					{ ; }
				}
				else
				{
					// For non-GalsafenLink devices a Counts unit is refined from the step flags on
					// the device: sensitivity calibration wins over exposure normalisation.
					if (intensityUnit == SpectrIntensityUnits.Counts)
					{
						var steps = (OldProcSteps)ReadInt(0x1002);
						if ((steps & OldProcSteps.SensitivityCalibration) != 0)
							intensityUnit = SpectrIntensityUnits.Calibrated;
						else if ((steps & OldProcSteps.NormalizeExposureTime) != 0)
							intensityUnit = SpectrIntensityUnits.CountsPerMs;
					}
				}

				triggerInConf = ReadInt((int)Cmd.GetTriggerInConfiguration);
			}
			catch
			{
				port.Close();
				throw;
			}
		}

		/// <summary>
		/// Clearing the counter first keeps GetStatus from reporting a pending spectrum after the
		/// port closes.
		/// </summary>
		public override void Close()
		{
			numSpectraRemaining = 0;
			base.Close();
		}

		#region Settings

		public override bool AutoExposure
		{
			get { return autoExposure; }
			set
			{
				autoExposure = value;
			}
		}

		/// <summary>
		/// Besides the range check, the setter caps the current exposure at the new limit and sets
		/// averaging so that exposure times averages approximates the limit. For example, 2 s with
		/// a 0.1 s exposure gives (int)(20 + 0.5) = 20; exposures under 5 ms are treated as 5 ms,
		/// and the result is clamped to 1..maxAveraging.
		/// </summary>
		public override float AutoExposureTime
		{
			get { return autoExposureTime; }
			set
			{
				if (value < minExposureTime  ||  value > maxExposureTime)
					throw new ArgumentOutOfRangeException("Invalid auto exposure time.");

				autoExposureTime = value;

				if (exposureTime > autoExposureTime)
					ExposureTime = autoExposureTime;

				int avg = (int)(autoExposureTime / Math.Max(ExposureTime, 0.005F) + 0.5F);
				if (avg > maxAveraging)
					avg = maxAveraging;
				else if (avg < 1)
					avg = 1;

				Averaging = avg;
			}
		}

		#endregion

		/// <summary>
		/// Spectra still to be read for the current request; positive counts down in
		/// GetSpectrumData, zero means none pending, and a negative value never decrements, so
		/// acquisition keeps restarting until cancelled.
		/// </summary>
		protected int numSpectraRemaining;

		SpectrumData darkSpectrum;
		SpectrumData refSpectrum;

		enum ExposureTypes
		{
			Normal,
			DarkSpectrum,
			ReferenceSpectrum
		}

		/// <summary>
		/// Tells GetSpectrumData whether the next readout should be stored as the dark or reference
		/// spectrum; it is reset to Normal once stored.
		/// </summary>
		ExposureTypes exposureType;

		/// <summary>
		/// The device is always started for one spectrum; further ones are started one at a time
		/// from GetSpectrumData while the counter is non-zero.
		/// </summary>
		public override void StartExposure(int NumSpectra)
		{
			exposureType = ExposureTypes.Normal;
			WriteInt((int)Cmd.StartExposure, 1);
			numSpectraRemaining = NumSpectra;
		}

		public override void TakeDarkSpectrum()
		{
			if (devType == DeviceType.GalsafenLink)
			{
				base.TakeDarkSpectrum();
				return;
			}

			exposureType = ExposureTypes.DarkSpectrum;
			WriteInt((int)Cmd.StartExposure, 1);
			numSpectraRemaining = 1;
		}

		public override void TakeReferenceSpectrum()
		{
			if (devType == DeviceType.GalsafenLink)
			{
				base.TakeReferenceSpectrum();
				return;
			}

			exposureType = ExposureTypes.ReferenceSpectrum;
			WriteInt((int)Cmd.StartExposure, 1);
			numSpectraRemaining = 1;
		}

		public override void CancelExposure()
		{
			Write((int)Cmd.CancelExposure);
			numSpectraRemaining = 0;
		}

		/// <summary>
		/// An idle device can still be mid-sequence from the host's view: with 3 spectra requested
		/// and 1 available, or a negative (continuous) count, the status is raised to
		/// TakingSpectrum.
		/// </summary>
		public override SpectrStatus GetStatus(out int AvailableSpectra)
		{
			SpectrStatus status = base.GetStatus(out AvailableSpectra);
			if (status == SpectrStatus.Idle)
			{
				if (numSpectraRemaining > AvailableSpectra  ||  numSpectraRemaining < 0)
					status = SpectrStatus.TakingSpectrum;
			}
			return status;
		}

		public override SpectrumData GetSpectrumData()
		{
			// The reply has a 52-byte header followed by one float per pixel, so 2,500 pixels must
			// yield exactly 52 + 10,000 = 10,052 bytes; only pixel format 0 is accepted.
			int n = ReadBulk((int)Cmd.GetSpectrum);
			if (n != 52 + pixelCount * 4)
				throw new Exception("Unexpected number of bytes " + n.ToString() + " in received spectrum.");

			ushort numPixels = BitConverter.ToUInt16(replyBuffer, 24);
			if (numPixels != pixelCount)
				throw new Exception("Unexpected PixelCount in received spectrum.");

			int pixelFormat = BitConverter.ToUInt16(replyBuffer, 26);
			if (pixelFormat != 0)
				throw new NotSupportedException("Pixel format " + pixelFormat.ToString() + " not supported.");

			SpectrumData spd = new SpectrumData();
			var SpectrumValues = new float[pixelCount];
			spd.Values = SpectrumValues;
			spd.ExposureTime = BitConverter.ToUInt32(replyBuffer, 4) * 1e-6F;
			spd.Averaging = BitConverter.ToInt32(replyBuffer, 8);
			spd.LoadLevel = BitConverter.ToSingle(replyBuffer, 16);
			spd.SensorTemperature = BitConverter.ToSingle(replyBuffer, 20);

			// Header bits at offset 28 are mapped onto the SpectrumData flags: bit 8 marks dark
			// subtraction, and bits 1, 2, 4 and 0x400 each set their own exposure-setting bits.
			ushort pp = BitConverter.ToUInt16(replyBuffer, 28);
			if ((pp & 8) != 0)
				spd.AppliedProcessing |= SpectrumData.ProcessingValues.DarkSpectrum_Subtracted;

			if ((pp & 1) != 0)
				spd.ExposureSettings |= 0x4;
			if ((pp & 2) != 0)
				spd.ExposureSettings |= 0x10;
			if ((pp & 4) != 0)
				spd.ExposureSettings |= 0x2;
			if ((pp & 0x400) != 0)
				spd.ExposureSettings |= 0x60;

			// The unit code at offset 30 sets the unit flag; codes 3 to 6 all mean
			// sensitivity-calibrated and differ only in the unit text, while unlisted codes leave
			// both unset.
			switch (BitConverter.ToUInt16(replyBuffer, 30))
			{
				case 1:
					spd.AppliedProcessing |= SpectrumData.ProcessingValues.IntensityUnit_Counts;
					break;

				case 2:
					spd.AppliedProcessing |= SpectrumData.ProcessingValues.IntensityUnit_CountsPerMs;
					break;

				case 3:
					spd.AppliedProcessing |= SpectrumData.ProcessingValues.IntensityUnit_SensitivityCalibration;
					spd.IntensityUnit = "nW/nm";
					break;

				case 4:
					spd.AppliedProcessing |= SpectrumData.ProcessingValues.IntensityUnit_SensitivityCalibration;
					spd.IntensityUnit = "W/m2/nm";
					break;

				case 5:
					spd.AppliedProcessing |= SpectrumData.ProcessingValues.IntensityUnit_SensitivityCalibration;
					spd.IntensityUnit = "W/sr/m2/nm";
					break;

				case 6:
					spd.AppliedProcessing |= SpectrumData.ProcessingValues.IntensityUnit_SensitivityCalibration;
					spd.IntensityUnit = "W/sr/nm";
					break;
			}

			if (BitConverter.ToInt32(replyBuffer, 32) != 0)
				spd.ExposureSettings |= 0x8000;

			spd.DarkAvg = BitConverter.ToSingle(replyBuffer, 44);
			spd.ReadoutNoise = BitConverter.ToSingle(replyBuffer, 48);

			int offs = 52;
			for (int w = 0; w < pixelCount; w++)
			{
				SpectrumValues[w] = BitConverter.ToSingle(replyBuffer, offs);
				offs += 4;
			}

			// Masking with IntensityUnit_SensitivityCalibration isolates the unit bits, so this
			// matches only spectra the device reported as counts/ms; those values are rescaled by
			// 65535/10000 for devices not in GalsafenLink mode.
			if (devType != DeviceType.GalsafenLink  &&  (spd.AppliedProcessing & SpectrumData.ProcessingValues.IntensityUnit_SensitivityCalibration) == SpectrumData.ProcessingValues.IntensityUnit_CountsPerMs)
			{
				for (int w = 0; w < pixelCount; w++)
					SpectrumValues[w] *= 65535f / 10000f;
			}

			// The device tick at offset 12 is turned into wall-clock time by adding its difference
			// from the current tick, read right after, to the current time in milliseconds; this
			// costs one more device round trip per spectrum.
			spd.TimeStamp = DateTime.Now + TimeSpan.FromMilliseconds(BitConverter.ToInt32(replyBuffer, 12) - ReadInt((int)Cmd.GetSysTick));

			if (devType != DeviceType.GalsafenLink)
			{
				// The new dark is stored before the subtraction step, so the stored copy holds the
				// device values without host dark subtraction.
				if (exposureType == ExposureTypes.DarkSpectrum)
				{
					WriteCalibrSpectrum(CalibrSpectra.DarkSpectrum, spd, 0);
					exposureType = ExposureTypes.Normal;
				}

				// Subtraction needs a stored dark and throws without one; a dark taken at another
				// exposure is scaled by the time ratio, e.g. 0.2 s against a 0.1 s dark subtracts
				// twice the dark.
				if (subtractDark)
				{
					if (darkSpectrum != null)
					{
						if (spd.ExposureTime == darkSpectrum.ExposureTime)
						{
							for (int w = 0; w < pixelCount; w++)
								spd.Values[w] -= darkSpectrum.Values[w];
						}
						else
						{
							float f = spd.ExposureTime / darkSpectrum.ExposureTime;
							for (int w = 0; w < pixelCount; w++)
								spd.Values[w] -= darkSpectrum.Values[w] * f;
						}
						spd.AppliedProcessing |= SpectrumData.ProcessingValues.DarkSpectrum_Subtracted;
					}
					else
					{
						throw new Exception("No dark spectrum available.");
					}
				}

				// The reference is stored after dark subtraction but before the counts/ms scaling
				// below; WriteCalibrSpectrum converts it if it is still in counts.
				if (exposureType == ExposureTypes.ReferenceSpectrum)
				{
					WriteCalibrSpectrum(CalibrSpectra.RefSpectrum, spd, 0);
					exposureType = ExposureTypes.Normal;
				}

				switch (intensityUnit)
				{
					case SpectrIntensityUnits.Calibrated:
					case SpectrIntensityUnits.CountsPerMs:
						// Exposure is in seconds, so dividing by 10,000 times the exposure
						// rescales the values; e.g. 0.01 s gives a factor of 0.01. Readout noise
						// is scaled the same way.
						float f = (1.0f / 10000) / spd.ExposureTime;
						for (int w = 0; w < pixelCount; w++)
							spd.Values[w] *= f;
						spd.ReadoutNoise *= f;
						break;
				}
			}

			// Transmittance and absorbance are computed on the host only for non-GalsafenLink
			// devices and need a stored reference; GalsafenLink devices only get the unit text.
			switch (intensityUnit)
			{
				case SpectrIntensityUnits.Transmittance:
					if (devType != DeviceType.GalsafenLink)
					{
						if (refSpectrum == null)
							throw new Exception("No reference spectrum available.");

						for (int w = 0; w < pixelCount; w++)
							spd.Values[w] = spd.Values[w] * 100F / refSpectrum.Values[w];
					}
					spd.IntensityUnit = "%";
					break;
				case SpectrIntensityUnits.Reflectance:
					if (devType != DeviceType.GalsafenLink  &&  refSpectrum == null)
						throw new Exception("No reference spectrum available.");

					throw new NotImplementedException();

				case SpectrIntensityUnits.Absorbance:
					if (devType != DeviceType.GalsafenLink)
					{
						if (refSpectrum == null)
							throw new Exception("No reference spectrum available.");

						// Non-positive ratios, which have no logarithm, are replaced by yMin, a
						// floor derived from the reference-to-sample exposure ratio.
						double y0 = 3.0518044E-5f * refSpectrum.ExposureTime / spd.ExposureTime;
						float yMin = -(float)Math.Log10(y0);

						var vals = spd.Values;
						for (int w = 0; w < pixelCount; w++)
						{
							float q = vals[w] / refSpectrum.Values[w];
							if (q > 0)
								vals[w] = -(float)Math.Log10(q);
							else
								vals[w] = yMin;
						}
					}
					spd.IntensityUnit = "AU";
					break;
			}

			// The selected intensity unit's integer value is merged into the processing flags, so
			// the enum values must fit the flag layout.
			spd.AppliedProcessing = (SpectrumData.ProcessingValues)((int)spd.AppliedProcessing | (int)intensityUnit);

			// Auto exposure aims the load level at 0.8: exposure 0.1 s at load 0.4 gives t = 0.2
			// s, and a saturated load of 1.0 divides by 4 to back off faster (0.08 s / 4 = 0.02
			// s). The result is clamped to minExposureTime..autoExposureTime, applied only when
			// the load is outside 0.7..0.85, and averaging is recomputed as in the
			// AutoExposureTime setter.
			if (autoExposure  &&  spd.LoadLevel != 0)
			{
				float t = spd.ExposureTime / spd.LoadLevel * 0.8F;
				if (spd.LoadLevel >= 1)
					t /= 4;
				if (t < minExposureTime)
					t = minExposureTime;
				if (t > autoExposureTime)
					t = autoExposureTime;

				if (t != spd.ExposureTime)
				{
					if (spd.LoadLevel < 0.7F  ||  spd.LoadLevel > 0.85F)
						ExposureTime = t;
				}

				int avg = (int)(autoExposureTime / Math.Max(ExposureTime, 0.005F) + 0.5F);
				if (avg > maxAveraging)
					avg = maxAveraging;
				else if (avg < 1)
					avg = 1;

				Averaging = avg;
			}

			// The next exposure is started only after this readout is complete, keeping one
			// exposure on the device at a time.
			if (numSpectraRemaining > 0)
				numSpectraRemaining--;

			if (numSpectraRemaining != 0)
				WriteInt((int)Cmd.StartExposure, 1);

			return spd;
		}

		/// <summary>
		/// For non-GalsafenLink devices this returns the host-held copies, which are null until
		/// taken or written, and throws for any other index.
		/// </summary>
		public override SpectrumData ReadCalibrSpectrum(CalibrSpectra index)
		{
			if (devType == DeviceType.GalsafenLink)
			{
				return base.ReadCalibrSpectrum(index);
			}

			switch (index)
			{
				case CalibrSpectra.DarkSpectrum: return darkSpectrum;
				case CalibrSpectra.RefSpectrum: return refSpectrum;

				default:
					throw new NotImplementedException();
			}
		}

		/// <summary>
		/// Spectra are cloned, so later changes by the caller do not reach the stored copies; null
		/// clears the stored copy.
		/// </summary>
		public override void WriteCalibrSpectrum(CalibrSpectra index, SpectrumData spd, int passcode)
		{
			if (devType == DeviceType.GalsafenLink)
			{
				base.WriteCalibrSpectrum(index, spd, passcode);
				return;
			}

			switch (index)
			{
				case CalibrSpectra.DarkSpectrum:
					if (spd == null)
						darkSpectrum = null;
					else
						darkSpectrum = (SpectrumData)spd.Clone();
					break;

				case CalibrSpectra.RefSpectrum:
					if (spd == null)
					{
						refSpectrum = null;
						return;
					}

					refSpectrum = (SpectrumData)spd.Clone();

					// Masking with the sensitivity-calibration value isolates the unit bits;
					// references in counts are converted with the same exposure factor used in
					// GetSpectrumData, so they match spectra being divided by them, and other
					// units are rejected.
					var unit = refSpectrum.AppliedProcessing & SpectrumData.ProcessingValues.IntensityUnit_SensitivityCalibration;
					switch (unit)
					{
						case SpectrumData.ProcessingValues.IntensityUnit_Counts:
							// convert to counts/ms
							float f = (1.0f / 10000) / refSpectrum.ExposureTime;
							for (int w = 0; w < pixelCount; w++)
								refSpectrum.Values[w] *= f;
							refSpectrum.ReadoutNoise *= f;
							refSpectrum.AppliedProcessing &= ~(SpectrumData.ProcessingValues.IntensityUnit_Mask);
							refSpectrum.AppliedProcessing |= SpectrumData.ProcessingValues.IntensityUnit_CountsPerMs;
							break;

						case SpectrumData.ProcessingValues.IntensityUnit_CountsPerMs:
							// no conversion needed
							break;

						default:
							throw new Exception("Spectrum is not in counts or counts/ms.");
					}
					break;

				default:
					throw new NotImplementedException();
			}
		}

		public override void RestoreFactoryCalibration(CalibrSpectra index)
		{
			if (devType == DeviceType.GalsafenLink)
			{
				base.RestoreFactoryCalibration(index);
				return;
			}
			throw new NotImplementedException("Restore Factory Calibration not supported for this device type.");
		}

		public override byte[] ReadUserData()
		{
			if (devType == DeviceType.GalsafenLink)
				return base.ReadUserData();
			else
				throw new NotImplementedException("User data not implemented for this device type.");
		}

		public override void WriteUserData(byte[] data)
		{
			if (devType == DeviceType.GalsafenLink)
				base.WriteUserData(data);
			else
				throw new NotImplementedException("User data not implemented for this device type.");
		}


		/// <summary>
		/// For non-GalsafenLink devices the flag only changes host-side subtraction in
		/// GetSpectrumData; nothing is sent to the device.
		/// </summary>
		public override bool SubtractDark
		{
			get
			{
				return subtractDark;
			}
			set
			{
				if (devType == DeviceType.GalsafenLink)
					base.SubtractDark = value;
				else
					subtractDark = value;
			}
		}

		/// <summary>
		/// Bit flags of the device's processing steps, read from and written to the device in Open
		/// and the IntensityUnit setter.
		/// </summary>
		[Flags]
		public enum OldProcSteps
		{
			AdjustOffset = 0x01,
			CorrectNonlinearity = 0x02,
			RemovePermanentBadPixels = 0x04,
			SubtractDark = 0x08,
			RemoveTemporaryBadPixels = 0x10,
			CompensateStraylight = 0x20,
			NormalizeExposureTime = 0x40,
			SensitivityCalibration = 0x80,
			CorrectPRNU = 0x100,
			AdditionalFiltering = 0x200,
			ScaleTo16BitRange = 0x400
		};

		public override SpectrIntensityUnits IntensityUnit
		{
			get
			{
				return intensityUnit;
			}
			set
			{
				if (devType == DeviceType.GalsafenLink)
				{
					base.IntensityUnit = value;
					return;
				}

				intensityUnit = value;

				// Read-modify-write: both normalisation flags are cleared and then set to match
				// the unit, so Counts and the reference-based units leave both off.
				var steps = (OldProcSteps)ReadInt(0x1002);
				steps &= ~(OldProcSteps.NormalizeExposureTime | OldProcSteps.SensitivityCalibration);  // reset steps from old software
				if (intensityUnit == SpectrIntensityUnits.Calibrated)
					steps |= OldProcSteps.NormalizeExposureTime | OldProcSteps.SensitivityCalibration;
				else if (intensityUnit == SpectrIntensityUnits.CountsPerMs)
					steps |= OldProcSteps.NormalizeExposureTime;

				WriteInt(0x1102, (int)steps);
			}
		}

		public override int AuxVoltageEnable
		{
			get
			{
				throw new InvalidOperationException("AuxVoltageEnable not available.");
			}
			set
			{
				throw new InvalidOperationException("AuxVoltageEnable not available.");
			}
		}

		public override TriggerEdges TriggerEdge
		{
			get
			{
				// The edge is stored in bits 8–15 with its lowest bit inverted; e.g. a
				// configuration of 0x0100 reads as edge 0.
				return (TriggerEdges)(((triggerInConf >> 8) & 0xFF) ^ 1);
			}
			set
			{
				// Only bits 8–15 are replaced; the cache is updated after the write succeeds, so a
				// failed write leaves it unchanged.
				int v = triggerInConf & ~0xFF00;
				v |= ((int)value ^ 1) << 8;
				WriteInt((int)Cmd.SetTriggerInConfiguration, v);
				triggerInConf = v;
			}
		}

		/// <summary>
		/// Every reply starts with a 32-bit status code; anything but 0 becomes an exception and
		/// fewer than four bytes is a communication error. On success the byte count is returned
		/// for the caller to parse replyBuffer.
		/// </summary>
		public override int SendReceiveMessage(byte[] sendMessage, byte[] replyBuffer)
		{
			if (port == null || !port.IsOpen)
				throw new Exception("Interface is closed.");

			port.Write(sendMessage, sendMessage.Length);
			int n = port.Read(replyBuffer, replyBuffer.Length);
			if (n == 0)
				throw new CommunicationException("No reply from device.");
			if (n < 4)
				throw new CommunicationException("Not enough bytes received from device.");

			int errorCode = BitConverter.ToInt32(replyBuffer, 0);
			switch (errorCode)
			{
				case 1:
					throw new Exception("Unknown command code.");
				case 2:
					throw new ArgumentException("Invalid parameter sent to device.");
				case 4:
					throw new InvalidOperationException("This operation is currently not allowed.");

				case 5:
					throw new NotSupportedException("The device does not support this operation.");

				case 6:
					throw new ArgumentException("Invalid passcode for this operation.");

				case 7:
					throw new CommunicationException("A communication error occurred.");

				case 0:
					// A command byte of 2 or 255 with three zero bytes after it is treated as a
					// restart request, and the port is closed.
					if (sendMessage[0] == 2  ||  sendMessage[0] == 255)
					{
						if (sendMessage[1] == 0  &&  sendMessage[2] == 0  &&  sendMessage[3] == 0)
						{
							// device restart
							port.Close();
						}
					}
					return n;

				default:
					throw new Exception("Error code " + errorCode.ToString() + " received from device.");
			}
		}
	}
}
