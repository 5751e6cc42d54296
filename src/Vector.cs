/*
 * Fixed-length numeric vector built on List<double>. The constructors fill it with zeros or copy
 * another vector, so indexing works at once. It adds dot product, Euclidean length, a 3-D cross
 * product and text output, and Matrix operators index into these vectors and return them as
 * results.
 */
using System;
using System.Collections.Generic;

namespace Rendario.LinearAlgebra 
{
    /// <summary>
    /// 解向量集矩阵
    /// </summary>
    [Serializable()]
    public class Vector : List<double>
    {
        /// <summary>
        /// base(size) only reserves capacity; the Add(0) loop is what makes Count equal size, since
        /// the List indexer rejects positions at or past Count.
        /// </summary>
        public Vector(int size) : base(size)
        {
            for (var i = 0; i < size; i++)
            {
                Add(0);
            }
        }

        /// <summary>
        /// 初始化向量集矩阵的内容
        /// </summary>
        /// <param name="v"></param>
        public Vector(Vector v)
            : this(v.Count) 
        {
            // Copies values, so the new vector shares no storage with v.
            for (var i = 0; i < this.Count; i++)
            {
                this[i] = v[i];
            }
        }

        /// <summary>
        /// 确定向量集矩阵的大小
        /// </summary>
        /// <returns></returns>
        public int Size() 
        {
            return this.Count;
        }

        /// <summary>
        /// 返回一个字符串化的向量集
        /// </summary>
        /// <returns></returns>
        public string ToVectorString()
        {
            string str = "";
            for (var i = 0; i < Count; i++) 
            {
                // Each value is followed by a space, so (1, 2) gives "1 2 " with a trailing space.
                str +=string.Format("{0} ", this[i]);
            }
            return str;
        }

        /// <summary>
        /// 向量内积：当两个向量具有相同的维度时，即等量n的矢量，计算两个矢量对应分量相乘的和
        /// </summary>
        /// <param name="V2">对象矢量</param>
        /// <returns>内积结果</returns>
        public double Dot(Vector V2)
        {
            if (Count != V2.Count)
            {
                throw new ArithmeticException("Dot product require vectors have same number of elements");
            }

            var product = 0d;
            for (var i = 0; i < Count; i++)
            {
                product += this[i] * V2[i];
            }
            return product;
        }

        /// <summary>
        /// 向量的模长
        /// </summary>
        /// <returns></returns>
        public double Magnitude() 
        {
            double sum = 0d;
            for (var i = 0; i < Count; i++) 
            {
                sum += this[i] * this[i];
            }
            // An empty vector has length 0.
            return Math.Sqrt(sum);
        }

        /// <summary>
        /// 矢量叉积:只有当两个矢量为3D矢量时，才可进行叉积运算
        /// </summary>
        /// <param name="v2"></param>
        /// <returns></returns>
        public Vector CrossProduct(Vector v2)  
        {
            if (Count != 3 || v2.Count != 3) 
            {
                throw new ArithmeticException("Cross product require v1 and v2 contain 3 elements");
            }

            var product = new Vector(3);
            // Example: (1,0,0)×(0,1,0) gives (0,0,1), since product[2] = 1·1 - 0·0.
            product[0] = this[1] * v2[2] - this[2] * v2[1];
            product[1] = this[2] * v2[0] - this[0] * v2[2];
            product[2] = this[0] * v2[1] - this[1] * v2[0];
            return product;
        }
    }
}
