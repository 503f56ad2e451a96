/*
 * Checks the spectra data layer: saving and loading, importing a foreign semicolon table, undo and
 * redo of a combined command, wavelength-unit conversion, rejection of files that hold no spectra,
 * and detection of wavelengths that do not match. Sets come from TestHelpers.MakeSet, whose
 * spectrum k holds k + 0.5 i on 500, 510, 520 and 530 nm. Describe turns a set into one string, so
 * a whole set is compared with a single Assert.Equal. TempFile writes the text that a test then
 * loads.
 */
using System.Drawing;
using System.Globalization;
using SpectralAcquisition;
using SpectralData;
using Xunit;
using static Inspective.Tests.TestHelpers;

namespace Inspective.Tests
{
    public class SpectralDataTests
    {
        /// <summary>
        /// Joins the wavelengths, wavelength unit, comments and device name, then for each spectrum
        /// its name, ARGB color, intensity unit and values. Time stamps, exposure and other
        /// metadata are left out and asserted one by one.
        /// </summary>
        private static string Describe(SpectraSet set)
        {
            var text = string.Join(" ", set.Wavelengths.Lambdas) + " " + set.Wavelengths.Unit.ToAsciiString() + "|" + set.Comments + "|" + set.DeviceName;
            for (int i = 0; i < set.Count; i++)
                text += "|" + set[i].Name + ":" + set[i].Color.ToArgb() + ":" + set[i].IntensityUnit.ToAsciiString() + ":" + string.Join(" ", set[i].Values);
            return text;
        }

        /// <summary>
        /// With null content the file stays empty, as GetTempFileName created it, ready for Save to
        /// write.
        /// </summary>
        private static string TempFile(string content = null)
        {
            string file = Path.GetTempFileName();
            if (content != null) File.WriteAllText(file, content);
            return file;
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void SaveThenLoadGivesTheSameSpectra(bool compressed)
        {
            // A quote in one name and a tab in the other check that the file format keeps
            // separators and quotes inside names.
            var set = MakeSet("first \"quoted\"", "tab\there");
            set.Do(new ChangeMetaDataCmd("Sim", "Maker", "42", "me", set));
            // A two-line comment checks that a line break inside the comments survives the round
            // trip.
            set.Do(new ChangeCommentsCmd("line 1" + Environment.NewLine + "line 2", set));
            set[0].TimeStamp = new DateTime(2024, 5, 6, 7, 8, 9, DateTimeKind.Utc);
            set[0].ExposureTime = 0.25f;
            set[0].Averaging = 3;
            set[0].IntensityUnit = new Unit("counts");
            set[1].AppliedProcessing = 0x13;
            set[1].Sample = "water";
            string file = TempFile();
            set.Save(file, compressed);

            var loaded = new SpectraSet();
            loaded.Load(file);
            Assert.Equal(Describe(set), Describe(loaded));
            Assert.Equal(new[] { "Sim", "Maker", "42", "me" }, new[] { loaded.DeviceName, loaded.DeviceManufacturer, loaded.DeviceSerialNo, loaded.UserName });
            Assert.Equal(set[0].TimeStamp, loaded[0].TimeStamp);
            Assert.Equal(0.25f, loaded[0].ExposureTime);
            Assert.Equal(3, loaded[0].Averaging);
            Assert.Equal(0x13, loaded[1].AppliedProcessing);
            Assert.Equal("water", loaded[1].Sample);
            // A freshly loaded set counts as unmodified and has its first spectrum selected.
            Assert.False(loaded.Modified);
            Assert.Equal(0, loaded.SelectedIndex);
        }

        [Fact]
        public void ImportsASemicolonTableWithDecimalCommasAndQuotedNames()
        {
            // The first line is a quoted caption, and the Date row supplies the time stamp. The
            // header row names the spectra, and "B; dark" keeps its semicolon because it is
            // quoted.
            string file = TempFile("\"Exported by another program\"\r\nDate;2024-01-02\r\nWavelength;\"Sample A\";\"B; dark\"\r\n"
                + "400,5;1,25;0,5\r\n401,0;1,5;0,25\r\n401,5;;0\r\n");
            var set = new SpectraSet();
            set.Load(file);
            Assert.Equal(new[] { "Sample A", "B; dark" }, set.ToArray().Select(sp => sp.Name));
            Assert.Equal(new[] { 400.5, 401.0, 401.5 }, set.Wavelengths.Lambdas);
            Assert.Equal(new[] { 0.5, 0.25, 0 }, set[1].Values);
            // The empty cell in the third row becomes NaN, not 0.
            Assert.True(double.IsNaN(set[0].Values[2]));
            Assert.Equal(new DateTime(2024, 1, 2), set[1].TimeStamp);
            // The file names no unit, so nm is assumed.
            Assert.Equal(Unit.nm, set.Wavelengths.Unit);
            // The maximum of 1.25, 1.5 and NaN is 1.5, so NaN is skipped.
            Assert.Equal(1.5, set[0].Maximum);
        }

        [Fact]
        public void UndoAndRedoOfACombinedCommandRestoreTheSet()
        {
            var set = MakeSet("b", "a");
            string before = Describe(set);
            var current = new Spectrum(SpectraSet.CurrentSpectrumName, set.Wavelengths, DateTime.Now);
            // Each step works on the result of the one before. b gets the values 9 in %, a is
            // renamed c, and the current spectrum is added and kept as "spectrum 3". Sorting by
            // name then gives b, c, spectrum 3, and deleting index 0 removes b.
            set.Do(new CombinedCmd(new List<SpectrumCmd>
            {
                new ChangeValuesSpectrumCmd(new double[] { 9, 9, 9, 9 }, new Unit("%"), 0, set),
                new ChangeNameSpectrumCmd("c", 1, set),
                new AddSpectrumCmd(current, set),
                new KeepCurrentSpectrumCmd(set),
                new SortSpectraCmd(SortSpectraCmd.SortBy.Name, true, set),
                new ResetColorsSpectrumCmd(set),
                new DeleteSpectrumCmd(new[] { 0 }, set),
            }, "Edit", set));
            string after = Describe(set);
            Assert.Equal(new[] { "c", "spectrum 3" }, set.ToArray().Select(sp => sp.Name));
            // The whole list is one undo step under the description "Edit".
            Assert.Equal("Edit", set.UndoDescription);

            set.Undo();
            Assert.Equal(before, Describe(set));
            // Undo renames the same Spectrum object that was kept back to the current-spectrum
            // name.
            Assert.Equal(SpectraSet.CurrentSpectrumName, current.Name);
            set.Redo();
            Assert.Equal(after, Describe(set));
            // A second undo after redo must reach the same starting state again.
            set.Undo();
            Assert.Equal(before, Describe(set));
        }

        [Fact]
        public void WavelengthUnitConversionRoundTrips()
        {
            // This static setting feeds the Raman-shift conversion and applies to every set, so
            // the value stays in place for later tests.
            Wavelengths.RamanLaserWavelength = 450;
            var nm = MakeSet("x").Wavelengths;
            nm.SelectedRangeStart = 505;
            nm.SelectedRangeEnd = 520;
            // The clone is converted while nm keeps its 500 nm, which the check on nm further down
            // confirms.
            var converted = (Wavelengths)nm.Clone();
            converted.ConvertTo(Unit.cm_1);
            // 1e7 / 500 nm = 20000 cm⁻¹. Wavenumbers fall as wavelengths rise, so the order turns
            // descending.
            Assert.Equal(20000, converted.Lambdas[0], 6);
            Assert.False(converted.IsAscending);
            foreach (var unit in new[] { Unit.RamanShift, Unit.eV, Unit.THz, Unit.um, Unit.nm })
                converted.ConvertTo(unit);
            // After the chain through Raman shift, eV, THz and µm back to nm, each point and the
            // selected range 505 ... 520 are restored within six decimals.
            for (int i = 0; i < nm.Length; i++) Assert.Equal(nm.Lambdas[i], converted.Lambdas[i], 6);
            Assert.Equal(505, converted.SelectedRangeStart, 6);
            Assert.Equal(520, converted.SelectedRangeEnd, 6);
            Assert.Equal(500, nm.Lambdas[0]);
            Assert.Equal("Wavelength [nm]", converted.GetLongUnitString());
            // Either the switch to pixels or the way back from it throws
            // InvalidOperationException.
            Assert.Throws<InvalidOperationException>(() => { converted.ConvertTo(Unit.Pixels); converted.ConvertTo(Unit.nm); });
        }

        [Fact]
        public void LoadRejectsFilesThatAreNoSpectraAndKeepsTheSet()
        {
            var set = MakeSet("kept");
            set.Do(new ChangeCommentsCmd("old", set));
            string before = Describe(set);
            // Each load fails with a plain Exception: text without numbers, wavelengths 1, 2, 1.5
            // that go backwards, and a SpectrumCount of 2 with one value column.
            Assert.Throws<Exception>(() => set.Load(TempFile("just some words\r\nand more words\r\n")));
            Assert.Contains("not monotonically increasing",
                Assert.Throws<Exception>(() => set.Load(TempFile("comments:\tnew\r\n1\t5\r\n2\t6\r\n1.5\t7\r\n"))).Message);
            Assert.Contains("SpectrumCount", Assert.Throws<Exception>(() => set.Load(TempFile("SpectrumCount:\t2\r\n1\t5\r\n2\t6\r\n"))).Message);
            // After the three failures the set is unchanged, including its comment "old".
            Assert.Equal(before, Describe(set));
        }

        [Fact]
        public void WavelengthsThatDoNotMatchAreDetected()
        {
            var set = MakeSet("a", "b");
            var other = new Wavelengths(3);
            // Three points against four leave both interpolation choices open.
            Assert.Equal(WavelengthMerging.UseOldWavelengthsInterpolateNew | WavelengthMerging.UseNewWavelengthsInterpolateOld,
                set.CheckWavelengthsBeforeAddingSpectrum(other));
            // Keeping the old wavelengths for both is refused for the three-point spectrum.
            Assert.Throws<Exception>(() => set.MergeWavelengths(WavelengthMerging.UseOldWavelengthsForBoth, new Spectrum("n", other, DateTime.MinValue)));
            other.Unit = new Unit("µm");
            // Once the units differ, matching the units is the only result, and no interpolation
            // choice is offered.
            Assert.Equal(WavelengthMerging.NeedToMatchUnits, set.CheckWavelengthsBeforeAddingSpectrum(other));
            // Spectra on another unit are refused before they are added.
            var e = Assert.ThrowsAny<Exception>(() => AcquisitionTools.MergeWavelengthsBeforeAdd(set, new[] { new Spectrum("n", other, DateTime.MinValue) }));
            Assert.Contains("different unit", e.Message);
        }
    }
}
