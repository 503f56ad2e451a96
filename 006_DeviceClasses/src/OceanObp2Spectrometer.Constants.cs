/*
 * Holds the device's lookup tables: the product ids that select a model, the models themselves,
 * and the numeric command codes sent in each protocol message header.
 */
namespace DeviceClasses
{
    public partial class OceanObp2Spectrometer
    {
        /// <summary>
        /// Product ids matched against the port's PID; the index of a match is cast to DeviceType,
        /// so the order here must follow the enum values, e.g. 0x1005 at index 2 gives OceanSR6.
        /// </summary>
        private static int[] devPID = new int[] { 0x1001, 0x1002, 0x1005, 0x1003, 0x1004, 0x1000 };

        /// <summary>
        /// Unknown is -1 because Array.IndexOf returns -1 when no id matches.
        /// </summary>
        private enum DeviceType
        {
            Unknown = -1,
            OceanSR2 = 0,
            OceanSR4 = 1,
            OceanSR6 = 2,
            OceanHR2 = 3,
            OceanHR4 = 4,
            OceanST = 5
        }

        private enum MessageTypes
        {
            GetMainSerialNumber = 0x100,
            GetOpticalDarkPixelRanges = 0xE00,
            GetSpectrum = 0x1C00,
            GetIntegrationTime = 0xC00,
            SetIntegrationTime = 0xC01,
            GetTriggerMode = 0xD00,
            SetTriggerMode = 0xD01,
            GetWavelengthCoeff = 0x1100,
            GetNonlinearityCoeff = 0x1200,
            GetAutonullMaximumAdcCount = 0x1D00,
        }
    }
}
