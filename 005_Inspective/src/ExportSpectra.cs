/*
 * Writes a spectra set to one Excel worksheet through SwiftExcel's ExcelWriter, whose Write takes
 * the column before the row. Column 1 holds labels and wavelengths, and spectrum i fills column
 * i+2. Rows 1–8 hold set-wide properties with values in column 2, and rows 11–21 hold per-spectrum
 * metadata. Row 24 holds headers, and each wavelength pixel gets its own row from 25 on. Numeric
 * cells are built as invariant-culture strings tagged DataType.Number, so the decimal separator is
 * always a dot.
 */
using SwiftExcel;
using System;
using System.Collections.Generic;
using System.Drawing;

namespace Inspective {
    internal static class ExportSpectra {

        public static void ExportToExcel(SpectralData.SpectraSet spset, string Filename) {

            // The label column is 19 wide and each spectrum column is 12, so three spectra give
            // {19, 12, 12, 12}.
            var columnsLength = new List<double> { 19 };
            for (int i = 0; i < spset.Count; i++)
                columnsLength.Add(12);
            var sheet = new Sheet { Name = "Spectrum Data", ColumnsWidth = columnsLength };
            // The using block disposes the writer only after every cell below has been written.
            using (var excelWriter = new ExcelWriter(Filename, sheet)) {

                //General properties
                excelWriter.Write("Spectrum count", 1, 1);
                excelWriter.Write(spset.Count.ToString(), 2, 1, DataType.Number);

                excelWriter.Write("Pixel count", 1, 2);
                // This length also sets how many data rows the loop at the end writes.
                excelWriter.Write(spset.Wavelengths.Length.ToString(), 2, 2, DataType.Number);

                excelWriter.Write("Wavelength unit", 1, 3);
                excelWriter.Write(spset.Wavelengths.Unit.ToAsciiString(), 2, 3);

                excelWriter.Write("User name", 1, 4);
                excelWriter.Write(spset.UserName, 2, 4);

                excelWriter.Write("Comments", 1, 5);
                excelWriter.Write(spset.Comments, 2, 5);

                excelWriter.Write("Device name", 1, 6);
                excelWriter.Write(spset.DeviceName, 2, 6);

                excelWriter.Write("Device manufacturer", 1, 7);
                excelWriter.Write(spset.DeviceManufacturer, 2, 7);

                excelWriter.Write("Device serial number", 1, 8);
                excelWriter.Write(spset.DeviceSerialNo, 2, 8);

                //Labels on properties of individual spectra
                excelWriter.Write("Spectrum name", 1, 11);
                for (int i = 0; i < spset.Count; i++) {
                    // The spectrum named CurrentSpectrumName is labelled "last spectrum" instead
                    // of by its stored name.
                    if (spset[i].Name == SpectralData.SpectraSet.CurrentSpectrumName) {
                        excelWriter.Write("last spectrum", i + 2, 11);
                    }
                    else {
                        excelWriter.Write(spset[i].Name, i + 2, 11);
                    }
                }
                excelWriter.Write("Date and time", 1, 12);
                for (int i = 0; i < spset.Count; i++) {
                    // A timestamp equal to DateTime.MinValue is treated as unset and its cell
                    // stays empty; other timestamps are written as round-trip "o" text, not as
                    // numbers.
                    if (spset[i].TimeStamp > DateTime.MinValue)
                        excelWriter.Write(spset[i].TimeStamp.ToString("o"), i + 2, 12);
                }
                excelWriter.Write("Exposure time [ms]", 1, 13);
                for (int i = 0; i < spset.Count; i++)
                    excelWriter.Write((spset[i].ExposureTime * 1000).ToString(System.Globalization.CultureInfo.InvariantCulture), i + 2, 13, DataType.Number);
                excelWriter.Write("Averaging", 1, 14);
                for (int i = 0; i < spset.Count; i++)
                    excelWriter.Write(spset[i].Averaging.ToString(), i + 2, 14, DataType.Number);
                excelWriter.Write("Intensity unit", 1, 15);
                for (int i = 0; i < spset.Count; i++)
                    excelWriter.Write(spset[i].IntensityUnit.ToAsciiString(), i + 2, 15);
                excelWriter.Write("Load level [%]", 1, 16);
                for (int i = 0; i < spset.Count; i++)
                    excelWriter.Write((spset[i].LoadLevel * 100).ToString(System.Globalization.CultureInfo.InvariantCulture), i + 2, 16, DataType.Number);
                excelWriter.Write("Sensor temperature [°C]", 1, 17);
                for (int i = 0; i < spset.Count; i++)
                    excelWriter.Write(spset[i].SensorTemperature.ToString(System.Globalization.CultureInfo.InvariantCulture), i + 2, 17, DataType.Number);
                excelWriter.Write("Diagram color", 1, 18);
                for (int i = 0; i < spset.Count; i++)
                    excelWriter.Write(ColorTranslator.ToWin32(spset[i].Color).ToString(), i + 2, 18, DataType.Number);
                excelWriter.Write("Exposure settings", 1, 19);
                for (int i = 0; i < spset.Count; i++)
                    excelWriter.Write(spset[i].ExposureSettings.ToString(), i + 2, 19, DataType.Number);
                excelWriter.Write("Applied processing", 1, 20);
                for (int i = 0; i < spset.Count; i++)
                    excelWriter.Write(spset[i].AppliedProcessing.ToString(), i + 2, 20, DataType.Number);
                excelWriter.Write("Sample name", 1, 21);
                for (int i = 0; i < spset.Count; i++)
                    excelWriter.Write(spset[i].Sample, i + 2, 21);

                //Labels of the diagram data
                excelWriter.Write("Wavelength [nm]", 1, 24);
                for (int i = 0; i < spset.Count; i++)
                    excelWriter.Write("Spectrum " + (i + 1), i + 2, 24);

                //Diagram data
                for (int x = 0; x < spset.Wavelengths.Length; x++) {
                    // Row x+25 holds pixel x. Both the wavelength and the values are cast to float
                    // before formatting, which trims the text to float precision. Each spectrum's
                    // Values needs at least Wavelengths.Length entries.
                    excelWriter.Write(((float)spset.Wavelengths.Lambdas[x]).ToString(System.Globalization.CultureInfo.InvariantCulture), 1, x + 25, DataType.Number);
                    for (int y = 0; y < spset.Count; y++)
                        excelWriter.Write(((float)spset[y].Values[x]).ToString(System.Globalization.CultureInfo.InvariantCulture), y + 2, x + 25, DataType.Number);
                }
            }
        }
    }
}
