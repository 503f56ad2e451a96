/*
 * Commands that change one spectrum's values, unit or name, the wavelength axis of a whole set, or
 * the set's device, user and comment text, each one undoable. Each Execute saves the state it is
 * about to replace and then writes the new state, and UnExecute writes the saved state back, so
 * UnExecute only makes sense after Execute. Every Execute and UnExecute marks the set modified.
 * Commands that change values or the axis recompute the affected spectra with
 * CalculateSpectrumValues, because their cached statistics, peaks and selected-range values depend
 * on both. Spectra are addressed by index, so the same spectrum must sit at that index on undo as
 * on execute.
 */
using System;

using AuxClasses;

namespace SpectralData
{
    /// <summary>
    /// Gives the spectrum at index new values and, optionally, a new intensity unit.
    /// </summary>
    public class ChangeValuesSpectrumCmd : SpectrumCmd
    {
        /// <summary>
        /// Handed to the spectrum as is, not copied, so the caller must not reuse this array.
        /// </summary>
        private readonly double[] values;
        private readonly Unit intensityUnit;
        private readonly int index;
        private readonly SpectraSet set;
        /// <summary>
        /// Filled by Execute with the array and unit that were replaced; null until then.
        /// </summary>
        private double[] oldValues;
        private Unit oldIntensityUnit;

        public ChangeValuesSpectrumCmd(double[] values, int index, SpectraSet set)
            : this(values, null, index, set)
        {
        }

        /// <param name="intensityUnit">The new unit, null to keep the unit.</param>
        public ChangeValuesSpectrumCmd(double[] values, Unit intensityUnit, int index, SpectraSet set)
        {
            this.values = values;
            this.intensityUnit = intensityUnit;
            this.index = index;
            this.set = set;
        }

        public override void Execute()
        {
            Spectrum sp = set[index];
            // The old array itself is kept. Execute swaps in another array rather than writing
            // into this one, so it stays intact for undo.
            oldValues = sp.Values;
            oldIntensityUnit = sp.IntensityUnit;
            sp.Values = values;
            // With a null unit the spectrum keeps its unit, and UnExecute then writes back that
            // same instance.
            if (intensityUnit != null)
                sp.IntensityUnit = intensityUnit;
            // Values changed, so min, max, integral, peaks and the selected-range figures are
            // stale until this runs.
            sp.CalculateSpectrumValues();
            set.modified = true;
        }

        public override void UnExecute()
        {
            Spectrum sp = set[index];
            sp.Values = oldValues;
            sp.IntensityUnit = oldIntensityUnit;
            sp.CalculateSpectrumValues();
            set.modified = true;
        }

        public override string ToString()
        {
            return "Change values";
        }
    }


    /// <summary>
    /// Renames the spectrum at index.
    /// </summary>
    public class ChangeNameSpectrumCmd : SpectrumCmd
    {
        private readonly string name;
        private readonly int index;
        private readonly SpectraSet set;
        private string oldName;

        public ChangeNameSpectrumCmd(string name, int index, SpectraSet set)
        {
            this.name = name;
            this.index = index;
            this.set = set;
        }

        public override void Execute()
        {
            oldName = set[index].Name;
            set[index].Name = name;
            set.modified = true;
        }

        public override void UnExecute()
        {
            set[index].Name = oldName;
            set.modified = true;
        }

        public override string ToString()
        {
            return "Rename spectrum";
        }
    }


    /// <summary>
    /// Gives the set (and all its spectra) another wavelength axis. With interpolate, the values
    /// are resampled from the old axis onto the new one; otherwise they are kept as they are.
    /// </summary>
    public class ChangeWavelengthsCmd : SpectrumCmd
    {
        private readonly Wavelengths wavelengths;
        private readonly bool interpolate;
        private readonly SpectraSet set;
        private Wavelengths oldWavelengths;
        /// <summary>
        /// One array per spectrum, at the spectrum's index in the set. It stays null when Execute
        /// did not resample, so UnExecute only restores values that were actually changed.
        /// </summary>
        private double[][] oldValues;

        public ChangeWavelengthsCmd(Wavelengths wavelengths, bool interpolate, SpectraSet set)
        {
            this.wavelengths = wavelengths;
            this.interpolate = interpolate;
            this.set = set;
        }

        public override void Execute()
        {
            oldWavelengths = set.Wavelengths;
            oldValues = null;
            // Resampling needs an old axis and only helps when the new axis is a different
            // instance. Without interpolate, the values keep their pixel positions on the new
            // axis.
            if (interpolate && oldWavelengths != null && oldWavelengths != wavelengths)
            {
                // Built once from both axes and then applied to every spectrum.
                Interpolation ip = new Interpolation(oldWavelengths.Lambdas, wavelengths.Lambdas);
                oldValues = new double[set.Count][];
                for (int i = 0; i < set.Count; i++)
                {
                    oldValues[i] = set[i].Values;
                    set[i].Values = ip.Interpolate(set[i].Values);
                }
            }
            // Runs before the axis is assigned and the spectra are recalculated. A null axis is
            // allowed; the spectra then have no axis, and their integrals become NaN.
            wavelengths?.CalculateWavelengthValues();
            set.Wavelengths = wavelengths;
            Recalculate();
        }

        public override void UnExecute()
        {
            // The old axis is restored before the recalculation, so the statistics use it again.
            set.Wavelengths = oldWavelengths;
            if (oldValues != null)
                for (int i = 0; i < oldValues.Length; i++)
                    set[i].Values = oldValues[i];
            Recalculate();
        }

        private void Recalculate()
        {
            // Every spectrum is recomputed even without resampling, because the integrals and the
            // selected range depend on the axis.
            foreach (Spectrum sp in set.items)
                sp.CalculateSpectrumValues();
            set.modified = true;
        }

        public override string ToString()
        {
            return "Change wavelengths";
        }
    }


    /// <summary>
    /// Sets the device name, manufacturer, serial number and user name of the set.
    /// </summary>
    public class ChangeMetaDataCmd : SpectrumCmd
    {
        private readonly string[] metaData;
        private readonly SpectraSet set;
        private string[] oldMetaData;

        public ChangeMetaDataCmd(string deviceName, string deviceManufacturer, string deviceSerialNo, string userName, SpectraSet set)
        {
            // Device name, manufacturer, serial number, user name: Set reads these positions, and
            // the snapshot in Execute uses the same order.
            metaData = new string[] { deviceName, deviceManufacturer, deviceSerialNo, userName };
            this.set = set;
        }

        public override void Execute()
        {
            // Taken on each Execute, so running the command again after an undo saves fresh
            // values.
            oldMetaData = new string[] { set.DeviceName, set.DeviceManufacturer, set.DeviceSerialNo, set.UserName };
            Set(metaData);
        }

        public override void UnExecute()
        {
            Set(oldMetaData);
        }

        private void Set(string[] data)
        {
            set.DeviceName = data[0];
            set.DeviceManufacturer = data[1];
            set.DeviceSerialNo = data[2];
            set.UserName = data[3];
            set.modified = true;
        }

        public override string ToString()
        {
            return "Change device and user data";
        }
    }


    /// <summary>
    /// Sets the comments of the set.
    /// </summary>
    public class ChangeCommentsCmd : SpectrumCmd
    {
        private readonly string comments;
        private readonly SpectraSet set;
        private string oldComments;

        public ChangeCommentsCmd(string comments, SpectraSet set)
        {
            this.comments = comments;
            this.set = set;
        }

        public override void Execute()
        {
            // Saved at Execute time, not at construction, for the same reason as the other
            // commands here.
            oldComments = set.Comments;
            set.Comments = comments;
            set.modified = true;
        }

        public override void UnExecute()
        {
            set.Comments = oldComments;
            set.modified = true;
        }

        public override string ToString()
        {
            return "Change comments";
        }
    }
}
