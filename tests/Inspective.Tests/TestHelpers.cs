using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DeviceClasses;
using SpectralData;

namespace Inspective.Tests
{
    /// <summary>
    /// Helpers that several test classes share.
    /// </summary>
    static class TestHelpers
    {
        /// <summary>
        /// Spectra of the given names on 500, 510, 520, 530 nm: spectrum k = k + 0.5 i.
        /// </summary>
        internal static SpectraSet MakeSet(params string[] names)
        {
            var set = new SpectraSet();
            var wavelengths = new Wavelengths(4);
            for (int i = 0; i < 4; i++) wavelengths.Lambdas[i] = 500 + 10 * i;
            var spectra = new Spectrum[names.Length];
            for (int k = 0; k < names.Length; k++)
            {
                spectra[k] = new Spectrum(names[k], wavelengths, DateTime.MinValue);
                for (int i = 0; i < 4; i++) spectra[k].Values[i] = k + 0.5 * i;
            }
            set.Do(new ChangeWavelengthsCmd(wavelengths, false, set));
            set.Do(new AddMultipleSpectraCmd(spectra, true, set));
            return set;
        }

        /// <summary>
        /// Spectra on 400, 410 ... 500 nm: s0 = i + 2 (taken in 2020), s1 = 2 (i + 2) (taken in 2010);
        /// the first selected of them are selected.
        /// </summary>
        internal static SpectraSet TwoSpectra(SpectraSet set = null, int selected = 2)
        {
            set ??= new SpectraSet();
            var wavelengths = new Wavelengths(11);
            for (int i = 0; i < 11; i++) wavelengths.Lambdas[i] = 400 + 10 * i;
            set.Do(new ChangeWavelengthsCmd(wavelengths, false, set));
            for (int k = 0; k < 2; k++)
            {
                var spectrum = new Spectrum("s" + k, set.Wavelengths, new DateTime(2020 - 10 * k, 1, 1));
                for (int i = 0; i < 11; i++) spectrum.Values[i] = (k + 1) * (i + 2);
                set.Do(new AddSpectrumCmd(spectrum, set));
                set[k].Selected = k < selected;
            }
            set.DoSelectionChanged();
            return set;
        }

        internal static IEnumerable<Control> All(Control parent) =>
            parent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(All(c)));

        internal static void DoEvents()
        {
            for (int i = 0; i < 10; i++) Application.DoEvents();
        }

        /// <summary>
        /// Shows the main window; what the test host's command line makes it open fails, and
        /// those messages are acknowledged.
        /// </summary>
        internal static MainForm ShowMainForm()
        {
            Properties.Settings.Default.FirstStart = false;
            var form = new MainForm();
            var timer = new System.Windows.Forms.Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                Form box = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Modal && f.Visible);
                if (box != null)
                    All(box).OfType<Button>().First(b => b.Text == "OK").PerformClick();
            };
            timer.Start();
            form.Show();
            DoEvents();
            timer.Dispose();
            return form;
        }

        internal static T Field<T>(object owner, string name) =>
            (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);

        internal static void Call(object owner, string method, params object[] args) =>
            owner.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(owner, args);

        /// <summary>
        /// A user's choice in a combo box: the index, then the commit that only the user raises.
        /// </summary>
        internal static void Choose(ComboBox box, int index)
        {
            box.SelectedIndex = index;
            Call(box, "OnSelectionChangeCommitted", EventArgs.Empty);
        }

        internal static T Find<T>(Control parent, string name) where T : Control => (T)parent.Controls.Find(name, true)[0];

        internal static T Get<T>(Control parent, int n = 0) where T : Control => parent.Controls.OfType<T>().ElementAt(n);

        /// <summary>
        /// Types into a box and leaves it, which is how a user's edit reaches ValueChangedByUser.
        /// </summary>
        internal static void Type(Control box, string text)
        {
            box.Text = text;
            Call(box, "OnLostFocus", EventArgs.Empty);
        }

        internal static void Close(Form form, DialogResult result)
        {
            form.DialogResult = result;
            form.Close();
        }

        /// <summary>
        /// Polls GetStatus as the spectrometer panel's readout timer does, until a spectrum is there.
        /// </summary>
        internal static SpectrumData WaitForSpectrum(Spectrometer spectr)
        {
            var sw = Stopwatch.StartNew();
            while (sw.ElapsedMilliseconds < 10000)
            {
                spectr.GetStatus(out int available);
                if (available > 0) return spectr.GetSpectrumData();
                System.Threading.Thread.Sleep(5);
            }
            throw new TimeoutException("No spectrum.");
        }
    }
}
