/*
 * Lists every pixel of the selected spectrum in a scrolling text box, one row per pixel with its
 * number, wavelength and value, under a label that names the selection. Assigning SpectraSet moves
 * the form's DataChanged and SelectedSpectrumChanged handlers from the old set to the new one and
 * fills the list at once. Either event later rebuilds the list through UpdateData. Closing the
 * form runs the same detaching routine. When exactly one spectrum is selected, each rebuild keeps
 * the reader's scroll position.
 */
using System;
using System.Text;
using System.Windows.Forms;
using SpectralData;

namespace Inspective
    {
    public class SpectrumValuesForm
        : Form
        {
        /// <summary>
        /// While this is null, UpdateData leaves the label and the text box as they are.
        /// </summary>
        private SpectraSet spectraSet;
        /// <summary>
        /// Win32 message that scrolls an edit control by lines. It is used to restore the saved
        /// position.
        /// </summary>
        private const int EM_LINESCROLL = 182;

        private System.ComponentModel.IContainer components;
        private Label label1;
        private TextBox textBox1;

        [System.Runtime.InteropServices.DllImport( "user32.dll" )]
        static extern int SetScrollPos( IntPtr hWnd, int nBar, int nPos, bool bRedraw );

        [System.Runtime.InteropServices.DllImport( "user32.dll" )]
        static extern int SendMessage( IntPtr hWnd, int wMsg, int wParam, int lParam );

        [System.Runtime.InteropServices.DllImport( "user32.dll" )]
        static extern int GetScrollPos( IntPtr hWnd, int nBar );

        public SpectrumValuesForm ()
            {
            InitializeComponent();
            }

        public SpectraSet SpectraSet
            {
            get
                {
                return spectraSet;
                }
            set
                {
                // The previous set stops refreshing this form, as at closing.
                SpectrumValuesForm_FormClosing( this, null );

                spectraSet = value;

                if (spectraSet == null)
                    {
                    return;
                    }

                spectraSet.DataChanged += UpdateData;
                spectraSet.SelectedSpectrumChanged += UpdateData;
                // Fills the label and the list immediately instead of waiting for the set's next
                // event.
                UpdateData( this, EventArgs.Empty );
                }
            }

        /// <summary>
        /// Detach from the set so it no longer refreshes, or keeps alive, this closed form. Without
        /// a set there is nothing to detach.
        /// </summary>
        private void SpectrumValuesForm_FormClosing ( object sender, FormClosingEventArgs e )
            {
            if (spectraSet == null)
                {
                return;
                }
            spectraSet.DataChanged -= UpdateData;
            spectraSet.SelectedSpectrumChanged -= UpdateData;
            }

        /// <summary>
        /// Sets the label from the selection code in SelectedIndex. Only for a single spectrum does
        /// it rewrite the full value list; with no selection, or with several spectra selected, the
        /// list is emptied. It handles both events, so sender and e are unused.
        /// </summary>
        public void UpdateData ( object sender, EventArgs e )
            {
            if (spectraSet == null)
                {
                return;
                }

            if (spectraSet.SelectedIndex == -1)
                {
                label1.Text = "No spectrum selected.";
                textBox1.Clear ();
                }
            else if (spectraSet.SelectedIndex < -1)
                {
                // A SelectedIndex below -1 holds the selected count as a negative number, so -4
                // shows "4 spectra selected."
                label1.Text = (-spectraSet.SelectedIndex).ToString () + " spectra selected.";
                textBox1.Clear ();
                }
            else
                {
                Spectrum spectrum = spectraSet [spectraSet.SelectedIndex];
                label1.Text = "Spectrum '" + spectrum.Name + "' selected.";

                // The position is read before Text is replaced, because new text starts the view
                // back at the top.
                int pos = GetScrollPos( textBox1.Handle, 1 );

                StringBuilder sb = new StringBuilder (spectrum.Length * 16); // "6666 1234.56  567301" plus end of the line...

                // Each row is right-aligned in widths of 6, 8 and 10 characters, so pixel 12 at
                // 532.1 with value 1500 prints as "    12  532.10   1500.00". Lambdas must hold at
                // least spectrum.Length entries, because it is indexed with the same pixel number.
                for (int pixel = 0; pixel < spectrum.Length; pixel++)
                    {
                    sb.AppendLine(String.Format( "{0,6:D}", pixel ) +
                                  String.Format( "{0,8:F2}", spectrum.Wavelengths.Lambdas[pixel] ) +
                                  String.Format( "{0,10:F2}", spectrum.Values[pixel] ));
                    }

                textBox1.Text = sb.ToString ();

                // With the caret at the start, the view begins at the top, so the line scroll
                // below moves it down by exactly pos lines.
                textBox1.SelectionStart = 0;

                // SetScrollPos moves only the thumb. EM_LINESCROLL with pos scrolls the text so
                // that the saved line is back at the top.
                SetScrollPos( textBox1.Handle, 1, pos, true );
                SendMessage( textBox1.Handle, EM_LINESCROLL, 0, pos );
                }
            }

        protected override void Dispose ( bool disposing )
            {
            if (disposing && components != null)
                {
                components.Dispose ();
                }
            base.Dispose( disposing );
            }

        /// <summary>
        /// The label sits above the text box. Only the text box is anchored on all sides, so it
        /// takes up any resizing, and the fixed-width Consolas font keeps the three number columns
        /// lined up.
        /// </summary>
        private void InitializeComponent ()
            {
            this.label1 = new Label ();
            this.textBox1 = new TextBox ();
            this.SuspendLayout ();
            //
            // label1
            //
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font( "Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point );
            this.label1.Location = new System.Drawing.Point( 12, 9 );
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size( 38, 15 );
            this.label1.TabIndex = 0;
            this.label1.Text = "label1";
            //
            // textBox1
            //
            this.textBox1.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.textBox1.Font = new System.Drawing.Font( "Consolas", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point );
            this.textBox1.Location = new System.Drawing.Point( 12, 27 );
            this.textBox1.Multiline = true;
            this.textBox1.Name = "textBox1";
            this.textBox1.ScrollBars = ScrollBars.Vertical;
            this.textBox1.Size = new System.Drawing.Size( 235, 463 );
            this.textBox1.TabIndex = 1;
            //
            // SpectrumValuesForm
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF( 96F, 96F );
            // Sizes are given for 96 DPI and scaled to the display's DPI at run time.
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size( 259, 502 );
            this.Controls.Add( this.textBox1 );
            this.Controls.Add( this.label1 );
            this.Name = "SpectrumValuesForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Text = "Spectrum Values";
            // Closing detaches from the set through the same routine that the SpectraSet setter
            // calls.
            this.FormClosing += new FormClosingEventHandler( this.SpectrumValuesForm_FormClosing );
            this.ResumeLayout( false );
            this.PerformLayout();
            }
        }
    }
