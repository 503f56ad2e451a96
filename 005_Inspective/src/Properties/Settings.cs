/*
 * Holds the program's per-user options on top of ApplicationSettingsBase, which loads them for the
 * current user and writes them back when Save is called. Every property reads and writes the base
 * class's indexer under a key equal to its own name, and casts the stored object to the property's
 * type. Values never saved for this user come from the DefaultSettingValue strings, which the base
 * class converts to the property's type on first read. All code reaches the values through the one
 * shared instance in Default.
 */
using System.Configuration;

namespace Inspective.Properties
{
    /// <summary>
    /// The user settings of the program. They are kept per user between runs (Save, on closing the
    /// main window); the default values are those of a first start.
    /// </summary>
    internal sealed partial class Settings : ApplicationSettingsBase
    {
        /// <summary>
        /// Synchronized wraps the new instance so that reads and writes from several threads go
        /// through a lock; the field is created once, when the class is first used, and is never
        /// replaced.
        /// </summary>
        private static Settings defaultInstance = (Settings)Synchronized(new Settings());

        /// <summary>
        /// Returns that same wrapped instance on every call, so a value set through Default is what
        /// every other part of the program reads afterwards.
        /// </summary>
        public static Settings Default { get { return defaultInstance; } }

        /// <summary>
        /// The key string in each indexer must match the property name exactly, because the base
        /// class looks settings up by that name; a mismatch is not caught by the compiler and only
        /// fails when the property is accessed.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("True")]
        public bool FirstStart { get { return (bool)this["FirstStart"]; } set { this["FirstStart"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string TakeContAutoSaveFolder { get { return (string)this["TakeContAutoSaveFolder"]; } set { this["TakeContAutoSaveFolder"] = value; } }

        /// <summary>
        /// The default text "0, 0" goes through the Size type converter and yields width 0 and
        /// height 0; the same form of text gives Point (0, 0) for WindowLocation below.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("0, 0")]
        public Size WindowSize { get { return (Size)this["WindowSize"]; } set { this["WindowSize"] = value; } }

        /// <summary>
        /// The default text "Normal" is converted by name to the FormWindowState member of that
        /// name.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("Normal")]
        public FormWindowState WindowState { get { return (FormWindowState)this["WindowState"]; } set { this["WindowState"] = value; } }

        [UserScopedSetting, DefaultSettingValue("0, 0")]
        public Point WindowLocation { get { return (Point)this["WindowLocation"]; } set { this["WindowLocation"] = value; } }

        /// <summary>
        /// Like every int setting here, the value comes back boxed and is unboxed by the (int)
        /// cast, which needs the stored object to be exactly an int.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("250")]
        public int WindowVerticalSplitterPos { get { return (int)this["WindowVerticalSplitterPos"]; } set { this["WindowVerticalSplitterPos"] = value; } }

        [UserScopedSetting, DefaultSettingValue("300")]
        public int WindowHorizontalSplitterPos { get { return (int)this["WindowHorizontalSplitterPos"]; } set { this["WindowHorizontalSplitterPos"] = value; } }

        /// <summary>
        /// With this default False and the next one True, a first start shows the diagram without a
        /// grid but with reference lines.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("False")]
        public bool DiagramShowGrid { get { return (bool)this["DiagramShowGrid"]; } set { this["DiagramShowGrid"] = value; } }

        [UserScopedSetting, DefaultSettingValue("True")]
        public bool DiagramShowReferenceLines { get { return (bool)this["DiagramShowReferenceLines"]; } set { this["DiagramShowReferenceLines"] = value; } }

        /// <summary>0 = move, 1 = select range, 2 = zoom (SpectrumDiagram.SelectedTool)</summary>
        [UserScopedSetting, DefaultSettingValue("0")]
        public int DiagramSelectedTool { get { return (int)this["DiagramSelectedTool"]; } set { this["DiagramSelectedTool"] = value; } }

        /// <summary>The recent spectrum files, most recent first, separated by '*'.</summary>
        [UserScopedSetting, DefaultSettingValue("")]
        public string RecentSpectrumFiles { get { return (string)this["RecentSpectrumFiles"]; } set { this["RecentSpectrumFiles"] = value; } }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool ExperimentalFeatures { get { return (bool)this["ExperimentalFeatures"]; } set { this["ExperimentalFeatures"] = value; } }

        [UserScopedSetting, DefaultSettingValue("True")]
        public bool UseWindowsUserName { get { return (bool)this["UseWindowsUserName"]; } set { this["UseWindowsUserName"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string CustomUserName { get { return (string)this["CustomUserName"]; } set { this["CustomUserName"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string ReferenceLinesFile { get { return (string)this["ReferenceLinesFile"]; } set { this["ReferenceLinesFile"] = value; } }

        /// <summary>in nm, for the Raman shift wavelength unit</summary>
        [UserScopedSetting, DefaultSettingValue("532")]
        public double RamanLaserWavelength { get { return (double)this["RamanLaserWavelength"]; } set { this["RamanLaserWavelength"] = value; } }

        [UserScopedSetting, DefaultSettingValue("True")]
        public bool SaveAsZipFile { get { return (bool)this["SaveAsZipFile"]; } set { this["SaveAsZipFile"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string RecentUserDataFile { get { return (string)this["RecentUserDataFile"]; } set { this["RecentUserDataFile"] = value; } }

        [UserScopedSetting, DefaultSettingValue("5")]
        public int SmoothingDialogNumPoints { get { return (int)this["SmoothingDialogNumPoints"]; } set { this["SmoothingDialogNumPoints"] = value; } }

        [UserScopedSetting, DefaultSettingValue("2")]
        public int SmoothingDialogPolynOrder { get { return (int)this["SmoothingDialogPolynOrder"]; } set { this["SmoothingDialogPolynOrder"] = value; } }

        [UserScopedSetting, DefaultSettingValue("0")]
        public int SmoothingDialogDerivOrder { get { return (int)this["SmoothingDialogDerivOrder"]; } set { this["SmoothingDialogDerivOrder"] = value; } }

        [UserScopedSetting, DefaultSettingValue("0")]
        public int SmoothingDialogAlgorithm { get { return (int)this["SmoothingDialogAlgorithm"]; } set { this["SmoothingDialogAlgorithm"] = value; } }

        [UserScopedSetting, DefaultSettingValue("True")]
        public bool SpectrometerPanelSettingsCollapsed { get { return (bool)this["SpectrometerPanelSettingsCollapsed"]; } set { this["SpectrometerPanelSettingsCollapsed"] = value; } }

        [UserScopedSetting, DefaultSettingValue("True")]
        public bool TurnAuxVoltageOffForDark { get { return (bool)this["TurnAuxVoltageOffForDark"]; } set { this["TurnAuxVoltageOffForDark"] = value; } }

        /// <summary>Index into the wavelength unit combo box of the SpectrometerPanel (0 = nm).</summary>
        [UserScopedSetting, DefaultSettingValue("0")]
        public int SelectedWavelengthUnit { get { return (int)this["SelectedWavelengthUnit"]; } set { this["SelectedWavelengthUnit"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string ManualConfigDeviceType { get { return (string)this["ManualConfigDeviceType"]; } set { this["ManualConfigDeviceType"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string ManualConfigInterfaceType { get { return (string)this["ManualConfigInterfaceType"]; } set { this["ManualConfigInterfaceType"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string ManualConfigDevicePath { get { return (string)this["ManualConfigDevicePath"]; } set { this["ManualConfigDevicePath"] = value; } }

        [UserScopedSetting, DefaultSettingValue("115200")]
        public int ManualConfigSpeed { get { return (int)this["ManualConfigSpeed"]; } set { this["ManualConfigSpeed"] = value; } }

        /// <summary>
        /// Stored as double, so the (double) cast needs a double in the store; the default "10" is
        /// converted to 10.0 by the base class and is not kept as text.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("10")]
        public double TakeContAutoSaveMinutes { get { return (double)this["TakeContAutoSaveMinutes"]; } set { this["TakeContAutoSaveMinutes"] = value; } }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool TakeContAutoSaveSpectra { get { return (bool)this["TakeContAutoSaveSpectra"]; } set { this["TakeContAutoSaveSpectra"] = value; } }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool TakeContOnlyShowLast { get { return (bool)this["TakeContOnlyShowLast"]; } set { this["TakeContOnlyShowLast"] = value; } }

        /// <summary>
        /// Also a double, with default 3.0, so fractional values can be stored.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("3")]
        public double LogAxisDefaultNumDecades { get { return (double)this["LogAxisDefaultNumDecades"]; } set { this["LogAxisDefaultNumDecades"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string RecentFirmwareFile { get { return (string)this["RecentFirmwareFile"]; } set { this["RecentFirmwareFile"] = value; } }

        /// <summary>
        /// The Recent... file settings all default to empty strings; nothing here checks that a
        /// stored path still exists.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("")]
        public string RecentDevicePropertyFile { get { return (string)this["RecentDevicePropertyFile"]; } set { this["RecentDevicePropertyFile"] = value; } }
    }
}
