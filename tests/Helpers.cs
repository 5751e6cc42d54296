using Rendario.LinearAlgebra;
using Xunit;

namespace Rendario.LinearAlgebra.Tests
{
    /// <summary>
    /// 测试用的构造和近似比较方法
    /// </summary>
    static class Helpers
    {
        /// <summary>
        /// 由二维数组构造矩阵
        /// </summary>
        public static Matrix M(double[,] a)
        {
            // Same element-by-element copy as the example's Make, with the dimensions taken from
            // GetLength(0) and GetLength(1).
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
        /// 由数值构造向量
        /// </summary>
        public static Vector V(params double[] a)
        {
            // The vector's length is the argument count, so V(1, 2, 3) gives a 3-vector.
            var v = new Vector(a.Length);
            for (int i = 0; i < a.Length; i++)
            {
                v[i] = a[i];
            }
            return v;
        }

        /// <summary>
        /// 断言两个矩阵大小相同且元素近似相等
        /// </summary>
        public static void Close(Matrix expected, Matrix actual, int digits = 9)
        {
            // The sizes are checked first so the element loop cannot index past the end of actual.
            // Then each pair is rounded to digits decimal places, so with 9 digits 0.1234567891
            // and 0.1234567894 compare equal.
            Assert.Equal(expected.Rows(), actual.Rows());
            Assert.Equal(expected.Columns(), actual.Columns());
            for (int i = 0; i < expected.Rows(); i++)
            {
                for (int j = 0; j < expected.Columns(); j++)
                {
                    Assert.Equal(expected[i][j], actual[i][j], digits);
                }
            }
        }

        /// <summary>
        /// 断言两个向量近似相等
        /// </summary>
        public static void Close(Vector expected, Vector actual, int digits = 9)
        {
            // A count mismatch fails before any element is read.
            Assert.Equal(expected.Count, actual.Count);
            for (int i = 0; i < expected.Count; i++)
            {
                Assert.Equal(expected[i], actual[i], digits);
            }
        }

        /// <summary>
        /// n阶单位矩阵
        /// </summary>
        public static Matrix I(int n)
        {
            // A new n-by-n Matrix becomes the identity through ToIdentity.
            var m = new Matrix(n, n);
            m.ToIdentity();
            return m;
        }
    }
}
