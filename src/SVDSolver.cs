/*
 * Runs SVD.svdcmp lazily: the first getter call performs the decomposition once, and every getter
 * then returns the same U, V and W objects.
 */
using System;

namespace Rendario.LinearAlgebra
{
    /// <summary>
    /// 用于求解矩阵A[n*m]为UWV^T的求解器 
    /// </summary>
    [Serializable()]
    public class SVDSolver
    {
        private Matrix U;
        private Matrix V;
        private Vector W;
        /// <summary>
        /// Set once and never cleared, so no later call runs svdcmp again.
        /// </summary>
        private bool isSolved;

        /// <summary>
        /// 构造一个SVD求解器
        /// </summary>
        /// <param name="A"></param>
        public SVDSolver(Matrix A)
        {
            // U is the caller's matrix itself; svdcmp overwrites it, so after the first getter
            // call the caller's A holds U.
            U = A;
            // For an m×n input, V is n×n and W has n entries.
            V = new Matrix(A.Columns(), A.Columns());
            W = new Vector(A.Columns());
        }

        /// <summary>
        /// 返回列矢量个数为矩阵的列长度的U矩阵
        /// </summary>
        /// <returns></returns>
        public Matrix getUVectors() 
        {
            if (!isSolved)
            {
                Solve();
            }
            return U;
        }

        /// <summary>
        /// 获取V矩阵
        /// </summary>
        /// <returns></returns>
        public Matrix getVVectors()
        {
            if (!isSolved)
            {
                Solve();
            }
            return V;
        }

        /// <summary>
        /// 获取奇异值W矩阵
        /// </summary>
        /// <returns></returns>
        public Vector getSingularValues()
        {
            if (!isSolved)
            {
                Solve();
            }
            return W;
        }

        /// <summary>
        /// 求解
        /// </summary>
        private void Solve() 
        {
            SVD.svdcmp(U, W, V);
            isSolved = true;
        }
    }
}
