using System;
using System.Drawing;
using System.Windows.Forms;
using AuxClasses;
using AuxControls;
using static AuxControls.Diagram;

namespace Inspective.Dialogs
{
    /// <summary>
    /// Debug > Show Temperature Log: plots the spectrometer panel's temperature log (the last
    /// 30 minutes) over the time before the newest reading. The main window calls Update after
    /// every reading while the window is visible.
    /// </summary>
    public class TemperatureLogForm : Form
    {
        private Diagram diagram1;

        public TemperatureLogForm()
        {
            InitializeComponent();
            diagram1.Layers.Add(new WindowLabelLayer("Waiting for temperature readings.", ContentAlignment.TopLeft, 0.0f, Color.Black));
        }

        /// <summary>
        /// Redraws the log. Both buffers are filled together; index 0 is the oldest reading.
        /// Readings below absolute zero mean "unknown" and are left out.
        /// </summary>
        public void Update(RingBuffer<DateTime> time, RingBuffer<float> temperature)
        {
            diagram1.Layers.Clear();
            int n = Math.Min(time.Count, temperature.Count);
            var minutes = new List<double>(n);
            var values = new List<double>(n);
            for (int i = 0; i < n; i++)
            {
                if (temperature[i] < -273.15f)
                    continue;
                minutes.Add((time[i] - time[n - 1]).TotalMinutes);
                values.Add(temperature[i]);
            }
            if (values.Count == 0)
            {
                diagram1.Layers.Add(new WindowLabelLayer("No temperature readings.", ContentAlignment.TopLeft, 0.0f, Color.Black));
                diagram1.DataChanged();
                return;
            }

            // The y axis spans the readings with half a degree to spare on each side.
            double min = double.MaxValue, max = double.MinValue;
            foreach (double v in values)
            {
                min = Math.Min(min, v);
                max = Math.Max(max, v);
            }
            diagram1.MinX = (float)Math.Min(minutes[0], -1.0);
            diagram1.MaxX = 0.0f;
            diagram1.MinY = (float)Math.Floor(min - 0.5);
            diagram1.MaxY = (float)Math.Ceiling(max + 0.5);
            diagram1.Layers.Add(new DoublePrecDataLayer(minutes, values, Color.Red, CurveStyle.Lines));
            diagram1.Layers.Add(new WindowLabelLayer("T = " + values[values.Count - 1].ToString("0.0") + " °C", ContentAlignment.TopLeft, 0.0f, Color.Black));
            diagram1.DataChanged();
        }

        private void InitializeComponent()
        {
            this.diagram1 = new Diagram();
            this.SuspendLayout();
            // 
            // diagram1
            // 
            this.diagram1.AxisLabelX = "time [min]";
            this.diagram1.AxisLabelY = "temperature [°C]";
            this.diagram1.Dock = DockStyle.Fill;
            this.diagram1.Name = "diagram1";
            this.diagram1.ShowGrid = true;
            // 
            // TemperatureLogForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.ClientSize = new System.Drawing.Size(500, 300);
            this.Controls.Add(this.diagram1);
            this.Name = "TemperatureLogForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Text = "Temperature Log";
            this.ResumeLayout(false);
        }
    }
}
