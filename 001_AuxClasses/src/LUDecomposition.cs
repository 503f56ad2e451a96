/*
 * Factors a matrix into lower and upper triangular parts with row pivoting, then solves A*X = B
 * from them. The constructor works on a clone of A. It keeps L below the diagonal, with its unit
 * diagonal implied, and U on and above it in one matrix. It records in pivotVector which original
 * row now sits in each position. Solve reorders B's rows by that vector, then runs forward
 * substitution with L and back substitution with U.
 */
using System;

namespace AuxClasses
{
    internal class LUDecomposition
    {
        //Class used for solving set of linear equations

        private Matrix LU;
        private int pivotSign;//sinage of the pivot vector (value of permutation matrix)
        private int[] pivotVector;//contains row numbers(indexes) in corresponding positions

        //applying the algorithm

        public LUDecomposition(Matrix A)
        {
            //initialise
            LU = A.Clone();
            // lu aliases LU.Data, so every write below changes LU in place.
            double[,] lu = LU.Data;
            int numRows = A.numRows;
            int numColumns = A.numColumns;
            pivotVector = new int[numRows];
            for (int I = 0; I < numRows; I++)
            {
                pivotVector[I] = I;
            }

            pivotSign = 1;

            for (int j = 0; j < numColumns; j++)
            {
                for (int i = 0; i < numRows; i++)
                {
                    // Only the k < min(i, j) terms are subtracted. Example with A = [[1,2],[3,4]],
                    // row 1 of column 1 after the swap: 2 - (1/3)*4 = 2/3.
                    int kmax = System.Math.Min(i, j);
                    double dotProduct = 0.0;
                    for (int k = 0; k < kmax; k++)
                    {
                        dotProduct +=   lu[i,k] * lu[k,j];
                    }

                    lu[i, j] -= dotProduct;
                }
                // Find the pivot (best) row

                int p = j;
                for (int i = j + 1; i < numRows; i++)
                {
                    // Picks the row at or below j with the largest absolute value in column j; on
                    // a tie the earlier row is kept.
                    if (System.Math.Abs(lu[i, j]) > System.Math.Abs(lu[p, j]))
                    {
                        p = i;
                    }
                }

                // Exchange the j-th row with the pivot (best) row (p-th row)
                if (p != j)//if a new "best" p has been found (non-default p)
                {
                    int k;
                    for (k = 0; k < numColumns; k++)
                    {
                        double temp;
                        temp = lu[p, k];
                        lu[p, k] = lu[j, k];
                        lu[j, k] = temp;
                    }

                    k = pivotVector[p];//it's an int, no array - cant switch values without a temporary variable
                    pivotVector[p] = pivotVector[j];
                    pivotVector[j] = k;

                    // Holds +1 or -1, flipped once per row swap.
                    pivotSign *= -1;
                }

                // Compute multipliers

                if (j < numRows && lu[j, j] != 0.0)
                {//lu[j, j] becomes a denominator
                    // Skipped when the pivot is exactly zero, which leaves the zero diagonal entry
                    // that IsSingular reports.
                    for (int i = j + 1; i < numRows; i++)
                    {
                        // Turns entries below the diagonal into L multipliers: in the example the
                        // rows swap to [[3,4],[1,2]] and lu[1,0] becomes 1/3.
                        lu[i, j] /= lu[j, j];
                    }
                }
            }
        }

        public bool IsSingular
        {
            get
            {
                for (int j = 0; j < LU.numColumns; j++)
                {
                    // Only an exact zero on U's diagonal counts; tiny non-zero pivots pass.
                    if (LU[j, j] == 0)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        // Solve A*X = B
        public Matrix Solve(Matrix B)
        {
            if (B.numRows != LU.numRows)
            {
                throw new ArgumentException("Invalid matrix dimensions.");
            }

            if (IsSingular)
            {
                throw new InvalidOperationException("Matrix is singular");
            }

            int nx = B.numColumns;
            // Row i of X is row pivotVector[i] of B, the same swaps made to A; with b = [5,6] this
            // gives [6,5].
            Matrix X = B.Submatrix(pivotVector, 0, nx - 1);

            int numColumns = LU.numColumns;

            double[,] lu = LU.Data;

            for (int k = 0; k < numColumns; k++)
            {
                for (int i = k+1; i < numColumns; i++)
                {
                    for (int j = 0; j < nx; j++)
                    {
                        // Forward substitution with L needs no division because L's diagonal is 1:
                        // 5 - 6*(1/3) = 3.
                        X[i, j] -= X[k,j] * lu[i,k];
                    }
                }
            }

            for (int k = numColumns -1; k >=0 ; k--)
            {
                for (int j = 0; j < nx; j++)
                {
                    // Back substitution runs from the last row up: 3 / (2/3) = 4.5, then row 0 is
                    // (6 - 4.5*4) / 3 = -4, giving x = [-4, 4.5].
                    X[k,j] /= lu[k,k];
                }
                for (int i =0; i < k; i++)
                {
                    for (int j = 0;j < nx; j++)
                    {
                        X[i, j] -= X[k, j] * lu[i, k];
                    }
                }
            }

            return X;
        }
    }
}
