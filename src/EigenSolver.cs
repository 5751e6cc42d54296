/*
 * Computes eigenvalues and eigenvectors of a square matrix on first demand. The constructor
 * records the size and the symmetry test, and whichever getter is called first runs Solve once.
 * Solve checks squareness, works on copies of A (tred2 then tql2 when symmetric, orthes then hqr2
 * otherwise), and finishes with eigenSort. Later getters return the same stored objects.
 */
using System;

namespace Rendario.LinearAlgebra
{
    /// <summary>
    /// 完成矩阵特征问题的求解
    /// </summary>
    /// <remarks>
    /// Ax=lambda*x
    /// 如果A是对称矩阵，则结果一定是实数的特征值和特征向量
    /// 如果不是对称矩阵，则使用霍奇曼算法
    /// </remarks>
    [Serializable()]
    public class EigenSolver
    {
        /// <summary>
        /// Held by reference, but Solve passes only copies of it to EigenDecomp, so the caller's
        /// matrix is not handed to those routines.
        /// </summary>
        private Matrix A;
        private Matrix V;
        private Vector d;
        private Vector e;
        private int n;
        private bool isSymmetric;
        /// <summary>
        /// Set only after Solve completes; if Solve throws it stays false, so the next getter tries
        /// again.
        /// </summary>
        private bool isSolved;

        /// <summary>
        /// 构造一个求矩阵A的特征值和特征向量的求解器
        /// </summary>
        /// <param name="A">待求特征值和特征向量的矩阵</param>
        public EigenSolver(Matrix A) 
        {
            n = A.Columns();
            // Exact element equality chooses the path, so even a tiny asymmetry sends the matrix
            // to orthes and hqr2.
            isSymmetric = A.IsMatrixSymmetric();
            this.A = A;
            // Sized before any squareness check; a non-square A throws only when a getter first
            // triggers Solve.
            d = new Vector(n);
            e = new Vector(n);
        }

        /// <summary>
        /// 返回实部的特征值向量
        /// </summary>
        /// <returns></returns>
        public Vector GetRealEigenValues() 
        {
            if (!isSolved)
            {
                this.Solve();
            }
            // Returns the stored vector itself, so changes the caller makes to it persist inside
            // the solver.
            return d;
        }

        /// <summary>
        /// 返回虚部的特征值向量
        /// </summary>
        /// <returns></returns>
        public Vector GetImagEigenValues() 
        {
            if (!isSolved)
            {
                this.Solve();
            }
            return e;
        }

        /// <summary>
        /// 返回特征向量
        /// </summary>
        /// <returns></returns>
        public Matrix GetEigenVectors() 
        {
            if (!isSolved)
            {
                this.Solve();
            }
            return V;
        }

        /// <summary>
        /// 求解特征值和特征向量
        /// </summary>
        private void Solve()
        {
            VerifyMatrix();
            if (isSymmetric)
            {
                V = new Matrix(A);
                EigenDecomp.tred2(V, d, e, n);
                EigenDecomp.tql2(V, d, e, n);
            }
            else 
            {
                V = new Matrix(n, n);
                Matrix H = new Matrix(A);
                var ort = new Vector(n);
                EigenDecomp.orthes(H, V, ort, n);
                EigenDecomp.hqr2(H, V, d, e, n);
            }
            EigenDecomp.eigenSort(V, d, e);
            isSolved = true;
        }

        /// <summary>
        /// 确认输入的矩阵参数是否正确
        /// </summary>
        private void VerifyMatrix()
        {
            if(A.Rows() != A.Columns())
                throw new ArithmeticException("The matrix must be square");
        }
    }
}
