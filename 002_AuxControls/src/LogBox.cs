/*
 * Provides a multiline text box that collects log output through the ILogging methods. Lines
 * logged with LogText get a timestamp prefix, and warnings and errors are forced onto their own
 * line. StartNew clears the box lazily, on the next LogText. SaveToFile appends the text to a file
 * and then calls StartNew, so saved lines are cleared before new ones arrive.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using AuxClasses;

namespace AuxControls
{
    public class LogBox : TextBox, ILogging
    {
        /// <summary>
        /// While set, the visible text has already been saved or superseded, so the next LogText
        /// clears it first.
        /// </summary>
        private bool startNew = false;
        private bool addTimeStamp = true;
        private int numWarnings = 0;
        private int numErrors = 0;
        private bool fastUpdate = true;

        public bool AddTimeStamp { get { return addTimeStamp; } set { addTimeStamp = value; } }
        public bool FastUpdate { get { return fastUpdate; } set { fastUpdate = value; } }

        public LogBox()
        {
            this.Font = new Font("Consolas", 8.0f, FontStyle.Regular, GraphicsUnit.Point);
            this.Multiline = true;
            this.ScrollBars = ScrollBars.Vertical;
        }
        public void StartNew()
        {
            startNew = true;
            numWarnings = 0;
            numErrors = 0;
        }
        public void LogText(string text)
        {
            if (startNew)
            {
                this.Clear();
                startNew = false;
            }
            if (AddTimeStamp)
            {
                // Stamps only at a line start: LogText("a") then LogText("b") yields one stamped
                // line "a" followed by "b".
                if (Text == "" || this.Text.EndsWith(Environment.NewLine))
                {
                    this.AppendText(DateTime.Now.ToString() + " ");
                }
            }
            this.AppendText(text);
            if (fastUpdate) this.Update();
        }
        public void LogTextLine(string text)
        {
            this.LogText(text + Environment.NewLine);
        }
        public void LogWarning(string text)
        {
            // Appended directly, so this line break gets no timestamp.
            if (!Text.EndsWith(Environment.NewLine))
            {
                this.AppendText(Environment.NewLine);
            }
            this.LogText("WARNING: " + text + Environment.NewLine);
            numWarnings++;
        }
        public void LogError(string text)
        {

            if (!Text.EndsWith(Environment.NewLine))
            {
                this.AppendText(Environment.NewLine);
            }
            this.LogText("ERROR: " + text + Environment.NewLine);
            numErrors++;
        }
        public void SaveToFile(string Filename)
        {
            //only if new entries
            if (Text != "" && !startNew)
            {
                //append to existing file
                string currentText = "";
                // Saving is skipped while startNew is pending, since that text was already
                // written.
                if (File.Exists(Filename))
                {
                    currentText = File.ReadAllText(Filename) + Environment.NewLine;
                }
                File.WriteAllText(Filename, currentText + Text);
                this.AppendText("Log saved to file " + Filename);
                // The save notice stays visible until the next LogText clears it, so it is never
                // itself saved.
                this.StartNew();
            }
        }
    }
}
