/*
 * Checks the acquisition helpers, the conversion of spectra to and from the device format, the
 * diagram control before it has data, and Excel export. It works against the simulated
 * spectrometer and sets built by the shared test helpers, so no serial device is needed.
 */
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using ClosedXML.Excel;
using DeviceClasses;
using SpectralAcquisition;
using SpectralData;
using Xunit;
using static Inspective.Tests.TestHelpers;

namespace Inspective.Tests
{
    public class InspectiveTests
    {
        [Fact]
        public void AcquiredSpectraJoinTheSetWithTheDeviceScaleAndMetadata()
        {
            // The simulated device needs Open before its settings and spectra can be used.
            var spectr = new SimulatedSpectrometer();
            spectr.Open();
            spectr.ExposureTime = 0.01f;
            try
            {
                var set = new SpectraSet();
                // The user name becomes part of the set's metadata.
                AcquisitionTools.UserName = "tester";
                Wavelengths wavelengths = AcquisitionTools.GetWavelengthsFromDevice(spectr);
                Spectrum[] spectra = { AcquisitionTools.TakeSpectrum(spectr, "first", wavelengths), AcquisitionTools.TakeSpectrum(spectr, "second", wavelengths) };
                // The merge returns commands that set the wavelengths and metadata. The add
                // command is appended, and all of them run as one combined command.
                List<SpectrumCmd> cmds = AcquisitionTools.MergeWavelengthsAddMetadata(spectr, set, spectra);
                cmds.Add(new AddMultipleSpectraCmd(spectra, true, set));
                set.Do(new CombinedCmd(cmds, "Add", set));

                Assert.Equal(2, set.Count);
                // Checks the last of the 2048 wavelengths taken from the device.
                Assert.Equal(759.4, set.Wavelengths.Lambdas[2047], 3);
                // At 0.01 s the peak is 300000 × 0.01 = 3000, inside 2500 to 3500.
                Assert.InRange(set[1].Values[910], 2500, 3500);  // the simulated peak: 300000 * exposure time
                Assert.Equal(new[] { "Simulated Spectrometer", "Belderio Photonics", "000001", "tester" },
                    new[] { set.DeviceName, set.DeviceManufacturer, set.DeviceSerialNo, set.UserName });
                // the same device and user need no new metadata
                cmds = AcquisitionTools.MergeWavelengthsAddMetadata(spectr, set, new[] { AcquisitionTools.TakeSpectrum(spectr, "third", set.Wavelengths) });
                Assert.DoesNotContain(cmds, c => c is ChangeMetaDataCmd);
            }
            finally { spectr.Close(); }
        }

        [Fact]
        public void ASpectrumConvertsToTheDeviceAndBack()
        {
            var data = new SpectrumData
            {
                Values = new float[] { 1, 2.5f, 4, 5.5f }, Name = "SensCal", IntensityUnit = "counts", Averaging = 3, ExposureTime = 0.5f,
                AppliedProcessing = SpectrumData.ProcessingValues.DarkSpectrum_Subtracted | SpectrumData.ProcessingValues.IntensityUnit_CountsPerMs,
                DarkAvg = 12, ReadoutNoise = 3, SensorTemperature = 25, Sample = "lamp"
            };
            Spectrum spectrum = AcquisitionTools.ConvertSpectrumFromDevice(data, "read", Color.Red, MakeSet().Wavelengths);
            Assert.Equal(new double[] { 1, 2.5, 4, 5.5 }, spectrum.Values);
            Assert.True(spectrum.IntensityUnit == new Unit("counts"));
            // The two processing flags convert to this bit value.
            Assert.Equal(0x11, spectrum.AppliedProcessing);

            SpectrumData back = AcquisitionTools.ConvertSpectrumToDevice(spectrum);
            Assert.Equal(data.Values, back.Values);
            // The name comes back as the one given in the conversion, and every other field
            // round-trips unchanged.
            Assert.Equal(new object[] { "read", "counts", 3, 0.5f, data.AppliedProcessing, 12f, 3f, 25f, "lamp" },
                new object[] { back.Name, back.IntensityUnit, back.Averaging, back.ExposureTime, back.AppliedProcessing, back.DarkAvg, back.ReadoutNoise, back.SensorTemperature, back.Sample });
        }

        [Fact]
        public void TheDiagramTakesMouseMovesAndTheWheelBeforeItHasASet()
        {
            var diagram = new SpectrumDiagram();
            var plot = Field<AuxControls.Diagram>(diagram, "diagram1");
            int x = plot.Width / 2, y = plot.Height / 2;
            // Passing means neither handler throws while the diagram has no set; the wheel step is
            // 120 at the plot's centre.
            Call(diagram, "diagram1_MouseMove", plot, new MouseEventArgs(MouseButtons.None, 0, x, y, 0));
            Call(diagram, "Diagram1_MouseWheel", plot, new MouseEventArgs(MouseButtons.None, 0, x, y, 120));
        }

        [Fact]
        public void ExportToExcelWritesPropertiesAndValues()
        {
            SpectraSet set = MakeSet("a", "b");
            set[0].ExposureTime = 0.1f;
            string file = Path.Combine(Path.GetTempPath(), "InspectiveTests.xlsx");
            ExportSpectra.ExportToExcel(set, file);
            using (var workbook = new XLWorkbook(file))
            {
                IXLWorksheet sheet = workbook.Worksheet("Spectrum Data");
                Assert.Equal(2, sheet.Cell(1, 2).GetDouble());
                Assert.Equal("b", sheet.Cell(11, 3).GetString());
                Assert.Equal("Exposure time [ms]", sheet.Cell(13, 1).GetString());
                // The 0.1 s exposure is exported in milliseconds as 100.
                Assert.Equal(100, sheet.Cell(13, 2).GetDouble());
                Assert.Equal(520, sheet.Cell(27, 1).GetDouble());
                Assert.Equal(2, sheet.Cell(27, 3).GetDouble());
            }
            // Removes the temporary workbook this test wrote.
            File.Delete(file);
        }
    }
}
