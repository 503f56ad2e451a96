/*
 * Tests the device selection dialog: searching, picking the simulated device from its list,
 * building a device from a manual serial configuration, and the embedded picture of each device.
 * PickAndClickOk shows the dialog modally and does its work from the Shown event, inside the modal
 * loop. It then clicks OK and closes the dialog itself if OK did not end it, so ShowDialog always
 * returns.
 */
using System.Windows.Forms;
using DeviceClasses;
using DeviceForms;
using Xunit;
using static Inspective.Tests.TestHelpers;

namespace Inspective.Tests
{
    public class DeviceFormsTests
    {
        /// <summary>
        /// Shows the dialog as the panel does, lets choose set it up once it is shown, and clicks OK.
        /// </summary>
        private static DialogResult PickAndClickOk(SelectDeviceForm form, Action<SelectDeviceForm> choose)
        {
            // ShowDialog blocks until the dialog closes, so the choice and the OK click have to
            // run from Shown, inside the dialog's own message loop.
            form.Shown += (s, e) =>
            {
                choose(form);
                Find<Button>(form, "okButton").PerformClick();
                // If OK did not accept the choice, Close ends the dialog, so the test gets a
                // non-OK result instead of hanging.
                if (form.DialogResult != DialogResult.OK) form.Close();
            };
            return form.ShowDialog();
        }

        [Fact]
        public void TheSimulatedSpectrometerIsFoundNotOpenedUnaskedAndCanBePicked()
        {
            using (var form = new SelectDeviceForm(typeof(Spectrometer)))
            {
                // The search returns false here and picks no device by itself.
                Assert.False(form.SearchDevices());
                Assert.Null(form.SelectedDevice);
                DialogResult result = PickAndClickOk(form, f =>
                {
                    var list = Find<ListView>(f, "deviceListView");
                    // Single throws unless the list holds exactly one item with that text.
                    list.Items.Cast<ListViewItem>().Single(i => i.Text == "Simulated Spectrometer").Selected = true;
                });
                Assert.Equal(DialogResult.OK, result);
                Assert.IsType<SimulatedSpectrometer>(form.SelectedDevice);
            }
        }

        [Fact]
        public void ManualConfigurationBuildsTheDeviceOnItsSerialPath()
        {
            using (var form = new SelectDeviceForm(typeof(Spectrometer)))
            {
                form.ManualConfigDeviceType = "GalsafenLinkSpectrometer";
                form.ManualConfigInterfaceType = "Serial (COM port)";
                form.ManualConfigDevicePath = "COM7";
                form.ManualConfigSpeed = 115200;
                // With tab 1 selected, OK builds the device from the manual settings set above
                // rather than from the list.
                DialogResult result = PickAndClickOk(form, f => Find<TabControl>(f, "tabControl").SelectedIndex = 1);
                Assert.Equal(DialogResult.OK, result);
                Assert.IsType<GalsafenLinkSpectrometer>(form.SelectedDevice);
                Assert.Equal("COM7", form.SelectedDevice.DevicePath);
            }
        }

        [Fact]
        public void EveryDeviceHasAPicture()
        {
            string[] names = typeof(DevicePictures).Assembly.GetManifestResourceNames();
            // Each picture must be embedded under the name DeviceForms.DevicePictures.<name>.png.
            foreach (string name in new[] { "SimulatedSpectrometer", "Siena", "Nylis", "Aris1", "Aris2", "Qwave", "OceanOpticsUSB4000", "OceanOpticsSTS", "OceanSR", "Sekonic", "CombinedSpectrometer" })
                Assert.Contains("DeviceForms.DevicePictures." + name + ".png", names);
        }
    }
}
