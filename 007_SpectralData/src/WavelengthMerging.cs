using System;

namespace SpectralData
{
    /// <summary>
    /// How the wavelengths of new spectra and of a set are merged, see
    /// SpectraSet.CheckWavelengthsBeforeAddingSpectrum. Several options can be offered at once.
    /// </summary>
    [Flags]
    public enum WavelengthMerging
    {
        UseOldWavelengthsForBoth = 1,
        UseNewWavelengthsForBoth = 2,
        UseOldWavelengthsInterpolateNew = 4,
        UseNewWavelengthsInterpolateOld = 8,
        NeedToMatchUnits = 16,
    }
}
