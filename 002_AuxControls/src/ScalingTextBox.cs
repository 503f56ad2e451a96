using System.Drawing;
using System.Windows.Forms;

namespace AuxControls
{
    public class ScalingTextBox : TextBox
    {
        /// <summary>
        /// Negative means no logical height was set; height then scales from the current one.
        /// </summary>
        int customHeight = -1;

        public ScalingTextBox()
        {
        }

        protected override void ScaleControl(SizeF factor, BoundsSpecified specified)
        {
            base.ScaleControl(factor, specified);
            if (customHeight > 0)
            {
                // Logical units are at 96 DPI, e.g. 20 at 144 DPI gives 30.
                SetHeight(customHeight*this.DeviceDpi/96f);
            }
            else SetHeight(Height-7+7*factor.Height); //To be a bit more precise. Hack for some reason a TextBox has a default height of 23. Use the border width.
        }

        public void SetHeight_LogicalUnits(int height)
        {
            customHeight=height;
            SetHeight(customHeight*this.DeviceDpi/96f);
        }

        public void SetHeight(float height)
        {
            int _height = (int)(height + 0.5f);
            MinimumSize= new Size(Width, _height);
            MaximumSize= new Size(Width, _height);
            // Size is clamped to the equal minimum and maximum, so this applies the fixed height.
            Size= new Size(0,0);
        }
    }
}
