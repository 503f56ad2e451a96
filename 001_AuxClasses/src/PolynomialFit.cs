namespace AuxClasses
{
    /// <summary>
    /// Least-squares polynomials y = c[0] + c[1]*x + ... + c[order]*x^order, from the normal
    /// equations solved by LUDecomposition.
    /// </summary>
    public static class PolynomialFit
    {
        /// <summary>
        /// The coefficients c[0..order] of the polynomial fitted to the points (x, y).
        /// </summary>
        public static double[] Fit(double[] x, double[] y, int order)
        {
            Matrix weights = CoefficientWeights(x, order);
            double[] c = new double[order + 1];
            for (int k = 0; k <= order; k++)
                for (int j = 0; j < x.Length; j++)
                    c[k] += weights[k, j] * y[j];
            return c;
        }

        /// <summary>
        /// (A^T A)^-1 A^T with A[j,k] = x[j]^k: row k gives the polynomial's k-th coefficient
        /// from the values at the points x.
        /// </summary>
        internal static Matrix CoefficientWeights(double[] x, int order)
        {
            int n = order + 1;
            Matrix normal = new Matrix(n, n);
            Matrix transposed = new Matrix(n, x.Length);
            for (int j = 0; j < x.Length; j++)
            {
                for (int k = 0; k < n; k++)
                {
                    transposed[k, j] = Math.Pow(x[j], k);
                }
            }
            for (int k = 0; k < n; k++)
            {
                for (int l = 0; l < n; l++)
                {
                    double sum = 0;
                    for (int j = 0; j < x.Length; j++) sum += transposed[k, j] * transposed[l, j];
                    normal[k, l] = sum;
                }
            }
            return new LUDecomposition(normal).Solve(transposed);
        }
    }
}
