using System;

namespace AuxClasses
{
    internal class Matrix
    { //Class || Engine for storing and working with Matrices and Vectors.

        public int numRows; // Number of rows
        public int numColumns; //Number of columns

        public double[,] Data;

        //Used for making new Matrices||Vectors and setting a variable to their size.
        public Matrix(int numRows, int numColumns)
        {
            this.numRows = numRows;
            this.numColumns = numColumns;
            Data = new double[numRows, numColumns];
        }

        //Used for creation from Array
        public Matrix(double[,] Array)
        {
            numRows = Array.GetLength(0);
            numColumns = Array.GetLength(1);
            // The given array is kept by reference, so changes through either side are shared.
            this.Data = Array;
        }

        //Allows indexing like a[0,0]
        public double this[int i, int j]
        {
            get { return Data[i, j]; }
            set { Data[i, j] = value; }
        }

        //Get the submatrix from the current matrix which consists of the rows specified by the r parameter, and columns between j0 and j1
        public Matrix Submatrix(int[] r, int j0, int j1)
        {
            // j0 and j1 are both included. For example, j0=0 and j1=2 give 3 columns.
            Matrix X = new Matrix(r.Length, j1 - j0 + 1);
            double[,] B = X.Data;

            for (int i = 0; i < r.Length; i++)
            {
                for (int j = j0; j <= j1; j++)
                {
                    // Rows are copied in the order r lists them, and may repeat.
                    B[i, j - j0] = Data[r[i], j];
                }
            }

            return X;
        }

        //Frequently used. Returns a full copy of the instance.
        public Matrix Clone()
        {
            // The copy holds plain doubles, so the new matrix is independent of this one.
            return new Matrix(Data.Clone() as double[,]);
        }
    }
}
