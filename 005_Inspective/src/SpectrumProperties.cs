using System.Windows.Forms;

namespace Inspective.UserControls
{
    /// <summary>
    /// The properties panel under the spectra list in the main window. It is the Tools >
    /// Spectrum Properties window (same SpectraSet property, same text) shown as a borderless
    /// child control, so one piece of code serves both.
    /// </summary>
    public class SpectrumProperties : SpectrumPropertiesForm
    {
        public SpectrumProperties()
        {
            TopLevel = false;
            FormBorderStyle = FormBorderStyle.None;
            // The form's only control, its text box, fills the panel inside the panel's Padding.
            Controls[0].Dock = DockStyle.Fill;
            Visible = true;
        }
    }
}
