/*
 * Draws a set of spectra on a Diagram with overlay layers and lets the user pan, zoom and pick a
 * wavelength range with the mouse. Assigning SpectraSet subscribes to its events: data changes go
 * to RescaleAndDraw, which rebuilds the layer list (five overlays, then one data layer per
 * spectrum) and then calls UpdateVisibility. UpdateVisibility recolors and shows or hides layers,
 * works out the y extent of the shown data and applies auto scaling. The mouse and wheel handlers
 * read that extent (allSpectraMinY/MaxY, autoScaleMinY/MaxY) to keep data in view.
 * UpdateVisibility assumes RescaleAndDraw has already built layers matching the current spectrum
 * count.
 */
using AuxClasses;
using AuxControls;
using static AuxControls.Diagram;
using SpectralData;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Inspective
{
    public partial class SpectrumDiagram : UserControl
    {
        /// <summary>
        /// Index in diagram1.Layers of the data layer for spectrum 0; spectrum i sits at
        /// firstDataLayerIndex + i. It stays -1 until RescaleAndDraw has run, and is 5 after, one
        /// past the five overlay layers.
        /// </summary>
        private int firstDataLayerIndex = -1;
        private SpectraSet spectraSet;
        /// <summary>
        /// Compared with the common intensity unit of the shown spectra in UpdateVisibility to
        /// choose fixed y ranges for percent and absorbance data.
        /// </summary>
        private readonly Unit unitPercent = new("%");
        private readonly Unit unitAbsorbance = new("AU");
        /// <summary>
        /// Finite y extent of the spectra currently shown, set by UpdateVisibility (0 and 100 when
        /// nothing is shown); the drag and wheel handlers use it to keep the data on screen.
        /// </summary>
        private float allSpectraMinY;
        private float allSpectraMaxY;
        /// <summary>
        /// Y extent that auto scaling would apply, with headroom on top and zero included; wheel
        /// zoom out stops at these bounds when the view started inside them.
        /// </summary>
        private float autoScaleMinY;
        private float autoScaleMaxY;
        /// <summary>
        /// Last wavelength range applied to the x axis, so that new data over the same range keeps
        /// the user's horizontal pan and zoom; both start at 0.
        /// </summary>
        private double currentWavelengthMin;
        private double currentWavelengthMax;
        /// <summary>
        /// Overlay layers are created once and added again on every rebuild, so data set on them
        /// with SetData survives a RescaleAndDraw.
        /// </summary>
        readonly FillAreaDataLayer fillAreaLayer;
        readonly HorizontalSelectionLayer selectedRangeLayer;
        readonly ReferenceLinesLayer refLinesLayer;
        readonly WindowLabelLayer overloadWarningLayer;
        readonly PeakLabelsLayer peakPositionLayer;
        readonly ColorScale spectrumColors;
        private float mouseStartXD, mouseStartYD;  // spectrum coordinates of mouse start
        private int mouseStartX, mouseStartY;      // canvas coordinates of mouse start
        private int selectingSlideDistStart, selectingSlideDistEnd; // distance between point where the mouse was pressed and the line to move
        private bool draggingX = false; // interactive horizontal movement going on
        private bool draggingY = false; // interactive vertical movement going on

        /// <summary>
        /// Range edit mode chosen in MouseDown, applied in MouseMove and reset in MouseUp.
        /// </summary>
        private SelectingMode selecting = SelectingMode.None;
        /// <summary>
        /// Fraction of the vertical extent that the data must still reach into from the bottom and
        /// top edges during a vertical drag; set in MouseDown.
        /// </summary>
        private float minVis;

        /// <summary>
        /// Builds the overlays hidden, with ZPosition 0 for fill, selection and reference lines and
        /// 3 for the labels; data layers get 1 or 2 in UpdateVisibility, so labels stay on top. The
        /// layers are added to the diagram only by RescaleAndDraw.
        /// </summary>
        public SpectrumDiagram()
        {
            InitializeComponent();
            // The wheel handler is hooked up here, while the other mouse handlers are attached in
            // InitializeComponent.
            diagram1.MouseWheel += new MouseEventHandler(Diagram1_MouseWheel);
            // Overrides the designer's selection color with translucent black.
            diagram1.SelectionColor = Color.FromArgb(50, 0, 0, 0);
            spectrumColors = new SpectrumColors();
            label1.Text = "";
            fillAreaLayer = new FillAreaDataLayer(null, null, null)
            {
                Visible = false,
                ZPosition = 0
            };
            selectedRangeLayer = new HorizontalSelectionLayer(-1.0, -1.0)
            {
                Visible = false,
                ZPosition = 0
            };
            refLinesLayer = new ReferenceLinesLayer(null, null, null, null)
            {
                Visible = false,
                ZPosition = 0
            };
            // The only overlay not created hidden; UpdateVisibility hides it unless a selected
            // spectrum has a load level above 1.
            overloadWarningLayer = new WindowLabelLayer("OVERLOAD",
                ContentAlignment.TopCenter, 0.0f, Color.Red)
            {
                ZPosition = 3
            };
            peakPositionLayer = new PeakLabelsLayer(null, null, null, Color.Black)
            {
                Visible = false,
                ZPosition = 3
            };
        }

        /// <summary>
        /// The setter does not draw; drawing starts when the set raises DataChanged. A null value
        /// is stored and RescaleAndDraw then returns at once.
        /// </summary>
        public SpectraSet SpectraSet
        {
            get { return spectraSet; }
            set
            {
                spectraSet = value;
                if (spectraSet == null)
                    return;
                spectraSet.DataChanged += RescaleAndDraw;
                spectraSet.VisibilityChanged += UpdateVisibility;
                spectraSet.SelectedSpectrumChanged += UpdateVisibility;
                spectraSet.SelectedRangeChanged += SpectraSet_SelectedRangeChanged;
            }
        }

        public bool ShowGrid { get => gridCheckBox.Checked; set => gridCheckBox.Checked = value; }
        /// <summary>
        /// The setter has no effect while the checkbox is hidden, which SetReferenceLinesFile does
        /// when no reference file could be loaded.
        /// </summary>
        public bool ShowReferenceLines { get => referenceLinesCheckBox.Checked;
            set 
            { 
                if (referenceLinesCheckBox.Visible) 
                    referenceLinesCheckBox.Checked = value; 
            } 
        }

        /// <summary>
        /// Rebuilds the layer list from scratch: the five overlays first, then one
        /// DoublePrecDataLayer per spectrum in set order, so layer positions match spectrum
        /// indices. Exceptions are rethrown with a suffix naming the step, and UpdateVisibility
        /// finishes the job.
        /// </summary>
        private void RescaleAndDraw(object sender, EventArgs e)
        {
            try
            {
                if (spectraSet == null)
                    return;
                // Curve style is fixed when a layer is created, which is why the Points checkbox
                // is wired to this full rebuild.
                CurveStyle curveStyle = showPointsCheckBox.Checked ? CurveStyle.Points : CurveStyle.Lines;
                diagram1.Layers.Clear();
                diagram1.Layers.Add(fillAreaLayer);
                diagram1.Layers.Add(selectedRangeLayer);
                diagram1.Layers.Add(refLinesLayer);
                diagram1.Layers.Add(overloadWarningLayer);
                diagram1.Layers.Add(peakPositionLayer);
                firstDataLayerIndex = diagram1.Layers.Count;
                // All data layers take the same wavelength array as x values and each spectrum's
                // values as y.
                for (int index = 0; index < spectraSet.Count; ++index)
                    diagram1.Layers.Add(new DoublePrecDataLayer(spectraSet.Wavelengths.Lambdas, 
                                            spectraSet[index].Values, 
                                            spectraSet[index].Color, curveStyle));
                if (spectraSet.Wavelengths == null)
                {
                    diagram1.AxisLabelX = "";
                    selectedRangeLayer.Visible = false;
                }
                else
                {
                    diagram1.AxisLabelX = spectraSet.Wavelengths.GetLongUnitString();
                    // Reset the horizontal extent only when the wavelength range has changed:
                    if (currentWavelengthMin != spectraSet.Wavelengths.Minimum || currentWavelengthMax != spectraSet.Wavelengths.Maximum)
                    {
                        // Example: new data over the same 400 to 700 range keeps the current x
                        // view; data over 300 to 800 resets the axis to that range.
                        currentWavelengthMin = spectraSet.Wavelengths.Minimum;
                        currentWavelengthMax = spectraSet.Wavelengths.Maximum;
                        diagram1.MinX = (float)currentWavelengthMin;
                        diagram1.MaxX = (float)currentWavelengthMax;
                    }
                    // The selection layer mirrors the wavelength selection; a negative start means
                    // nothing is selected and the layer is hidden.
                    selectedRangeLayer.SelectionStart = spectraSet.Wavelengths.SelectedRangeStart;
                    selectedRangeLayer.SelectionEnd = spectraSet.Wavelengths.SelectedRangeEnd;
                    selectedRangeLayer.Visible = spectraSet.Wavelengths.SelectedRangeStart >= 0;
                }
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message + " while updating diagram.");
            }
            // Reached only with a non-null set, because the early return inside the try leaves the
            // method.
            UpdateVisibility(sender, e);
        }

        /// <summary>
        /// Updates everything that needs no new layers: colors, visibility, z order, the y extent
        /// and auto scale, fill area, peak labels and the overload flag. It handles the visibility
        /// and selection events and the overlay checkboxes.
        /// </summary>
        private void UpdateVisibility(object sender, EventArgs e)
        {
            try
            {
                // Tracks the common y unit: an empty unit means none seen yet, the first shown
                // spectrum sets it, and any later differing unit turns it to null. Example: one
                // spectrum in % and one in AU gives null and the label "mixed units".
                Unit yUnit = new Unit();
                overloadWarningLayer.Visible = false;
                fillAreaLayer.Visible = false;
                peakPositionLayer.Visible = false;
                // If at least one spectrum is marked visible, show the visible ones; otherwise show the selected ones.
                bool anyVisible = false;
                for (int index = 0; index < spectraSet.Count; ++index)
                    if (spectraSet[index].Visible)
                    {
                        anyVisible = true;
                        break;
                    }
                // Update colors
                for (int index = 0; index < spectraSet.Count; ++index)
                {
                    // Unselected spectra get a light gray when dimming is on; otherwise their own
                    // color is put back, so turning dimming off restores them.
                    Color color = spectraSet[index].Color;
                    if (dimUnselectedCheckBox.Checked && !spectraSet[index].Selected)
                        color = Color.FromArgb(240, 240, 240);
                    (diagram1.Layers[firstDataLayerIndex + index] as DoublePrecDataLayer).Color = color;
                }
                if (spectraSet.Count > 0)
                {
                    // Sentinels that the first finite value replaces; if nothing is shown they
                    // survive and are replaced with 0 and 100 below.
                    allSpectraMinY = float.MaxValue;
                    allSpectraMaxY = float.MinValue;
                    for (int index = 0; index < spectraSet.Count; ++index)
                        if (anyVisible ? spectraSet[index].Visible : spectraSet[index].Selected)
                        {
                            if (yUnit != null)
                            {
                                if (yUnit.IsEmpty)
                                    yUnit = spectraSet[index].IntensityUnit;
                                else if (yUnit != spectraSet[index].IntensityUnit)
                                    yUnit = null;
                            }
                            float singleSpectrumMin = (float)spectraSet[index].Minimum;
                            float singleSpectrumMax = (float)spectraSet[index].Maximum;
                            if (!float.IsFinite(singleSpectrumMin) || !float.IsFinite(singleSpectrumMax))
                            {   // NaN and infinities as minimum and maximum indicate a problem: Find it and take only the following data:
                                singleSpectrumMin = float.MaxValue;
                                singleSpectrumMax = float.MinValue;
                                // Example: values 1, NaN, 3 give min 1 and max 3. If every value
                                // is non-finite the sentinels stay and this spectrum does not
                                // widen the range.
                                for (int line = 0; line < spectraSet[index].Length; ++line)
                                {
                                    float value = (float)spectraSet[index].Values[line];
                                    if (float.IsFinite(value))
                                    {
                                        if (value < singleSpectrumMin)
                                            singleSpectrumMin = value;
                                        if (value > singleSpectrumMax)
                                            singleSpectrumMax = value;
                                    }
                                }
                            }
                            if (singleSpectrumMin < allSpectraMinY)
                                allSpectraMinY = singleSpectrumMin;
                            if (singleSpectrumMax > allSpectraMaxY)
                                allSpectraMaxY = singleSpectrumMax;
                        }
                    if (yUnit == null)
                        diagram1.AxisLabelY = "mixed units";
                    else if (yUnit.IsEmpty)
                        diagram1.AxisLabelY = "intensity";
                    else
                        diagram1.AxisLabelY = yUnit.ToString();
                    if (allSpectraMinY == float.MaxValue) // No data at all
                        allSpectraMinY = 0.0f;
                    if (allSpectraMaxY == float.MinValue) // No data at all
                        allSpectraMaxY = 100.0f;
                    if (allSpectraMaxY <= allSpectraMinY + 1e-39f) // Avoid exception caused when a diagram extent is zero (32 bit float can represent values down to 1.18e-38)
                    {
                        // Example: a flat spectrum at 5 gives the range 4 to 6 instead of a zero
                        // extent.
                        --allSpectraMinY;
                        ++allSpectraMaxY;
                    }
                    // Up to 7% blank space on top:
                    if (allSpectraMaxY > 0.0f)
                        autoScaleMaxY = allSpectraMaxY * 1.07f;
                    else
                        autoScaleMaxY = allSpectraMaxY * 0.93f;
                    // The auto range includes zero so the baseline shows. Example: data from 12 to
                    // 80 gives 0 to 85.6; a maximum of -10 gives -9.3, since 0.93 moves a negative
                    // value upward.
                    autoScaleMinY = Math.Min(allSpectraMinY, 0.0f);
                    // Auto scaling also resets the x axis to the full wavelength range.
                    if (autoScaleCheckBox.Checked)
                    {
                        diagram1.MinX = (float)spectraSet.Wavelengths.Minimum;
                        diagram1.MaxX = (float)spectraSet.Wavelengths.Maximum;
                        // Percent data spans -10 up to the auto maximum held within 110 to 200.
                        // Example: a 50% peak gives 53.5, raised to 110; a 300% peak is capped at
                        // 200.
                        if (yUnit == unitPercent)
                        {
                            diagram1.MinY = -10;
                            diagram1.MaxY = Math.Min(200, Math.Max(110, autoScaleMaxY));
                        }
                        else if (yUnit == unitAbsorbance)
                        {
                            diagram1.MinY = -0.2f;
                            diagram1.MaxY = autoScaleMaxY;
                        }
                        else
                        {
                            diagram1.MinY = autoScaleMinY;
                            diagram1.MaxY = autoScaleMaxY;
                        }
                        // A log axis cannot show zero or less, so the minimum is set a configured
                        // number of decades below the maximum. Example: MaxY 1000 with 3 decades
                        // gives MinY 1.
                        if (diagram1.LogY && diagram1.MinY <= 0.0f)
                            diagram1.MinY = diagram1.MaxY * (float)Math.Pow(10.0,
                                -Properties.Settings.Default.LogAxisDefaultNumDecades);
                    }
                    // Data layers use the same shown rule as the range scan, and selected spectra
                    // get ZPosition 2 so they draw above unselected ones at 1.
                    for (int index = 0; index < spectraSet.Count; ++index)
                    {
                        if (spectraSet[index].Selected && spectraSet[index].LoadLevel > 1.0)
                            overloadWarningLayer.Visible = true;
                        diagram1.Layers[firstDataLayerIndex + index].Visible = anyVisible ? spectraSet[index].Visible : spectraSet[index].Selected;
                        diagram1.Layers[firstDataLayerIndex + index].ZPosition = spectraSet[index].Selected ? 2 : 1;
                    }
                    // The fill area is the highest value at each wavelength over the selected,
                    // shown spectra, drawn with the spectrum color scale beneath the curves.
                    if (spectrumColorsCheckBox.Checked)
                    {
                        int numWavelengths = spectraSet.Wavelengths.Length;
                        double[] highestValue = new double[spectraSet.Wavelengths.Length];
                        for (int line = 0; line < numWavelengths; ++line)
                            highestValue[line] = double.MinValue;
                        // For all selected spectra:            
                        for (int index = 0; index < spectraSet.Count; ++index)
                            if (spectraSet[index].Selected && diagram1.Layers[firstDataLayerIndex + index].Visible)
                            {
                                // For each wavelength:
                                double[] values = spectraSet[index].Values;
                                for (int line = 0; line < numWavelengths; ++line)
                                    if (values[line] > highestValue[line])
                                        highestValue[line] = values[line];
                            }
                        if (highestValue[0] != double.MinValue) // Has at least one spectrum been selected?
                        {
                            fillAreaLayer.SetData(spectraSet.Wavelengths.Lambdas, highestValue, spectrumColors);
                            fillAreaLayer.Visible = true;
                        }
                    }
                    // Peak labels are drawn only for the spectrum at SelectedIndex and only when
                    // its layer is shown.
                    if (peakPositionsCheckBox.Checked && spectraSet.SelectedIndex >= 0
                        && diagram1.Layers[firstDataLayerIndex + spectraSet.SelectedIndex].Visible)
                    {
                        List<SpectrumPeak> peaks = spectraSet[spectraSet.SelectedIndex].Peaks;
                        double[] positions = new double[peaks.Count];
                        double[] heights = new double[peaks.Count];
                        string[] labels = new string[peaks.Count];
                        // Coarser pixels need fewer decimals. Example: average width 0.5 labels a
                        // peak "532.1"; width 0.2 labels it "532.12".
                        string posFormat = spectraSet.Wavelengths.AveragePixelWidth > 0.4 ? "0.0" : "0.00";
                        for (int peak = 0; peak < peaks.Count; ++peak)
                        {
                            // Peaks hold a pixel index; GetLambda turns it into the wavelength
                            // used for both position and label.
                            positions[peak] = spectraSet.Wavelengths.GetLambda(peaks[peak].PositionIndex);
                            heights[peak] = peaks[peak].Height;
                            labels[peak] = positions[peak].ToString(posFormat);
                        }
                        peakPositionLayer.SetData(positions, heights, labels, Color.FromArgb(80, 80, 80));
                        peakPositionLayer.Visible = true;
                    }
                    // Reference lines follow the checkbox only when there are spectra, as this
                    // step sits inside the Count check.
                    refLinesLayer.Visible = referenceLinesCheckBox.Checked;
                }
                // A single redraw request after all layer changes.
                diagram1.DataChanged();
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message + " while updating diagram visibility.");
            }
        }

        /// <summary>
        /// Replaces every layer with one custom painting layer. Until RescaleAndDraw rebuilds the
        /// list, the indices UpdateVisibility uses do not point at data layers.
        /// </summary>
        public void SingleCustomLayer(PaintEventHandler drawQuickStartScreen)
        {
            diagram1.Layers.Clear();
            diagram1.Layers.Add(new CustomGraphicsLayer(drawQuickStartScreen));
            diagram1.DataChanged();
        }

        private void gridCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            diagram1.ShowGrid = gridCheckBox.Checked;
        }

        private void logYCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            diagram1.LogY = logYCheckBox.Checked;
            // Same lower bound rule as auto scaling: a non-positive minimum becomes the maximum
            // divided by ten to the configured number of decades.
            if (diagram1.LogY && diagram1.MinY <= 0.0f)
                diagram1.MinY = diagram1.MaxY * (float)Math.Pow(10.0, -Properties.Settings.Default.LogAxisDefaultNumDecades);
        }

        public Color DiagramColor { get { return diagram1.DiagramColor; } }

        /// <summary>
        /// Left button only. The start is stored in canvas and data coordinates. Each drag
        /// direction is enabled only when the press lies strictly inside that axis range, so a
        /// press below the plot pans only in x and one left of it only in y.
        /// </summary>
        private void diagram1_MouseDown(object sender, MouseEventArgs e)
        {
            if (spectraSet == null || spectraSet.Count == 0)
                return;
            if (e.Button == MouseButtons.Left)
            {
                mouseStartX = e.X;
                mouseStartY = e.Y;
                mouseStartXD = diagram1.canvasToCoordX(e.X);
                mouseStartYD = diagram1.canvasToCoordY(e.Y);
                draggingX = mouseStartXD > diagram1.MinX && mouseStartXD < diagram1.MaxX;
                draggingY = mouseStartYD > diagram1.MinY && mouseStartYD < diagram1.MaxY;
                selecting = SelectingMode.None;
                // With the select tool, a press inside the plot edits the wavelength range instead
                // of panning.
                if (draggingX && draggingY && selectToolButton.Checked)
                {
                    // Start a selection on empty canvas?
                    draggingX = false;
                    draggingY = false;
                    if (spectraSet.Wavelengths.SelectedRangeStart < 0.0)
                    {
                        // No range selected yet: Start a new one at the mouse position:
                        spectraSet.Wavelengths.SelectedRangeStart = mouseStartXD; // But not diagram1.MinX.
                        spectraSet.Wavelengths.SelectedRangeEnd = mouseStartXD; // But not diagram1.MaxX.
                        selecting = SelectingMode.Right; // Allow expanding
                    }
                    else
                    {
                        // Range edges are rounded to whole pixels for hit testing.
                        int x1 = (int)(diagram1.coordToCanvasX((float)spectraSet.Wavelengths.SelectedRangeStart) + 0.5f);
                        int x2 = (int)(diagram1.coordToCanvasX((float)spectraSet.Wavelengths.SelectedRangeEnd) + 0.5f);
                        // Two pixels at 96 dpi, scaled with integer division; at 144 dpi this
                        // gives 3.
                        int tolerance = 2 * this.DeviceDpi / 96;
                        // Example with edges at 100 and 200 and tolerance 2: a press at 150 slides
                        // the range, 99 grabs the left edge, 201 the right, and 250 clears the
                        // range. Ctrl slides from anywhere. The stored offsets keep the range's
                        // pixel width while sliding.
                        if ( (e.X >= x1 + tolerance && e.X <= x2 - tolerance) || Control.ModifierKeys == Keys.Control)
                        {
                            selecting = SelectingMode.Slide; // Slide selection
                            selectingSlideDistStart = x1 - e.X;
                            selectingSlideDistEnd = x2 - e.X;
                        }
                        else if (e.X >= x1 - tolerance && e.X < x1 + tolerance)
                            selecting = SelectingMode.Left; // Move left side
                        else if (e.X > x2 - tolerance && e.X <= x2 + tolerance)
                            selecting = SelectingMode.Right; // Move right side
                        else
                        {
                            // A new selection is to be placed:
                            spectraSet.Wavelengths.SelectedRangeStart = -1;
                            spectraSet.Wavelengths.SelectedRangeEnd = -1;
                            selecting = SelectingMode.None;
                        }
                    }
                    // Tells listeners, including SpectraSet_SelectedRangeChanged, which redraws
                    // the selection layer.
                    spectraSet.DoSelectedRangeChanged();
                }
                if (draggingY)
                {
                    // By default the data must keep 5% of the height in view (1e-10 on a log
                    // axis). If it is already nearer an edge, the current fraction is used so the
                    // view does not jump. Example: MinY 0, MaxY 100, data maximum 3 gives 0.03.
                    minVis = diagram1.LogY ? 1E-10f : 0.05f;
                    if (allSpectraMaxY < diagram1.MinY + (diagram1.MaxY - diagram1.MinY) * minVis)
                        minVis = (allSpectraMaxY - diagram1.MinY) / (diagram1.MaxY - diagram1.MinY);
                    if (allSpectraMinY > diagram1.MaxY - (diagram1.MaxY - diagram1.MinY) * minVis)
                        minVis = (diagram1.MaxY - allSpectraMinY) / (diagram1.MaxY - diagram1.MinY);
                }
                // Hand while panning, resize arrows on a range edge, cross while sliding.
                if (draggingX || draggingY)
                    diagram1.Cursor = Cursors.Hand;
                else if (selecting == SelectingMode.Left || selecting == SelectingMode.Right)
                    diagram1.Cursor = Cursors.SizeWE;
                else if (selecting == SelectingMode.Slide)
                    diagram1.Cursor = Cursors.Cross;
            }
        }

        /// <summary>
        /// With the left button held it pans, zooms or edits the range; with no button it only
        /// picks the cursor.
        /// </summary>
        private void diagram1_MouseMove(object sender, MouseEventArgs e)
        {
            if (spectraSet == null || spectraSet.Count == 0)
                return;
            if (e.Button == MouseButtons.Left)
            {
                // Any pan or zoom turns auto scaling off so the next UpdateVisibility keeps the
                // user's view; unchecking does not redraw.
                if (draggingX || draggingY)
                    autoScaleCheckBox.Checked = false;
                if (draggingX)
                {
                    // Both bounds move by the drag distance in data units. Because the axis moves
                    // with the mouse, the start value stays under the cursor and mouseStartXD
                    // needs no update.
                    float mouseX = diagram1.canvasToCoordX(e.X);
                    diagram1.MinX -= (mouseX - mouseStartXD);
                    diagram1.MaxX -= (mouseX - mouseStartXD);
                    // Each bound is clamped on its own, so pushing past an end pins that bound
                    // without moving the other back.
                    if (diagram1.MinX < spectraSet.Wavelengths.Minimum)
                        diagram1.MinX = (float)spectraSet.Wavelengths.Minimum;
                    if (diagram1.MaxX > spectraSet.Wavelengths.Maximum)
                        diagram1.MaxX = (float)spectraSet.Wavelengths.Maximum;
                }
                if (draggingY)
                {
                    if (Control.ModifierKeys == Keys.Control)
                    {
                        if (diagram1.LogY)
                        {
                            // Scaling both bounds by one ratio pans a log axis. Example: start at
                            // 10, cursor now at 20, the bounds are halved and 10 appears under the
                            // cursor again.
                            float zoom = diagram1.canvasToCoordY(e.Y) / mouseStartYD;
                            diagram1.MinY /= zoom;
                            diagram1.MaxY /= zoom;
                            // Keeps the bounds within 1e-20 to 1e20 while keeping their ratio.
                            if (diagram1.MinY < 1E-20f)
                            {
                                diagram1.MaxY *= 1E-20f / diagram1.MinY;
                                diagram1.MinY = 1E-20f;
                            }
                            if (diagram1.MaxY > 1E+20f)
                            {
                                diagram1.MinY *= 1E+20f / diagram1.MaxY;
                                diagram1.MaxY = 1E+20f;
                            }
                        }
                        else
                        {
                            float mouseY = diagram1.canvasToCoordY(e.Y);
                            diagram1.MinY -= (mouseY - mouseStartYD);
                            diagram1.MaxY -= (mouseY - mouseStartYD);
                            float outOfView;    // Negative: Out of view (good); Positive: Screen border moved right of maximum/left of minimum.
                            // Positive when the data maximum sits below the line minVis up from
                            // the bottom; both bounds then shift down. Example: MinY 8, MaxY 108,
                            // minVis 0.05, data maximum 10: the line is 13, so the view shifts by
                            // 3 to 5 to 105.
                            outOfView = diagram1.MinY * (1.0f - minVis) + diagram1.MaxY * minVis - allSpectraMaxY;
                            if (outOfView > 0.0f) // allSpectraMaxY border moved below border border at 95%
                            {
                                diagram1.MinY -= outOfView;
                                diagram1.MaxY -= outOfView;
                            }
                            // Mirror check: the data minimum must stay below the line minVis down
                            // from the top.
                            outOfView = allSpectraMinY - (diagram1.MaxY * (1.0f - minVis) + diagram1.MinY * minVis);
                            if (outOfView > 0.0f)
                            {
                                diagram1.MinY += outOfView;
                                diagram1.MaxY += outOfView;
                            }
                        }
                    }
                    else
                    {   // mouseStartY at y coordinate of SelectedPoint (y=0), mouse at the moved point; relative zoom:
                        // Stretches the axis about MinY so the start value lands under the cursor.
                        // Example: MinY 0, MaxY 100, start 50, cursor at 25 gives MaxY 200.
                        float zoom = diagram1.canvasToCoordY(e.Y) - diagram1.MinY;
                        if (zoom > 0.0f) // May be 0 or negative if just started with scalebars
                        {
                            diagram1.MaxY = diagram1.MinY + (diagram1.MaxY - diagram1.MinY) / zoom * (mouseStartYD - diagram1.MinY);
                            // Solves MinY + (MaxY - MinY) * minVis = data maximum for MaxY, so the
                            // data still reaches the minVis line.
                            if (allSpectraMaxY < diagram1.MinY + (diagram1.MaxY - diagram1.MinY) * minVis)
                                diagram1.MaxY = (allSpectraMaxY - diagram1.MinY * (1.0f - minVis)) / minVis;
                            // Likewise the data minimum must stay below the line minVis down from
                            // the top.
                            if (allSpectraMinY > diagram1.MaxY - (diagram1.MaxY - diagram1.MinY) * minVis)
                                diagram1.MaxY = (allSpectraMinY - diagram1.MinY * minVis) / (1.0f - minVis);
                        }
                    }
                }
                if (selecting != SelectingMode.None)
                {
                    switch (selecting)
                    {
                        case SelectingMode.Left:
                            spectraSet.Wavelengths.SelectedRangeStart = diagram1.canvasToCoordX(e.X);
                            break;
                        case SelectingMode.Slide:
                            // Both edges keep their pixel offsets from the cursor, so the range
                            // moves without changing its width on screen.
                            spectraSet.Wavelengths.SelectedRangeStart = diagram1.canvasToCoordX(e.X + selectingSlideDistStart);
                            spectraSet.Wavelengths.SelectedRangeEnd = diagram1.canvasToCoordX(e.X + selectingSlideDistEnd);
                            break;
                        case SelectingMode.Right:
                            spectraSet.Wavelengths.SelectedRangeEnd = diagram1.canvasToCoordX(e.X);
                            break;
                    }
                    // Dragging one edge past the other swaps the ends and switches the handle, so
                    // the drag goes on with the other edge.
                    if (spectraSet.Wavelengths.SelectedRangeStart > spectraSet.Wavelengths.SelectedRangeEnd)
                    {
                        if (selecting == SelectingMode.Right)
                            selecting = SelectingMode.Left;
                        else
                            selecting = SelectingMode.Right;
                        double swap = spectraSet.Wavelengths.SelectedRangeStart;
                        spectraSet.Wavelengths.SelectedRangeStart = spectraSet.Wavelengths.SelectedRangeEnd;
                        spectraSet.Wavelengths.SelectedRangeEnd = swap;
                    }
                    // Keeps the range inside the measured wavelengths.
                    if (spectraSet.Wavelengths.SelectedRangeStart < spectraSet.Wavelengths.Minimum)
                        spectraSet.Wavelengths.SelectedRangeStart = spectraSet.Wavelengths.Minimum;
                    if (spectraSet.Wavelengths.SelectedRangeEnd > spectraSet.Wavelengths.Maximum)
                        spectraSet.Wavelengths.SelectedRangeEnd = spectraSet.Wavelengths.Maximum;
                    spectraSet.DoSelectedRangeChanged();
                }
            }
            else
            {   // No mouse button pressed: Change mouse cursor?
                // Inside the plot area given by the diagram borders.
                if (e.X > diagram1.BorderLeft && e.Y > diagram1.BorderTop
                    && e.X <= diagram1.Width - diagram1.BorderRight && e.Y <= diagram1.Height - diagram1.BorderBottom)
                {
                    if (spectraSet.Wavelengths.SelectedRangeStart >= 0.0)
                    {
                        mouseStartYD = diagram1.canvasToCoordY(e.Y);
                        int x1 = (int)(diagram1.coordToCanvasX((float)spectraSet.Wavelengths.SelectedRangeStart) + 0.5f);
                        int x2 = (int)(diagram1.coordToCanvasX((float)spectraSet.Wavelengths.SelectedRangeEnd) + 0.5f);
                        int tolerance = 2 * this.DeviceDpi / 96;
                        // The resize cursor shows over a range edge only when the select tool is
                        // active.
                        if ((e.X >= x1 - tolerance && e.X < x1 + tolerance)
                            || (e.X > x2 - tolerance && e.X <= x2 + tolerance))
                        {
                            if (selectToolButton.Checked)
                                diagram1.Cursor = Cursors.SizeWE;
                            else
                                diagram1.Cursor = Cursors.Cross;
                        }
                        else
                            diagram1.Cursor = Cursors.Cross;
                    }
                    else
                        diagram1.Cursor = Cursors.Cross;
                }
                else
                    diagram1.Cursor = Cursors.Default;
            }
        }

        private void diagram1_MouseUp(object sender, MouseEventArgs e)
        {
            // A click without movement in slide mode, inside the range or with Ctrl, clears the
            // selection.
            if (selecting == SelectingMode.Slide && e.X == mouseStartX && e.Y == mouseStartY)
            {
                spectraSet.Wavelengths.SelectedRangeStart = -1;
                spectraSet.Wavelengths.SelectedRangeEnd = -1;
                spectraSet.DoSelectedRangeChanged();
            }

            // Ends every drag so later moves without a press do nothing.
            draggingX = false;
            draggingY = false;
            selecting = SelectingMode.None;
        }

        /// <summary>
        /// A positive delta scales distances from the cursor by 1.2, widening the view; a negative
        /// one by 0.8. X always zooms; y zooms too with Ctrl on a linear axis.
        /// </summary>
        private void Diagram1_MouseWheel(object sender, MouseEventArgs e)
        {
            if (spectraSet == null || spectraSet.Count == 0)
                return;
            autoScaleCheckBox.Checked = false;
            float zoom;
            if (e.Delta > 0)
                zoom = 1.2f;
            else
                zoom = 0.8f;
            if (Control.ModifierKeys == Keys.Control && !diagram1.LogY)
            {
                float minY = diagram1.MinY, maxY = diagram1.MaxY;
                // If the view is already inside the auto range, zooming out stops at that range.
                // Example: auto 0 to 85.6, view 10 to 50: the minimum cannot drop below 0.
                bool noMinimum = diagram1.MinY >= autoScaleMinY;
                bool noMaximum = diagram1.MaxY <= autoScaleMaxY;
                float mouseY = diagram1.canvasToCoordY(e.Y);
                diagram1.MinY = mouseY - (mouseY - diagram1.MinY) * zoom;
                diagram1.MaxY = mouseY + (diagram1.MaxY - mouseY) * zoom;
                if (noMinimum && diagram1.MinY < autoScaleMinY)
                    diagram1.MinY = autoScaleMinY;
                if (noMaximum && diagram1.MaxY > autoScaleMaxY)
                    diagram1.MaxY = autoScaleMaxY;
                float diff = diagram1.MaxY - diagram1.MinY;
                // The vertical zoom is undone if the data would keep less than 5% of the new
                // height in view at either edge.
                if (diagram1.MinY > allSpectraMaxY - diff * 0.05f)
                {
                    diagram1.MinY = minY;
                    diagram1.MaxY = maxY;
                }
                if (diagram1.MaxY < allSpectraMinY + diff * 0.05f)
                {
                    diagram1.MinY = minY;
                    diagram1.MaxY = maxY;
                }
            }
            // Example: view 400 to 700, cursor at 550, factor 0.8 gives 430 to 670.
            float mouseX = diagram1.canvasToCoordX(e.X);
            diagram1.MinX = mouseX - (mouseX - diagram1.MinX) * zoom;
            diagram1.MaxX = mouseX + (diagram1.MaxX - mouseX) * zoom;
            if (diagram1.MinX < spectraSet.Wavelengths.Minimum)
                diagram1.MinX = (float)spectraSet.Wavelengths.Minimum;
            if (diagram1.MaxX > spectraSet.Wavelengths.Maximum)
                diagram1.MaxX = (float)spectraSet.Wavelengths.Maximum;
        }

        /// <summary>
        /// Only the selection overlay changes here, so no rescale or rebuild is needed.
        /// </summary>
        private void SpectraSet_SelectedRangeChanged(object sender, EventArgs e)
        {
            selectedRangeLayer.SelectionStart = spectraSet.Wavelengths.SelectedRangeStart;
            selectedRangeLayer.SelectionEnd = spectraSet.Wavelengths.SelectedRangeEnd;
            selectedRangeLayer.Visible = spectraSet.Wavelengths.SelectedRangeStart >= 0;
            diagram1.DataChanged();
        }

        /// <summary>
        /// Only switching auto scaling on redraws; switching it off keeps the current view.
        /// </summary>
        private void autoScaleCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            if (autoScaleCheckBox.Checked)
                RescaleAndDraw(sender, e);
        }

        /// <summary>
        /// 0 is move, 1 select, 2 zoom; the getter also returns 2 when no button is checked, and
        /// the setter treats any other value as zoom.
        /// </summary>
        public int SelectedTool
        {
            get
            {
                if (moveToolButton.Checked)
                    return 0;
                if (selectToolButton.Checked)
                    return 1;
                return 2;
            }
            set
            {
                if (value == 0)
                {
                    moveToolButton.Checked = true;
                    // Setting Checked in code raises no Click, so the handler is called directly
                    // to clear the other buttons.
                    toolButtonClicked(moveToolButton, EventArgs.Empty);
                }
                else if (value == 1)
                {
                    selectToolButton.Checked = true;
                    toolButtonClicked(selectToolButton, EventArgs.Empty);
                }
                else
                {
                    zoomToolButton.Checked = true;
                    toolButtonClicked(zoomToolButton, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Keeps the three buttons exclusive. Clicking the checked button clears it via
        /// CheckOnClick and leaves none checked; SelectedTool then reports 2.
        /// </summary>
        private void toolButtonClicked(object sender, EventArgs e)
        {
            if (sender != moveToolButton)
                moveToolButton.Checked = false;
            if (sender != selectToolButton)
                selectToolButton.Checked = false;
            if (sender != zoomToolButton)
                zoomToolButton.Checked = false;
        }

        /// <summary>
        /// Load errors are ignored: with no layer the checkbox is hidden and unchecked. On success
        /// only the data is copied into the shared refLinesLayer, and the loaded layer object is
        /// discarded.
        /// </summary>
        public void SetReferenceLinesFile(string Filename)
        {
            ReferenceLinesLayer layer = null;
            try
            {
                if (FileSystemTools.FileExists(Filename, 200))
                    layer = LoadReferenceLinesFromFile(Filename);
            }
            catch (Exception)
            {
            }
            referenceLinesCheckBox.Visible = layer != null;
            if (layer != null)
                refLinesLayer.SetData(layer.Position, layer.Color, layer.IsHorizontal, layer.Label);
            else
                referenceLinesCheckBox.Checked = false;
        }

        /// <summary>
        /// Each data line starts with a position, then optional words: horizontal or vertical, red,
        /// green or blue, a color starting with '#', and finally a label. The first word that is
        /// none of these becomes the label and ends the line. Any line failing the number check
        /// rejects the whole file.
        /// </summary>
        public static ReferenceLinesLayer LoadReferenceLinesFromFile(string Filename)
        {
            AsciiTable table = new AsciiTable(Filename);
            if (table.NumDataColumns == 0)
                throw new Exception("No data columns found in file.");
            if (table.NumDataLines == 0)
                throw new Exception("No data lines found in file.");
            double[] position = new double[table.DataLines.Length];
            Color[] color = new Color[table.DataLines.Length];
            bool[] isHorizontal = new bool[table.DataLines.Length];
            string[] label = new string[table.DataLines.Length];
            for (int line = 0; line < table.DataLines.Length; ++line)
            {
                position[line] = table.Values[0, line];
                // A line whose first column is not a number is read as NaN and rejects the file
                // with an exception.
                if (double.IsNaN(position[line]))
                    throw new Exception("Line does not start with a number.");
                color[line] = Color.Black;
                isHorizontal[line] = false;
                label[line] = "";
                string[] words = table.SplitLine(table.DataLines[line]);
                for (int word = 1; word < words.Length; ++word)
                {
                    // Keywords are matched without case and surrounding spaces; a '#' color is
                    // read from the untrimmed word.
                    string lower = words[word].Trim().ToLower();
                    if (lower == "horizontal")
                        isHorizontal[line] = true;
                    else if (lower == "vertical")
                    { }
                    else if (lower == "red")
                        color[line] = Color.Red;
                    else if (lower == "green")
                        color[line] = Color.FromArgb(0, 200, 0);
                    else if (lower == "blue")
                        color[line] = Color.Blue;
                    else if (lower[0] == '#')
                        color[line] = ColorTranslator.FromHtml(words[word]);
                    else
                    {
                        // The label is the first unrecognized word; later words on the line are
                        // skipped.
                        label[line] = words[word];
                        break;
                    }
                }
            }
            return new ReferenceLinesLayer(position, color, isHorizontal, label);            
        }

        /// <summary>
        /// Which part of the wavelength range a drag moves: one edge, both ends together, or
        /// nothing.
        /// </summary>
        private enum SelectingMode
        {
            None, Left, Right, Slide 
        }
    }
}
