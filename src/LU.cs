using System;

namespace Rendario.LinearAlgebra 
{
    /// <summary>
    /// 使用LU分解完成方程的求解
    /// </summary>
    public static class LU
    {
        /// <summary>
        /// 行交换法调整矩阵为主元矩阵
        /// </summary>
        /// <param name="M"></param>
        /// <param name="ID"></param>
        /// <returns></returns>
        static int Pivotize(Matrix M, Matrix ID) 
        {
            // Chooses scaled partial pivots and records the row order in ID, leaving M unchanged.
            // Returns +1 or -1, flipped once per swap, for use as the determinant sign.
            int numRows = M.Rows();
            int sign = 1;
            ID.ToIdentity();
            Vector scale = new Vector(numRows);
            double rowMax;
            for (int i = 0; i < numRows; i++) 
            {
                rowMax = 0;
                for (int j = 0; j < numRows; j++) 
                {
                    double m = Math.Abs(M[i][j]);
                    if (m > rowMax) 
                    {
                        rowMax = m;
                    }
                }
                //奇异点异常处理，无法求解逆矩阵
                if (rowMax == 0d)
                {
                    throw new ArithmeticException("Singular matrix");
                }
                // Per-row scale factor, e.g. a row (2, -8, 4) gives 1/8 = 0.125, so candidates are
                // compared relative to their row's largest entry.
                scale[i] = 1 / rowMax;
            }
            //按行缩放后进行行比较，并更新解 
            // PM holds M's rows in ID's order, so each search reads only the rows not yet chosen.
            Matrix PM = new Matrix(M);
            for (int k = 0; k < numRows; k++) 
            {
                double maxVal = scale[k] * Math.Abs(PM[k][k]);
                int pivotPoint = k;
                //选择缩放后绝对值最大的元素所在行作为主元行，
                //避免过大的解在后续计算中出现
                for (int i = k; i < numRows; i++) 
                {
                    double val = scale[i] * Math.Abs(PM[i][k]);
                    if (val > maxVal)
                    {
                        maxVal = val;
                        pivotPoint = i;
                    }
                }
                //交换行 
                if (k != pivotPoint) 
                {
                    sign = -sign;
                    // The swap exchanges ID's and PM's row arrays by reference; the temporary keeps
                    // the two rows distinct.
                    Matrix.row tmpRow = ID[k];
                    ID[k] = ID[pivotPoint];
                    ID[pivotPoint] =tmpRow;
                    tmpRow = PM[k];
                    PM[k] = PM[pivotPoint];
                    PM[pivotPoint] = tmpRow;
                    scale[pivotPoint] = scale[k];
                }
            }
            return sign;
        }

        /// <summary>
        /// LU分解,Crout方程法
        /// </summary>
        /// <param name="A"></param>
        /// <param name="P"></param>
        /// <param name="L"></param>
        /// <param name="U"></param>
        /// <returns></returns>
        public static int DecomposeLU(Matrix A,Matrix P, Matrix L,Matrix U)
        {
            //调整主元
            int rows = A.Rows();
            // Zeroing first leaves the strict lower part of U and the strict upper part of L at
            // zero, because the loops below never write there.
            L.ZeroArray();
            U.ZeroArray();
            var sign = Pivotize(A,P);
            // The factors are of P·A, so Solve must apply P to the right-hand side as well.
            Matrix B = P * A;
            for (int j = 0; j < rows;j++) 
            {
                L[j][j] = 1d; //lower 矩阵对角线元素设置为1
                // For column j, U's rows 0..j are computed first because the L entries below need
                // U[j][j] from this same column.
                for (int i=0;i<j+1;i++) //上三角计算（自下向上，从左向右）
                {
                    double sum = 0d;
                    for (int k = 0; k < i; k++)
                    {
                        sum += U[k][j] * L[i][k];
                    }
                    U[i][j] = B[i][j] - sum;
                }
                // matrixL is zero above diagonal 
                for (int i = j; i < rows;i++) //下三角计算（从左向右，自下向上）
                {
                    double sum = 0d;
                    for (int k = 0; k < j; k++)
                    {
                        sum += U[k][j] * L[i][k];
                    }
                    // At i == j this gives U[j][j] / U[j][j] = 1, matching the unit diagonal set
                    // above.
                    L[i][j] = (B[i][j] - sum) / U[j][j];
                }
            }
            return sign;
        }

        /// <summary>
        /// 前向代入
        /// </summary>
        /// <param name="L"></param>
        /// <param name="B"></param>
        /// <returns></returns>
        static Vector ForwardSub(Matrix L, Vector B) 
        {
            Vector x = new Vector(B.Count);
            for (int i = 0; i < L.Rows(); i++) 
            {
                double sum = 0d;
                for (int j = 0; j < i; j++) sum += x[j] * L[i][j];//计算 Ax=Px=PLUx=L(Ux)=Lb，Ux=b
                // L has a unit diagonal, so no division is needed.
                x[i] = B[i] - sum;
            }
            return x;
        }

        /// <summary>
        /// 后向代入
        /// </summary>
        /// <param name="U"></param>
        /// <param name="B"></param>
        /// <returns></returns>
        static Vector BackSub(Matrix U, Vector B) 
        {
            Vector x= new Vector(B.Count);
            for (int i = U.Rows() - 1; i >= 0; i--) 
            {
                double sum = 0d;
                for (int j = U.Rows() - 1; j >= i; j--) 
                {
                    // The term j == i adds nothing, because x[i] is still zero here.
                    sum += x[j]*U[i][j];
                }
                x[i] = (B[i] - sum) / U[i][i];
            }
            return x;
        }

        /// <summary>
        /// 计算方程求解器的行列式
        /// </summary>
        /// <param name="U"></param>
        /// <param name="sign">行交换的符号</param>
        /// <returns></returns>
        public static double Det(Matrix U ,int sign)
        {
            double det = 1d;
            for (int i = 0; i < U.Rows(); i++)
            {
                // det(L) is 1 and det(P) is sign, so det(A) is sign times the product of U's
                // diagonal; e.g. diagonal (2, 3) with sign -1 gives -6.
                det *= U[i][i];
            }
            det *= sign;
            return det;
        }

        /// <summary>
        /// 求解PAX=PB方程结果 X
        /// </summary>
        /// <param name="P"></param>
        /// <param name="L"></param>
        /// <param name="U"></param>
        /// <param name="B"></param>
        /// <returns></returns>
        public static Vector Solve(Matrix P, Matrix L, Matrix U ,Vector B)
        {
            // P is applied to B first because L·U factors P·A, not A.
            var y = ForwardSub(L, P * B);
            return BackSub(U, y);
        }

        /// <summary>
        /// 求逆矩阵——通过（PA）*A-1=X 矩阵的行求解A-1的行（PA=LU ,AX=B, UX=Y(X)=P*B ）
        /// </summary>
        /// <param name="A">输入矩阵</param>
        /// <param name="P">行交换矩阵</param>
        /// <param name="L">下三角矩阵</param>
        /// <param name="U">上三角矩阵</param>
        /// <returns></returns>
        public static Matrix Invert(Matrix A, Matrix P, Matrix L, Matrix U) 
        {
            //逆矩阵x
            Matrix x = new Matrix(A.Rows(), A.Columns());
            //单位矩阵
            Matrix b = new Matrix(A.Rows(), A.Columns());
            b.ToIdentity();

            Vector rhsB = new Vector(A.Columns());
            // One solve per identity column, reusing the same factors; each solution is one column
            // of the inverse.
            for (var j = 0; j < A.Columns(); j++) 
            {
                //读取单位阵的一列赋值给rhsB向量
                for (var k = 0; k < A.Rows(); k++) 
                {
                    rhsB[k] = b[k][j];
                }
                Vector soln = Solve(P, L, U, rhsB);
                for (var i = 0; i < A.Rows(); i++) 
                {
                    x[i][j] = soln[i];//结果向量赋值给了结果矩阵的一列
                }
            }
            return x;
        }
    }
}
