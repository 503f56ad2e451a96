/*
 * Builds a plain-text diagnostic report about the program, the host system and the connected
 * spectrometer, meant to be attached to bug reports. GetDiagnosticsFile writes its sections in a
 * fixed order. It starts with the system text from GetSystemInformation. With no device open, it
 * then scans the registry over ranges of product IDs. With a device open, it adds device
 * properties, protocol-specific settings and calibration-spectrum statistics, then USB descriptors
 * read through the nested WinUsbDebug class, then registry WCID entries for that device's VID and
 * PID. Reading descriptors needs its own WinUSB handle, so the spectrometer is closed for that
 * step and reopened in a finally block. Most failures are written into the report as "ERROR:"
 * lines instead of being thrown, so a partial report is still returned.
 */
using System;
using System.Data;
using System.Windows.Forms;
using System.Text;
using System.Linq;
using System.Runtime.InteropServices;
using DeviceClasses;
using AuxClasses;
using Microsoft.Win32;
using SpectralData;


namespace Inspective
    {
    /// <summary>
    /// Diagnostic tools.
    /// </summary>
    internal class DiagnosticTools
        {


        /// <summary>
        /// Gets file with complete information about the current program, its settings, system
        /// and device in order to file-up bug reports and make diagnostics possible.
        /// </summary>
        /// <param name="spectr">Current spectrometer.</param>
        /// <returns>Diagnostics as a string in several lines.</returns>
        public static string GetDiagnosticsFile(Spectrometer spectr)
            {
            StringBuilder res = new();
            res.AppendLine(AboutBox.AssemblyTitle + " " + AboutBox.AssemblyVersion + " Diagnostic Information");
            res.AppendLine();
            // system
            try
                {
                // Every section below sits in one try block. An exception in any section stops the
                // sections after it, but the text gathered so far is kept and an ERROR line is
                // appended at the end.
                res.AppendLine("SYSTEM INFORMATION:");
                res.AppendLine(GetSystemInformation());
                res.AppendLine();
                // device
                res.AppendLine("DEVICE:");
                if (spectr == null)
                    {
                    res.AppendLine("No spectrometer open.");
                    res.AppendLine();
                    // With no device open, the registry is scanned instead. It covers product IDs
                    // 0x400 to 0x41F under vendor 0x276E and 0 to 0x1FE under vendor 0x354F. Each
                    // call returns an empty string for an ID with no registry entries, so only IDs
                    // actually present produce lines.
                    res.AppendLine("WCID PARAMETERS FROM REGISTRY:");
                    // Classic devices.
                    for (int PID = 0x400; PID < 0x420; PID++)
                        res.Append(GetWcidParametersFromRegistry(0x276E, PID));
                    // Ziolink devices.
                    for (int PID = 0; PID < 0x1FF; PID++)
                        res.Append(GetWcidParametersFromRegistry(0x354F, PID));
                    }
                else
                    {
                    res.AppendLine("Spectrometer: " + spectr.ToString());
                    res.AppendLine("Device path: " + spectr.DevicePath);
                    res.AppendLine("Manufacturer: " + spectr.Manufacturer);
                    res.AppendLine("Device class: " + spectr.GetType().Name);
                    res.AppendLine("Pixel count: " + spectr.PixelCount);
                    res.AppendLine("Temperature: " + spectr.ActualTemperature + " °C");
                    float[] wavelengths = spectr.Wavelengths;
                    // The range is taken from the first and the last pixel. With a PixelCount of 0
                    // the index becomes -1, and the resulting exception ends up as an ERROR line
                    // from the outer catch.
                    res.AppendLine("Wavelength range: " + wavelengths[0] + " - " + wavelengths[spectr.PixelCount - 1] + " nm");
                    res.AppendLine("Exposure time: " + spectr.ExposureTime + " s");
                    res.AppendLine("Averaging: " + spectr.Averaging + " x");
                    res.AppendLine();
                    //
                    if (spectr is IGalsafenLinkProtocol)
                        {
                        // The three groups are read from the device one after another: parameters,
                        // device properties and measured values. Each group uses a new settings
                        // object, and Read must run before its entries are listed.
                        res.AppendLine("PARAMETERS:");
                        GalsafenLinkDeviceSettings zset = new(spectr as IGalsafenLinkProtocol, DeviceSettingsType.Parameters);
                        zset.Read();
                        for (int i = 0; i < zset.Length; i++)
                            res.AppendLine(zset[i].Name + ": " + zset[i].Value + " " + zset[i].Unit);
                        res.AppendLine();
                        res.AppendLine("DEVICE PROPERTIES:");
                        zset = new(spectr as IGalsafenLinkProtocol, DeviceSettingsType.DeviceProperties);
                        zset.Read();
                        for (int i = 0; i < zset.Length; i++)
                            res.AppendLine(zset[i].Name + ": " + zset[i].Value + " " + zset[i].Unit);
                        res.AppendLine();
                        res.AppendLine("MEASURED VALUES:");
                        zset = new(spectr as IGalsafenLinkProtocol, DeviceSettingsType.MeasuredValues);
                        zset.Read();
                        for (int i = 0; i < zset.Length; i++)
                            res.AppendLine(zset[i].Name + ": " + zset[i].Value + " " + zset[i].Unit);
                        res.AppendLine();
                        // Calibration spectra are read for each value of the CalibrSpectra enum.
                        // This part has its own try, so a failure here is reported inline and the
                        // USB and registry sections still run.
                        res.AppendLine("CALIBRATION SPECTRA:");
                        try
                            {
                            foreach (var sp in Enum.GetValues(typeof(GalsafenLinkSpectrometer.CalibrSpectra)))
                                {
                                SpectrumData spc = (spectr as GalsafenLinkSpectrometer).ReadCalibrSpectrum((GalsafenLinkSpectrometer.CalibrSpectra)sp);
                                // A null calibration spectrum is skipped and produces no line at
                                // all.
                                if (spc != null)
                                    {
                                    // min and max start at the opposite extremes, so the first
                                    // pixel replaces both. avg first collects the sum and is
                                    // divided afterwards. For example, values 2, 5 and 8 give
                                    // min=2, max=8 and avg=5. With zero pixels, avg becomes 0/0 =
                                    // NaN and min and max keep their starting extremes.
                                    float min = float.MaxValue, max = float.MinValue;
                                    float avg = 0;
                                    for (int i = 0; i < spc.PixelCount; i++)
                                        {
                                        if (spc.Values[i] > max)
                                            max = spc.Values[i];
                                        if (spc.Values[i] < min)
                                            min = spc.Values[i];
                                        avg += spc.Values[i];
                                        }
                                    avg /= spc.PixelCount;
                                    // The load level is printed with three decimals and the
                                    // temperature with two. The exposure settings and the applied
                                    // processing flags are printed as four hex digits.
                                    res.AppendLine(sp.ToString() + ": " +
                                        "min=" + min + " max=" + max + " avg=" + avg + " " +
                                        "loadlevel=" + spc.LoadLevel.ToString("0.000") + " exptime=" + spc.ExposureTime + " averaging=" + spc.Averaging + " " +
                                        "date=" + spc.TimeStamp.ToShortDateString() + " temp=" + spc.SensorTemperature.ToString("0.00") +
                                        " expsettings=0x" + spc.ExposureSettings.ToString("X4") + " applproc=0x" + ((int)spc.AppliedProcessing).ToString("X4") + " unit=" + spc.IntensityUnit +
                                        " darkavg=" + spc.DarkAvg.ToString("0.00") + " noise=" + spc.ReadoutNoise.ToString("0.00"));
                                    }
                                }
                            }
                        catch (Exception ex)
                            {
                            res.AppendLine("ERROR: " + ex.Message);
                            }
                        res.AppendLine();
                        }
                    else if (spectr is ClassicArraySpectrometer)
                        {
                        // Classic devices list their settings as name and value only, without
                        // units.
                        res.AppendLine("DEVICE SETTINGS:");
                        var settings = (spectr as ClassicArraySpectrometer).DeviceSettings;
                        for (int i = 0; i < settings.Length; i++)
                            res.AppendLine(settings[i].Name + ": " + settings[i].Value);
                        res.AppendLine();
                        }
                    //
                    res.AppendLine("USB DESCRIPTORS:");
                    // The path is saved before Close, because WinUsbDebug opens its own handle on
                    // the same device. The finally reopens the spectrometer even when reading
                    // descriptors fails. That exception still reaches the outer catch afterwards,
                    // so the import log below is then left out.
                    string path = spectr.DevicePath;
                    spectr.Close();
                    WinUsbDebug win = new(path);
                    try
                        {
                        win.Open();
                        res.Append(win.GetDescriptors());
                        res.AppendLine();
                        res.AppendLine("WCID PARAMETERS FROM REGISTRY:");
                        // The registry lookup uses the VID and PID reported by the WinUSB handle,
                        // not values taken from the spectrometer object.
                        res.Append(GetWcidParametersFromRegistry(win.VID, win.PID));
                        res.AppendLine();
                        }
                    finally
                        {
                        win.Close();
                        spectr.Open();
                        }
                    //
                    if (SpectraSet.LastImportLog != null)
                        {
                        // The last import log is only added when a device is open, because it sits
                        // inside the device branch.
                        res.AppendLine("LAST FILE IMPORT LOG:");
                        res.AppendLine(SpectraSet.LastImportLog);
                        }
                    }
                }
            catch (Exception ex)
                {
                // Errors from any section of the outer try end up here, after whatever text had
                // already been appended.
                res.AppendLine("ERROR: " + ex.Message);
                }
            return res.ToString();
            }


        /// <summary>
        /// Gets the settings of the operating system and display.
        /// </summary>
        public static string GetSystemInformation()
            {
            // The display size is the bounds of the primary screen in pixels. RAM is converted
            // from bytes by two integer divisions by 1024, so 17179869184 bytes become 16384 MB,
            // and any remainder is cut off. Scaling is reported as the device-unit size of 100
            // logical units, read as a percentage.
            var disp = Screen.PrimaryScreen.Bounds;
            return
                ".NET frmework: " + RuntimeInformation.FrameworkDescription + Environment.NewLine +
                "Windows version: " + Environment.OSVersion?.ToString() + Environment.NewLine +
                "OS architecture: " + RuntimeInformation.OSArchitecture.ToString() + Environment.NewLine +
                "Process architecture: " + RuntimeInformation.ProcessArchitecture.ToString() + Environment.NewLine +
                "Total available RAM: " + (GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / 1024 / 1024).ToString() + " MB" + Environment.NewLine +
                "Display resolution: " + disp.Width.ToString() + " x " + disp.Height.ToString() + " pixels" + Environment.NewLine +
                "Display scaling: " + DpiConverter.LogicalToDeviceUnits(100) + " %";
            }


        /// <summary>
        /// Gets the WCID parameters of the device as they are stored in the registry.
        /// </summary>
        /// <param name="VID">VID of USB device.</param>
        /// <param name="PID">PID of USB device.</param>
        /// <returns>Some part of USB descriptors in a more readable format.</returns>
        private static string GetWcidParametersFromRegistry(int VID, int PID)
            {
            // Makes two registry passes under HKLM. The first pass looks at usbflags subkeys whose
            // names start with the VID and PID written as four hex digits each. For example, VID
            // 0x1234 with PID 0x0056 looks for "12340056". The code treats a first "osvc" byte of
            // 0x01 as registered and prints the second byte as the vendor code.
            StringBuilder res = new();
            // Check for uninstalling the driver.
            using RegistryKey baseKey2 = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Default);
            using RegistryKey key2 = baseKey2.OpenSubKey("SYSTEM\\CurrentControlSet\\Control\\usbflags");
            string[] subkeyNames2 = key2.GetSubKeyNames();
            foreach (string subkeyName2 in subkeyNames2)
                {
                if (subkeyName2.StartsWith(VID.ToString("X4") + PID.ToString("X4")))
                    {
                    byte[] val = (byte[])key2.OpenSubKey(subkeyName2).GetValue("osvc");
                    if (val != null)
                        {
                        res.Append(subkeyName2 + ": ");
                        if (val[0] == 0x01)
                            res.AppendLine("WCID registered with vendor code 0x" + val[1].ToString("X2"));
                        else
                            res.AppendLine("WCID NOT registered: osvc = 0x" + val[0].ToString("X2") + " 0x" + val[1].ToString("X2"));
                        }
                    }
                }
            // Check for installing the driver.
            using RegistryKey baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Default);
            using RegistryKey key = baseKey.OpenSubKey("SYSTEM\\CurrentControlSet\\Enum\\USB\\");
            // The second pass matches Enum\USB subkeys by prefix. A key such as
            // "VID_1234&PID_0056&MI_00" also matches, so keys for single interfaces are listed
            // alongside the whole device. Each instance subkey below a match gets one line.
            string[] subkeyNames = key.GetSubKeyNames();   // [USB]\VID_0451&PID_0610\3&24DDEF7&0&5
            string seek = "VID_" + VID.ToString("X4") + "&PID_" + PID.ToString("X4");
            foreach (string subkeyName in subkeyNames)
                {
                if (subkeyName.StartsWith(seek))
                    {
                    using RegistryKey key2c = key.OpenSubKey(subkeyName);
                    string[] subkeyNames2c = key2c.GetSubKeyNames();
                    foreach (string subkeyName2c in subkeyNames2c)
                        {
                        using RegistryKey key3c = key2c.OpenSubKey(subkeyName2c);
                        res.Append(subkeyName + " / " + subkeyName2c + ": ");
                        string[] compatibleIDs = (string[])key3c.GetValue("CompatibleIDs");
                        if (compatibleIDs == null)
                            res.Append("No CompatibleIDs. ");
                        else if (compatibleIDs.Contains("USB\\MS_COMP_WINUSB"))
                            res.Append("CompatibleIDs include WinUSB. ");
                        else
                            res.Append("CompatibleIDs do not include WinUSB. ");
                        using RegistryKey keyDp = key3c.OpenSubKey("Device Parameters");
                        // When the "Device Parameters" subkey is missing, keyDp is null. The
                        // null-conditional then leaves GUID null, and it is reported as not
                        // assigned.
                        string GUID = (string)keyDp?.GetValue("DeviceInterfaceGUID");
                        if (GUID == null)
                            res.AppendLine("DeviceInterfaceGUID not assigned.");
                        else
                            {
                            res.Append("DeviceInterfaceGUID = " + GUID);
                            // The expected GUID is read by reflection from the non-public static
                            // field DeviceInterfaceGuid. GetValue takes null because the field is
                            // static. The registry string is parsed with new Guid, and a string
                            // that is not a valid GUID throws FormatException.
                            object guid = typeof(GalsafenLinkSpectrometer).GetField("DeviceInterfaceGuid", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null);
                            if (guid == null)
                                res.AppendLine(" (Cannot retrieve GUID)");
                            else if ((Guid)guid == new Guid(GUID))
                                res.AppendLine(" as expected.");
                            else
                                res.AppendLine(" GUID does not match.");
                            }
                        }
                    }
                }
            // An empty builder means neither pass found anything for this VID and PID. Returning
            // "" keeps the scan loops in GetDiagnosticsFile free of lines for absent IDs.
            // Otherwise the text is prefixed with the VID and PID.
            if (res.Length == 0)
                return "";   // device not yet plugged in
            return "VID=" + VID.ToString("X4") + " PID=" + PID.ToString("X4") + ": " + res.ToString();
            }


        /// <summary>
        /// Class for retrieving WinUSB descriptors for diagnostics via the WinUsb library.
        /// </summary>
        private class WinUsbDebug : WinUsbInterface
            {

            /// <summary>
            /// Passes the device path straight to WinUsbInterface, which holds the handle used by
            /// the descriptor and control-transfer calls below.
            /// </summary>
            public WinUsbDebug(string devicePath) : base(devicePath) { }

            /// <summary>
            /// For experimental use: reads the USB descriptors from the device.
            /// The device must be closed before invoking it.
            /// </summary>
            public string GetDescriptors()
                {
                // String descriptors are requested for indices 0 to 9, and then for 0xEE. At i ==
                // 10 the index jumps to 0xEE, that pass runs, and the loop ends at 0xEF, giving
                // eleven requests. Index 0 is requested first with langID 0, and the langID it
                // returns is then used for all later indices.
                var sb = new System.Text.StringBuilder();
                //
                // LANGID: Get LangID from string descriptor 0.
                ushort langID = 0;
                //
                // Get string indices.
                int VendorCode = -1;
                // pos receives the number of bytes transferred by WinUsb_GetDescriptor; the code
                // never reads it back.
                uint pos = 0;
                byte[] buf;
                for (int i = 0; i < 0xEE; i++)
                    {
                    if (i == 10)    // bluetooth
                        i = 0xEE;
                    sb.Append("String 0x" + i.ToString("X2") + ": ");
                    buf = new byte[256];
                    // buf[0] is the descriptor length in bytes, including the two-byte header, so
                    // a value below 2 is treated like a failed request.
                    if (!WinUsbInterface.WinUsb_GetDescriptor(winUsbHandle, (byte)USBDescrType.String, (byte)i, langID, buf, (uint)buf.Length, ref pos) ||
                            buf[0] < 2)
                        sb.AppendLine("Cannot get descriptor.");
                    else
                        {
                        // strlen is the payload length after the header. For example, buf[0] = 10
                        // gives 8 bytes, which is 4 UTF-16 characters.
                        var strlen = buf[0] - 2;
                        sb.Append("type=" + buf[1] + " ");
                        if (i == 0)
                            {
                            // str 0: query LangID
                            var woffs = new ushort[strlen / 2];
                            // The payload of string 0 is a list of 16-bit language IDs, and only
                            // the first one is kept as langID.
                            System.Buffer.BlockCopy(buf, 2, woffs, 0, strlen);
                            if (woffs.Length >= 1)
                                langID = woffs[0];
                            sb.Append("langID=0x" + langID.ToString("X4") + " ");
                            }
                        else if (i == 0xEE)
                            {
                            // str 0xEE: query vendor code
                            VendorCode = buf[16];
                            // Byte 16 of the 0xEE descriptor is read as the vendor code. A value
                            // other than -1 enables the feature-descriptor section below and is
                            // sent there as bRequest.
                            sb.Append(" vendor code=0x" + VendorCode.ToString("X2") + " ");
                            }
                        // The payload is decoded as UTF-16LE and then dumped as raw hex. Bytes
                        // within a pair are joined by "-" and pairs are separated by spaces. For
                        // example, "AB" prints as "41-00 42-00".
                        sb.Append("\"" + new string(Encoding.Unicode.GetChars(buf, 2, strlen)) + "\" (");
                        for (int k = 0; k < strlen; k++)
                            sb.Append((k == 0 ? "" : (k % 2 == 1 ? "-" : " ")) + buf[k + 2].ToString("X2"));
                        sb.AppendLine(")");
                        }
                    }
                //
                if (VendorCode != -1)
                    {
                    // Two vendor requests are sent to interface 0. The Compatible ID request goes
                    // to the device with request type 0xC0 and wIndex 4. The Extended Properties
                    // request goes to the interface with request type 0xC1 and wIndex 5. A failure
                    // in either request only skips that descriptor.
                    int INTF = 0;
                    byte[] rData = null;
                    byte[] emptyData = new byte[2];
                    byte[] recipient = new byte[] { 0x00, 0x01 };
                    for (int i = 0; i < 2; i++)
                        {
                        sb.AppendLine();
                        sb.AppendLine((i == 0 ? "Compatible ID" : "Extended Properties") + " Feature Descriptor:");
                        //
                        byte bmRequestType = (byte)(0xC0 | recipient[i]);
                        byte bRequest = (byte)VendorCode;
                        ushort wValue = (ushort)((INTF << 8) | 0x00);
                        ushort wIndex = (ushort)(i == 0 ? 4 : 5);          // compatibleID:4; Extended:5
                        ushort wLength = (ushort)(i == 0 ? 0x10 : 0x0A);   // 16 for compatible id and 10 for extended props first
                        try
                            {
                            rData = new byte[wLength];
                            ControlTransfer(bmRequestType, bRequest, wValue, wIndex, wLength, ref rData);
                            }
                        catch (Exception ex)
                            {
                            sb.AppendLine("ERROR reading header: " + ex.Message);
                            continue;
                            }
                        // The first four bytes of the short header are read as the total
                        // descriptor length. That length is cut to 16 bits and used for a second
                        // request that fetches the whole descriptor.
                        wLength = (ushort)BitConverter.ToUInt32(rData, 0);
                        try
                            {
                            rData = new byte[wLength];
                            ControlTransfer(bmRequestType, bRequest, wValue, wIndex, wLength, ref rData);
                            }
                        catch (Exception ex)
                            {
                            sb.AppendLine("ERROR reading full descriptor: " + ex.Message);
                            continue;
                            }
                        // The descriptor is printed in rows of 32 bytes, each starting with its
                        // offset in hex, and the last row may be shorter. For example, 40 bytes
                        // give a row at 0000 with 32 bytes and a row at 0020 with 8 bytes.
                        for (int r = 0; r < wLength; r += 32)
                            sb.AppendLine(r.ToString("X4") + " | " + BitConverter.ToString(rData, r, Math.Min(wLength - r, 32)));
                        }
                    }
                // The returned text is appended as-is by GetDiagnosticsFile, which adds the blank
                // line and the registry section after it.
                return sb.ToString();
                }
            }


        }
    }
