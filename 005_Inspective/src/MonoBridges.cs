// Bridges for framework members that only the main program calls and that .NET Framework 4.8 /
// Mono do not have (they came with .NET Core 3 to .NET 7). They are extension members on the
// framework types, or small types in the framework's namespace, so the calling lines stay as written.

using System.Reflection;
using System.Runtime.InteropServices;

namespace System.Windows.Forms
{
    public enum HighDpiMode
    {
        DpiUnaware,
        SystemAware
    }

    public static class MonoApplicationBridges
    {
        [DllImport("user32.dll")]
        private static extern bool SetProcessDPIAware();

        extension(Application)
        {
            /// <summary>
            /// Windows: makes the process system DPI aware (any mode other than DpiUnaware).
            /// Elsewhere the DPI comes from the X server, and nothing is set.
            /// </summary>
            /// <returns>Whether the mode was set.</returns>
            public static bool SetHighDpiMode(HighDpiMode highDpiMode)
            {
                if (Environment.OSVersion.Platform != PlatformID.Win32NT || highDpiMode == HighDpiMode.DpiUnaware)
                    return false;
                return SetProcessDPIAware();
            }

            /// <summary>
            /// Sets the font of every control that sets none. Since .NET Core 3 that default is
            /// Segoe UI 9 pt, for which the designer forms' AutoScaleDimensions (7, 15) are written;
            /// Mono's is Microsoft Sans Serif 8.25 pt, which measures (7, 14), so those forms shrank
            /// to 21 px high buttons with no room for their text. Mono keeps it in its theme; on
            /// .NET Framework nothing is set.
            /// </summary>
            public static void SetDefaultFont(Drawing.Font font)
            {
                Assembly forms = typeof(Control).Assembly;
                Type engine = forms.GetType("System.Windows.Forms.ThemeEngine");
                if (engine == null)
                    return;
                object theme = engine.GetProperty("Current", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).GetValue(null);
                forms.GetType("System.Windows.Forms.Theme")
                    .GetField("default_font", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(theme, font);
            }
        }

        extension(Form form)
        {
            /// <summary>
            /// Minimized MDI children are always anchored at the bottom here; the setting is ignored.
            /// </summary>
            public bool MdiChildrenMinimizedAnchorBottom
            {
                get { return true; }
                set { }
            }
        }
    }

    public enum TaskDialogStartupLocation
    {
        CenterParent
    }

    public sealed class TaskDialogIcon
    {
        public static readonly TaskDialogIcon Information = new TaskDialogIcon(MessageBoxIcon.Information);

        internal MessageBoxIcon MessageBoxIcon { get; }

        private TaskDialogIcon(MessageBoxIcon icon) { MessageBoxIcon = icon; }
    }

    public sealed class TaskDialogButton
    {
        public static TaskDialogButton OK { get; } = new TaskDialogButton();
    }

    public class TaskDialogPage
    {
        public string Heading { get; set; }
        public string Text { get; set; }
        public TaskDialogIcon Icon { get; set; }
        public bool AllowCancel { get; set; }
        public Collections.Generic.List<TaskDialogButton> Buttons { get; } = new Collections.Generic.List<TaskDialogButton>();
    }

    /// <summary>
    /// A task dialog with one OK button, shown as a message box: the heading is its caption.
    /// </summary>
    public static class TaskDialog
    {
        public static TaskDialogButton ShowDialog(TaskDialogPage page, TaskDialogStartupLocation startupLocation)
        {
            MessageBox.Show(Form.ActiveForm, page.Text, page.Heading, MessageBoxButtons.OK,
                page.Icon?.MessageBoxIcon ?? MessageBoxIcon.None);
            return TaskDialogButton.OK;
        }
    }
}

namespace System
{
    public readonly struct GCMemoryInfo
    {
        public GCMemoryInfo(long totalAvailableMemoryBytes) { TotalAvailableMemoryBytes = totalAvailableMemoryBytes; }

        /// <summary>The physical memory of the computer.</summary>
        public long TotalAvailableMemoryBytes { get; }
    }

    public static class MonoSystemBridges
    {
        extension(string s)
        {
            public string[] Split(char separator, StringSplitOptions options)
            {
                return s.Split(new char[] { separator }, options);
            }
        }

        extension(GC)
        {
            public static GCMemoryInfo GetGCMemoryInfo()
            {
                return new GCMemoryInfo((long)new Microsoft.VisualBasic.Devices.ComputerInfo().TotalPhysicalMemory);
            }
        }
    }
}
