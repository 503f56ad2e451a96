/*
 * Smooths a series with a moving average of NumPoints values centred on each point. Where the
 * window runs past either end, the first or last value is repeated.
 */
namespace AuxClasses
{
    public static class Smoothing
    {
        public static double[] MovingAverage(double[] Values, int NumPoints)
        {
            //inputs target array and: int NumPoints 
            int numPointsBefore = NumPoints / 2;//rounded down
            // For an even NumPoints the window takes one more point before than after: 4 gives 2
            // before and 1 after.
            int numPointsAfter = NumPoints - 1 - numPointsBefore;
            int n = Values.Length;
            double[] SmoothedValues = new double[n];

            for (int i = 0; i < n; i++)//loop through all values
            {
                double Sum = 0.0d;
                for (int j = i - numPointsBefore; j <= i + numPointsAfter; j++)
                {
                    // Example: Values [1,2,3] with NumPoints 3 gives (1+1+2)/3 at i = 0.
                    if (j < 0) Sum += Values[0];
                    else if (j >= n) Sum += Values[n - 1];
                    else Sum += Values[j];
                }
                SmoothedValues[i] = Sum / NumPoints;
            }//returns new smoothed array
            return SmoothedValues;
        }
    }
}
