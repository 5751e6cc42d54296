/*
 * Dense double matrix stored as one array per row, with element access through a row wrapper that
 * shares the row's storage, plus copying, identity, symmetry test, transpose, arithmetic operators
 * and text output. M[i][j] reads and writes the live array because the indexer wraps data_[i]
 * without copying. The row setter installs another row's array by reference, which LU's pivot swap
 * relies on. Operators allocate a new zeroed result and read their operands without writing to
 * them.
 */
using System;

namespace Rendario.LinearAlgebra
{
    /// <summary>
    /// 矩阵
    /// </summary>
    [Serializable()]
    public class Matrix
    {
        #region Fields
        private int rows_;
        private int columns_;
        private double[][] data_;
        #endregion

        #region Constructors
        /// <summary>
        /// 初始化一个新的实例
        /// </summary>
        /// <param name="rows"></param>
        /// <param name="columns"></param>
        public Matrix(int rows, int columns) 
        {
            this.rows_ = rows;
            this.columns_ = columns;
            // Every element starts at 0, which the operators' += accumulation depends on; a 2×3
            // request gives two arrays of three zeros.
            data_ = new double[rows][];
            for (int i = 0; i < rows; i++) 
            {
                data_[i] = new double[columns];
            }
        }

        /// <summary>
        /// 构造一个M矩阵的副本
        /// </summary>
        /// <param name="m"></param>
        public Matrix(Matrix m)
            : this(m.Rows(), m.Columns())
        {
            // Copies element by element into fresh arrays, so the copy shares no row with m;
            // EigenSolver and LU use this to get scratch matrices.
            for (int i = 0; i < m.Rows(); i++)
            {
                for (int j = 0; j < m.Columns(); j++)
                {
                    this[i][j] = m[i][j];
                }
            }
        }
        #endregion

        #region Properties
        /// <summary>
        /// 定义一个行结构体
        /// </summary>
        public class row
        {
            /// <summary>
            /// Holds the caller's array itself, not a copy.
            /// </summary>
            private double[] data_;
            /// <summary>
            /// 定义行结构体
            /// </summary>
            /// <param name="data">一组由double类型数值组成的data矩阵</param>
            public row(double[] data)
            {
                data_ = data;
            }
           
            /// <summary>
            /// 获取/设置一个double类型的值
            /// </summary>
            /// <param name="i">位置索引，i小于矩阵的行数</param>
            public double this[int i] 
            {
                get 
                {
                    return data_[i];
                }
                set
                {
                    data_[i] = value;
                }
            }

            /// <summary>
            /// 获取矩阵的行
            /// </summary>
            /// <returns></returns>
            public double[] get_row() 
            {
                return data_;
            }
        }
        /// <summary>
        /// 获取/设置矩阵的行
        /// </summary>
        /// <param name="i">矩阵的行数，i小于矩阵的行数</param>
        public row this[int i] 
        {
            get
            { 
                // Builds a new wrapper around the existing array on each call, so M[i][j] = x
                // writes into this matrix and two wrappers of one row see each other's writes.
                return new row(data_[i]);
            }
            set 
            {
                // Stores the wrapped array by reference: after A[0] = B[1], both matrices share
                // one array until one of those rows is replaced again.
                data_[i] = value.get_row();
            }
        }

        /// <summary>
        /// 获取矩阵的行数量：行长度
        /// </summary>
        /// <returns>矩阵的行大小</returns>
        public int Rows() 
        {
            return rows_;
        }

        /// <summary>
        /// 获取矩阵的列数量:列长度
        /// </summary>
        /// <returns>矩阵的列大小</returns>
        public int Columns()
        {
            return columns_;
        }
        #endregion

        #region General Methods  通用方法
        /// <summary>
        /// 按照数组间存储顺序，将所有数组内的值设置为0
        /// </summary>
        public void ZeroArray() 
        {
            for (var i = 0; i < rows_; i++) 
            {
                for (var j = 0; j < columns_; j++)
                {
                    data_[i][j] = 0;
                }
            }
        }

        /// <summary>
        /// 将一个方阵设置为单位矩阵
        /// </summary>
        public void ToIdentity() 
        {
            // Puts 1 at [i][i] for every row, so the matrix needs at least as many columns as
            // rows; a 2×2 becomes rows {1, 0} and {0, 1}.
            for (var i = 0; i < rows_; i++) 
            {
                for (var j = 0; j < columns_; j++)
                {
                    data_[i][j] = 0;
                }
               data_[i][i] = 1;//对角线位置赋值为1
            }
        }
        /// <summary>
        /// 检查矩阵是否是对称矩阵
        /// </summary>
        /// <returns></returns>
        /// <example>
        /// A=AT,则A为对称矩阵
        /// </example>
        public bool IsMatrixSymmetric() 
        {
            // Non-square matrices are reported as not symmetric without comparing any elements.
            if (rows_ != columns_)
            {
                return false;
            }
            // Compares each upper entry with its mirror by exact equality, with no tolerance; j
            // starts at i, so diagonal entries are compared with themselves, and the last row
            // needs no pass because its upper part is only the diagonal.
            for (var i = 0; i < rows_ - 1; i++) 
            {
                for (var j = i; j < rows_; j++) 
                {
                    if (data_[i][j] != data_[j][i])//矩阵为方阵，根据Ajk=Akj判断
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// 对矩阵进转置，将行和列进行互换取值
        /// </summary>
        /// <returns></returns>
        /// <example>对于对称矩阵来说AT=A，对于M行N列的矩阵，M*N-》N*M</example>
        public Matrix Transpose() 
        {
            // A 2×3 input yields a 3×2 result with result[j][i] = data_[i][j].
            var result = new Matrix(columns_, rows_);
            for (var i = 0; i < rows_; i++) 
            {
                for (var j = 0; j < columns_; j++)
                {
                    result[j][i] = data_[i][j];
                }
            }
            return result;
        }
        #endregion

        #region Operations
        /// <summary>
        /// 两个矩阵相乘 result.Rows=A.Rows result.Cols=B.Cols
        /// </summary>
        /// <param name="A">待相乘矩阵1</param>
        /// <param name="B">待相乘矩阵2</param>
        /// <returns></returns>
        /// <example>A*B=result v=u*x: u是基向量集矩阵，x是基向量坐标，v是v矢量在B坐标基空间xyz空间上的投影</example>
        public static Matrix operator *(Matrix A, Matrix B) 
        {
            // Only the inner dimensions must agree: a 2×3 times a 3×4 gives a 2×4 result.
            if (A.Columns() != B.Rows())
                throw new ArithmeticException("Mat1.rows must == Mat2.Cols AND Mat1.cols == Mat2.rows");

            Matrix result = new Matrix(A.Rows(), B.Columns());

            for (var i = 0; i < A.Rows(); i++) //遍历矩阵A的行
            {
                for (var j = 0; j < B.Columns(); j++) //遍历矩阵B的列
                {
                    for (var k = 0; k < B.Rows(); k++)
                    {
                        // Accumulates into the zeroed result, so result[i][j] ends as the sum over
                        // k of A[i][k]·B[k][j].
                        result[i][j] += A[i][k] * B[k][j];
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// 矩阵和矢量相乘 u=A*V：对矩阵A进行旋转变换得到的新矢量,弥正：矩阵施加给矢量的前后乘结果都是得到新的矢量

        /// </summary>
        /// <param name="A">矩阵</param>
        /// <param name="V">矢量</param>
        /// <returns></returns>
        public static Vector operator *(Matrix A, Vector V) 
        {
            // The result has A.Rows() entries, so a 2×3 matrix times a 3-vector gives a 2-vector.
            if (A.Columns() != V.Count)
                throw new ArithmeticException("Mat1.rows must == Vec.Count");

            var result = new Vector(A.Rows());
            for (var i = 0; i < A.Rows(); i++)
            {
                for (var j = 0; j < V.Count; j++)
                {
                    result[i] += A[i][j] * V[j];
                }
            }
            return result;
        }
      
        /// <summary>
        /// 矩阵数乘 
        /// </summary>
        /// <param name="A">矩阵</param>
        /// <param name="C">常数</param>
        /// <returns></returns>
        public static Matrix operator *(Matrix A, double C) 
        {
            var result = new Matrix(A.Rows(), A.Columns());

            for (var i = 0; i < A.Rows(); i++) 
            {
                for (var j = 0; j < A.Columns(); j++) 
                {
                    // += on a freshly zeroed element has the same effect as plain assignment.
                    result[i][j] += A[i][j] * C;
                }
            }
            return result;
        }

        /// <summary>
        /// 常数数乘矩阵
        /// </summary>
        /// <param name="C"></param>
        /// <param name="A"></param>
        /// <returns></returns>
        public static Matrix operator *(double C, Matrix A)
        {
            // Delegates, so C·A and A·C give the same matrix.
            return A * C;
        }

        /// <summary>
        /// 两个矩阵相加
        /// </summary>
        /// <param name="A">矩阵1</param>
        /// <param name="B">矩阵2</param>
        /// <returns></returns>
        public static Matrix operator +(Matrix A, Matrix B) 
        {
            // The size comes from A alone and B is read at the same indices, so a B with fewer
            // rows or columns throws IndexOutOfRangeException while extra entries of a larger B
            // are ignored.
            var result = new Matrix(A.Rows(), A.Columns());

            for (var i = 0; i < A.Rows(); i++) 
            {
                for (var j = 0; j < A.Columns(); j++) 
                {
                    result[i][j] = A[i][j] + B[i][j];
                }
            }
            return result;
        }

        /// <summary>
        /// 两个矩阵求差
        /// </summary>
        /// <param name="A">矩阵1</param>
        /// <param name="B">矩阵2</param>
        /// <returns></returns>
        public static Matrix operator -(Matrix A, Matrix B) 
        {
            var result = new Matrix(A.Rows(), A.Columns());

            for (var i = 0; i < A.Rows(); i++) 
            {
                for (var j = 0; j < A.Columns(); j++) 
                {
                    result[i][j] = A[i][j] - B[i][j];
                }
            }
            return result;
        }

        /// <summary>
        /// 返回一个字符串化的矩阵对象
        /// </summary>
        /// <returns></returns>
        public String ToMatrixString()
        {
            // Separates entries with a space and ends each row with \r\n, so [[1,2],[3,4]] gives
            // "1 2\r\n3 4\r\n"; each row's last element is written on its own, so at least one
            // column is needed.
            String str = "";
            for (int i = 0; i < rows_; i++)
            {
                for (int j = 0; j < columns_-1; j++)
                {
                    str += string.Format("{0} ", data_[i][j]);
                }
                str += string.Format("{0}\r\n",data_[i][columns_-1]);
            }
            return str;
        }
        #endregion
    }
}
