using System;
using System.Reflection;
using System.Windows.Forms;

namespace Inspective
{
    /// <summary>
    /// Help > About: program title, version and copyright, all read from the assembly's
    /// attributes. AssemblyTitle is also the main window's title and the diagnostics file name.
    /// </summary>
    public class AboutBox : Form
    {
        private Label infoLabel;
        private Button okButton;

        public AboutBox()
        {
            InitializeComponent();
            this.Text = "About " + AssemblyTitle;
            var copyright = Assembly.GetExecutingAssembly().GetCustomAttribute<AssemblyCopyrightAttribute>();
            infoLabel.Text = AssemblyTitle + Environment.NewLine +
                "Version " + AssemblyVersion + Environment.NewLine +
                (copyright?.Copyright ?? "");
        }

        /// <summary>
        /// The AssemblyTitle attribute, or the file name of the program when it has none.
        /// </summary>
        public static string AssemblyTitle
        {
            get
            {
                var attribute = Assembly.GetExecutingAssembly().GetCustomAttribute<AssemblyTitleAttribute>();
                // An empty Title counts as missing, so the program's executable file name without
                // its extension is used instead.
                if (attribute != null && attribute.Title != "")
                    return attribute.Title;
                return System.IO.Path.GetFileNameWithoutExtension(Assembly.GetExecutingAssembly().Location);
            }
        }

        public static string AssemblyVersion => Assembly.GetExecutingAssembly().GetName().Version.ToString();

        private void InitializeComponent()
        {
            this.infoLabel = new Label();
            this.okButton = new Button();
            this.SuspendLayout();
            // 
            // infoLabel
            // 
            this.infoLabel.Location = new System.Drawing.Point(12, 12);
            this.infoLabel.Name = "infoLabel";
            this.infoLabel.Size = new System.Drawing.Size(296, 60);
            // 
            // okButton
            // 
            this.okButton.DialogResult = DialogResult.OK;
            this.okButton.Location = new System.Drawing.Point(233, 80);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(75, 23);
            this.okButton.Text = "OK";
            this.okButton.UseVisualStyleBackColor = true;
            // 
            // AboutBox
            // 
            this.AcceptButton = this.okButton;
            this.CancelButton = this.okButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.ClientSize = new System.Drawing.Size(320, 115);
            this.Controls.Add(this.infoLabel);
            this.Controls.Add(this.okButton);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AboutBox";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.ResumeLayout(false);
        }
    }
}
