/*
 * Checks the numeric helpers of AuxClasses against values worked out by hand: smoothing,
 * Savitzky-Golay filtering and differentiation, resampling, a bounded stack and a median.
 */
using AuxClasses;
using Xunit;

namespace Inspective.Tests
{
    public class AuxClassesTests
    {
        /// <summary>
        /// Lengths must match before each pair is compared to 8 decimals.
        /// </summary>
        internal static void AssertClose(double[] expected, double[] actual)
        {
            Assert.Equal(expected.Length, actual.Length);
            for (int i = 0; i < expected.Length; i++) Assert.Equal(expected[i], actual[i], 8);
        }

        [Fact]
        public void MovingAverageRepeatsTheEdgeValues()
        {
            // With a window of 3 and the edges repeated, the first value is (1 + 1 + 2) / 3 = 4/3
            // and the last (3 + 10 + 10) / 3 = 23/3.
            double[] smoothed = Smoothing.MovingAverage(new double[] { 1, 2, 3, 10 }, 3);
            AssertClose(new double[] { 4.0 / 3, 2, 5, 23.0 / 3 }, smoothed);
        }

        [Fact]
        public void SavitzkyGolayKeepsAPolynomialOfItsOrderAndItsDerivative()
        {
            double[] x = new double[20];
            // A quadratic, so a filter of order 2 returns it unchanged, edges included, and its
            // first derivative is 0.5 - 0.2 i per sample.
            for (int i = 0; i < x.Length; i++) x[i] = 2 + 0.5 * i - 0.1 * i * i;
            AssertClose(x, new SavitzkyGolay(7, 2, 0).Apply(x));
            double[] slope = new SavitzkyGolay(5, 2, 1).Apply(x);
            for (int i = 0; i < x.Length; i++) Assert.Equal(0.5 - 0.2 * i, slope[i], 8);
        }

        [Fact]
        public void InterpolationResamplesOntoADescendingAxisAndClampsOutside()
        {
            // Values 10, 20, 30 at 1, 2, 3 resampled onto 4, 2.5, 1.5, 0 give 30 (clamped), 25, 15
            // and 10 (clamped).
            var interpolation = new Interpolation(new double[] { 1, 2, 3 }, new double[] { 4, 2.5, 1.5, 0 });
            AssertClose(new double[] { 30, 25, 15, 10 }, interpolation.Interpolate(new double[] { 10, 20, 30 }));
        }

        [Fact]
        public void DropoutStackDropsTheOldestWhenFull()
        {
            var stack = new DropoutStack<int>(2);
            // With room for 2, pushing 3 drops the 1.
            stack.Push(1); stack.Push(2); stack.Push(3);
            Assert.Equal(2, stack.Count);
            Assert.Equal(3, stack.Pop());
            Assert.Equal(2, stack.Pop());
            Assert.Throws<InvalidOperationException>(() => stack.Pop());
        }

        [Fact]
        public void FastMedianOfEvenAndOddCounts()
        {
            // An even count gives the mean of the middle two, 2 and 3; order statistic 0 is the
            // smallest value.
            Assert.Equal(2.5, FastMedian.Median(new List<double> { 4, 1, 3, 2 }));
            Assert.Equal(1, FastMedian.NthOrderStatistic(new List<double> { 5, 1, 3 }, 0));
        }
    }
}
