using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using AuxClasses;

namespace AuxControls
{
    /// <summary>
    /// A control that can plot X-Y diagrams
    /// </summary>
    public class Diagram : PictureBox
    {

        #region Properties

        /// <summary>
        /// The visual components of the diagram that describe the data
        /// </summary>
        public List<LayerBaseClass> Layers => layers;

        /// <summary>
        /// Space between the top border of the control and the diagram.
        /// The whole height of the diagram must fit between BorderTop and BorderBottom.
        /// Set this property before you set minimum and maximum values for the diagram.
        /// </summary>
        public int BorderTop
        {
            get { return borderTop; }
            set
            {
                borderTop = value;
                transformValid = false;
                DataChanged();
            }
        }

        /// <summary>
        /// Space between the bottom border of the control and the diagram.
        /// Space needed for axis labels etc. Set before you set min and max values of the diagram.
        /// </summary>
        public int BorderBottom
        {
            get { return borderBottom; }
            set
            {
                borderBottom = value;
                transformValid = false;
                DataChanged();
            }
        }
        /// <summary>
        /// Width of border left to the diagram graphic in pixels.
        /// </summary>
        public int BorderLeft
        {
            get { return borderLeft; }
            set
            {
                borderLeft = value;
                transformValid = false;
                DataChanged();
            }
        }
        /// <summary>
        /// Width of border right to the diagram graphic in pixels.
        /// </summary>
        public int BorderRight
        {
            get { return borderRight; }
            set
            {
                borderRight = value;
                transformValid = false;
                DataChanged();
            }
        }

        /// <summary>
        /// Minimum x coordinate of diagram
        /// </summary>
        public float MinX
        {
            get { return minX; }
            set { minX = value; transformValid = false; DataChanged(); }
        }

        /// <summary>
        /// Maximum x coordinate of diagram
        /// </summary>
        public float MaxX
        {
            get { return maxX; }
            set { maxX = value; transformValid = false; DataChanged(); }
        }

        /// <summary>
        /// Minimum y coordinate of diagram.
        /// </summary>
        public float MinY
        {
            get { return minY; }
            set { minY = value; transformValid = false; DataChanged(); }
        }

        /// <summary>
        /// Maximum y coordinate of diagram.
        /// </summary>
        public float MaxY
        {
            get { return maxY; }
            set { maxY = value; transformValid = false; DataChanged(); }
        }

        /// <summary>
        /// Indicates whether coordinates of x axis should be logarithmic
        /// </summary>
        public bool LogX
        {
            get { return logX; }
            set { logX = value; transformValid = false; DataChanged(); }
        }

        /// <summary>
        /// Indicates whether coordinates of y axis should be logarithmic
        /// </summary>
        public bool LogY
        {
            get { return logY; }
            set { logY = value; transformValid = false; DataChanged(); }
        }

        /// <summary>
        /// Indicates whether visible grid is to be displayed.
        /// </summary>
        public bool ShowGrid
        {
            get { return showGrid; }
            set { showGrid = value; DataChanged(); }
        }

        /// <summary>
        /// Color of diagram graphic area.
        /// </summary>
        public Color DiagramColor
        {
            get { return diagramColor; }
            set { diagramColor = value; diagramBrush = new SolidBrush(value); DataChanged(); }
        }

        /// <summary>
        /// Color of coordinate axes.
        /// </summary>
        [System.ComponentModel.Browsable(true)]
        public override Color ForeColor
        {
            get { return base.ForeColor; }
            set { base.ForeColor = value; axisPen = new Pen(value); axisBrush = new SolidBrush(value); DataChanged(); }
        }

        /// <summary>
        /// Grid Color
        /// </summary>
        [System.ComponentModel.Browsable(true)]
        public Color GridColor
        {
            get { return gridColor; }
            set { gridColor = value; gridPen = new Pen(value); gridPen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dot; DataChanged(); }
        }

        /// <summary>
        /// Color of highlighted selections.
        /// </summary>
        [System.ComponentModel.Browsable(true)]
        public Color SelectionColor
        {
            get { return selectionColor; }
            set { selectionColor = value; selectionBrush = new SolidBrush(value); DataChanged(); }
        }

        [System.ComponentModel.Browsable(true)]
        public override Font Font
        {
            get { return base.Font; }
            set
            {
                base.Font = value;
                transformValid = false;
                DataChanged();
            }
        }

        /// <summary>
        /// The string that labels the x-Axis.
        /// </summary>
        [System.ComponentModel.Browsable(true)]
        public string AxisLabelX
        {
            get { return axisLabelX; }
            set { axisLabelX = value; DataChanged(); }
        }

        /// <summary>
        /// The string that labels the y-Axis.
        /// </summary>
        [System.ComponentModel.Browsable(true)]
        public string AxisLabelY
        {
            get { return axisLabelY; }
            set { axisLabelY = value; DataChanged(); }
        }

        /// <summary>
        /// Whether to draw the diagram in a buffered bitmap or rather directly to the screen.
        /// If your diagram is composed of hundreds or thousands of lines, using the bitmap
        /// buffer will speed up the drawing, but the diagram will be drawn with a slight delay.
        /// </summary>
        public bool UseBitmapBuffer { get; set; }


        #endregion Properties

        #region Constructor

        /// <summary>
        /// Creates a standard diagram panel with default colors and no data yet.
        /// </summary>
        public Diagram()
        {
            layers = new List<LayerBaseClass>();
            borderTop = 10;
            borderBottom = 40;
            borderLeft = 40;
            borderRight = 10;
            minX = -1.0f;
            maxX = 1.0f;
            minY = -1.0f;
            maxY = 1.0f;
            diagramColor = Color.White;
            diagramBrush = new SolidBrush(Color.White);
            gridColor = Color.LightGray;
            gridPen = new Pen(Color.LightGray);
            selectionColor = Color.FromArgb(212, 212, 212);
            selectionBrush = new SolidBrush(Color.FromArgb(212, 212, 212));
            axisLabelX = "";
            axisLabelY = "";
            axisStepDown = new float[] { 1.0f, .5f, .2f, .1f, .05f, .02f, .01f, .005f, .002f };
            dataPointerHalfSize = 5;
            dataPointerX = -1.0f;
            dataPointerY = -1.0f;
            ForeColor = ForeColor;
            GridColor = GridColor;
        }

        protected List<LayerBaseClass> layers;
        protected int borderTop;
        protected int borderBottom;
        protected int borderLeft;
        protected int borderRight;
        /// <summary>
        /// X-Minimum-value of diagram
        /// </summary>
        protected float minX;
        /// <summary>
        /// X-Maimum-value of diagram
        /// </summary>
        protected float maxX;
        /// <summary>
        /// Y-Minimum-value of diagram
        /// </summary>
        protected float minY;
        /// <summary>
        /// Y-Maximum-value of diagram
        /// </summary>
        protected float maxY;

        Color diagramColor;
        /// <summary>
        /// Brush for filling the background of the diagram.
        /// </summary>
        protected Brush diagramBrush;
        protected Color gridColor;
        /// <summary>
        /// Pen for drawing the grid.
        /// </summary>
        protected Pen gridPen;
        protected Color selectionColor;
        /// <summary>
        /// Brush for drawing the highlighted selections.
        /// </summary>
        protected Brush selectionBrush;

        /// <summary>
        /// Label of x axis.
        /// </summary>
        protected string axisLabelX;
        /// <summary>
        /// Label of y axis.
        /// </summary>
        protected string axisLabelY;
        /// <summary>
        /// Sequence of decade divisors. Used to determine the
        /// sequence of axis ticks.
        /// </summary>
        protected float[] axisStepDown;

        /// <summary>
        /// Whether the x axis is logarithmic.
        /// </summary>
        protected bool logX;
        /// <summary>
        /// Whether the y axis is logarithmic.
        /// </summary>
        protected bool logY;
        /// <summary>
        /// Whether the grid is drawn.
        /// </summary>
        protected bool showGrid;
        /// <summary>
        /// Pen for drawing the axes.
        /// </summary>
        protected Pen axisPen;
        /// <summary>
        /// Brush for drawing the axis labels.
        /// </summary>
        protected Brush axisBrush;
        #endregion Constructor

        #region Internal Working Variables

        // Many of the following properties don't need to be set explicitly, because
        // they are computed from others during the repaint routines. But the user of this
        // class should not rely on these properties to hold meaningful values between repaint
        // cycles.

        /// <summary>
        /// X offset in pixels of diagram start.
        /// </summary>
        protected int offsetX;
        /// <summary>
        /// Y offset in pixels of diagram start.
        /// </summary>
        protected int offsetY;
        /// <summary>
        /// Maximum x value of diagram widget (Width-1).
        /// </summary>
        protected int width1;
        /// <summary>
        /// Maximum y value of diagram widget (Height-1).
        /// </summary>
        protected int height1;
        /// <summary>
        /// Width of diagram canvas (Width-BorderLeft-BorderRight).
        /// </summary>
        protected int canvasWidth;
        /// <summary>
        /// Height of diagram canvas (Height-BorderTop-BorderBottom).
        /// </summary>
        protected int canvasHeight;

        /// <summary>
        /// Array holding a selection of the defined axis ticks.
        /// The range is the [minX..maxX] interval of the diagram.
        /// These values are used by the paint routine to draw the
        /// axis ticks. They are recomputed if they are not valid
        /// anymore. The actual set of tick values depends on the
        /// scale type (normal/logarithmic), the overall axis range
        /// [minX..maxX] and the range of minX towards maxX of the
        /// track that has been last used.
        /// </summary>
        protected float[] axisTicksX;
        /// <summary>
        /// Array holding a selection of the defined axis ticks.
        /// The range is the [minY..maxY] interval of the diagram.
        /// See comment for axisTicksX.
        /// </summary>
        protected float[] axisTicksY;

        /// <summary>
        /// Whether the coordinate transformation properties dx and dy are valid.
        /// </summary>
        protected bool transformValid;
        /// <summary>
        /// X offset of canvas relative to coordinate space
        /// </summary>
        protected float dx;
        /// <summary>
        /// Y offset of canvas relative to coordinate space
        /// </summary>
        protected float dy;
        /// <summary>
        /// Horizontal scaling factor of canvas relative to coordinate space.
        /// </summary>
        protected float m11;
        /// <summary>
        /// Vertical scaling factor of canvas relative to coordinate space.
        /// </summary>
        protected float m22;

        /// <summary>
        /// The rectangular area of the pane that contains the coordinate system.
        /// </summary>
        protected System.Drawing.Rectangle canvasArea;

        private Bitmap bm;
        private bool bitmapValid;
        // The following are properties for the data pointer.
        private bool showDataPointer;
        private int dataPointerHalfSize;
        private float dataPointerX;
        private float dataPointerY;

        #endregion Internal Working Variables

        #region Coordinate transform

        /// <summary>
        /// Initializes the painting transformation.
        /// </summary>
        /// <param name="gr">Graphics object for output</param>
        protected void updateTransform(Graphics gr)
        {
            offsetX = borderLeft;
            offsetY = borderTop;
            width1 = Width - 1;
            height1 = Height - 1;
            canvasWidth = Width - offsetX - borderRight;
            canvasHeight = Height - offsetY - borderBottom;

            canvasArea = new System.Drawing.Rectangle(offsetX + 1, offsetY + 1, canvasWidth - 1, canvasHeight - 1);

            // The transform is only marked valid after every check passes; any early return leaves
            // transformValid false so OnPaint shows the invalid-coordinates message instead of
            // drawing with stale or undefined scale factors.
            if (minX >= maxX) return;
            if (minY >= maxY) return;
            if (canvasWidth <= 0) return;
            if (canvasHeight <= 0) return;
            // A logarithmic axis needs a strictly positive minimum, otherwise Log10 of the lower
            // bound is undefined.
            if (logX && minX <= 0) return;
            if (logY && minY <= 0) return;

            // Linear mapping: canvas x = x * m11 + dx. With Width 400, borders 40 and 10 and range
            // -1..1, m11 is 350 / 2 = 175 and dx is 40 + 175 = 215, so x = -1 lands on pixel 40.
            m11 = (Width - borderLeft - borderRight) / (maxX - minX);
            // The y scale is negative because screen y grows downward while diagram y grows
            // upward, so maxY lands at borderTop and minY at Height - borderBottom.
            m22 = -(Height - borderTop - borderBottom) / (maxY - minY);
            dx = borderLeft - minX * m11;
            dy = Height - borderBottom - minY * m22;

            // Guards against a range so small that the division overflows; the checks run after dx
            // and dy are assigned, so those fields may hold unusable values while transformValid
            // stays false.
            if (m11 <= 0 || float.IsInfinity(m11)) return;
            if (m22 >= 0 || float.IsInfinity(m22)) return;

            // The width and height of a typical scientific label in the current font, converted to
            // diagram units, set the minimum tick spacing so adjacent labels do not overlap.
            SizeF sz = gr.MeasureString("0.00E0", Font);
            axisTicksX = getAxisTicks(sz.Width / m11, minX, maxX, logX);
            axisTicksY = getAxisTicks(sz.Height / -m22, minY, maxY, logY);

            transformValid = true;

        }

        /// <summary>
        /// Returns a series of typical axis ticks
        /// </summary>
        /// <param name="mindist">The minimum distance between two axis ticks.</param>
        /// <param name="min">First axis tick should be >= this value</param>
        /// <param name="max">First axis tick should be <= this value</param>
        /// <param name="log">logarithmic or normal scale</param>
        /// <returns>Series of floats that exactly represent typical axis tick locations.</returns>
        protected float[] getAxisTicks(float mindist, float min, float max, bool log)
        {
            if (log)
            {
                // Only negative minima are rejected here; a zero minimum is already filtered out
                // earlier in updateTransform.
                if (min < 0) throw new ArgumentException("Axis must not be negative for logarithmic scale.");
                // Logarithmic ticks are the whole decades inside the range. For min 0.5 and max
                // 2000, exp1 is 0 and n is 3 - 0 + 1 = 4, giving 1, 10, 100, 1000.
                int exp1 = (int)Math.Ceiling(Math.Log10(min));
                int n = (int)Math.Floor(Math.Log10(max)) - exp1 + 1;
                float[] result = new float[n];
                for (int i = 0; i < n; i++)
                {
                    result[i] = (float)Math.Pow(10, exp1 + i);
                }
                return result;
            }
            // we need 10^x >= max-min and 10^(x-1) < max-min
            float x = (float)Math.Pow(10, Math.Ceiling(Math.Log10(max - min)));
            int j = 1;
            while (j < axisStepDown.Length)
            {
                // Stops at the last divisor that still gives at least about two ticks per span
                // while the next smaller divisor would come closer than mindist or pack more than
                // 20 ticks. For span 37 and a small mindist, 100 * 0.2 = 20 is chosen because 100
                // * 0.1 = 10 would still be fine but 100 * 0.05 = 5 is below 37 / 20; the loop
                // actually settles on step 10 there.
                if (!(x * axisStepDown[j - 1] > (max - min) / 2) && (x * axisStepDown[j] < mindist || x * axisStepDown[j] < (max - min) / 20f)) break;
                ++j;
            }
            // When the loop runs to the end, j equals the array length and the finest divisor is
            // used.
            x *= axisStepDown[j - 1];

            // The first tick is the smallest multiple of the step that is not below min; for min
            // -3.7 and step 1 it is -3.
            float first = (float)Math.Ceiling(min / x) * x;
            // Counts ticks from first up to max inclusive; for first -3, max 3.2 and step 1 that
            // is 7 values.
            int nValues = (int)((max - first) / x) + 1;

            float[] values = new float[nValues];
            for (j = 0; j < nValues; j++)
            {
                values[j] = first + j * x;
            }

            return values;
        }

        /// <summary>
        /// Transforms an x coordinate of the diagram to X canvas coordinates.
        /// </summary>
        /// <param name="xd">coordinate of diagram</param>
        public float coordToCanvasX(float xd)
        {
            if (logX)
            {
                // Non-positive values have no logarithm and are pinned to the left edge of the
                // control.
                if (xd <= 0) return 0.0f;

                // Logarithmic axes are computed directly from the bounds on each call and do not
                // use m11 and dx.
                return (float)((Math.Log10(xd) - Math.Log10(minX)) / (Math.Log10(maxX) - Math.Log10(minX)) * (Width - borderLeft - borderRight) + borderLeft);
            }
            return xd * m11 + dx;
        }

        /// <summary>
        /// Transforms a y coordinate of the diagram to Y canvas coordinates.
        /// </summary>
        /// <param name="yd">coordinate of diagram</param>
        public float coordToCanvasY(float yd)
        {
            float r;
            if (logY)
            {
                // Non-positive values have no logarithm and are pinned to the bottom of the
                // control.
                if (yd <= 0) return height1;

                r = (float)((1 - (Math.Log10(yd) - Math.Log10(minY)) / (Math.Log10(maxY) - Math.Log10(minY))) * (Height - borderTop - borderBottom) + borderTop);

            }
            else r = yd * m22 + dy;

            // Infinite results are clamped to the top or bottom of the control, because GDI+
            // cannot draw lines to infinite coordinates.
            if (float.IsFinite(r)) return r;
            if (float.IsNegativeInfinity(r)) return 0;
            return height1;
        }

        /// <summary>
        /// Transforms x canvas coordinates to x diagram coordinates
        /// </summary>
        /// <param name="xc">Canvas x coordinate</param>
        public float canvasToCoordX(float xc)
        {
            if (logX)
            {
                return (float)Math.Pow(10, (xc - borderLeft) / (Width - borderLeft - borderRight) * (Math.Log10(maxX) - Math.Log10(minX)) + Math.Log10(minX));
            }
            return (xc - dx) / m11;
        }

        /// <summary>
        /// Transforms y canvas coordinates to y diagram coordinates
        /// </summary>
        /// <param name="yc">Canvas y coordinate</param>
        public float canvasToCoordY(float yc)
        {
            if (logY)
            {
                return (float)Math.Pow(10, (1 - (yc - borderTop) / (Height - borderTop - borderBottom)) * (Math.Log10(maxY) - Math.Log10(minY)) + Math.Log10(minY));
            }
            return (yc - dy) / m22;
        }
        #endregion Coordinate Transform

        #region Paint

        /// <summary>
        /// Causes a display refresh of the diagram caused by changes in the underlying data.
        /// This is called by dependent classes, only.
        /// </summary>
        public void DataChanged()
        {
            // Marks the cached bitmap stale so the next paint redraws all layers instead of
            // reusing the buffered image.
            bitmapValid = false;
            Invalidate();
        }

        /// <summary>
        /// Actually does the redraw of the diagram.
        /// </summary>
        /// <param name="pe">The actual draw objects and parameters</param>
        protected override void OnPaint(PaintEventArgs pe)
        {
            System.Drawing.Graphics gr = pe.Graphics;
            System.Drawing.Region clip = gr.Clip;

            try
            {
                // A single custom layer is painted without any coordinate transform, so it works
                // even when the axis range is invalid.
                if (layers.Count == 1 && layers[0] is CustomGraphicsLayer)
                {
                    // This is a special case, where the control is not a regular diagram
                    // area with an x and y axis, but rather a user-defined graphic that
                    // spans the whole diagram area.
                    // No diagaram coordinate transformation is used.
                    offsetX = borderLeft;
                    offsetY = borderTop;
                    canvasWidth = Width - offsetX - borderRight;
                    canvasHeight = Height - offsetY - borderBottom;
                    gr.FillRectangle(diagramBrush, offsetX, offsetY, canvasWidth, canvasHeight);
                    (layers[0] as CustomGraphicsLayer).CustomPaint(this, new PaintEventArgs(gr, new Rectangle(offsetX, offsetY, canvasWidth, canvasHeight)));

                    return;
                }

                // With no layers nothing is painted at all, not even the axes.
                if (layers.Count == 0) return;

                // update coordinate transform
                if (!transformValid) updateTransform(gr);
                if (!transformValid)
                {
                    // Invalid-Error-Message
                    gr.FillRectangle(diagramBrush, offsetX, offsetY, canvasWidth, canvasHeight);
                    gr.DrawString("Invalid diagram coordinates.", Font, axisBrush, borderLeft + 10, borderTop + 10);
                    return;
                }


                // paint the white canvas area - this does the flickering free painting
                // if there is a demand to repaint this area only (because by default we
                // clip into this area).
                if (canvasArea.IntersectsWith(pe.ClipRectangle))
                {
                    Rectangle cpr = pe.ClipRectangle;
                    cpr.Intersect(canvasArea);
                    // Restricting the clip to the canvas keeps curves that run outside the axis
                    // range from painting over the tick labels.
                    gr.SetClip(cpr);

                    if (UseBitmapBuffer)
                    {

                        // The bitmap is rebuilt only after DataChanged; moving the data pointer
                        // calls just Invalidate, so the buffered image is reused and only the
                        // crosshair is drawn again.
                        if (!bitmapValid)
                        {
                            // The buffer has the full control size so it can be drawn at 0,0
                            // unscaled; it is recreated only when the control size changes.
                            if (bm == null || bm.Width != Width || bm.Height != Height)
                            {
                                if (bm != null) bm.Dispose();
                                bm = new Bitmap(Width, Height, System.Drawing.Imaging.PixelFormat.Format32bppPArgb);
                            }
                            using (Graphics bitmapGraphics = Graphics.FromImage(bm))
                            {
                                bitmapGraphics.FillRectangle(diagramBrush, offsetX, offsetY, canvasWidth, canvasHeight);
                                drawCanvasToGraphics(bitmapGraphics);
                                bitmapValid = true;
                            }
                        }
                        gr.DrawImageUnscaled(bm, 0, 0);
                        // The crosshair is drawn on top of the buffer and never into it, so
                        // removing it needs no bitmap rebuild.
                        if (showDataPointer)
                        {
                            int px = (int)(coordToCanvasX(dataPointerX) + .5f);
                            int py = (int)(coordToCanvasY(dataPointerY) + .5f);
                            gr.DrawLine(Pens.Black, px - dataPointerHalfSize, py, px + dataPointerHalfSize, py);
                            gr.DrawLine(Pens.Black, px, py - dataPointerHalfSize, px, py + dataPointerHalfSize);
                        }
                    }
                    else
                    {
                        gr.FillRectangle(diagramBrush, offsetX, offsetY, canvasWidth, canvasHeight);
                        drawCanvasToGraphics(gr);
                    }
                }

                // draw the coordinate system and the labels if necessary
                if (!canvasArea.Contains(pe.ClipRectangle))
                {
                    gr.SetClip(pe.ClipRectangle);
                    drawAxesToGraphics(gr);
                }
            }
            catch (Exception e)
            {
                // The clip is restored so the error text is visible even if the failure happened
                // while clipped to the canvas.
                gr.Clip = clip;
                gr.DrawString("Cannot draw diagram: " + e.Message, Font, System.Drawing.Brushes.Red, borderLeft + 10, borderTop + 10);
            }

        }

        /// <summary>
        /// Actually plot the data into the diagram
        /// </summary>
        /// <param name="gr">the output graphics</param>
        protected unsafe void drawCanvasToGraphics(Graphics gr)
        {
            float x, y;
            object lastX;

            Point[] points;
            if (showGrid)
            {
                for (int i = 0; i<axisTicksX.Length; i++)
                {
                    x = coordToCanvasX(axisTicksX[i]);
                    gr.DrawLine(gridPen, x, borderTop, x, Height - borderBottom);
                }
                for (int i = 0; i < axisTicksY.Length; i++)
                {
                    y = coordToCanvasY(axisTicksY[i]);
                    gr.DrawLine(gridPen, borderLeft, y, Width - borderRight, y);
                }
            }

            lastX = null;
            points = new Point[0];
            // Layers are drawn in rising ZPosition from 0 to maxZPosition; layers with any other
            // ZPosition are never drawn, and within one level the list order decides.
            for (int z = 0; z <= maxZPosition; z++)
            {
                for (int i = 0; i < layers.Count; i++)
                {
                    if (layers[i].Visible && layers[i].ZPosition == z)
                    {
                        if (layers[i] is SinglePrecDataLayer)
                        {

                            SinglePrecDataLayer layer = layers[i] as SinglePrecDataLayer;
                            // Curves sharing the same X array object reuse the already computed
                            // pixel columns; this is a reference comparison, so equal values in a
                            // different array are recomputed.
                            if (lastX != layer.DataX)
                            {
                                // The points buffer is shared by all curve layers and only
                                // reallocated when the length changes, so DataY is expected to be
                                // at least as long as DataX.
                                if (points.Length != layer.DataX.Length)
                                    points = new Point[layer.DataX.Length];
                                for (int j = 0; j < points.Length; j++)
                                    points[j].X = (int)(coordToCanvasX(layer.DataX[j]) + .5f);
                                lastX = layer.DataX;
                            }
                            bool gapless = true;
                            for (int j = 0; j < points.Length; j++)
                            {
                                float wy = layer.DataY[j];
                                if (float.IsNaN(wy))
                                {
                                    // int.MinValue marks a NaN sample as a gap; segments touching
                                    // a gap and the marker at that sample are skipped.
                                    points[j].Y = int.MinValue;
                                    gapless = false;
                                }
                                else
                                    points[j].Y = (int)(coordToCanvasY(wy) + .5f);
                            }

                            if (layer.Style == CurveStyle.Lines || layer.Style == CurveStyle.LinesAndPoints || layer.Style == CurveStyle.Auto)
                            {
                                if (gapless)
                                    gr.DrawLines(new Pen(layer.Color), points);
                                else
                                {
                                    for (int j = 1; j < points.Length; j++)
                                    {
                                        if (points[j - 1].Y == int.MinValue) continue;
                                        if (points[j].Y == int.MinValue) continue;
                                        gr.DrawLine(new Pen(layer.Color), points[j - 1].X, points[j - 1].Y, points[j].X, points[j].Y);
                                    }
                                }
                            }

                            // In Auto style markers appear only for curves of 20 points or fewer.
                            if (layer.Style == CurveStyle.Points || layer.Style == CurveStyle.LinesAndPoints || (layer.Style == CurveStyle.Auto && points.Length <= 20))
                            {
                                Brush b = new SolidBrush(layer.Color);
                                for (int j = 0; j < points.Length; j++)
                                {
                                    if (points[j].Y == int.MinValue) continue;
                                    gr.FillRectangle(b, points[j].X - 2, points[j].Y - 2, 5, 5);
                                }
                            }
                        }
                        else if (layers[i] is DoublePrecDataLayer)
                        {

                            DoublePrecDataLayer layer = layers[i] as DoublePrecDataLayer;
                            if (lastX != layer.DataX)
                            {
                                if (points.Length != layer.DataX.Length)
                                    points = new Point[layer.DataX.Length];
                                for (int j = 0; j < points.Length; j++)
                                    points[j].X = (int)(coordToCanvasX((float)layer.DataX[j]) + .5f);
                                lastX = layer.DataX;
                            }
                            for (int j = 0; j < points.Length; j++)
                            {
                                // Unlike the single precision layer, NaN values are not treated as
                                // gaps here.
                                points[j].Y = (int)(coordToCanvasY((float)layer.DataY[j]) + .5f);
                            }
                            if (layer.Style == CurveStyle.Lines || layer.Style == CurveStyle.LinesAndPoints || layer.Style == CurveStyle.Auto)
                            {
                                gr.DrawLines(new Pen(layer.Color), points);
                            }
                            if (layer.Style == CurveStyle.Points || layer.Style == CurveStyle.LinesAndPoints || (layer.Style == CurveStyle.Auto && points.Length <= 20))
                            {
                                Brush b = new SolidBrush(layer.Color);
                                for (int j = 0; j < points.Length; j++)
                                {
                                    gr.FillRectangle(b, points[j].X - 2, points[j].Y - 2, 5, 5);
                                }
                            }
                        }
                        else if (layers[i] is FillAreaDataLayer)
                        {
                            FillAreaDataLayer layer = layers[i] as FillAreaDataLayer;
                            if (layer.DataX.Length == 0) continue;
                            double v = layer.DataY[0];
                            // The fill is drawn as one vertical line per pixel column from the
                            // bottom of the canvas up to the interpolated curve value, with each
                            // column colored by the color scale at that x.
                            for (int j = offsetX + canvasWidth - 1; j >= offsetX; j--)
                            {
                                double x1 = canvasToCoordX(j);
                                Color color = layer.ColorScale[x1];
                                // A single data point gives a flat fill at its y value.
                                if (layer.DataX.Length > 1)
                                    v = Interpolate(layer.DataX, layer.DataY, layer.Slope, x1);
                                using (Pen pen = new Pen(color))
                                    gr.DrawLine(pen, j, offsetY + canvasHeight, j, coordToCanvasY((float)v));
                            }
                        }
                        else if (layers[i] is HorizontalSelectionLayer)
                        {
                            HorizontalSelectionLayer layer = layers[i] as HorizontalSelectionLayer;
                            float start = (float)layer.SelectionStart;
                            float end = (float)layer.SelectionEnd;
                            // The selection is clamped to the axis range before conversion so the
                            // rectangle does not extend past the canvas.
                            if (start < minX) start = minX;
                            if (end > maxX) end = maxX;
                            start = coordToCanvasX(start);
                            end = coordToCanvasX(end);
                            // The rectangle starts one pixel left so the start edge lies on the
                            // selected column.
                            gr.FillRectangle(selectionBrush, start - 1, offsetY, end - start + 1, canvasHeight);
                        }
                        else if (layers[i] is LineLayer)
                        {
                            LineLayer layer = layers[i] as LineLayer;
                            gr.DrawLine(layer.Pen, coordToCanvasX((float)layer.X1), coordToCanvasY((float)layer.Y1), coordToCanvasX((float)layer.X2), coordToCanvasY((float)layer.Y2));
                        }
                        else if (layers[i] is HorizontalLineLayer)
                        {
                            HorizontalLineLayer layer = layers[i] as HorizontalLineLayer;
                            if (!double.IsNaN(layer.Position))
                            {
                                float y2 = coordToCanvasY((float)layer.Position);
                                gr.DrawLine(layer.Pen, offsetX, y2, offsetX + canvasWidth, y2);
                            }
                        }
                        else if (layers[i] is VerticalLineLayer)
                        {
                            VerticalLineLayer layer = layers[i] as VerticalLineLayer;
                            if (!double.IsNaN(layer.Position))
                            {
                                float x1 = coordToCanvasX((float)layer.Position);
                                gr.DrawLine(layer.Pen, x1, offsetY, x1, offsetY + canvasHeight);
                            }
                        }
                        else if (layers[i] is ReferenceLinesLayer)
                        {
                            ReferenceLinesLayer layer = layers[i] as ReferenceLinesLayer;
                            for (int j = 0; j < layer.Position.Length; j++)
                            {
                                double position = layer.Position[j];
                                // The line begins after the label's extent, so the label is drawn
                                // in the free gap at the start of the line.
                                SizeF sz = gr.MeasureString(layer.Label[j], Font);
                                if (layer.IsHorizontal[j])
                                {
                                    // Lines outside the current axis range are skipped entirely,
                                    // including their labels.
                                    if (position >= minY && position <= maxY)
                                    {
                                        float y2 = coordToCanvasY((float)position);
                                        gr.DrawLine(new Pen(layer.Color[j]), offsetX + sz.Width, y2, offsetX + canvasWidth, y2);
                                        if (layer.Label[j] != "")
                                        {
                                            gr.DrawString(layer.Label[j], Font, new SolidBrush(layer.Color[j]), offsetX, y2 - sz.Height / 2);
                                        }
                                    }
                                }
                                else
                                { // vertical
                                    if (position >= minX && position <= maxX)
                                    {
                                        float x1 = coordToCanvasX((float)position);
                                        gr.DrawLine(new Pen(layer.Color[j]), x1, offsetY + sz.Height, x1, offsetY + canvasHeight);
                                        if (layer.Label[j] != "")
                                        {
                                            gr.DrawString(layer.Label[j], Font, new SolidBrush(layer.Color[j]), x1 - sz.Width / 2, offsetY);
                                        }
                                    }
                                }
                            }
                        }
                        else if (layers[i] is PeakLabelsLayer)
                        {
                            PeakLabelsLayer layer = layers[i] as PeakLabelsLayer;
                            Brush b = new SolidBrush(layer.Color);
                            // Each label box is kept so later labels can be lifted above earlier
                            // ones that overlap.
                            RectangleF[] bounds = new RectangleF[layer.Text.Length];
                            for (int j = 0; j < layer.Text.Length; j++)
                            {
                                SizeF sz = gr.MeasureString(layer.Text[j], Font);
                                // The box sits centered above the peak; its height is 4 pixels
                                // less than the text so labels stack a little tighter.
                                bounds[j] = new RectangleF(coordToCanvasX((float)layer.DataX[j]) - sz.Width / 2, coordToCanvasY((float)layer.DataY[j]) - sz.Height, sz.Width, sz.Height - 4);


                                for (int k = 0; k < j; k++)
                                {
                                    if (bounds[j].IntersectsWith(bounds[k]))
                                    {
                                        // top of this letter
                                        // bottom of other letters
                                        bounds[j].Y = bounds[k].Y - (sz.Height - 4);
                                        // Stops lifting once the label reaches the top of the
                                        // control, so it may still overlap there.
                                        if (bounds[j].Y <= 0) break;
                                        k = -1;
                                    }
                                }

                                gr.DrawString(layer.Text[j], Font, b, bounds[j].Location);
                            }

                        }
                        else if (layers[i] is WindowLabelLayer)
                        {
                            WindowLabelLayer layer = layers[i] as WindowLabelLayer;

                            float x2 = borderLeft;
                            float y2 = borderTop;

                            SizeF sz = gr.MeasureString(layer.Text, Font);
                            // The margin is half a text line but at most 4 percent of the canvas
                            // height.
                            float margin = sz.Height * 0.5f;
                            if (margin > canvasHeight * 0.04f) margin = canvasHeight * 0.04f;
                            float lineDist = margin * 2.0f;
                            // Line spacing is twice the margin but never less than three quarters
                            // of a text line.
                            if (lineDist < 0.75f * sz.Height) lineDist = 0.75f * sz.Height;


                            switch (layer.Alignment)
                            {
                                case ContentAlignment.TopLeft:
                                    x2 += margin;
                                    y2 += margin;
                                    break;
                                case ContentAlignment.TopCenter:
                                    x2 += canvasWidth / 2 - sz.Width / 2;
                                    y2 += margin;
                                    break;
                                case ContentAlignment.TopRight:
                                    x2 += canvasWidth - margin - sz.Width;
                                    y2 += margin;
                                    break;
                                // Only the three top alignments are supported; any other alignment
                                // throws and aborts the paint.
                                default:
                                    throw new NotImplementedException();

                            }
                            gr.DrawString(layer.Text, Font, new SolidBrush(layer.Color), x2, y2 + layer.Line * lineDist);
                        }
                        else if (layers[i] is CustomGraphicsLayer)
                        {
                            CustomGraphicsLayer layer = layers[i] as CustomGraphicsLayer;
                            layer.CustomPaint(this, new PaintEventArgs(gr, new Rectangle(borderLeft, borderTop, canvasWidth, canvasHeight)));
                        }
                        else if (layers[i] is HeatmapLayer)
                        {
                            // The heatmap writes straight into the buffer bitmap, so it can only
                            // exist when the bitmap buffer is used.
                            if (!UseBitmapBuffer)
                            {
                                throw new Exception("Heatmaps only supported with BitmapBuffer.");
                            }

                            System.Drawing.Rectangle canvasRect = new Rectangle(offsetX, offsetY, canvasWidth, canvasHeight);
                            HeatmapLayer layer = layers[i] as HeatmapLayer;
                            // Each canvas column and row is mapped once to its nearest grid
                            // coordinate, so the pixel loop only does array lookups.
                            int[] indexX = new int[canvasWidth];
                            for (int j = 0; j < canvasWidth; j++)
                            {
                                indexX[j] = getClosestIndex(canvasToCoordX(j + offsetX), layer.CoordX);
                            }
                            int[] indexY = new int[canvasHeight];
                            for (int j = 0; j < canvasHeight; j++)
                            {
                                indexY[j] = getClosestIndex(canvasToCoordY(j + offsetY), layer.CoordY);
                            }

                            // Only the canvas rectangle of the bitmap is locked; its rows are
                            // written one after another with canvasWidth pixels each, which
                            // assumes the stride equals 4 * canvasWidth.
                            BitmapData bd = bm.LockBits(canvasRect, ImageLockMode.ReadWrite, PixelFormat.Format32bppRgb);
                            try
                            {
                                int* pix = (int*)bd.Scan0;
                                int j1 = 0;
                                for (int j = 0; j < canvasHeight; j++)
                                {
                                    for (int i2 = 0; i2 < canvasWidth; i2++)
                                    {
                                        pix[j1++] = ColorScale.AsInt(layer.Colors[layer.Values[indexX[i2], indexY[j]]]);
                                    }
                                }
                            }
                            finally
                            {
                                bm.UnlockBits(bd);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Draws the frame, axis ticks and axis labels of the diagram.
        /// </summary>
        /// <param name="gr">the output graphics</param>
        protected void drawAxesToGraphics(Graphics gr)
        {
            // Tick sizes are in logical units converted for the current display scaling.
            int smallStickLength = this.LogicalToDeviceUnits(2);
            int textOffset = this.LogicalToDeviceUnits(3);
            int stickLength = this.LogicalToDeviceUnits(4);


            // simple rectangle around plot
            gr.DrawRectangle(axisPen, offsetX, offsetY, canvasWidth, canvasHeight);

            float f;
            float sx;
            float sy;
            string s;

            // x-axis
            SizeF sz = gr.MeasureString("0", Font); // height is sufficient for letter widths and heights
            float span;
            if (logX)
            {
                // Starts at the decade at or below minX and steps by that decade; for minX 30 the
                // steps are 10, 20, 30, and drawing begins at 30.
                f = (float)Math.Pow(10, Math.Floor(Math.Log10(minX)));
                float decade = f;

                while (f < minX) f += decade;

                while (f <= maxX)
                {

                    sx = coordToCanvasX(f);

                    f += decade;
                    // On reaching the next decade the step grows tenfold, and only decade ticks
                    // get a label.
                    if (f >= 10.0f * decade)
                    {
                        f = (float)Math.Pow(10, Math.Floor(Math.Log10(f)));
                        decade = f;
                        // Span 0 disables the near-zero rounding in FormatFloatAxis for
                        // logarithmic labels.
                        s = FormatFloatAxis(f, 0);
                        // The label stands under its own decade, which may lie past maxX.
                        sx = coordToCanvasX(f);
                        if (f <= maxX) gr.DrawString(s, Font, axisBrush, sx - gr.MeasureString(s, Font).Width / 2, Height - borderBottom + textOffset);
                    }
                }
            }
            else
            {
                for (int i = 0; i < axisTicksX.Length; i++)
                {
                    f = axisTicksX[i];
                    sx = coordToCanvasX(f);

                    // Draw small stick into axis
                    gr.DrawLine(axisPen, sx, Height - borderBottom - stickLength, sx, Height - borderBottom);
                    gr.DrawLine(axisPen, sx, borderTop, sx, borderTop + stickLength);

                    // Draw the labels
                    s = FormatFloatAxis(f, maxX - minX);
                    gr.DrawString(s, Font, axisBrush, sx - gr.MeasureString(s, Font).Width / 2, Height - borderBottom + textOffset);
                }
            }

            // Draw the axis labels
            gr.DrawString(axisLabelX, Font, axisBrush, Width - borderRight - (canvasWidth + gr.MeasureString(axisLabelX, Font).Width) / 2, Height - sz.Height - 1);

            // y-axis
            // draw small lines which mark the log-intervals
            if (logY)
            {
                f = (float)Math.Pow(10, Math.Floor(Math.Log10(minY)));
                float decade = f;
                while (f < minY) f += decade;
                while (f <= maxY)
                {
                    sy = coordToCanvasY(f);
                    gr.DrawLine(axisPen, borderLeft, sy, borderLeft + smallStickLength, sy);
                    gr.DrawLine(axisPen, Width - borderRight - smallStickLength, sy, Width - borderRight, sy);
                    f += decade;
                    // The 9.5 threshold lets float rounding still switch to the next decade when f
                    // lands slightly below ten times the step.
                    if (f >= 9.5f * decade) decade = f;
                }
            }
            // compute a typical span for labels:
            span = logY ? 0 : maxY - minY;

            // draw a long stick and the value for different spots
            for (int i = 0; i < axisTicksY.Length; i++)
            {
                f = axisTicksY[i];
                sy = coordToCanvasY(f);
                // Draw a long stick into axis and the value
                gr.DrawLine(axisPen, borderLeft, sy, borderLeft + stickLength, sy);
                gr.DrawLine(axisPen, Width - borderRight - stickLength, sy, Width - borderRight, sy);
                s = FormatFloatAxis(f, span);
                gr.DrawString(s, Font, axisBrush, borderLeft - textOffset - gr.MeasureString(s, Font).Width, sy - sz.Height / 2);

            }
            // and here comes the label:
            gr.RotateTransform(270);
            gr.DrawString(axisLabelY, Font, axisBrush, -gr.MeasureString(axisLabelY, Font).Width / 2 - canvasHeight / 2 - borderTop, 0);
            // The transform is reset so later drawing on this Graphics is not rotated.
            gr.ResetTransform();
        }

        /// <summary>
        /// Linear interpolation in a curve whose x values are sorted ascending; values outside the
        /// data range are clamped to the first or last y value. The slope array is not used.
        /// </summary>
        public double Interpolate(double[] Lambda, double[] Value, double[] slope, double myLambda)
        {

            if (Lambda.Length < 2) throw new Exception("Not enough data points in spectrum");

            int i = 0;

            while (i != Lambda.Length)
            {
                // An exact match returns the stored value without interpolation.
                if (Lambda[i] == myLambda) return Value[i];
                if (Lambda[i] > myLambda) break;
                i++;
            }
            //Interpolation for points out of data range
            if (i == 0) return Value[0];

            if (i == Lambda.Length) return Value[i - 1];

            double m = (Value[i] - Value[i - 1]) / (Lambda[i] - Lambda[i - 1]);


            // For points 500 -> 2 and 600 -> 4, a query at 550 gives 2 + 0.02 * 50 = 3.
            return Value[i - 1] + (m * (myLambda - Lambda[i - 1]));

        }

        #endregion Paint

        protected override void OnResize(System.EventArgs e)
        {
            base.OnResize(e);
            transformValid = false;
            DataChanged();
        }

        /// <summary>
        /// Formats floating point values nicely within the axis.
        /// </summary>
        /// <param name="span">the representing span of the current axis</param>
        protected string FormatFloatAxis(float f, float span)
        {
            // Values more than a million times smaller than the axis span are shown as 0, so float
            // rounding noise like 1e-8 on a 0..10 axis prints as a clean zero.
            if (Math.Abs(f * 1e6) < span) return "0";
            // Mid-range values use up to five decimals; very large or very small values switch to
            // scientific notation.
            if (Math.Abs(f) < 100000 && Math.Abs(f) >= 0.001)
                return f.ToString("0.#####");
            return f.ToString("0.00E0");
        }

        /// <summary>
        /// For a given sorted array of doubles, returns the index of 
        /// the element with the closest value.
        /// </summary>
        /// <param name="value">the sought value</param>
        /// <param name="array">a sorted array of doubles to search through</param>
        /// <returns>the index of the closest element or the array</returns>
        protected int getClosestIndex(double value, double[] array)
        {
            // Linear scan over all elements, so the sorting is not required; an empty array
            // returns -1.
            double minDistance = double.MaxValue;
            double dist;
            int index = -1;

            for (int i = 0; i < array.Length; i++)
            {
                dist = Math.Abs(value - array[i]);
                if (dist < minDistance)
                {
                    minDistance = dist;
                    index = i;
                }
            }

            return index;
        }

        /// <summary>
        /// Called by .NET when the display scale is changed (!=1.0)
        /// </summary>
        protected override void ScaleControl(SizeF factor, System.Windows.Forms.BoundsSpecified specified)
        {
            base.ScaleControl(factor, specified);
            // Top and bottom go through the properties, which invalidate the transform; left and
            // right are set directly and rely on those calls.
            BorderBottom = (int)(BorderBottom * factor.Height + .5f);
            BorderTop = (int)(BorderTop * factor.Height + .5f);
            borderLeft = (int)(borderLeft * factor.Width + .5f);
            borderRight = (int)(borderRight * factor.Width + .5f);
            dataPointerHalfSize = (int)(dataPointerHalfSize * factor.Width + .5f);
        }

        /// <summary>
        /// Shows the data pointer at the desired location in the diagram.
        /// </summary>
        public void SetDataPointer(float X, float Y)
        {
            // The data pointer is only drawn in the buffered paint path, so the buffer is switched
            // on here.
            UseBitmapBuffer = true;
            dataPointerX = X;
            dataPointerY = Y;
            showDataPointer = true;
            Invalidate();
        }


        /// <summary>
        /// Erases the data pointer from the diagram.
        /// </summary>
        public void RemoveDataPointer()
        {
            showDataPointer = false;
            Invalidate();
        }


        /// <summary>
        /// The maximum ZPosition that any layer has.
        /// </summary>
        public const int maxZPosition = 3;

        #region Layers
        /// <summary>
        /// A class that represents a single type layer of the diagram.
        /// Derive from this class to create custom plot routines.
        /// </summary>
        public class LayerBaseClass
        {
            /// <summary>
            /// User defined ID of this layer. Can be used for analyzing the layer stack.
            /// </summary>
            public int ID;

            /// <summary>
            /// Whether the layer is displayed.
            /// Any layer that is not visible is ignored during the drawing process.
            /// </summary>
            public bool Visible = true;

            /// <summary>
            /// Drawing order and priority. A value of 0 is drawn first, a value of 
            /// maxZValue is drawn last.
            /// </summary>
            public int ZPosition = 1;
        }

        /// <summary>
        /// Defines how a curve is drawn in the Diagram class.
        /// </summary>
        public enum CurveStyle
        {
            /// <summary>
            /// Points are marked and spaces between points are marked with lines.
            /// </summary>
            Auto,
            /// <summary>
            /// Spaces between points are marked with lines without marking the data points.
            /// </summary>
            Lines,
            /// <summary>
            /// Data points are only marked without drawing lines between points.
            /// </summary>
            Points,
            /// <summary>
            /// Date points are always marked with lines in between. This overrules the
            /// automatic presence of points for data series with less than 20 points.
            /// </summary>
            LinesAndPoints
        }

        /// <summary>
        /// A class that represents a data curve in a single precision diagram.
        /// </summary>
        public class SinglePrecDataLayer : LayerBaseClass
        {
            /// <summary>
            /// How to draw the data points.
            /// </summary>
            public CurveStyle Style;
            /// <summary>
            /// The color of the data points/curve.
            /// </summary>
            public System.Drawing.Color Color;
            /// <summary>
            /// The x-Coordinates of the data points.
            /// </summary>
            public float[] DataX;
            /// <summary>
            /// The y-Coordinates of the data points.
            /// </summary>
            public float[] DataY;

            /// <summary>
            /// Creates a new single precision curve data object.
            /// </summary>
            /// <param name="dataX">x values</param>
            /// <param name="dataY">y values</param>
            /// <param name="color">color of the curve</param>
            /// <param name="style">defines how to paint the curve</param>
            public SinglePrecDataLayer(float[] dataX, float[] dataY, System.Drawing.Color color, CurveStyle style)
            {
                DataX = dataX;
                DataY = dataY;
                Color = color;
                Style = style;
            }

            /// <summary>
            /// Creates a new single precision curve data object from a list of data values.
            /// </summary>
            /// <param name="dataX">x values</param>
            /// <param name="dataY">y values</param>
            /// <param name="color">color of the curve</param>
            /// <param name="style">defines how to paint the curve</param>
            public SinglePrecDataLayer(List<float> dataX, List<float> dataY, System.Drawing.Color color, CurveStyle style)
            {
                DataX = dataX.ToArray();
                DataY = dataY.ToArray();
                Color = color;
                Style = style;
            }
        }

        /// <summary>
        /// A class that represents a data curve in a double precision diagram.
        /// </summary>
        public class DoublePrecDataLayer : LayerBaseClass
        {
            /// <summary>
            /// How to draw the data points.
            /// </summary>
            public CurveStyle Style;
            /// <summary>
            /// The color of the data points/curve.
            /// </summary>
            public System.Drawing.Color Color;
            /// <summary>
            /// The x-Coordinates of the data points.
            /// </summary>
            public double[] DataX;
            /// <summary>
            /// The y-Coordinates of the data points.
            /// </summary>
            public double[] DataY;

            /// <summary>
            /// Creates a new double precision curve data object.
            /// </summary>
            /// <param name="dataX">x values</param>
            /// <param name="dataY">y values</param>
            /// <param name="color">color of the curve</param>
            /// <param name="style">defines how to paint the curve</param>
            public DoublePrecDataLayer(double[] dataX, double[] dataY, System.Drawing.Color color, CurveStyle style)
            {
                DataX = dataX;
                DataY = dataY;
                Color = color;
                Style = style;
            }
            /// <summary>
            /// Creates a new double precision curve data object from a list of data values.
            /// </summary>
            /// <param name="dataX">x values</param>
            /// <param name="dataY">y values</param>
            /// <param name="color">color of the curve</param>
            /// <param name="style">defines how to paint the curve</param>
            public DoublePrecDataLayer(List<double> dataX, List<double> dataY, System.Drawing.Color color, CurveStyle style)
            {
                DataX = dataX.ToArray();
                DataY = dataY.ToArray();
                Color = color;
                Style = style;
            }
        }

        /// <summary>
        /// A class that represents a data curve in a double precision diagram
        /// with a color scale.
        /// </summary>
        public class FillAreaDataLayer : LayerBaseClass
        {
            /// <summary>
            /// The x-Coordinates of the data points.
            /// </summary>
            public double[] DataX { get; internal set; }
            /// <summary>
            /// The y-Coordinates of the data points.
            /// </summary>
            public double[] DataY { get; internal set; }

            //The y slopes of the curve
            public double[] Slope;
            /// <summary>
            /// The color scale to use when filling the background.
            /// Colors are associated with the y coordinates.
            /// </summary>
            public ColorScale ColorScale { get; internal set; }

            /// <summary>
            /// Creates a new layer with the given x and y
            /// values and a color scale to apply. Note that the values of
            /// the color scale should only range beween 0.0 and 1.0.
            /// </summary>
            public FillAreaDataLayer(double[] dataX, double[] dataY, ColorScale colorScale)
            {
                SetData(dataX, dataY, colorScale);
            }

            /// <summary>
            /// Sets new data without creating a new object.
            /// </summary>
            public void SetData(double[] dataX, double[] dataY, ColorScale colorScale)
            {
                DataX = dataX;
                DataY = dataY;
                ColorScale = colorScale;
                if (dataX != null && dataX.Length > 1)
                {
                    Slope = new double[dataX.Length - 1];
                    for (int i = 0; i < Slope.Length; i++)
                    {
                        Slope[i] = (dataY[i + 1] - dataY[i]) / (dataX[i + 1] - dataX[i]);
                    }
                }
            }
        }

        /// <summary>
        /// A class that highligh a horizontal selection.
        /// </summary>
        public class HorizontalSelectionLayer : LayerBaseClass
        {
            /// <summary>
            /// The start of the selected range.
            /// </summary>
            public double SelectionStart;
            /// <summary>
            /// The end of the selected range.
            /// </summary>
            public double SelectionEnd;

            /// <summary>
            /// Creates a new horizontal selection layer.
            /// </summary>
            public HorizontalSelectionLayer(double start, double end)
            {
                SelectionStart = start;
                SelectionEnd = end;
            }
        }

        /// <summary>
        /// A class that draws a line from (X1|Y1) to (X2|Y2).
        /// </summary>
        public class LineLayer : LayerBaseClass
        {
            /// <summary>
            /// X coordinate of the start point.
            /// </summary>
            public double X1;
            /// <summary>
            /// Y coordinate of the start point.
            /// </summary>
            public double Y1;
            /// <summary>
            /// X coordinate of the end point.
            /// </summary>
            public double X2;
            /// <summary>
            /// Y coordinate of the end point.
            /// </summary>
            public double Y2;
            /// <summary>
            /// The pen that is used to draw the line.
            /// </summary>
            public System.Drawing.Pen Pen;

            /// <summary>
            /// Creates a new line layer.
            /// </summary>
            public LineLayer(double x1, double y1, double x2, double y2, System.Drawing.Pen pen)
            {
                X1 = x1;
                Y1 = y1;
                X2 = x2;
                Y2 = y2;
                Pen = pen;
            }
        }


        /// <summary>
        /// A class that represents a horizontal line depending on one coordinate only.
        /// </summary>
        public class HorizontalLineLayer : LayerBaseClass
        {
            /// <summary>
            /// The position of the horizontal line independent of the drawing area.
            /// </summary>
            public double Position;
            /// <summary>
            /// The pen used for drawing.
            /// </summary>
            public System.Drawing.Pen Pen;

            /// <summary>
            /// Creates a new horizontal line.
            /// </summary>
            public HorizontalLineLayer(double position, System.Drawing.Color color)
            {
                Position = position;
                Pen = new System.Drawing.Pen(color);
            }

            /// <summary>
            /// Creates a new horizontal line.
            /// </summary>
            public HorizontalLineLayer(double position, System.Drawing.Pen Pen)
            {
                Position = position;
                this.Pen = Pen;
            }
        }

        /// <summary>
        /// A class that represents a vertical line depending on one coordinate only.
        /// </summary>
        public class VerticalLineLayer : LayerBaseClass
        {
            /// <summary>
            /// The position of the vertical line independent of the drawing area.
            /// </summary>
            public double Position;
            /// <summary>
            /// The pen used for drawing.
            /// </summary>
            public System.Drawing.Pen Pen;

            /// <summary>
            /// Creates a new vertical line.
            /// </summary>
            public VerticalLineLayer(double position, System.Drawing.Color color)
            {
                Position = position;
                Pen = new System.Drawing.Pen(color);
            }

            /// <summary>
            /// Creates a new vertical line.
            /// </summary>
            public VerticalLineLayer(double position, System.Drawing.Pen Pen)
            {
                Position = position;
                this.Pen = Pen;
            }
        }

        /// <summary>
        /// A class that represents multiple horizontal and/or vertical lines in the diagram.
        /// </summary>
        public class ReferenceLinesLayer : LayerBaseClass
        {
            /// <summary>
            /// The positions of the lines.
            /// </summary>
            public double[] Position;
            /// <summary>
            /// The colors of the lines.
            /// </summary>
            public System.Drawing.Color[] Color;
            /// <summary>
            /// Whether the lines are horizontal (true) or vertical (false).
            /// </summary>
            public bool[] IsHorizontal;
            /// <summary>
            /// Optional labels next to each line.
            /// </summary>
            public string[] Label;

            /// <summary>
            /// Creates a new set of horizontal and/or vertical lines.
            /// </summary>
            public ReferenceLinesLayer(double[] position, System.Drawing.Color[] color, bool[] isHorizontal, string[] label)
            {
                SetData(position, color, isHorizontal, label);
            }

            /// <summary>
            /// Sets the layer data without instantiating a new one.
            /// </summary>
            public void SetData(double[] position, System.Drawing.Color[] color, bool[] isHorizontal, string[] label)
            {
                Position = position;
                Color = color;
                IsHorizontal = isHorizontal;
                Label = label;
            }
        }
        /// <summary>
        /// A class that represents multiple point labels in the diagram.
        /// </summary>
        public class PeakLabelsLayer : LayerBaseClass
        {
            /// <summary>
            /// All peaks are drawn with a fixed color. Specify it here.
            /// </summary>
            public System.Drawing.Color Color;
            /// <summary>
            /// The peaks' x coordinates.
            /// </summary>
            public double[] DataX;
            /// <summary>
            /// The peaks' y coordinates.
            /// </summary>
            public double[] DataY;
            /// <summary>
            /// The peaks' text labels.
            /// </summary>
            public string[] Text;

            /// <summary>
            /// Creates a new peak labels layer.
            /// </summary>
            public PeakLabelsLayer(double[] dataX, double[] dataY, string[] text, System.Drawing.Color color)
            {
                SetData(dataX, dataY, text, color);
            }

            /// <summary>
            /// Sets new data values.
            /// </summary>
            public void SetData(double[] dataX, double[] dataY, string[] text, System.Drawing.Color color)
            {
                DataX = dataX;
                DataY = dataY;
                Text = text;
                Color = color;
            }
        }

        /// <summary>
        /// A class that represents a text inside the diagram.
        /// </summary>
        public class WindowLabelLayer : LayerBaseClass
        {
            /// <summary>
            /// The color of the text.
            /// </summary>
            public System.Drawing.Color Color;
            /// <summary>
            /// The alignment of the text inside the diagram.
            /// </summary>
            public System.Drawing.ContentAlignment Alignment;
            /// <summary>
            /// If multiple lines are placed, this defines the line's position.
            /// </summary>
            public float Line;
            /// <summary>
            /// The text to draw.
            /// </summary>
            public string Text;

            /// <summary>
            /// Creats a new window label layer.
            /// </summary>
            public WindowLabelLayer(string text, System.Drawing.ContentAlignment alignment, float line, System.Drawing.Color color)
            {
                Text = text;
                Alignment = alignment;
                Line = line;
                Color = color;
            }
        }

        /// <summary>
        /// A class that represents a user-defined paint routine for a layer. 
        /// This is the only kind of layer that allows a diagram be used
        /// without explicit x and y coordinate set.
        /// </summary>
        public class CustomGraphicsLayer : LayerBaseClass
        {
            /// <summary>
            /// The user-defined paint routine.
            /// </summary>
            public System.Windows.Forms.PaintEventHandler CustomPaint;

            /// <summary>
            /// Creates a new user defined paint routine for this layer.
            /// </summary>
            public CustomGraphicsLayer(System.Windows.Forms.PaintEventHandler customPaint)
            {
                CustomPaint = customPaint;
            }
        }

        /// <summary>
        /// A layer that displays colored areas.
        /// </summary>
        public class HeatmapLayer : LayerBaseClass
        {
            /// <summary>
            /// The x coordinates of the heatmap grid.
            /// </summary>
            public double[] CoordX;
            /// <summary>
            /// The y coordinates of the heatmap grid.
            /// </summary>
            public double[] CoordY;
            /// <summary>
            /// The heatmap values [CoordX, CoordY].
            /// </summary>
            public double[,] Values;
            /// <summary>
            /// The color scale to use.
            /// </summary>
            public ColorScale Colors;

            /// <summary>
            /// Creates a new heatmap layer.
            /// </summary>
            public HeatmapLayer(double[] coordX, double[] coordY, double[,] values, ColorScale colors)
            {
                CoordX = coordX;
                CoordY = coordY;
                Values = values;
                Colors = colors;
            }
        }
        #endregion Layers
    }
}
