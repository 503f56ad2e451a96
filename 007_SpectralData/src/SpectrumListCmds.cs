using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;

namespace SpectralData
{
    /// <summary>
    /// Appends a spectrum to the set. The spectrum is expected to use the set's wavelengths.
    /// </summary>
    public class AddSpectrumCmd : SpectrumCmd
    {
        private readonly Spectrum spectrum;
        private readonly SpectraSet set;
        private int index;

        public AddSpectrumCmd(Spectrum spectrum, SpectraSet set)
        {
            this.spectrum = spectrum;
            this.set = set;
        }

        public override void Execute()
        {
            // spectra built by callers have not had their statistics calculated
            spectrum.CalculateSpectrumValues();
            index = set.items.Count;
            set.items.Add(spectrum);
            set.modified = true;
        }

        public override void UnExecute()
        {
            set.items.RemoveAt(index);
            set.modified = true;
        }

        public override string ToString()
        {
            return "Add spectrum";
        }
    }


    /// <summary>
    /// Appends several spectra to the set. With newColors, each one gets a color that differs
    /// from those already in the set.
    /// </summary>
    public class AddMultipleSpectraCmd : SpectrumCmd
    {
        private readonly Spectrum[] spectra;
        private readonly bool newColors;
        private readonly SpectraSet set;
        private int index;
        private Color[] oldColors;

        public AddMultipleSpectraCmd(Spectrum[] spectra, bool newColors, SpectraSet set)
        {
            this.spectra = spectra;
            this.newColors = newColors;
            this.set = set;
        }

        public override void Execute()
        {
            index = set.items.Count;
            oldColors = new Color[spectra.Length];
            for (int i = 0; i < spectra.Length; i++)
            {
                oldColors[i] = spectra[i].Color;
                if (newColors)
                    spectra[i].Color = set.GetNewColor();
                spectra[i].CalculateSpectrumValues();
                set.items.Add(spectra[i]);
            }
            set.modified = true;
        }

        public override void UnExecute()
        {
            set.items.RemoveRange(index, spectra.Length);
            for (int i = 0; i < spectra.Length; i++)
                spectra[i].Color = oldColors[i];
            set.modified = true;
        }

        public override string ToString()
        {
            return spectra.Length == 1 ? "Add spectrum" : "Add " + spectra.Length + " spectra";
        }
    }


    /// <summary>
    /// Removes the spectra at the given indices; undo puts them back at their places.
    /// </summary>
    public class DeleteSpectrumCmd : SpectrumCmd
    {
        private readonly int[] indices;
        private readonly SpectraSet set;
        private Spectrum[] removed;

        public DeleteSpectrumCmd(int[] indices, SpectraSet set)
        {
            this.indices = indices.Distinct().OrderBy(i => i).ToArray();
            this.set = set;
        }

        public override void Execute()
        {
            removed = new Spectrum[indices.Length];
            for (int i = indices.Length - 1; i >= 0; i--)
            {
                removed[i] = set[indices[i]];
                set.items.RemoveAt(indices[i]);
            }
            set.modified = true;
        }

        public override void UnExecute()
        {
            for (int i = 0; i < indices.Length; i++)
                set.items.Insert(indices[i], removed[i]);
            set.modified = true;
        }

        public override string ToString()
        {
            return indices.Length == 1 ? "Delete spectrum" : "Delete " + indices.Length + " spectra";
        }
    }


    /// <summary>
    /// Removes all spectra and clears the user name, comments and device data. Undo restores
    /// all of it with the wavelengths and the modified flag, which lets Load use it to roll back.
    /// </summary>
    public class DeleteAllSpectraCmd : SpectrumCmd
    {
        private readonly SpectraSet set;
        private Spectrum[] oldItems;
        private Wavelengths oldWavelengths;
        private string[] oldMetaData;
        private bool oldModified;

        public DeleteAllSpectraCmd(SpectraSet set)
        {
            this.set = set;
        }

        public override void Execute()
        {
            oldItems = set.items.ToArray();
            oldWavelengths = set.Wavelengths;
            oldMetaData = new string[] { set.UserName, set.Comments, set.DeviceName, set.DeviceManufacturer, set.DeviceSerialNo };
            oldModified = set.modified;
            set.items.Clear();
            set.UserName = set.Comments = set.DeviceName = set.DeviceManufacturer = set.DeviceSerialNo = "";
            set.modified = true;
        }

        public override void UnExecute()
        {
            set.items.Clear();
            set.items.AddRange(oldItems);
            set.Wavelengths = oldWavelengths;
            set.UserName = oldMetaData[0];
            set.Comments = oldMetaData[1];
            set.DeviceName = oldMetaData[2];
            set.DeviceManufacturer = oldMetaData[3];
            set.DeviceSerialNo = oldMetaData[4];
            set.modified = oldModified;
        }

        public override string ToString()
        {
            return "Delete all spectra";
        }
    }


    /// <summary>
    /// Puts a spectrum in place of the one at index, which keeps its selection state.
    /// </summary>
    public class ReplaceSpectrumCmd : SpectrumCmd
    {
        private readonly Spectrum spectrum;
        private readonly int index;
        private readonly SpectraSet set;
        private readonly string description;
        private Spectrum oldSpectrum;

        public ReplaceSpectrumCmd(Spectrum spectrum, int index, SpectraSet set, string description)
        {
            this.spectrum = spectrum;
            this.index = index;
            this.set = set;
            this.description = description;
        }

        public override void Execute()
        {
            oldSpectrum = set[index];
            spectrum.Selected = oldSpectrum.Selected;
            spectrum.CalculateSpectrumValues();
            set[index] = spectrum;
        }

        public override void UnExecute()
        {
            set[index] = oldSpectrum;
        }

        public override string ToString()
        {
            return description;
        }
    }


    /// <summary>
    /// Keeps the current spectrum: it is renamed "spectrum N" and no longer replaced by the next
    /// acquisition. Does nothing if the last spectrum is not the current one when it runs.
    /// </summary>
    public class KeepCurrentSpectrumCmd : SpectrumCmd
    {
        private readonly SpectraSet set;
        private bool kept;

        public KeepCurrentSpectrumCmd(SpectraSet set)
        {
            this.set = set;
        }

        public override void Execute()
        {
            kept = set.LastSpectrumIsCurrent;
            if (kept)
            {
                set.LastSpectrumIsCurrent = false;
                set.modified = true;
            }
        }

        public override void UnExecute()
        {
            if (kept)
                set.LastSpectrumIsCurrent = true;
        }

        public override string ToString()
        {
            return "Keep current spectrum";
        }
    }


    /// <summary>
    /// Sorts the spectra by name, time stamp or the number a name starts with. The current
    /// spectrum stays last.
    /// </summary>
    public class SortSpectraCmd : SpectrumCmd
    {
        public enum SortBy
        {
            Name,
            Date,
            ValueFromName,
        }

        private readonly SortBy sortBy;
        private readonly bool ascending;
        private readonly SpectraSet set;
        private Spectrum[] oldOrder;

        public SortSpectraCmd(SortBy sortBy, bool ascending, SpectraSet set)
        {
            this.sortBy = sortBy;
            this.ascending = ascending;
            this.set = set;
        }

        public override void Execute()
        {
            oldOrder = set.items.ToArray();
            int n = set.LastSpectrumIsCurrent ? set.Count - 1 : set.Count;
            IEnumerable<Spectrum> toSort = set.items.GetRange(0, n);
            IEnumerable<Spectrum> sorted;
            switch (sortBy)
            {
                case SortBy.Date:
                    sorted = ascending ? toSort.OrderBy(sp => sp.TimeStamp) : toSort.OrderByDescending(sp => sp.TimeStamp);
                    break;
                case SortBy.ValueFromName:
                    sorted = ascending ? toSort.OrderBy(ValueFromName) : toSort.OrderByDescending(ValueFromName);
                    break;
                default:
                    sorted = ascending ? toSort.OrderBy(sp => sp.Name, StringComparer.CurrentCulture) : toSort.OrderByDescending(sp => sp.Name, StringComparer.CurrentCulture);
                    break;
            }
            List<Spectrum> result = sorted.ToList();
            set.items.RemoveRange(0, n);
            set.items.InsertRange(0, result);
            set.modified = true;
        }

        /// <summary>
        /// The number in front of the name, as "Add selection average to name" writes it; names
        /// without one sort after all numbers.
        /// </summary>
        private static double ValueFromName(Spectrum sp)
        {
            string first = sp.Name.Trim().Split(' ')[0];
            if (double.TryParse(first, NumberStyles.Float, CultureInfo.InvariantCulture, out double value) && !double.IsNaN(value))
                return value;
            return double.PositiveInfinity;
        }

        public override void UnExecute()
        {
            set.items.Clear();
            set.items.AddRange(oldOrder);
            set.modified = true;
        }

        public override string ToString()
        {
            return sortBy == SortBy.Date ? "Sort spectra by date" : sortBy == SortBy.ValueFromName ? "Sort spectra by value in name" : "Sort spectra by name";
        }
    }


    /// <summary>
    /// Gives the spectra the colors of the default palette again, in their order.
    /// </summary>
    public class ResetColorsSpectrumCmd : SpectrumCmd
    {
        private readonly SpectraSet set;
        private Color[] oldColors;

        public ResetColorsSpectrumCmd(SpectraSet set)
        {
            this.set = set;
        }

        public override void Execute()
        {
            oldColors = set.items.Select(sp => sp.Color).ToArray();
            foreach (Spectrum sp in set.items)
                sp.Color = Color.Empty;
            foreach (Spectrum sp in set.items)
                sp.Color = set.GetNewColor();
            set.modified = true;
        }

        public override void UnExecute()
        {
            for (int i = 0; i < oldColors.Length; i++)
                set.items[i].Color = oldColors[i];
            set.modified = true;
        }

        public override string ToString()
        {
            return "Reset colors";
        }
    }


    /// <summary>
    /// Runs several commands as one step: in order on Execute, in reverse order on UnExecute. If
    /// one of them throws, those already run are undone.
    /// </summary>
    public class CombinedCmd : SpectrumCmd
    {
        private readonly List<SpectrumCmd> commands;
        private readonly string description;

        /// <param name="commands">May be null, which gives a command that changes nothing.</param>
        public CombinedCmd(List<SpectrumCmd> commands, string description, SpectraSet set)
        {
            this.commands = commands ?? new List<SpectrumCmd>();
            this.description = description;
        }

        public override void Execute()
        {
            int i = 0;
            try
            {
                for (; i < commands.Count; i++)
                    commands[i].Execute();
            }
            catch
            {
                for (i--; i >= 0; i--)
                    commands[i].UnExecute();
                throw;
            }
        }

        public override void UnExecute()
        {
            for (int i = commands.Count - 1; i >= 0; i--)
                commands[i].UnExecute();
        }

        public override string ToString()
        {
            return description;
        }
    }
}
