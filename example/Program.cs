/*
 * Builds small matrices and vectors and prints one result from each part of the linear algebra
 * library: arithmetic, cross product, eigenvalues, singular values and the LU routines. Make turns
 * a C# rectangular array into a Matrix, and Main uses it for every matrix input. The LU steps
 * depend on order: DecomposeLU fills the caller-allocated p, l and up and returns an int, and
 * Solve, Det and Invert then read those same outputs.
 */
using System;
using Rendario.LinearAlgebra;

namespace Rendario.LinearAlgebra.Example
{
    /// <summary>
    /// 以调用者的方式使用矩阵库的简短示例
    /// </summary>
    static class Program
    {
        /// <summary>
        /// 由二维数组构造矩阵
        /// </summary>
        static Matrix Make(double[,] a)
        {
            // Rows and columns come from GetLength(0) and GetLength(1), so { { 1, 2 }, { 3, 4 } }
            // gives a 2x2 matrix with m[1][0] = 3.
            var m = new Matrix(a.GetLength(0), a.GetLength(1));
            for (int i = 0; i < m.Rows(); i++)
            {
                for (int j = 0; j < m.Columns(); j++)
                {
                    m[i][j] = a[i, j];
                }
            }
            return m;
        }

        /// <summary>
        /// 打印每组功能的一个结果
        /// </summary>
        static void Main()
        {
            var a = Make(new double[,] { { 1, 2 }, { 3, 4 } });
            // Only index 0 of u and index 1 of v are set here, and the printed label reads them as
            // (1,0,0) and (0,1,0).
            var u = new Vector(3);
            u[0] = 1;
            var v = new Vector(3);
            v[1] = 1;
            // In C#, * binds tighter than +, so this evaluates (a * a.Transpose()) + (2 * a),
            // where 2 * a uses the scalar-on-the-left operator.
            Console.Write("A * A^T + 2A =\n" + (a * a.Transpose() + 2 * a).ToMatrixString());
            Console.WriteLine("(1,0,0) x (0,1,0) = " + u.CrossProduct(v).ToVectorString());

            // This matrix equals its own transpose, while the one passed at the next solver does
            // not, because its [0][1] is -2 and its [1][0] is 3.
            var sym = new EigenSolver(Make(new double[,] { { 2, -1, 0 }, { -1, 2, -1 }, { 0, -1, 2 } }));
            Console.WriteLine("symmetric eigenvalues: " + sym.GetRealEigenValues().ToVectorString());
            var gen = new EigenSolver(Make(new double[,] { { 4, -2, 1 }, { 3, 6, -4 }, { 2, 1, 0 } }));
            Console.WriteLine("non-symmetric eigenvalues, real: " + gen.GetRealEigenValues().ToVectorString()
                + " imaginary: " + gen.GetImagEigenValues().ToVectorString());

            // The input has more rows (3) than columns (2).
            var svd = new SVDSolver(Make(new double[,] { { 1, 2 }, { 3, 4 }, { 5, 6 } }));
            Console.WriteLine("singular values: " + svd.getSingularValues().ToVectorString());

            var m = Make(new double[,] { { 1, 3, 5 }, { 2, 4, 7 }, { 1, 1, 0 } });
            Matrix p = new Matrix(3, 3), l = new Matrix(3, 3), up = new Matrix(3, 3);
            // p, l and up must be allocated 3x3 before this call, and the returned sign is kept
            // because Det needs it.
            int sign = LU.DecomposeLU(m, p, l, up);
            var b = new Vector(3);
            b[0] = 1;
            b[1] = 2;
            b[2] = 3;
            Console.WriteLine("LU solve of M x = (1,2,3): x = " + LU.Solve(p, l, up, b).ToVectorString());
            // Det takes only the upper factor and the sign from DecomposeLU, so it must follow
            // that call.
            Console.WriteLine("det(M) = " + LU.Det(up, sign));
            Console.Write("inverse of M =\n" + LU.Invert(m, p, l, up).ToMatrixString());
        }
    }
}
