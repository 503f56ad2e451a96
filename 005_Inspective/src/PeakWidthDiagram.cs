/*
 * Plots peak width (FWHM) against peak wavelength for the selected spectrum of a SpectraSet, and
 * redraws whenever the set's data or selection changes. Assigning SpectraSet unsubscribes from the
 * previous set and subscribes to the new one, and closing the form unsubscribes. UpdateData
 * rebuilds every layer from scratch and falls back to a text label when no spectrum, or several
 * spectra, are selected, or when no width is known. The top of the y axis is twice the median
 * width in auto mode, or yMaxBox in fixed mode. Dragging vertically on the plot rescales it and
 * switches to fixed mode.
 */
using System;
using System.Windows.Forms;
using SpectralData;
using AuxControls;
using System.Drawing;
using System.Collections.Generic;
using System.Linq;
using AuxClasses;
using static AuxControls.Diagram;

namespace Inspective
{
    public partial class PeakWidthDiagram : Form
    {
        private SpectraSet spectraSet;
        /// <summary>
        /// True from a mouse-down inside the vertical plot area until the next mouse-up;
        /// left-button moves rescale only while it is set.
        /// </summary>
        private bool dragY;
        /// <summary>
        /// Data-space y value that was under the cursor at mouse-down; the drag keeps this value
        /// under the cursor.
        /// </summary>
        private float mouseDownCoordinate;

        public PeakWidthDiagram()
        {
            InitializeComponent();
        }

        public SpectraSet SpectraSet
        {
            get => spectraSet;
            set
            {
                // The previous set stops redrawing this form, as at closing.
                PeakWidthDiagram_FormClosing(this, null);
                spectraSet = value;
                if (spectraSet == null)
                    return;
                // Both events lead to a full redraw, and the direct call draws the new set at once
                // instead of waiting for an event.
                spectraSet.DataChanged += UpdateData;
                spectraSet.SelectedSpectrumChanged += UpdateData;
                UpdateData(this, EventArgs.Empty);
            }
        }

        private void PeakWidthDiagram_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Null when no set is assigned; the setter also calls this with a null
            // FormClosingEventArgs, which is never read.
            if (spectraSet == null)
                return;
            spectraSet.DataChanged -= UpdateData;
            spectraSet.SelectedSpectrumChanged -= UpdateData;
        }

        /// <summary>
        /// Updates the entire diagram, redraws it.
        /// </summary>
        public void UpdateData(object sender, EventArgs e)
        {
            // Clearing first means every early return leaves a diagram that is empty or shows only
            // a label.
            diagram1.Layers.Clear();
            if (spectraSet == null || spectraSet.Wavelengths == null)
                return;

            diagram1.MinX = (float)spectraSet.Wavelengths.Minimum;
            diagram1.MaxX = (float)spectraSet.Wavelengths.Maximum;
            diagram1.MinY = 0.0f;
            diagram1.MaxY = 2.0f;
            diagram1.ShowGrid = false;

            // No spectrum is selected.
            if (spectraSet.SelectedIndex < 0)
            {
                diagram1.AxisLabelX = "";
                diagram1.AxisLabelY = "";
                if (spectraSet.Count > 0)
                {
                    // A SelectedIndex below -1 encodes a multi-selection whose negation is the
                    // count, so -3 shows "3 spectra selected."; -1 means nothing is selected.
                    if (spectraSet.SelectedIndex < -1)
                        diagram1.Layers.Add(new WindowLabelLayer((-spectraSet.SelectedIndex).ToString() + " spectra selected.",
                            ContentAlignment.TopLeft, 0.0f, Color.Black));
                    else
                        diagram1.Layers.Add(new WindowLabelLayer("No spectrum selected.", ContentAlignment.TopLeft,
                            0.0f, Color.Black));
                }
                return;
            }
            var spec = spectraSet[spectraSet.SelectedIndex];
            diagram1.AxisLabelX = spectraSet.Wavelengths.Unit.ToString();
            diagram1.AxisLabelY = "FWHM [" + spectraSet.Wavelengths.Unit.ToString() + "]";
            if (spec.Peaks.Count == 0)
            {
                diagram1.Layers.Add(new WindowLabelLayer("No peaks found in spectrum.", ContentAlignment.TopLeft,
                    0.0f, Color.Black));
                return;
            }

            // Plot the widths vs position.
            var peakLambdas = new List<double>(spec.Peaks.Count);
            var peakWidths = new List<double>(spec.Peaks.Count);
            for (int i = 0; i < spec.Peaks.Count; i++)
            {
                var w = spec.Peaks[i].GetWidth(spectraSet.Wavelengths);
                // Widths of zero or less are dropped together with their wavelength, so both lists
                // stay paired by index.
                if (w > 0)
                {
                    peakLambdas.Add(spectraSet.Wavelengths.GetLambda(spec.Peaks[i].PositionIndex));
                    peakWidths.Add(w);
                }
            }

            if (peakWidths.Count == 0)
            {
                diagram1.Layers.Add(new WindowLabelLayer("Cannot determine any peak widths.",
                    ContentAlignment.TopLeft, 0.0f, Color.Black));
                return;
            }

            // Draw the plot.
            var xAxis = peakLambdas.ToArray();
            var yAxis = peakWidths.ToArray();
            var median = FastMedian.Median(peakWidths);
            // The integer division picks the index: 7 widths give (7-1)/3 = 2.
            var top33 = FastMedian.NthOrderStatistic(peakWidths, (peakWidths.Count - 1) / 3);

            if (autoScaleRadioButton.Checked)
            {
                // For example, a median of 0.8 gives MaxY 1.6, with MinY still at 0 from above.
                diagram1.MaxY = (float)median * 2.0f;
            }
            else
            {
                diagram1.MaxY = yMaxBox.Value;
            }
            // Experimental mode adds a second line at the order statistic and draws the median in
            // a stronger color.
            if (Properties.Settings.Default.ExperimentalFeatures)
            {
                diagram1.Layers.Add(new HorizontalLineLayer(median, Color.Blue));
                diagram1.Layers.Add(new HorizontalLineLayer(top33, Color.LightBlue));
            }
            else
            {
                diagram1.Layers.Add(new HorizontalLineLayer(median, Color.LightBlue));
            }
            diagram1.Layers.Add(new DoublePrecDataLayer(xAxis, yAxis, Color.Black, CurveStyle.Points));
            diagram1.ShowGrid = true;
        }

        private void fixedScaleRadioButton_CheckedChanged(object sender, EventArgs e)
        {
            yMaxBox.Enabled = fixedScaleRadioButton.Checked;
        }

        private void diagram1_MouseDown(object sender, MouseEventArgs e)
        {
            // Presses in the top or bottom margin never start a drag.
            if (e.Y > diagram1.BorderTop && e.Y < diagram1.Height - diagram1.BorderBottom)
            {
                mouseDownCoordinate = diagram1.canvasToCoordY(e.Y);
                dragY = true;
            }
        }

        private void diagram1_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left && dragY)
            {
                float movementValue = diagram1.canvasToCoordY(e.Y);
                // Worked case: MinY 0, MaxY 2, pressed at 1, now at 0.5 gives MaxY = 2 / 0.5 * 1 =
                // 4, so the grabbed value moves to the cursor. Positions at or below MinY are
                // skipped, since they would divide by zero or invert the range.
                if (movementValue > diagram1.MinY && mouseDownCoordinate > diagram1.MinY)
                {
                    diagram1.MaxY = diagram1.MinY + ((diagram1.MaxY - diagram1.MinY) /
                        (movementValue - diagram1.MinY) * (mouseDownCoordinate - diagram1.MinY));
                }
                // Switching to fixed and copying MaxY into yMaxBox means the next UpdateData keeps
                // the dragged scale instead of replacing it with the auto value.
                fixedScaleRadioButton.Checked = true;
                yMaxBox.Value = diagram1.MaxY;
            }
        }

        private void diagram1_MouseUp(object sender, MouseEventArgs e)
        {
            dragY = false;
        }
    }
}
