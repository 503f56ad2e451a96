using System.Collections.Generic;

namespace AuxClasses
{
    /// <summary>
    /// Order statistics by quickselect, on a copy, so the caller's list keeps its order.
    /// </summary>
    public static class FastMedian
    {
        public static double Median(List<double> values)
        {
            int n = values.Count;
            if (n % 2 == 1) return NthOrderStatistic(values, n / 2);
            return (NthOrderStatistic(values, n / 2 - 1) + NthOrderStatistic(values, n / 2)) / 2.0;
        }

        /// <summary>
        /// The n-th smallest value (n = 0 is the minimum).
        /// </summary>
        public static double NthOrderStatistic(List<double> values, int n)
        {
            double[] a = values.ToArray();
            int left = 0, right = a.Length - 1;
            while (left < right)
            {
                double pivot = a[(left + right) / 2];
                int i = left, j = right;
                while (i <= j)
                {
                    while (a[i] < pivot) i++;
                    while (a[j] > pivot) j--;
                    if (i <= j)
                    {
                        double t = a[i]; a[i] = a[j]; a[j] = t;
                        i++; j--;
                    }
                }
                if (n <= j) right = j;
                else if (n >= i) left = i;
                else break;
            }
            return a[n];
        }
    }
}
