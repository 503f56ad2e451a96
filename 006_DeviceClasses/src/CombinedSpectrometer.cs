using System;
using System.Collections.Generic;

namespace DeviceClasses
{
    /// <summary>
    /// A combination of spectrometers that work in parallel. This object will open the provided spectrometers and combine their individual spectra into a single larger one. If wavelength intervals are overlapping, the values of both spectrometers are blended with linearly changing weights within the overlapping area.
    /// This is useful for example to cover a larger wavelength range by combining a VIS/NIR and a UV/VIS spectrometer.
    /// </summary>
    public class CombinedSpectrometer : Spectrometer, ICalibrationSpectra, IAutoExposure
    {

        /// <summary>
        /// Spectrometers in the order given; every index stored in a MergingPixel or
        /// SpectrumBoundary refers to a position in this array, so it must not be reordered after
        /// Open.
        /// </summary>
        private Spectrometer[] spms;
        /// <summary>
        /// Snapshot of each spectrometer's Wavelengths taken in Open; the merge table and
        /// GetMergedPixel both index into it, so it must stay in step with allwaves.
        /// </summary>
        private float[][] spmwavelengths;
        private int numspm;

        protected int pixelCount; 
        protected float[] wavelengths; 
        /// <summary>
        /// One tenth of the smallest pixel spacing found across all spectrometers; for example, a
        /// 0.5 nm minimum spacing gives 0.05.
        /// </summary>
        private float lambdaepsilon;
        /// <summary>
        /// One entry per output pixel, sorted by wavelength, so entry i yields Values[i] in
        /// GetSpectrumData.
        /// </summary>
        private List<MergingPixel> allwaves;

        /// <summary>
        /// Creates a new Combined spectrometer object for a set of spectrometers. The wavelength intervals of the spectrometers may not overlap with more than two spectrometers.
        /// </summary>
        /// <param name="spectrometers">List of spectrometers</param>
        public CombinedSpectrometer(Spectrometer[] spectrometers) { 
            spms = spectrometers;
            numspm = spms.Length; 
        }

        /// <summary>
        /// Opens all spectrometers of this combined object and determines pixel count and wavelengths.
        /// </summary>
        public override void Open()
        {
            // An empty array would otherwise leave the exposure limits at float.MinValue and
            // float.MaxValue and give an empty spectrum.
            if (numspm == 0)
            {
                throw new Exception("No device in Combined Spectrometer.");
            }
            // The limits start wide open and are narrowed to the range every spectrometer accepts:
            // the largest minimum and the smallest maximum. For example, minimums of 1 and 3 ms
            // and maximums of 60000 and 10000 ms give 3 to 10000 ms.
            minExposureTime = float.MinValue;
            maxExposureTime = float.MaxValue;
            maxAveraging = int.MaxValue;

            foreach (Spectrometer spm in spms)
            {
                // Each spectrometer is opened first because its limits and wavelengths are read
                // right after.
                spm.Open();
                if (spm.MinExposureTime > minExposureTime) minExposureTime = spm.MinExposureTime;
                if (spm.MaxExposureTime < maxExposureTime) maxExposureTime = spm.MaxExposureTime;
                if (spm.MaxAveraging < maxAveraging) maxAveraging = spm.MaxAveraging;
            }
            //store all wavelengths in array for faster access
            spmwavelengths = new float[numspm][];
            for (int i = 0; i < numspm; i++)
            {
                spmwavelengths[i] = spms[i].Wavelengths;
            }
            //Collect start and end wavelengths of all spectrometers, sorted by wavelength
            List<SpectrumBoundary> bounds = new List<SpectrumBoundary>();
            for (int i = 0; i < numspm; i++)
            {
                // This assumes each wavelength array rises, so the first element is the start and
                // the last is the end of the range.
                bounds.Add(new SpectrumBoundary(spmwavelengths[i][0], i, true)); // start of spectrum
                bounds.Add(new SpectrumBoundary(spmwavelengths[i][spmwavelengths[i].Length - 1], i, false)); // end of spectrum
            }
            // After sorting, walking the list in order turns each start into an add and each end
            // into a remove from the active set. Ties keep no particular order because List.Sort
            // is not stable.
            bounds.Sort(delegate (SpectrumBoundary x, SpectrumBoundary y) { return x.Wavelength.CompareTo(y.Wavelength); });
            float lmin = float.MaxValue;
            float lmax = float.MinValue;
            for (int j = 0; j < numspm; j++)
            {
                // This loop bounds i by PixelCount rather than by the array length, so the two
                // must agree for every spectrometer.
                for (int i = 1; i < spms[j].PixelCount; i++)
                {
                    float d = spmwavelengths[j][i] - spmwavelengths[j][i - 1];
                    if (d < lmin) lmin = d;
                    if (d > lmax) lmax = d;
                }
            }
            lambdaepsilon = lmin * 0.1f;
            int boundscount = bounds.Count - 1;
            allwaves = new List<MergingPixel>();
            List<int> spmset = new List<int>();
            // Each step covers the interval from bounds[i] to bounds[i+1], after updating the set
            // of spectrometers active in it. The last boundary only closes the final interval.
            for (int boundsi = 0; boundsi < boundscount; boundsi++)
            {
                SpectrumBoundary b1 = bounds[boundsi];
                if (b1.IsStart)
                {
                    spmset.Add(b1.SpmIndex);
                }
                else
                {
                    spmset.Remove(b1.SpmIndex);
                }
                SpectrumBoundary b2 = bounds[boundsi + 1];
                float delta = b2.Wavelength - b1.Wavelength;
                switch (spmset.Count)
                {
                    // This is a gap between ranges; the output just skips it with no pixels.
                    case 0: // no spectrometers in this interval
                        break;
                    case 1: //one spectrometer
                        int index = spmset[0];
                        for (int i = 0; i < spmwavelengths[index].Length; i++)
                        {
                            float wl = spmwavelengths[index][i];
                            // The test is inclusive at both ends, so a pixel lying exactly on a
                            // boundary can be added by two neighbouring intervals.
                            if (wl >= b1.Wavelength && wl <= b2.Wavelength)
                            {
                                allwaves.Add(new MergingPixel(wl, index, i));
                            }
                        }
                        break;
                    case 2: // two overlapping spectrometers
                        // An overlap is only accepted when it opens with one start and closes with
                        // the other spectrometer's end, as in A starts, B starts, A ends, B ends.
                        if (b1.IsStart)
                        {
                            if (b2.IsStart)
                                throw new Exception("Combined spectrometer: 3 overlapping wavelength ranges are not supported.");
                            // The same index at both ends means one range lies entirely inside the
                            // other.
                            if (b1.SpmIndex != b2.SpmIndex)
                            {
                                {
                                    int i1 = spmset[0];
                                    int i2 = spmset[1];

                                    //first add all wavelengths from spectrometer 1 and interpolate / merge from spectrometer 2 between interval boundaries
                                    for (int i = 0; i < spmwavelengths[i1].Length; i++)
                                    {
                                        float wl = spmwavelengths[i1][i];
                                        if (wl >= b1.Wavelength && wl <= b2.Wavelength)
                                        {
                                            MergingPixel mp;
                                            // BinarySearch needs spmwavelengths[i2] to be sorted
                                            // ascending. An exact match uses the other pixel
                                            // directly, and no interpolation is needed.
                                            int j = Array.BinarySearch(spmwavelengths[i2], wl);
                                            if (j >= 0) // value found in spm 2, relative weighting
                                            {
                                                // The weight of the first spectrometer falls
                                                // linearly from 1 at b1 to 0 at b2. For example,
                                                // with b1=500, b2=520 and wl=505, it is (520-505)/20
                                                // = 0.75.
                                                mp = new MergingPixel(wl, i1, i, (b2.Wavelength - wl) / delta, i2, j, false);
                                            }
                                            else //add only in spectrometer1 and interpolate spectrometer 2 data
                                            {
                                                j = ~j; // this returns index of first element of array greater than wl
                                                // Index j-1 is the neighbour just below wl, so
                                                // interpolation runs between j-1 and j. This relies
                                                // on wl lying strictly inside the other range, so
                                                // that j-1 is at least 0 and j is within the array.
                                                mp = new MergingPixel(wl, i1, i, (b2.Wavelength - wl) / delta, i2, j - 1, true);
                                            }
                                            allwaves.Add(mp);
                                        }
                                    }
                                    //second, add all wavelengths from spectrometer 2 between interval boundaries and interpolate / merge from spectrometer 1
                                    for (int i = 0; i < spmwavelengths[i2].Length; i++)
                                    {
                                        float wl = spmwavelengths[i2][i];
                                        if (wl >= b1.Wavelength && wl <= b2.Wavelength)
                                        {
                                            MergingPixel mp;
                                            int j;
                                            j = Array.BinarySearch(spmwavelengths[i1], wl);
                                            if (j >= 0) // value found in spm 1, relative weighting
                                            {
                                                // The mirror case: the second spectrometer's weight
                                                // rises from 0 at b1 to 1 at b2, so the two weights
                                                // still add up to 1 at every wavelength.
                                                mp = new MergingPixel(wl, i2, i, (wl - b1.Wavelength) / delta, i1, j, false);
                                            }
                                            else //add only in spectrometer2 and interpolate spectrometer 1 data
                                            {
                                                j = ~j; // this returns index of first element of array greater than wl
                                                mp = new MergingPixel(wl, i2, i, (wl - b1.Wavelength) / delta, i1, j - 1, true);
                                            }
                                            allwaves.Add(mp);
                                        }
                                    }
                                }
                            } else
                            {
                                    throw new Exception("Combined spectrometer: embedded ranges are not supported yet.");
                            }
                        } else
                        {
                            throw new Exception("Combined spectrometer: 3 overlapping ranges are not supported.");
                        }
                        break;
                    default:
                        throw new Exception("Combined spectrometer: Only two overlapping wavelength ranges are supported.");
                }
            }
            // The pixels from both passes over an overlap are interleaved here. Equal wavelengths
            // from boundary pixels may remain as duplicate entries.
            allwaves.Sort(delegate (MergingPixel x, MergingPixel y) { return x.Wavelength.CompareTo(y.Wavelength); });
            wavelengths = new float[allwaves.Count];
            for (int i = 0; i < allwaves.Count; i++) wavelengths[i] = allwaves[i].Wavelength;
            pixelCount = wavelengths.Length;
            for (int i=0; i<numspm; i++)
            {
                // Dark subtraction and intensity unit are taken from the first spectrometer that
                // supports calibration spectra. Setting them pushes the same value back to all of
                // them.
                if (spms[i] is ICalibrationSpectra)
                {
                    this.SubtractDark = (spms[i] as ICalibrationSpectra).SubtractDark;
                    this.IntensityUnit = (spms[i] as ICalibrationSpectra).IntensityUnit;
                    break;
                }   
            }
            bool autoexp = true;
            // Auto exposure counts as on only if every spectrometer supports it and has it
            // enabled.
            for (int i = 0; i < numspm; i++) if (!(spms[i] is IAutoExposure) || !(spms[i] as IAutoExposure).AutoExposure)
                {
                    autoexp = false;
                    break;
                }
            this.AutoExposure = autoexp;
            // The longest auto exposure time among the devices is used, then clamped into the
            // shared exposure range.
            autoExposureTime = 0.0f;
            for (int i = 0; i < numspm; i++) if ((spms[i] is IAutoExposure) && (spms[i] as IAutoExposure).AutoExposureTime > autoExposureTime) autoExposureTime = (spms[i] as IAutoExposure).AutoExposureTime;
            if (autoExposureTime < minExposureTime) AutoExposureTime = minExposureTime; else if (autoExposureTime > maxExposureTime) AutoExposureTime = maxExposureTime; else AutoExposureTime = autoExposureTime;
            maxSensorGain = 0;
            // The starting value of 100 is lowered to the smallest gain among devices that report
            // a nonzero MaxSensorGain. If none do, it stays at 100.
            sensorGain = 100;
            for (int i = 0; i < numspm; i++) if (spms[i].MaxSensorGain > maxSensorGain) maxSensorGain = spms[i].MaxSensorGain;
            for (int i = 0; i < numspm; i++) if (spms[i].MaxSensorGain>0) if (spms[i].SensorGain < sensorGain) sensorGain = spms[i].SensorGain;
            this.SensorGain = sensorGain;
        }

        /// <summary>
        /// Closes all spectrometers.
        /// </summary>
        public override void Close()
        {
            foreach (Spectrometer spm in spms) spm.Close();
        }

        public override bool IsOpen
        {
            // This returns true only when every spectrometer is open, and also when the array is
            // empty.
            get { foreach (Spectrometer spm in spms) if (!spm.IsOpen) return false; return true; }
        }


        public override int PixelCount
        {
            get { return pixelCount; }
        }

        public override float[] Wavelengths
        {
            get { return wavelengths; }
        }

        public override string Manufacturer
        {
            // Indexing spms[0] assumes at least one spectrometer.
            get { for (int i=1; i<numspm; i++) if (spms[i].Manufacturer != spms[0].Manufacturer) return "(various)"; return spms[0].Manufacturer; }
        }

        public override string DeviceName
        {
            get { return "Combined Spectrometer"; }
        }

        public override string SerialNumber
        {
            get { return ""; }
        }

        public override string DevicePath
        {
            get { return ""; }
        }

        public override float ActualTemperature
        {
            get
            {
                float temp = 0f;
                int count = 0;
                for (int i=0; i<numspm; i++)
                {
                    if (spms[i] != null)
                    {
                        // Readings at or below -274 are treated as invalid and skipped.
                        float newtemp = spms[i].ActualTemperature;
                        if (newtemp > -274.0f)
                        {
                            temp += newtemp;
                            count++;
                        }
                    }
                }
                if (count > 0)
                    return temp / (float)count;
                // The value -300 means no valid temperature, which matches the default of
                // SpectrumData.SensorTemperature.
                return -300f;
            }
        }

        protected bool autoExposure;

        public virtual bool AutoExposure
        {
            get { return autoExposure; }
            set { foreach (Spectrometer spm in spms) if (spm is IAutoExposure) (spm as IAutoExposure).AutoExposure = value; autoExposure = value; }
        }

        public override float ExposureTime
        {
            get
            {
                float closest = 0f;
                // This reports the longest exposure time among the devices, since each device may
                // round the value it was set to differently.
                foreach (Spectrometer spm in spms) if (spm.ExposureTime > closest) closest = spm.ExposureTime;
                return closest;
            }
            set { foreach (Spectrometer spm in spms) spm.ExposureTime = value; }
        }

        protected float minExposureTime;

        public override float MinExposureTime
        {
            get { return minExposureTime; }
        }

        protected float maxExposureTime;

        public override float MaxExposureTime
        {
            get { return maxExposureTime; }
        }

        public override int Averaging
        {
            get
            {
                int closest = 1;
                foreach (Spectrometer spm in spms) if (spm.Averaging > closest) closest = spm.Averaging;
                return closest;
            }
            set { foreach (Spectrometer spm in spms) spm.Averaging = value; }
        }

        protected int maxAveraging = 1;

        public override int MaxAveraging
        {
            get { return maxAveraging; }
        }

        protected float autoExposureTime = 0.2f;

        public virtual float AutoExposureTime
        {
            get { return autoExposureTime; }
            set { foreach (Spectrometer spm in spms) if (spm is IAutoExposure) (spm as IAutoExposure).AutoExposureTime = value; autoExposureTime = value; }
        }

        protected int sensorGain;
        protected int maxSensorGain;

        public override int SensorGain
        {
            get
            {
                return sensorGain;
            }
            set
            {
                // Devices whose maximum is below the value are set to their own maximum, while the
                // stored gain keeps the value that was requested.
                foreach (Spectrometer spm in spms) if (value<=spm.MaxSensorGain) spm.SensorGain = value; else spm.SensorGain = spm.MaxSensorGain;
                sensorGain = value;
            }
        }

        public override int MaxSensorGain
        {
            get
            {
                return maxSensorGain;
            }
        }

        /// <summary>
        /// Start to take a single spectrum.
        /// </summary>
        public override void StartExposure(int NumSpectra)
        {
            foreach (Spectrometer spm in spms) spm.StartExposure(NumSpectra);
        }

        protected bool subtractDark;

        /// <summary>
        /// Take and store a dark spectrum.
        /// </summary>
        public virtual void TakeDarkSpectrum() 
        {
            foreach (Spectrometer spm in spms) if (spm is ICalibrationSpectra) (spm as ICalibrationSpectra).TakeDarkSpectrum();
        }

        /// <summary>
        /// Take and store a reference spectrum.
        /// </summary>
        public virtual void TakeReferenceSpectrum() 
        {
            foreach (Spectrometer spm in spms) if (spm is ICalibrationSpectra) (spm as ICalibrationSpectra).TakeReferenceSpectrum();
        }

        /// <summary>
        /// Interrupt the spectrometer while it is taking a spectrum. This function is used to quit the DoSpectrumAcquisition loop when StartExposure and GetStatus are implemented.
        /// </summary>
        public override void CancelExposure() { foreach (Spectrometer spm in spms) spm.CancelExposure(); }

        /// <summary>
        /// Acquire the current spectral status of the spectrometer as well as the number of spectra waiting for download in the internal buffer.
        /// </summary>
        /// <param name="AvailableSpectra">Returns the number of available spectra stored within the spectrometer memory not yet loaded in host PC memory.</param>
        /// <returns>Current status (e.g. idle, taking spectrum)</returns>
        public override SpectrStatus GetStatus(out int AvailableSpectra)
        {
            // The reported count is the smallest across devices, because a merged spectrum needs
            // one spectrum from each of them.
            AvailableSpectra = int.MaxValue;
            SpectrStatus status = SpectrStatus.Idle;
            foreach (Spectrometer spm in spms) {
                int av;
                SpectrStatus st = spm.GetStatus(out av);
                if (av < AvailableSpectra) AvailableSpectra = av;
                // The combined device is busy if any device is not idle.
                if (st != SpectrStatus.Idle) status = SpectrStatus.TakingSpectrum;
            }
            return status;
        }

        /// <summary>
        /// Downloads an array of float containing the spectral intensities from the device.
        /// </summary>
        /// <returns>Spectral values.</returns>
        public override SpectrumData GetSpectrumData() {
            SpectrumData[] sds = new SpectrumData[numspm];
            // This needs each returned Values array to match the pixel layout read in Open,
            // because merging indexes it through spmwavelengths.
            for (int i = 0; i < numspm; i++) sds[i] = spms[i].GetSpectrumData();
            SpectrumData sd = new SpectrumData();
            sd.Values = new float[pixelCount];
            sd.ExposureTime = 0f; sd.Averaging = 0; sd.LoadLevel = 0f; sd.ExposureSettings = 0;
            sd.AppliedProcessing = SpectrumData.ProcessingValues.IntensityUnit_Counts;
            for (int i = 0; i < numspm; i++)
            {
                if (sds[i].ExposureTime > sd.ExposureTime) sd.ExposureTime = sds[i].ExposureTime;
                if (sds[i].Averaging > sd.Averaging) sd.Averaging = sds[i].Averaging;
                if (sds[i].LoadLevel > sd.LoadLevel) sd.LoadLevel = sds[i].LoadLevel;
                if (sds[i].ExposureSettings > sd.ExposureSettings) sd.ExposureSettings = sds[i].ExposureSettings;
                // The flags are combined by taking the numeric maximum, not a bitwise OR.
                if (sds[i].AppliedProcessing > sd.AppliedProcessing) sd.AppliedProcessing = sds[i].AppliedProcessing;
            }
            // The time stamp and unit come from the first spectrometer only.
            sd.TimeStamp = sds[0].TimeStamp;
            sd.IntensityUnit = sds[0].IntensityUnit;
            float averagetemp = 0f;
            int tempcount = 0;
            for (int j = 0; j < numspm; j++) if (sds[j].SensorTemperature > -274f) { averagetemp += sds[j].SensorTemperature; tempcount++; }
            if (tempcount > 0) sd.SensorTemperature = averagetemp / tempcount;
            for (int i=0; i<pixelCount; i++)
            {
                MergingPixel mp = allwaves[i];
                // Values only line up with Wavelengths if Open was called after the last change to
                // the devices.
                sd.Values[i] = mp.GetMergedPixel(sds, spmwavelengths);
            }
            return sd;
        }

        /// <summary>
        /// Downloads an array of float containing the spectral intensities from the device. The behavior of this function depends and the selected data intensity format and the availability of calibration data on the device.
        /// </summary>
        /// <returns>Spectral values.</returns>
        public override float[] GetSpectrum() { return GetSpectrumData().Values; }

        public virtual bool SubtractDark
        {
            get { return subtractDark; }
            set
            {
                foreach (Spectrometer spm in spms)
                    if (spm is ICalibrationSpectra)
                        (spm as ICalibrationSpectra).SubtractDark = value;
                subtractDark = value;
            }
        }

        protected SpectrIntensityUnits intensityUnit;

        public virtual SpectrIntensityUnits IntensityUnit
        {
            get { return intensityUnit; }
            set
            {
                foreach (Spectrometer spm in spms)
                    if (spm is ICalibrationSpectra)
                        (spm as ICalibrationSpectra).IntensityUnit = value;
                intensityUnit = value;
            }
        }
    }

    class MergingPixel
    {

        public float Wavelength;

        /// <summary>
        /// These four lists run in parallel: entry k in each one describes the same source
        /// contribution.
        /// </summary>
        public List<int> SpmIndex = new List<int>(4); // Spectrometer indices of source spectrum(s)
        public List<int> PixelIndex = new List<int>(4); // Pixel indices of source spectrum(s)
        public List<bool> Interpolate = new List<bool>(4); // Pixel is interpolated or matches exactly
        public List<float> RelativeWeight = new List<float>(4); // relative weights of individual spectrometers

        /// <summary>
        /// Merging pixel for wavelengths within single spectrum only.
        /// </summary>
        /// <param name="Wavelength"></param>
        /// <param name="SpectrometerIndex"></param>
        /// <param name="SpectrometerPixelIndex"></param>
        public MergingPixel(float Wavelength, int SpectrometerIndex, int SpectrometerPixelIndex)
        {
            this.Wavelength = Wavelength;
            this.SpmIndex.Add(SpectrometerIndex);
            this.PixelIndex.Add(SpectrometerPixelIndex);
            this.Interpolate.Add(false);
            this.RelativeWeight.Add(1f);
        }

        public MergingPixel (float Wavelength)
        {
            this.Wavelength = Wavelength;
        }

        /// <summary>
        /// Builds an overlap pixel. The primary source is always read exactly, while the secondary
        /// source may be interpolated, and the two weights add up to 1.
        /// </summary>
        public MergingPixel(float Wavelength, int PrimarySpectrIndex, int PrimarySpectrPixelIndex, float PrimarySpectrWeight, int SecondarySpectrIndex, int SecondarySpectrPixelIndex, bool SecondarySpectrInterpolate)
        {
            this.Wavelength = Wavelength;
            this.SpmIndex.Add(PrimarySpectrIndex);
            this.PixelIndex.Add(PrimarySpectrPixelIndex);
            this.Interpolate.Add(false);
            this.RelativeWeight.Add(PrimarySpectrWeight);
            this.SpmIndex.Add(SecondarySpectrIndex);
            this.PixelIndex.Add(SecondarySpectrPixelIndex);
            this.Interpolate.Add(SecondarySpectrInterpolate);
            this.RelativeWeight.Add(1f - PrimarySpectrWeight);
        }

        /// <summary>
        /// Returns the weighted sum of all contributions, each one linearly interpolated between
        /// neighbouring pixels where needed. For example, neighbours at 500 and 502 nm with values
        /// 10 and 14 give 11 at 500.5 nm.
        /// </summary>
        public float GetMergedPixel(SpectrumData[] spd, float[][] spmwavelengths)
        {
            float pixel = 0f;
            for (int i=0; i<SpmIndex.Count; i++)
            {
                float[] spds = spd[SpmIndex[i]].Values;
                float[] spmws = spmwavelengths[SpmIndex[i]];
                float px = spds[PixelIndex[i]];
                if (Interpolate[i])
                {
                    float lmin = spmws[PixelIndex[i]];
                    // This reads pixel index+1, so an interpolated contribution must never point
                    // at the last pixel.
                    float lmax = spmws[PixelIndex[i] + 1];
                    float delta = (spds[PixelIndex[i]+1]-px) / (lmax - lmin);
                    px = px + (Wavelength - lmin) * delta;
                }
                pixel = pixel + px * RelativeWeight[i];
            }
            return pixel;
        }
    }

    class SpectrumBoundary
    {
        public float Wavelength;
        public int SpmIndex;
        public bool IsStart = true;
        public SpectrumBoundary (float Wavelength, int SpmIndex, bool IsStart)
        {
            this.Wavelength = Wavelength;
            this.SpmIndex = SpmIndex;
            this.IsStart = IsStart;
        }
    }
}
