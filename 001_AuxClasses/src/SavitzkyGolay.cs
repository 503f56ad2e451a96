namespace AuxClasses
{
    /// <summary>
    /// Savitzky-Golay filter: fits a polynomial of order polyOrder by least squares to numPoints
    /// neighbouring values and takes the value (derivOrder 0) or the derivative (per pixel) of the
    /// fit. The first and last numPoints/2 values are taken from the fit to the first and last window.
    /// </summary>
    public class SavitzkyGolay
    {
        private readonly int numPoints;
        private readonly int half;
        /// <summary>
        /// filters[t + half] gives the value at offset t from the centre of a window.
        /// </summary>
        private readonly double[][] filters;

        public SavitzkyGolay(int numPoints, int polyOrder, int derivOrder)
        {
            if (numPoints < 3 || numPoints % 2 == 0) throw new ArgumentException("The number of points must be odd and at least 3.");
            if (polyOrder >= numPoints || derivOrder > polyOrder || derivOrder < 0) throw new ArgumentException("Invalid polynomial or derivative order.");

            this.numPoints = numPoints;
            half = numPoints / 2;
            int numCoefficients = polyOrder + 1;

            // Row k of coefficients gives the polynomial's k-th coefficient from the window's
            // values, at offsets -half to half from its centre.
            double[] offsets = new double[numPoints];
            for (int j = 0; j < numPoints; j++) offsets[j] = j - half;
            Matrix coefficients = PolynomialFit.CoefficientWeights(offsets, polyOrder);

            filters = new double[numPoints][];
            for (int t = -half; t <= half; t++)
            {
                double[] filter = new double[numPoints];
                for (int k = derivOrder; k < numCoefficients; k++)
                {
                    // d^derivOrder/dt^derivOrder of t^k
                    double factor = 1;
                    for (int f = 0; f < derivOrder; f++) factor *= k - f;
                    factor *= Math.Pow(t, k - derivOrder);
                    for (int j = 0; j < numPoints; j++) filter[j] += factor * coefficients[k, j];
                }
                filters[t + half] = filter;
            }
        }

        public double[] Apply(double[] values)
        {
            int n = values.Length;
            double[] result = new double[n];
            if (n < numPoints)
            {
                Array.Copy(values, result, n);
                return result;
            }
            for (int i = 0; i < n; i++)
            {
                int windowStart = Math.Min(Math.Max(i - half, 0), n - numPoints);
                double[] filter = filters[i - windowStart];
                double sum = 0;
                for (int j = 0; j < numPoints; j++) sum += filter[j] * values[windowStart + j];
                result[i] = sum;
            }
            return result;
        }
    }
}
