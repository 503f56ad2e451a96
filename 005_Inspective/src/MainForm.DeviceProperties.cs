/*
 * Handlers in this part of the main form forward spectrometer temperature readings to an open log
 * window and run save or restore of factory device properties. Save and restore show a wait cursor
 * while they run, and report any exception in an error box. The form's designer components are
 * released when it is disposed.
 */
using System;
using System.Windows.Forms;
using DeviceClasses;
using MessageBox = System.Windows.Forms.MessageBox;

namespace Inspective
{
    public partial class MainForm : Form, IMessageFilter
    {
        private void spectrometerPanel1_TemperatureMeasured(object sender, EventArgs e)
        {
            // The log window is refreshed only while it exists and is visible, so readings
            // arriving while it is hidden or closed are skipped. It receives the panel's full time
            // and temperature series.
            if (temperatureLogForm != null && temperatureLogForm.Visible)
            {
                temperatureLogForm.Update(spectrometerPanel1.TemperatureLog_Time, spectrometerPanel1.TemperatureLog_Temp);
            }
        }

        private void saveFactoryDevicePropertiesMainMenu_Click(object sender, EventArgs e)
        {
            Cursor.Current = Cursors.WaitCursor;
            try
            {
                // Only a GalsafenLinkSpectrometer offers factory calibration storage. For any other
                // device type the menu item does nothing.
                if (spectr is GalsafenLinkSpectrometer)
                    (spectr as GalsafenLinkSpectrometer).SaveFactoryDeviceProperties();
            }
            catch (Exception ex)
            {
                MessageBox.Show( ex.Message, "Cannot Save Factory Calibration", MessageBoxButtons.OK, MessageBoxIcon.Error );
            }
            // This is reached after success or after the error box closes, so the cursor is reset
            // in both cases.
            Cursor.Current = Cursors.Default;
        }

        private void restoreFactoryDevicePropertiesMainMenu_Click(object sender, EventArgs e)
        {
            Cursor.Current = Cursors.WaitCursor;
            try
            {
                // This uses the same type check as save, so other device types are left untouched.
                if (spectr is GalsafenLinkSpectrometer)
                    (spectr as GalsafenLinkSpectrometer).RestoreFactoryDeviceProperties();
            }
            catch (Exception ex)
            {
                MessageBox.Show( ex.Message, "Cannot Restore Factory Calibration", MessageBoxButtons.OK, MessageBoxIcon.Error );
            }
            Cursor.Current = Cursors.Default;
        }

        protected override void Dispose(bool disposing)
        {
            // Components are released only on an explicit dispose and when the designer created a
            // container.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
