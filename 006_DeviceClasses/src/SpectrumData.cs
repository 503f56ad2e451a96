/*
 * Holds one acquired spectrum: its intensity values plus acquisition metadata such as exposure,
 * averaging, temperature and the processing applied. Clone gives a copy whose Values array is
 * separate from the original's.
 */
using System;

namespace DeviceClasses
{
    public class SpectrumData: ICloneable
    {

        public float[] Values;
        public int Averaging = 1;
        public DateTime TimeStamp = DateTime.Now;
        /// <summary>
        /// Stays -300 until set, which combining code treats as invalid, since it skips readings at
        /// or below -274.
        /// </summary>
        public float SensorTemperature = -300f;
        public float ExposureTime;
        public float LoadLevel;
        public int ExposureSettings;
        public string Name = "";
        public string IntensityUnit = "";
        public string Sample = "";

        /// <summary>
        /// The low four bits hold the intensity unit and the next four the dark handling, so read
        /// each part with its mask. For example, 0x13 masks to Reflectance and Subtracted.
        /// </summary>
        [Flags]
        public enum ProcessingValues : int
        {
            IntensityUnit_Counts                  = 0x00000000,
            IntensityUnit_CountsPerMs             = 0x00000001,
            IntensityUnit_Transmittance           = 0x00000002,
            IntensityUnit_Reflectance             = 0x00000003,
            IntensityUnit_Absorbance              = 0x00000004,
            IntensityUnit_Calibrated              = 0x00000005,
            IntensityUnit_Evaluated               = 0x00000006,
            IntensityUnit_SensitivityCalibration  = 0x0000000F,
            DarkSpectrum_None                     = 0x00000000,
            DarkSpectrum_Subtracted               = 0x00000010,
            DarkSpectrum_SubtractedTempComp       = 0x00000030,
            IntensityUnit_Mask                    = 0x0000000F,
            DarkSpectrum_Mask                     = 0x000000F0,
        }
        public ProcessingValues AppliedProcessing; // such as subtracting dark spectrum

        public float DarkAvg;
        public float ReadoutNoise;
        public SpectrumData() { }

        public int PixelCount { get { return Values.Length; } }

        public object Clone()
        {
            SpectrumData sd = (SpectrumData)this.MemberwiseClone();
            // Copying the array means edits to the clone's values leave the original unchanged.
            sd.Values = (float[])this.Values.Clone();
            return sd;
        }
    }
}
