using System;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using DeviceClasses;
using SpectralAcquisition;
using SpectralData;
using Xunit;

namespace Inspective.Tests
{
    /// <summary>
    /// The spectrometer panel's acquisition jobs, driven through its buttons; the readout timer's
    /// tick is called as the timer would.
    /// </summary>
    public class AcquireTests : IClassFixture<GalsafenLinkDevicePair>
    {
        readonly GalsafenLinkDevicePair pair;

        public AcquireTests(GalsafenLinkDevicePair pair) { this.pair = pair; }

        static void Tick(SpectrometerPanel panel)
        {
            typeof(SpectrometerPanel).GetMethod("readoutTimer_Tick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(panel, new object[] { panel, EventArgs.Empty });
        }

        [Fact]
        public void KeepAllKeepsEverySpectrumTheDeviceHandsOver()
        {
            var spectr = new GalsafenLinkSpectrometer(pair.Port);
            spectr.Open();
            var set = new SpectraSet();
            var panel = new SpectrometerPanel { SpectraSet = set };
            panel.Spectr = spectr;
            try
            {
                spectr.ExposureTime = 0.002f;
                panel.KeepAllSpectra = true;
                panel.runContinuouslyButton_Click(panel, EventArgs.Empty);
                Thread.Sleep(10);
                Tick(panel);
                // The spectra finished after the tick follow those it kept, one period apart.
                SpectrumData[] next = spectr.GetAllSpectrumData();
                panel.stopButton_Click(panel, EventArgs.Empty);

                Assert.InRange(set.Count, 2, 100);
                Assert.False(set.LastSpectrumIsCurrent);
                TimeSpan period = next[1].TimeStamp - next[0].TimeStamp;
                for (int i = 1; i <= set.Count; i++)
                {
                    DateTime t = i < set.Count ? set[i].TimeStamp : next[0].TimeStamp;
                    Assert.InRange((t - set[i - 1].TimeStamp - period).Duration().TotalMilliseconds, 0, 0.2);
                }
            }
            finally { panel.CloseDevice(); }
        }

        [Fact]
        public void TheWavelengthUnitChosenInThePanelIsTheUnitOfNewSpectraAndOfTheTemporalNoise()
        {
            var spectr = new SimulatedSpectrometer();
            spectr.Open();
            spectr.ExposureTime = 1e-6f;
            var set = new SpectraSet();
            var panel = new SpectrometerPanel { SpectraSet = set };
            panel.Spectr = spectr;
            try
            {
                ((ComboBox)panel.Controls.Find("wavelengthUnitComboBox", true)[0]).SelectedIndex = 4;
                typeof(SpectrometerPanel).GetMethod("wavelengthUnitComboBox_SelectionChangeCommitted", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(panel, new object[] { panel, EventArgs.Empty });
                panel.runOnceButton_Click(panel, EventArgs.Empty);
                for (int i = 0; i < 100 && set.Count == 0; i++)
                    Tick(panel);
                Assert.True(set.LastSpectrumIsCurrent);
                Assert.True(set.Wavelengths.Unit == Unit.eV);

                AcquisitionTools.MeasureTemporalNoise(spectr, set, false);
                Assert.Equal(new[] { "spectrum 1", "Average of 100 spectra", "Temporal noise of 100 spectra" }, new[] { set[0].Name, set[1].Name, set[2].Name });
                Assert.True(set.Wavelengths.Unit == Unit.eV);
            }
            finally
            {
                Properties.Settings.Default.SelectedWavelengthUnit = 0;
                panel.CloseDevice();
            }
        }
    }
}
