using System;

namespace Rendario.LinearAlgebra
{
    /// <summary>
    /// 定义一些典型方程组完成方程的求解的算法枚举列表
    /// </summary>
    [Serializable()]
    public enum SolverAlgorithm 
    {
        /// <summary>
        /// 高斯消元法
        /// </summary>
        GaussianElimination = 0,

        /// <summary>
        /// 使用Crout方法的LU分解
        /// </summary>
        LU = 1,

        /// <summary>
        /// 用于求矩阵的奇异值分解的SVD算法
        /// </summary>
        SVD = 2
    }
}
