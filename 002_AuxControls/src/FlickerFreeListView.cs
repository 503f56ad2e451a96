using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.ComponentModel;

namespace AuxControls
{

    /// <summary>
    /// List view that suppresses background erasing and can keep a single column filling the width
    /// with no vertical scroll bar.
    /// </summary>
    public class FlickerFreeListView : ListView
    {
        protected override void OnNotifyMessage(Message oMsg)
        {
            //BugFix for .NET Framework
            //Windows message 0x14 is sent when erasing background.
            //Sending it when the list is empty causes flickering,
            //this code simply cancels it.
            const int WM_ERASEBKGND = 0x0014;
            if (oMsg.Msg != WM_ERASEBKGND)
            {
                base.OnNotifyMessage(oMsg);
            }
        }

        [DefaultValue(false)]
        [Category("Appearance")]
        [Description("Hide the vertical scroll bar (only if there is exactly one column).")]
        [RefreshProperties(RefreshProperties.All)]
        public bool HideVerticalScrollBar { get; set; }

        [DllImport("user32", EntryPoint = "ShowScrollBar")]
        private extern static bool ShowScrollBar(IntPtr hwnd, int wBar,
                [MarshalAs(UnmanagedType.Bool)] bool bShow);

        public FlickerFreeListView()
        {
            //BugFix #2
            //Improves the performance, especially with large icons
            SetStyle(
            ControlStyles.OptimizedDoubleBuffer
            | ControlStyles.AllPaintingInWmPaint, true);

            //Required so that OnNotifyMessage is called
            SetStyle(ControlStyles.EnableNotifyMessage, true);
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            // Only applies with exactly one column; with more columns the widths are left to the
            // user.
            if (HideVerticalScrollBar && Columns.Count == 1)
            {
                // Width minus the scroll bar width and 4 pixels of border, e.g. 300 - 4 - 17 =
                // 279.
                int newWidth = Width - 4 - SystemInformation.VerticalScrollBarWidth;
                // Assigning only on change avoids needless column resize work on every size event.
                if (newWidth != Columns[0].Width)
                {
                    Columns[0].Width = newWidth;
                }
                // Wbar 1 is SB_VERT; called after the width change, since resizing the column can
                // bring the bar back.
                ShowScrollBar(Handle, 1, false); //SB_VERT
            }
            // The base call runs last so handlers see the adjusted column.
            base.OnSizeChanged(e);
        }
    }
}
