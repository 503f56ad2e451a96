using System.Linq;
using System.IO;
using System.Reflection;

namespace AuxControls {
    public class SpectrumColors : ColorScale {
        #region constants
        const int start = 360;
        const int end = 830;
        const int step = 1;
        /// <summary>
        /// One color per nanometer: (830 - 360) / 1 + 1 = 471 entries.
        /// </summary>
        const int numCols = 471;

        /// <summary>
        /// array of 471 colors, corresponding to the wavelengths from 360 to 
        /// 830 nm.
        /// </summary>
        System.Drawing.Color[] cols;
        #endregion

        #region constructor
        /// <summary>
        /// constructor
        /// </summary>
        public SpectrumColors() {
            cols = new System.Drawing.Color[numCols];
            // The embedded table must hold at least 471 Int32 ARGB values; ReadInt32 throws at end
            // of stream.
            using (Stream s = Assembly.GetExecutingAssembly().GetManifestResourceStream("AuxControls.SpectrumColors.bin")) {
                using (BinaryReader reader = new BinaryReader(s)) {
                    for (int i = 0; i < numCols; i++) cols[i] = System.Drawing.Color.FromArgb(reader.ReadInt32());
                }
            }
        }
        #endregion

        /// <summary>
        /// Colors are fixed to wavelengths, so Minimum and Maximum do not affect lookup.
        /// </summary>
        protected override void prepare() {
            // prepare does nothing in this case, because the number of colors
            // is predetermined.
        }
        /// <summary>
        /// indexer returning the color of the wavelength as given in the parameter d.
        /// </summary>
        public override System.Drawing.Color this[double d] {
            get {
                // Wavelengths outside 360..830 clamp to the end colors.
                if (d <= start) 
                    return cols[0];
                if (d >= end)
                    return cols[numCols - 1];
                // Adding 0.5 before truncating rounds to the nearest nanometer, e.g. 500.6 gives
                // index 141 (501 nm).
                return cols[(int)(d - start + 0.5)];
            }
        }
    }
}
