/*
 * Singular value decomposition and back substitution over Matrix and Vector, with small numeric
 * helpers. svdcmp replaces a (m×n) with U, fills w with n singular values and v (n×n) with V so
 * that the input equals U·diag(w)·Vᵀ. It reduces a to bidiagonal form with Householder
 * reflections, builds V and then U from the stored reflectors, and diagonalises the bidiagonal
 * matrix with shifted QR sweeps of Givens rotations. Singular values come out non-negative and are
 * not sorted. svbksb uses the three outputs to solve A·x = b. Loops count from 1 and subtract 1
 * when indexing.
 */
using System;

namespace Rendario.LinearAlgebra
{
    public static class SVD
    {
        // commandeered from numerical recipes form routine svbksb.c
        internal const uint NR_END = 1;

        /// <summary>
        /// 求平方
        /// </summary>
        /// <param name="a"></param>
        /// <returns></returns>
        public static double SQR(double a)
        {
            return a * a;
        }

        /// <summary>
        /// 返回a的绝对值，并取b的符号
        /// </summary>
        /// <param name="a"></param>
        /// <param name="b"></param>
        /// <returns></returns>
        public static double SIGN(double a, double b)
        {
            // Example: SIGN(3, -2) = -3 and SIGN(-3, 0) = 3; a zero b counts as positive.
            return b >= 0 ? Math.Abs(a) : -Math.Abs(a);
        }

        /// <summary>
        /// 计算sqrt(a^2+b^2)，避免上溢和下溢
        /// </summary>
        /// <param name="a"></param>
        /// <param name="b"></param>
        /// <returns></returns>
        public static double pythag(double a, double b)
        {
            // Dividing by the larger magnitude keeps the squared ratio at most 1, so nothing
            // overflows; pythag(3, 4) takes the absb branch: 4·sqrt(1 + 0.5625) = 5.
            double absa = Math.Abs(a);
            double absb = Math.Abs(b);
            if (absa > absb)
            {
                return absa * Math.Sqrt(1.0 + SQR(absb / absa));
            }
            if(absb != 0) 
            {
                return absb * Math.Sqrt(1.0 + SQR(absa / absb));
            }
            // Both inputs are zero here, so 0 is returned instead of dividing by zero.
            return 0d;
        }

        /// <summary>
        /// 使用豪斯霍尔德变换和QR迭代方法将矩阵a分解为u*w*vt
        /// </summary>
        /// <param name="a"></param>
        /// <param name="w"></param>
        /// <param name="v"></param>
        public static void svdcmp(Matrix a, Vector w, Matrix v)
        {           
            // Requires w with n entries and v sized n×n; a is overwritten in place.
            int m = a.Rows();
            int n = a.Columns();

            int k, l = 0, nm = 0;
            double c, f, h, s, x, y, z;
            double anorm = 0.0, g = 0.0, scale = 0.0;
            // rv1 holds the superdiagonal of the bidiagonal form; rv1[0] stays 0, which later
            // stops the split search at l = 1 before w[nm-1] could be read with nm = 0.
            Vector rv1 = new Vector(n);
            for (int i = 1; i <= n; i++)
            {
                l = i + 1;
                // Stores the previous pass's right-reflection value scale·g as superdiagonal entry
                // i; on the first pass scale and g are both 0.
                rv1[i - 1] = scale * g;
                g = s = scale = 0.0;
                if (i <= m)
                {
                    for (k = i; k <= m; k++)
                    {
                        // Scaling the column by the sum of its absolute values before squaring
                        // keeps s from overflowing or underflowing; an all-zero column skips the
                        // reflection and leaves w[i-1] = 0.
                        scale += Math.Abs(a[k - 1][i - 1]);
                    }
                    if (scale != 0.0)
                    {
                        for (k = i; k <= m; k++)
                        {
                            a[k - 1][i - 1] /= scale;
                            s += a[k - 1][i - 1] * a[k - 1][i - 1];
                        }
                        f = a[i - 1][i - 1];
                        // g takes the sign opposite to f, so f - g adds magnitudes instead of
                        // cancelling, and h = f·g - s is nonzero whenever s is.
                        g = -SIGN(Math.Sqrt(s), f);
                        h = f * g - s;
                        a[i - 1][i - 1] = f - g;
                        // Applies the reflector stored in column i to each later column j by
                        // subtracting the column's component along it.
                        for (var j = l; j <= n; j++)
                        {
                            for (s = 0.0, k = i; k <= m; k++)
                            {
                                s += a[k - 1][i - 1] * a[k - 1][j - 1];
                            }
                            f = s / h;
                            for (k = i; k <= m; k++)
                            {
                                a[k - 1][j - 1] += f * a[k - 1][i - 1];
                            }
                        }
                        for (k = i; k <= m; k++)
                        {
                            a[k - 1][i - 1] *= scale;
                        }
                    }
                }
                // The diagonal value is scale·g, which undoes the column scaling.
                w[i - 1] = scale * g;
                g = s = scale = 0.0;
                // Right reflection on row i from column i+1 onward; skipped for the last column
                // and for rows past m.
                if (i <= m && i != n)
                {
                    for (k = l; k <= n; k++)
                    {
                        scale += Math.Abs(a[i - 1][k - 1]);
                    }
                    if (scale != 0.0)
                    {
                        for (k = l; k <= n; k++)
                        {
                            a[i - 1][k - 1] /= scale;
                            s += a[i - 1][k - 1] * a[i - 1][k - 1];
                        }
                        f = a[i - 1][l - 1];
                        g = -SIGN(Math.Sqrt(s), f);
                        h = f * g - s;
                        a[i - 1][l - 1] = f - g;
                        for (k = l; k <= n; k++)
                        {
                            // rv1 entries from l onward serve as scratch for this reflector; the
                            // next pass overwrites rv1[l-1] with the real superdiagonal value.
                            rv1[k - 1] = a[i - 1][k - 1] / h;
                        }
                        for (var j = l; j <= m; j++)
                        {
                            for (s = 0.0, k = l; k <= n; k++)
                            {
                                s += a[j - 1][k - 1] * a[i - 1][k - 1];
                            }
                            for (k = l; k <= n; k++)
                            {
                                a[j - 1][k - 1] += s * rv1[k - 1];
                            }
                        }
                        for (k = l; k <= n; k++)
                        {
                            a[i - 1][k - 1] *= scale;
                        }
                    }
                }
                // anorm, the largest |diagonal| + |superdiagonal|, is the yardstick for the later
                // tests x + anorm == anorm, which treat x as zero at machine precision.
                anorm = Math.Max(anorm, (Math.Abs(w[i - 1]) + Math.Abs(rv1[i - 1])));
            }
            // Builds V from the right reflectors, last row first; on entry g and l still hold the
            // final reduction pass's values (g = 0, l = n + 1), and each pass leaves g = rv1[i-1]
            // and l = i for the next one.
            for (var i = n; i >= 1; i--)
            {
                if (i < n)
                {
                    if (g != 0.0)
                    {
                        for (var j = l; j <= n; j++) //Double division to avoid possible underflow.
                        {
                            v[j - 1][i - 1] = (a[i - 1][j - 1] / a[i - 1][l - 1]) / g;
                        }
                        for (var j = l; j <= n; j++)
                        {
                            for (s = 0.0, k = l; k <= n; k++)
                            {
                                s += a[i - 1][k - 1] * v[k - 1][j - 1];
                            }
                            for (k = l; k <= n; k++)
                            {
                                v[k - 1][j - 1] += s * v[k - 1][i - 1];
                            }
                        }
                    }
                    for (var j = l; j <= n; j++)
                    {
                        // Clears row i and column i past the diagonal before the diagonal is set
                        // to 1.
                        v[i - 1][j - 1] = v[j - 1][i - 1] = 0.0;
                    }
                }
                v[i - 1][i - 1] = 1.0;
                g = rv1[i - 1];
                l = i;
            }
            // Turns a into U in place from the stored left reflectors, last column first, so each
            // step touches only columns already finished.
            for (var i = Math.Min(m, n); i >= 1; i--)
            {
                l = i + 1;
                g = w[i - 1];
                for (var j = l; j <= n; j++)
                {
                    a[i - 1][j - 1] = 0.0;
                }
                // A zero singular value gives a zero column, which becomes a unit column after the
                // increment below.
                if (g != 0.0)
                {
                    g = 1.0 / g;
                    for (var j = l; j <= n; j++)
                    {
                        for (s = 0.0, k = l; k <= m; k++)
                        {
                            s += a[k - 1][i - 1] * a[k - 1][j - 1];
                        }
                        f = (s / a[i - 1][i - 1]) * g;
                        for (k = i; k <= m; k++)
                        {
                            a[k - 1][j - 1] += f * a[k - 1][i - 1];
                        }
                    }
                    for (var j = i; j <= m; j++)
                    {
                        a[j - 1][i - 1] *= g;
                    }
                }
                else
                {
                    for (var j = i; j <= m; j++)
                    {
                        a[j - 1][i - 1] = 0.0;
                    }
                }
                ++a[i - 1][i - 1];
            }
            // Diagonalises the bidiagonal form one singular value at a time, starting from the
            // last; each k gets at most 30 sweeps.
            for (k = n; k >= 1; k--)
            {
                for (var its = 1; its <= 30; its++)
                {
                    var flag = 1;
                    // Finds the largest l ≤ k whose superdiagonal rv1[l-1] is negligible (flag =
                    // 0), or stops earlier at a negligible w[nm-1] (flag stays 1); because rv1[0]
                    // is 0 the search always ends by l = 1.
                    for (l = k; l >= 1; l--)
                    {
                        nm = l - 1;
                        if ((Math.Abs(rv1[l - 1]) + anorm) == anorm)
                        {
                            flag = 0;
                            break;
                        }
                        if ((Math.Abs(w[nm - 1]) + anorm) == anorm)
                        {
                            break;
                        }
                    }
                    // With a negligible w[nm-1], Givens rotations remove rv1[l-1] through
                    // rv1[k-1], updating columns nm and i of U.
                    if (flag != 0)
                    {
                        c = 0.0;
                        s = 1.0;
                        for (var i = l; i <= k; i++)
                        {
                            f = s * rv1[i - 1];
                            rv1[i - 1] = c * rv1[i - 1];
                            if ((Math.Abs(f) + anorm) == anorm)
                            {
                                break;
                            }
                            g = w[i - 1];
                            h = pythag(f, g);
                            w[i - 1] = h;
                            h = 1.0 / h;
                            c = g * h;
                            s = (-f * h);
                            for (var j = 1; j <= m; j++)
                            {
                                y = a[j - 1][nm - 1];
                                z = a[j - 1][i - 1];
                                a[j - 1][nm - 1] = y * c + z * s;
                                a[j - 1][i - 1] = z * c - y * s;
                            }
                        }
                    }
                    z = w[k - 1];
                    // l == k means w[k-1] has split off and converged; a negative value is made
                    // positive by negating it together with column k of V, which keeps
                    // U·diag(w)·Vᵀ unchanged.
                    if (l == k)
                    {
                        if (z < 0.0)
                        {
                            w[k - 1] = -z;
                            for (var j = 1; j <= n; j++)
                            {
                                v[j - 1][k - 1] = (-v[j - 1][k - 1]);
                            }
                        }
                        break;
                    }
                    // Thirty sweeps without a split throw, leaving w, v and a partly transformed.
                    if (its == 30)
                    {
                        throw new Exception("no convergence in 30 svdcmp iterations");
                    }
                    // The shift comes from the trailing 2×2 block, built from diagonal values x,
                    // y, z and superdiagonal values g, h.
                    x = w[l - 1];
                    nm = k - 1;
                    y = w[nm - 1];
                    g = rv1[nm - 1];
                    h = rv1[k - 1];
                    f = ((y - z) * (y + z) + (g - h) * (g + h)) / (2.0 * h * y);
                    g = pythag(f, 1.0);
                    f = ((x - z) * (x + z) + h * ((y / (f + SIGN(g, f))) - h)) / x;
                    c = s = 1.0;
                    // Chases the bulge from l down to k with paired Givens rotations: the first
                    // acts on columns j and i of V, the second on columns j and i of U.
                    for (var j = l; j <= nm; j++)
                    {
                        var i = j + 1;
                        g = rv1[i - 1];
                        y = w[i - 1];
                        h = s * g;
                        g = c * g;
                        z = pythag(f, h);
                        rv1[j - 1] = z;
                        c = f / z;
                        s = h / z;
                        f = x * c + g * s;
                        g = g * c - x * s;
                        h = y * s;
                        y *= c;
                        for (var jj = 1; jj <= n; jj++)
                        {
                            x = v[jj - 1][j - 1];
                            z = v[jj - 1][i - 1];
                            v[jj - 1][j - 1] = x * c + z * s;
                            v[jj - 1][i - 1] = z * c - x * s;
                        }
                        z = pythag(f, h);
                        w[j - 1] = z;
                        // When z is 0 the rotation keeps the previous c and s.
                        if (z != 0.0)
                        {
                            z = 1.0 / z;
                            c = f * z;
                            s = (h * z);
                        }
                        f = (c * g) + (s * y);
                        x = (c * y) - (s * g);
                        for (var jj = 1; jj <= m; jj++)
                        {
                            y = a[jj - 1][j - 1];
                            z = a[jj - 1][i - 1];
                            a[jj - 1][j - 1] = y * c + z * s;
                            a[jj - 1][i - 1] = z * c - y * s;
                        }
                    }
                    // Writes the sweep back: rv1[l-1] becomes 0, and f and x become the new last
                    // superdiagonal and diagonal values.
                    rv1[l - 1] = 0.0;
                    rv1[k - 1] = f;
                    w[k - 1] = x;
                }
            }
        }

        /// <summary>
        /// 利用SVD分解结果u、w、v回代求解方程Ax=b
        /// </summary>
        /// <param name="u"></param>
        /// <param name="w"></param>
        /// <param name="v"></param>
        /// <param name="b"></param>
        /// <param name="x"></param>
        public static void svbksb(Matrix u, Vector w, Matrix v, Vector b, Vector x) 
        {
            // Computes x = V·diag(1/w)·Uᵀ·b, with u m×n, b of length m and x already holding n
            // entries. Only exact zeros in w are skipped, so those directions get no weight, while
            // tiny nonzero values are still divided by. Example: w = (2, 0) with Uᵀb = (4, 3)
            // gives tmp = (2, 0).
            int m = u.Rows();
            int n = u.Columns();
            int jj, j, i;
            double s;

            Vector tmp = new Vector(n);

            for (j = 1; j <= n; j++) 
            {
                s = 0.0;
                if (w[j - 1] != 0.0) 
                {
                    for (i = 1; i <= m; i++) 
                    {
                        s += u[i - 1][j - 1] * b[i - 1];
                    }
                   s /= w[j-1];
                }
                tmp[j - 1] = s;
            }
            for (j = 1; j <= n; j++) 
            {
                s = 0.0;
                for (jj = 1; jj <= n; jj++) 
                {
                    s += v[j - 1][jj - 1] * tmp[jj - 1];
                }
                x[j - 1] = s;
            }
        }
    }
}
