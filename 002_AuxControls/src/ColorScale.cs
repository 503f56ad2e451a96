namespace AuxControls {
    /// <summary>
    /// abstract superclass for all color scales, e.g. solar spectrum colors
    /// for various Minimium and Maximum.
    /// </summary>
    public abstract class ColorScale {
        #region fields

        /// <summary>
        /// NaN marks an unset bound; prepare() is skipped until both bounds are numbers.
        /// </summary>
        protected double minimum = double.NaN;
        protected double maximum = double.NaN;
        protected double interval = double.NaN;

        #endregion

        #region constructors
        public ColorScale() {

        }

        /// <summary>
        /// Setting Minimum first leaves maximum NaN, so the pair only becomes valid once Maximum is
        /// set; prepare() is then called again.
        /// </summary>
        public ColorScale(double Minimum, double Maximum) {
            this.Minimum = Minimum;
            this.Maximum = Maximum;
            prepare();
        }
        #endregion

        #region indexer
        /// <summary>
        /// this indexer returns the color corresponding to the given number d.
        /// </summary>
        public abstract System.Drawing.Color this[double d] { get; }

        public virtual System.Drawing.Color this[float f] {
            get { return this[(double)f]; }
        }
        #endregion

        #region methods
        /// <summary>
        /// Minimum value of the scale. Calls prepare()
        /// </summary>
        public double Minimum {
            get { return minimum; }
            set {
                minimum = value;
                // Keeps minimum < maximum by moving maximum up one unit, e.g. setting Minimum to 5
                // with Maximum 3 gives 5..6.
                if (minimum >= maximum) {
                    maximum = minimum + 1.0;
                }
                // With Maximum still NaN the comparison above is false, so nothing is adjusted and
                // prepare() waits.
                if (!(double.IsNaN(minimum) || double.IsNaN(maximum))) prepare();
            }
        }

        /// <summary>
        /// Maximum value of the scale. Calls prepare().
        /// </summary>
        public double Maximum {
            get { return maximum; }
            set {
                maximum = value;
                // Mirror of Minimum: a Maximum at or below minimum pulls minimum down to Maximum -
                // 1.
                if (minimum >= maximum) {
                    minimum = maximum - 1.0;
                }
                if (!(double.IsNaN(minimum) || double.IsNaN(maximum))) prepare();
            }
        }
        /// <summary>
        /// This method must be called after changing the Minimum and/or
        /// the Maximum of the scale.
        /// </summary>
        protected virtual void prepare() {
            interval = maximum - minimum;
        }

        /// <summary>
        /// convert the given color into an integer
        /// </summary>
        /// <param name="color">A color</param>
        /// <returns>An integer with the three lowest bytes equal to 
        /// the color's blue, green and red values in that order; the 
        /// highest byte of the integer is 0.</returns>
        public static int AsInt(System.Drawing.Color color) {
            // Alpha is dropped, so the result is 0xRRGGBB; e.g. R=255, G=128, B=0 gives 0xFF8000.
            return color.B + (color.G << 8) + (color.R << 16);
        }
        #endregion
    }
}
