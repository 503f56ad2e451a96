/*
 * Drives MainForm through its menu items and list view, which are read from its private fields by
 * name, and through the modal dialogs they open. Answer must be called before the click that opens
 * a dialog, because the click blocks in ShowDialog; a timer ticking inside that modal loop finds
 * the dialog and answers it. Input files are tab-separated tables written to the temp folder by
 * Table, and each test checks the spectra set, the undo and redo texts or the written file. Close
 * answers No to the save question when the set is modified, so the tests never block there.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Inspective.Properties;
using SpectralData;
using Xunit;
using static Inspective.Tests.TestHelpers;

namespace Inspective.Tests
{
    // The main window is driven through its File and Edit menus, tool buttons and spectra list;
    // its file dialogs and questions are answered through their own controls: run under xvfb-run -a.
    public class FileEditListTests
    {
        /// <summary>
        /// Answers the next modal dialogs in turn: a file dialog gets the answer as its file name,
        /// a question or message the button of that text. Returns the captions of the dialogs.
        /// </summary>
        private static List<string> Answer(params string[] answers)
        {
            var queue = new Queue<string>(answers);
            var captions = new List<string>();
            Form last = null;
            // A Windows Forms timer ticks on the UI thread, and it keeps ticking while a modal
            // dialog runs its own message loop.
            var timer = new System.Windows.Forms.Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                // The last visible modal form is the newest dialog.
                Form dialog = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Modal && f.Visible);
                // A dialog that is still closing is not answered a second time.
                if (dialog == null || dialog == last)
                    return;
                last = dialog;
                captions.Add(dialog.Text);
                string answer = queue.Dequeue();
                // The timer is disposed once its last answer is taken, so later dialogs are left
                // to the next call.
                if (queue.Count == 0)
                    timer.Dispose();
                // An editable drop-down combo box marks a file dialog. The answer goes into it as
                // the file name, and its Open or Save button is clicked.
                ComboBox fileName = All(dialog).OfType<ComboBox>().FirstOrDefault(c => c.DropDownStyle == ComboBoxStyle.DropDown);
                if (fileName != null)
                {
                    fileName.Text = answer;
                    answer = All(dialog).OfType<Button>().First(b => b.Text == "Open" || b.Text == "Save").Text;
                }
                // First throws if no button has the answer's text.
                All(dialog).OfType<Button>().First(b => b.Text == answer).PerformClick();
            };
            timer.Start();
            // The list fills as dialogs appear, so callers read it after the click has returned.
            return captions;
        }

        private static void Close(MainForm form)
        {
            // A modified set makes closing ask whether to save; No closes without writing.
            if (Set(form).Modified)
                Answer("No");
            form.Close();
            // DoEvents lets the close be processed before the next test step.
            DoEvents();
        }

        /// <summary>
        /// Reads the form's private spectraSet field by name.
        /// </summary>
        private static SpectraSet Set(MainForm form) => Field<SpectraSet>(form, "spectraSet");

        private static void Click(MainForm form, string item)
        {
            Field<ToolStripItem>(form, item).PerformClick();
            // DoEvents lets the updates the click caused run before the test checks them.
            DoEvents();
        }

        private static string[] Names(SpectraSet set) => set.ToArray().Select(sp => sp.Name).ToArray();

        /// <summary>
        /// A table as another program writes it: a wavelength column and one column per name.
        /// </summary>
        private static string Table(string name, params string[] names)
        {
            string file = Path.Combine(Path.GetTempPath(), "FileEditList " + name + ".txt");
            // There are five rows, for wavelengths 400 to 440 in steps of 10, and column k of row
            // i holds 10k + i. For names A and B the first row is 400, 0, 10.
            File.WriteAllText(file, "Wavelength\t" + string.Join("\t", names) + "\r\n"
                + string.Concat(Enumerable.Range(0, 5).Select(i => (400 + 10 * i) + string.Concat(names.Select((n, k) => "\t" + (10 * k + i))) + "\r\n")));
            return file;
        }

        private static string TempSpz(string name)
        {
            string file = Path.Combine(Path.GetTempPath(), "FileEditList " + name + ".spz");
            // An older file is deleted, so the checks only ever see what the test writes.
            File.Delete(file);
            return file;
        }

        [Fact]
        public void OpenAndOpenRecentLoadFilesAndRefuseOneThatIsNoSpectrum()
        {
            MainForm form = ShowMainForm();
            string first = Table("first", "A", "B"), second = Table("second", "C");
            // Answers go in before the click that opens the dialog.
            Answer(first);
            Click(form, "openMainMenu");
            Answer(second);
            Click(form, "openMainMenu");
            // Opening a second file replaces the list; it does not add to it.
            Assert.Equal(new[] { "C" }, Names(Set(form)));

            var recent = Field<ToolStripMenuItem>(form, "openRecentFileMainMenu");
            // The newest file is listed first, and each tooltip holds the full path.
            Assert.Equal(new[] { second, first }, recent.DropDownItems.Cast<ToolStripItem>().Take(2).Select(i => i.ToolTipText));
            recent.DropDownItems[1].PerformClick();
            Assert.Equal(new[] { "A", "B" }, Names(Set(form)));
            Assert.Equal(first, Set(form).Filename);

            string letter = Path.Combine(Path.GetTempPath(), "FileEditList letter.txt");
            File.WriteAllText(letter, "Dear reader,\r\nthis is no spectrum.\r\n");
            // Two answers: the file name, then OK on the error message.
            List<string> captions = Answer(letter, "OK");
            Click(form, "openMainMenu");
            Assert.Equal("Cannot open file", captions.Last());
            // A refused file leaves the loaded spectra as they were.
            Assert.Equal(new[] { "A", "B" }, Names(Set(form)));
            Close(form);
        }

        [Fact]
        public void SaveAsAndSaveWriteZippedOrPlainAsTheOptionSays()
        {
            MainForm form = ShowMainForm();
            Answer(Table("save", "A", "B"));
            Click(form, "openMainMenu");
            string file = TempSpz("saved");
            Settings.Default.SaveAsZipFile = true;
            Answer(file);
            Click(form, "saveAsMainMenu");
            // A zip file starts with the letters PK.
            Assert.Equal((byte)'P', File.ReadAllBytes(file)[0]);
            Assert.EndsWith(file, form.Text);

            Set(form).Do(new ChangeNameSpectrumCmd("renamed", 0, Set(form)));
            // A change through the undoable command marks the title as modified.
            Assert.EndsWith("(modified)", form.Text);
            Settings.Default.SaveAsZipFile = false;
            Click(form, "saveMainMenu");
            // Save writes to the same file, now as plain text because the option was turned off.
            Assert.Contains("Name:\trenamed\tB", File.ReadAllText(file));
            Assert.False(Set(form).Modified);
            // The option is set to true again before the form closes.
            Settings.Default.SaveAsZipFile = true;
            Close(form);
        }

        [Fact]
        public void AddSpectrumFileToListAddsOneOrSeveralFilesInOneUndoStep()
        {
            MainForm form = ShowMainForm();
            Answer(Table("add", "A"));
            Click(form, "openMainMenu");
            Answer(Table("add one", "B"));
            Click(form, "addSpectrumFileMainMenu");
            // Two quoted paths in the one name field open two files at once.
            Answer("\"" + Table("add two", "C", "D") + "\" \"" + Table("add three", "E") + "\"");
            Click(form, "addSpectrumFileMainMenu");
            Assert.Equal(new[] { "A", "B", "C", "D", "E" }, Names(Set(form)));
            // Index 3 is D, the second column (k = 1) of its table: 10 + i, so skipping the first
            // gives 11, 12, 13.
            Assert.Equal(new[] { 11.0, 12, 13 }, Set(form)[3].Values.Skip(1).Take(3));

            var undo = Field<ToolStripMenuItem>(form, "undoToolStripMenuItem");
            var redo = Field<ToolStripMenuItem>(form, "redoToolStripMenuItem");
            // C, D and E from the two files are added in one undo step.
            Assert.Equal("Undo Add 2 spectra to list", undo.Text);
            Click(form, "undoToolStripMenuItem");
            Assert.Equal(new[] { "A", "B" }, Names(Set(form)));
            // Undo removes all three; the next undo step is the single file added before them.
            Assert.Equal(new[] { "Undo Add 1 spectrum to list", "Redo Add 2 spectra to list" }, new[] { undo.Text, redo.Text });
            Click(form, "redoToolStripMenuItem");
            Assert.Equal(5, Set(form).Count);
            Close(form);
        }

        [Fact]
        public void SaveSelectedSpectraWritesOnlyTheSelectedOnes()
        {
            MainForm form = ShowMainForm();
            Answer(Table("selected", "A", "B", "C"));
            Click(form, "openMainMenu");
            // The first spectrum is already selected after opening; selecting index 2 makes two
            // selected.
            Set(form)[2].Selected = true;
            // DoSelectionChanged notifies the form, and DoEvents lets the menu text update.
            Set(form).DoSelectionChanged();
            DoEvents();
            Assert.Equal("Save Selected Spectra As...", Field<ToolStripMenuItem>(form, "saveSelectedMainMenu").Text);
            string file = TempSpz("selection");
            Answer(file);
            Click(form, "saveSelectedMainMenu");

            var saved = new SpectraSet();
            saved.Load(file);
            Assert.Equal(new[] { "A", "C" }, Names(saved));
            // Saving a selection leaves the loaded set as it was.
            Assert.Equal(3, Set(form).Count);
            Close(form);
        }

        [Fact]
        public void SaveHistogramCountsOutOfRangeValuesInTheEdgeBinsAndLeavesOutNaN()
        {
            MainForm form = ShowMainForm();
            Answer(Table("histogram", "A"));
            Click(form, "openMainMenu");
            // NaN is left out, −5 counts in bin 0, 2.4 in bin 2, and both 1e12 and 70000 in the
            // top bin 65535: four counts in all.
            Set(form).Do(new ChangeValuesSpectrumCmd(new[] { double.NaN, 1e12, -5, 2.4, 70000 }, 0, Set(form)));
            string file = Path.Combine(Path.GetTempPath(), "FileEditList histogram.dat");
            File.Delete(file);
            Answer(file);
            Click(form, "saveHistogramMainMenu");
            string[] lines = File.ReadAllLines(file);
            Assert.Equal(new[] { "bin\tfrequency", "0\t1", "1\t0", "2\t1" }, lines.Take(4));
            Assert.Equal("65535\t2", lines.Last());
            Assert.Equal(4, lines.Skip(1).Sum(l => int.Parse(l.Split('\t')[1])));
            Close(form);
        }

        [Fact]
        public void ExitAsksToSaveModifiedDataAndCancelKeepsTheWindow()
        {
            MainForm form = ShowMainForm();
            string file = TempSpz("exit");
            // The second answer names the file for the save dialog that Save opens below.
            Answer(Table("exit", "A"), file);
            Click(form, "openMainMenu");
            Click(form, "saveMainMenu");
            Set(form).Do(new ChangeNameSpectrumCmd("changed", 0, Set(form)));

            Answer("Cancel");
            // Cancel on the save question keeps the window open.
            Click(form, "exitMainMenu");
            Assert.False(form.IsDisposed);
            // Yes saves to the file named above before the window closes.
            Answer("Yes");
            Click(form, "exitMainMenu");
            Assert.True(form.IsDisposed);
            var saved = new SpectraSet();
            saved.Load(file);
            Assert.Equal(new[] { "changed" }, Names(saved));
        }

        [Fact]
        public void ClearAllDeleteAndSelectAllChangeTheListUndoably()
        {
            MainForm form = ShowMainForm();
            Answer(Table("edit", "A", "B", "C"));
            Click(form, "openMainMenu");
            Click(form, "clearAllMainMenu");
            // Clear all empties the set as one undoable command.
            Assert.Equal(0, Set(form).Count);
            Assert.Equal("Undo Delete all spectra", Field<ToolStripMenuItem>(form, "undoToolStripMenuItem").Text);
            Click(form, "undoToolStripMenuItem");

            Click(form, "selectAllMainMenu");
            Assert.Equal(new[] { 0, 1, 2 }, Set(form).GetSelectedIndices());
            // Deselecting A leaves B and C to delete.
            Set(form)[0].Selected = false;
            Click(form, "deleteSelectedMainMenu");
            Assert.Equal(new[] { "A" }, Names(Set(form)));
            Assert.Equal("Undo Delete 2 spectra", Field<ToolStripMenuItem>(form, "undoToolStripMenuItem").Text);
            Close(form);
        }

        [Fact]
        public void SpectraListShowsHidesSelectsAndRenamesSpectra()
        {
            MainForm form = ShowMainForm();
            Answer(Table("list", "A", "B", "C"));
            Click(form, "openMainMenu");
            SpectraSet set = Set(form);
            var list = Field<SpectraList>(form, "spectraList1");
            var view = Field<ListView>(list, "listView1");

            // Unchecking an item hides its spectrum.
            view.Items[1].Checked = false;
            DoEvents();
            Assert.Equal(new[] { true, false, true }, set.ToArray().Select(sp => sp.Visible));
            Click(form, "hideAllToolStripButton");
            Assert.All(view.Items.Cast<ListViewItem>(), i => Assert.False(i.Checked));
            Click(form, "showAllToolStripButton");
            Assert.All(set.ToArray(), sp => Assert.True(sp.Visible));

            view.Items[2].Selected = true;
            DoEvents();
            Assert.Equal(new[] { 0, 2 }, set.GetSelectedIndices());
            // With more than one spectrum selected, SelectedIndex is below −1.
            Assert.True(set.SelectedIndex < -1);

            // A rename to the reserved current-spectrum name is refused by setting CancelEdit.
            var rejected = new LabelEditEventArgs(1, SpectraSet.CurrentSpectrumName);
            // The rename handler is called directly, by name, with the list view as the sender.
            Call(list, "listView1_AfterLabelEdit", view, rejected);
            Assert.True(rejected.CancelEdit);
            Call(list, "listView1_AfterLabelEdit", view, new LabelEditEventArgs(1, "renamed"));
            Assert.Equal(new[] { "A", "renamed", "C" }, Names(set));
            Assert.Equal("Undo Rename spectrum", Field<ToolStripMenuItem>(form, "undoToolStripMenuItem").Text);
            Close(form);
        }
    }
}
