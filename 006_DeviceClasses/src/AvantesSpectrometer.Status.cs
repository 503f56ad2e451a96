using System;

namespace DeviceClasses
{
	/// <summary>
	/// Acquisition loop of the Avantes spectrometer: the device sends each finished spectrum
	/// unsolicited, and GetStatus polls for it, queues it and starts the next measurement.
	/// </summary>
	public partial class AvantesSpectrometer
	{
		/// <inheritdoc/>
		public override SpectrStatus GetStatus(out int AvailableSpectra)
		{
			if (!IsOpen)
			{
				AvailableSpectra = 0;
				return SpectrStatus.NotConnected;
			}

			if (status == SpectrStatus.TakingSpectrum)
			{
				float[] values = TryReadSpectrum();
				// After a cancel (no spectra remaining) an arriving spectrum is only drained.
				if (values != null && numSpectraRemaining != 0)
				{
					float[] buf = new float[pixelCount];
					float max = 0;
					for (int i = 0; i < pixelCount; i++)
					{
						// The leading dark and unused pixels are dropped.
						buf[i] = values[i + firstSpectrumPixel] - fixedOffset;
						if (values[i + firstSpectrumPixel] > max) max = values[i + firstSpectrumPixel];
					}
					float darkAvg = 0;
					for (int i = firstDarkPixel; i < firstDarkPixel + numDarkPixels; i++)
						darkAvg += values[i];
					if (numDarkPixels > 0) darkAvg /= numDarkPixels;
					// Averaged scans arrive as 32-bit sums over all scans.
					if (spd.Averaging > 1)
					{
						for (int i = 0; i < pixelCount; i++)
							buf[i] /= spd.Averaging;
						max /= spd.Averaging;
						darkAvg /= spd.Averaging;
					}
					spd.Values = buf;
					spd.LoadLevel = max / saturationLevel;
					spd.DarkAvg = darkAvg;

					lock (spdQueue)
					{
						// Streaming mode keeps only the newest spectrum.
						if (numSpectraRemaining == -1) spdQueue.Clear();
						spdQueue.Enqueue(spd);
					}
					if (numSpectraRemaining > 0) numSpectraRemaining--;
					if (numSpectraRemaining != 0)
						takeSpectrum();
					else
						status = SpectrStatus.Idle;
				}
			}

			AvailableSpectra = spdQueue.Count;
			return status;
		}
	}
}
