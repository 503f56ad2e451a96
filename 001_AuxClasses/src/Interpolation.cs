namespace AuxClasses
{
    /// <summary>
    /// Linear resampling of values given on one axis (fromX) onto another axis (toX).
    /// Both axes may be ascending or descending; points outside fromX take the nearest end value.
    /// </summary>
    public class Interpolation
    {
        private readonly int[] lowerIndex;
        private readonly double[] weight;

        public Interpolation(double[] fromX, double[] toX)
        {
            lowerIndex = new int[toX.Length];
            weight = new double[toX.Length];
            bool ascending = fromX.Length < 2 || fromX[fromX.Length - 1] >= fromX[0];
            for (int i = 0; i < toX.Length; i++)
            {
                int j = FindInterval(fromX, toX[i], ascending);
                lowerIndex[i] = j;
                if (fromX.Length < 2) continue;
                double w = (toX[i] - fromX[j]) / (fromX[j + 1] - fromX[j]);
                weight[i] = Math.Max(0.0, Math.Min(1.0, w));
            }
        }

        public double[] Interpolate(double[] values)
        {
            double[] result = new double[lowerIndex.Length];
            for (int i = 0; i < result.Length; i++)
            {
                int j = lowerIndex[i];
                result[i] = weight[i] == 0.0 ? values[j] : values[j] + weight[i] * (values[j + 1] - values[j]);
            }
            return result;
        }

        public static double InterpolateSinglePoint(double[] x, double[] y, double x0)
        {
            return new Interpolation(x, new double[] { x0 }).Interpolate(y)[0];
        }

        /// <summary>
        /// Index j of the interval [x[j], x[j+1]] that holds x0, clamped to the first and last interval.
        /// </summary>
        private static int FindInterval(double[] x, double x0, bool ascending)
        {
            int low = 0, high = x.Length - 1;
            if (high < 1) return 0;
            while (high - low > 1)
            {
                int mid = (low + high) / 2;
                if ((x[mid] <= x0) == ascending) low = mid;
                else high = mid;
            }
            return low;
        }
    }
}
