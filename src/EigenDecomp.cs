/*
 * Computes eigenvalues and eigenvectors in place through two pipelines that share their buffers
 * between calls. For a symmetric matrix, tred2 turns V into the orthogonal transform, d into the
 * tridiagonal diagonal and e into the subdiagonal, and tql2 then iterates on those same three
 * objects until d holds the eigenvalues and V's columns hold the eigenvectors. For a general
 * matrix, orthes reduces H to upper Hessenberg form, accumulates the transform in V and uses ort
 * as scratch space. hqr2 then iterates on H and V, leaving real parts in d, imaginary parts in e
 * and eigenvectors in V, and it overwrites H. eigenSort can reorder the finished d, e and V
 * together, and cdiv is the complex division used by the back-substitution.
 */
using System;

namespace Rendario.LinearAlgebra
{
    /// <summary>
    /// 矩阵特征值分解的算法：对称矩阵用豪斯霍尔德三对角化和QL迭代，一般矩阵用海森伯格化和QR迭代
    /// </summary>
    public static class EigenDecomp
    {
        /// <summary>
        /// 用豪斯霍尔德变换将对称矩阵V化为三对角矩阵：d为对角线，e为次对角线，V为累积的正交变换
        /// </summary>
        /// <param name="V">输入的对称矩阵，返回正交变换矩阵</param>
        /// <param name="d">对角线元素</param>
        /// <param name="e">次对角线元素，e[0]为0</param>
        /// <param name="n">矩阵的阶数</param>
        public static void tred2(Matrix V, Vector d, Vector e, int n)
        {
            // d starts as the last row of V, and during each step i it holds the first i entries
            // of row i of the partly reduced matrix.
            for (int j = 0; j < n; j++)
            {
                d[j] = V[n - 1][j];
            }
            // Rows are reduced from the bottom up, and each step builds one Householder reflection
            // from d[0..i-1] that zeroes row i left of its subdiagonal.
            for (int i = n - 1; i > 0; i--)
            {
                // Dividing by scale, the sum of |d[k]|, before squaring keeps h from overflowing
                // or underflowing.
                double scale = 0.0;
                double h = 0.0;
                for (int k = 0; k < i; k++)
                {
                    scale += Math.Abs(d[k]);
                }
                // A zero scale means every d[k] with k < i is zero, so e[i] becomes 0, no
                // reflection is built, and row i-1 is loaded into d for the next step.
                if (scale == 0.0)
                {
                    e[i] = d[i - 1];
                    for (int j = 0; j < i; j++)
                    {
                        d[j] = V[i - 1][j];
                        V[i][j] = 0.0;
                        V[j][i] = 0.0;
                    }
                }
                else
                {
                    for (int k = 0; k < i; k++)
                    {
                        d[k] /= scale;
                        h += d[k] * d[k];
                    }
                    double f = d[i - 1];
                    double g = Math.Sqrt(h);
                    // g takes the sign opposite to f, so f - g adds magnitudes instead of
                    // cancelling. Example: f = 3 and h = 25 give g = -5, d[i-1] = 8 and a new h of
                    // 25 + 15 = 40, which is half of |u|^2 = 25 - 9 + 64 = 80.
                    if (f > 0)
                    {
                        g = -g;
                    }
                    e[i] = scale * g;
                    h -= f * g;
                    d[i - 1] = f - g;
                    for (int j = 0; j < i; j++)
                    {
                        e[j] = 0.0;
                    }
                    // Computes e = A*u from the lower triangle only, reading V[k][j] with k > j,
                    // and stores u in column i of V so the accumulation loop can reuse it.
                    for (int j = 0; j < i; j++)
                    {
                        f = d[j];
                        V[j][i] = f;
                        g = e[j] + V[j][j] * f;
                        for (int k = j + 1; k <= i - 1; k++)
                        {
                            g += V[k][j] * d[k];
                            e[k] += V[k][j] * f;
                        }
                        e[j] = g;
                    }
                    // Scales e to p = A*u/h, then subtracts (u'p/(2h))*u, giving the vector q for
                    // the symmetric rank-2 update.
                    f = 0.0;
                    for (int j = 0; j < i; j++)
                    {
                        e[j] /= h;
                        f += e[j] * d[j];
                    }
                    double hh = f / (h + h);
                    for (int j = 0; j < i; j++)
                    {
                        e[j] -= hh * d[j];
                    }
                    // Applies A -= u*q' + q*u' to the lower triangle, then loads row i-1 into d
                    // for the next step and zeroes row i.
                    for (int j = 0; j < i; j++)
                    {
                        f = d[j];
                        g = e[j];
                        for (int k = j; k <= i - 1; k++)
                        {
                            V[k][j] -= (f * e[k] + g * d[k]);
                        }
                        d[j] = V[i - 1][j];
                        V[i][j] = 0.0;
                    }
                }
                // d[i] keeps the reflection's h for the accumulation loop, and a stored 0 marks a
                // step where no reflection was built.
                d[i] = h;
            }
            // 累积变换
            for (int i = 0; i < n - 1; i++)
            {
                // The reduced diagonal entry is saved in the last row before the column is
                // overwritten, and the final loop moves it into d.
                V[n - 1][i] = V[i][i];
                V[i][i] = 1.0;
                double h = d[i + 1];
                // The reflection vector is read back from column i+1 and its h from d[i+1]. When h
                // is 0 the reflection is the identity, so only the clearing loop runs.
                if (h != 0.0)
                {
                    for (int k = 0; k <= i; k++)
                    {
                        d[k] = V[k][i + 1] / h;
                    }
                    for (int j = 0; j <= i; j++)
                    {
                        double g = 0.0;
                        for (int k = 0; k <= i; k++)
                        {
                            g += V[k][i + 1] * V[k][j];
                        }
                        for (int k = 0; k <= i; k++)
                        {
                            V[k][j] -= g * d[k];
                        }
                    }
                }
                for (int k = 0; k <= i; k++)
                {
                    V[k][i + 1] = 0.0;
                }
            }
            // The saved diagonal moves into d, and the last row of V becomes the unit row.
            for (int j = 0; j < n; j++)
            {
                d[j] = V[n - 1][j];
                V[n - 1][j] = 0.0;
            }
            V[n - 1][n - 1] = 1.0;
            // Row 0 has no subdiagonal partner, so e[0] is zero, and tql2 shifts e left before it
            // starts.
            e[0] = 0.0;
        }

        /// <summary>
        /// 对三对角矩阵做隐式QL迭代：d返回特征值，e清零，V的列为正交的特征向量
        /// </summary>
        /// <param name="V">tred2得到的正交变换矩阵，返回特征向量</param>
        /// <param name="d">对角线元素，返回特征值</param>
        /// <param name="e">次对角线元素，返回0</param>
        /// <param name="n">矩阵的阶数</param>
        public static void tql2(Matrix V, Vector d, Vector e, int n)
        {
            // After the shift, e[i] couples d[i] with d[i+1], and e[n-1] = 0 stops the search loop
            // at n-1 at the latest.
            for (int i = 1; i < n; i++)
            {
                e[i - 1] = e[i];
            }
            e[n - 1] = 0.0;
            // f is the total shift subtracted from the diagonal so far, and it is added back to
            // each eigenvalue at the end of its block.
            double f = 0.0;
            double tst1 = 0.0;
            // eps is the double-precision unit roundoff 2^-52. tst1 is the running maximum of |d|
            // + |e|, so negligible means small relative to the largest entry seen so far.
            double eps = Math.Pow(2.0, -52.0);
            for (int l = 0; l < n; l++)
            {
                // 寻找可忽略的次对角线元素
                tst1 = Math.Max(tst1, Math.Abs(d[l]) + Math.Abs(e[l]));
                // m is the first index at or after l whose e[m] is negligible, so rows l..m form
                // an unreduced block. When m equals l, d[l] is already an eigenvalue.
                int m = l;
                while (m < n - 1 && Math.Abs(e[m]) > eps * tst1)
                {
                    m++;
                }
                if (m > l)
                {
                    do
                    {
                        // 隐式位移
                        double g = d[l];
                        // The shift comes from the leading 2x2 block at l, and r takes the sign of
                        // p so that p + r does not cancel. d[l] and d[l+1] are set directly, and
                        // the shift h is subtracted from the rest of the block.
                        double p = (d[l + 1] - g) / (2.0 * e[l]);
                        double r = SVD.pythag(p, 1.0);
                        if (p < 0)
                        {
                            r = -r;
                        }
                        d[l] = e[l] / (p + r);
                        d[l + 1] = e[l] * (p + r);
                        double dl1 = d[l + 1];
                        double h = g - d[l];
                        for (int i = l + 2; i < n; i++)
                        {
                            d[i] -= h;
                        }
                        f += h;
                        // 隐式QL变换
                        p = d[m];
                        double c = 1.0;
                        double c2 = c;
                        double c3 = c;
                        double el1 = e[l + 1];
                        double s = 0.0;
                        double s2 = 0.0;
                        // Sweeps plane rotations from m-1 down to l. Each rotation is also applied
                        // to columns i and i+1 of V, which keeps V holding the accumulated
                        // eigenvectors, and c2, c3 and s2 keep the two previous rotations for the
                        // formula after the loop.
                        for (int i = m - 1; i >= l; i--)
                        {
                            c3 = c2;
                            c2 = c;
                            s2 = s;
                            g = c * e[i];
                            h = c * p;
                            r = SVD.pythag(p, e[i]);
                            e[i + 1] = s * r;
                            s = e[i] / r;
                            c = p / r;
                            p = c * d[i] - s * g;
                            d[i + 1] = h + s * (c * g + s * d[i]);
                            for (int k = 0; k < n; k++)
                            {
                                h = V[k][i + 1];
                                V[k][i + 1] = s * V[k][i] + c * h;
                                V[k][i] = c * V[k][i] - s * h;
                            }
                        }
                        // Rebuilds e[l] and d[l] from the last rotations, and the do-loop repeats
                        // until e[l] is negligible.
                        p = -s * s2 * c3 * el1 * e[l] / dl1;
                        e[l] = s * p;
                        d[l] = c * p;
                    }
                    while (Math.Abs(e[l]) > eps * tst1);
                }
                // Adding f back undoes every shift subtracted so far, which makes d[l] a final
                // eigenvalue. No ordering is applied here.
                d[l] += f;
                e[l] = 0.0;
            }
        }

        /// <summary>
        /// 用豪斯霍尔德正交相似变换将一般矩阵H化为上海森伯格矩阵，变换累积到V中
        /// </summary>
        /// <param name="H">输入矩阵，返回海森伯格矩阵</param>
        /// <param name="V">返回累积的正交变换矩阵</param>
        /// <param name="ort">工作向量</param>
        /// <param name="n">矩阵的阶数</param>
        public static void orthes(Matrix H, Matrix V, Vector ort, int n)
        {
            // Each step m, from 1 to n-2, zeroes column m-1 below the subdiagonal. Matrices of
            // order 1 or 2 skip the reduction, and V still becomes the identity.
            int high = n - 1;
            for (int m = 1; m <= high - 1; m++)
            {
                // A zero scale means the column is already reduced, so the step is skipped and
                // H[m][m-1] stays 0, which the accumulation loop checks.
                double scale = 0.0;
                for (int i = m; i <= high; i++)
                {
                    scale += Math.Abs(H[i][m - 1]);
                }
                if (scale != 0.0)
                {
                    double h = 0.0;
                    for (int i = high; i >= m; i--)
                    {
                        ort[i] = H[i][m - 1] / scale;
                        h += ort[i] * ort[i];
                    }
                    // As in tred2, g is signed against ort[m], and the updated h equals |u|^2/2
                    // for the reflector u held in ort[m..high].
                    double g = Math.Sqrt(h);
                    if (ort[m] > 0)
                    {
                        g = -g;
                    }
                    h -= ort[m] * g;
                    ort[m] -= g;
                    // H = (I - u*u'/h) * H * (I - u*u'/h)
                    for (int j = m; j < n; j++)
                    {
                        // The left multiplication starts at column m, so column m-1 keeps its
                        // original values below the subdiagonal. The accumulation loop later reads
                        // the reflector back from those entries.
                        double f = 0.0;
                        for (int i = high; i >= m; i--)
                        {
                            f += ort[i] * H[i][j];
                        }
                        f /= h;
                        for (int i = m; i <= high; i++)
                        {
                            H[i][j] -= f * ort[i];
                        }
                    }
                    for (int i = 0; i <= high; i++)
                    {
                        double f = 0.0;
                        for (int j = high; j >= m; j--)
                        {
                            f += ort[j] * H[i][j];
                        }
                        f /= h;
                        for (int j = m; j <= high; j++)
                        {
                            H[i][j] -= f * ort[j];
                        }
                    }
                    // Undoing the scaling leaves ort[m] and H[i][m-1] equal to scale times the
                    // reflector, and H[m][m-1] receives the new subdiagonal value.
                    ort[m] = scale * ort[m];
                    H[m][m - 1] = scale * g;
                }
            }
            // 累积变换
            V.ToIdentity();
            // V starts as the identity, and the reflections are applied in reverse order, from
            // high-1 down to 1.
            for (int m = high - 1; m >= 1; m--)
            {
                if (H[m][m - 1] != 0.0)
                {
                    for (int i = m + 1; i <= high; i++)
                    {
                        ort[i] = H[i][m - 1];
                    }
                    for (int j = m; j <= high; j++)
                    {
                        // The product ort[m]*H[m][m-1] equals -h*scale^2 of that step's reflector,
                        // so dividing g by the two factors in turn applies V -= u*u'*V/h with the
                        // scaled u.
                        double g = 0.0;
                        for (int i = m; i <= high; i++)
                        {
                            g += ort[i] * V[i][j];
                        }
                        // 两次除法避免下溢
                        g = (g / ort[m]) / H[m][m - 1];
                        for (int i = m; i <= high; i++)
                        {
                            V[i][j] += g * ort[i];
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 对上海森伯格矩阵H做位移QR迭代得到实舒尔型，再回代求特征向量：d为实部，e为虚部，V为特征向量
        /// </summary>
        /// <param name="H">orthes得到的海森伯格矩阵</param>
        /// <param name="V">orthes得到的正交变换矩阵，返回特征向量</param>
        /// <param name="d">返回特征值的实部</param>
        /// <param name="e">返回特征值的虚部</param>
        /// <param name="n">矩阵的阶数</param>
        public static void hqr2(Matrix H, Matrix V, Vector d, Vector e, int n)
        {
            // nn keeps the full order, while n is reused as the last row of the active block and
            // falls as eigenvalues split off the bottom.
            int nn = n;
            n = nn - 1;
            double eps = Math.Pow(2.0, -52.0);
            // exshift accumulates the exceptional shifts subtracted from the diagonal, and they
            // are added back whenever roots are taken from a 1x1 or 2x2 block.
            double exshift = 0.0;
            double p = 0, q = 0, r = 0, s = 0, z = 0, t, w, x, y;

            // norm is the sum of the Hessenberg entries' magnitudes, starting each row at column
            // i-1. It is the fallback scale when neighbouring diagonals are zero, and it scales
            // the back-substitution guards.
            double norm = 0.0;
            for (int i = 0; i < nn; i++)
            {
                for (int j = Math.Max(i - 1, 0); j < nn; j++)
                {
                    norm += Math.Abs(H[i][j]);
                }
            }

            // iter counts iterations since the last split and triggers the exceptional shifts at
            // 10 and 30.
            int iter = 0;
            while (n >= 0)
            {
                // 寻找可忽略的次对角线元素
                int l = n;
                // Scans upward for a subdiagonal H[l][l-1] that is small relative to its two
                // diagonal neighbours, so the active block is l..n, with l = 0 when none is found.
                while (l > 0)
                {
                    s = Math.Abs(H[l - 1][l - 1]) + Math.Abs(H[l][l]);
                    if (s == 0.0)
                    {
                        s = norm;
                    }
                    if (Math.Abs(H[l][l - 1]) < eps * s)
                    {
                        break;
                    }
                    l--;
                }

                if (l == n)
                {
                    // 得到一个实根
                    H[n][n] += exshift;
                    // A 1x1 block at the bottom gives a real eigenvalue, and the shifted-off
                    // amount is restored before it is stored.
                    d[n] = H[n][n];
                    e[n] = 0.0;
                    n--;
                    iter = 0;
                }
                else if (l == n - 1)
                {
                    // 得到两个根
                    w = H[n][n - 1] * H[n - 1][n];
                    // For the trailing block [[a, b], [c, x]], the roots are x + p ± sqrt(q), with
                    // p = (a - x)/2 and q = p^2 + b*c. The sign of q decides between real and
                    // complex roots.
                    p = (H[n - 1][n - 1] - H[n][n]) / 2.0;
                    q = p * p + w;
                    z = Math.Sqrt(Math.Abs(q));
                    H[n][n] += exshift;
                    H[n - 1][n - 1] += exshift;
                    x = H[n][n];
                    if (q >= 0)
                    {
                        // 一对实根
                        z = p >= 0 ? p + z : p - z;
                        // z takes p's sign so p ± sqrt(q) does not cancel, and the second root x -
                        // w/z comes from the product of the roots. Example: [[4, 1], [2, 3]] gives
                        // p = 0.5, w = 2, q = 2.25 and z = 2, so the roots are 5 and 3 - 2/2 = 2.
                        d[n - 1] = x + z;
                        d[n] = d[n - 1];
                        if (z != 0.0)
                        {
                            d[n] = x - w / z;
                        }
                        e[n - 1] = 0.0;
                        e[n] = 0.0;
                        // The rotation (p, q) is applied to the rows and columns of H and to V,
                        // which makes the 2x2 block upper triangular for the back-substitution.
                        x = H[n][n - 1];
                        s = Math.Abs(x) + Math.Abs(z);
                        p = x / s;
                        q = z / s;
                        r = Math.Sqrt(p * p + q * q);
                        p /= r;
                        q /= r;
                        for (int j = n - 1; j < nn; j++)
                        {
                            z = H[n - 1][j];
                            H[n - 1][j] = q * z + p * H[n][j];
                            H[n][j] = q * H[n][j] - p * z;
                        }
                        for (int i = 0; i <= n; i++)
                        {
                            z = H[i][n - 1];
                            H[i][n - 1] = q * z + p * H[i][n];
                            H[i][n] = q * H[i][n] - p * z;
                        }
                        for (int i = 0; i < nn; i++)
                        {
                            z = V[i][n - 1];
                            V[i][n - 1] = q * z + p * V[i][n];
                            V[i][n] = q * V[i][n] - p * z;
                        }
                    }
                    else
                    {
                        // 一对共轭复根，虚部为正的在前
                        d[n - 1] = x + p;
                        // Example: [[1, -1], [1, 1]] gives p = 0, w = -1, q = -1 and z = 1, so the
                        // roots are 1 ± i. The block is left unrotated, and the complex
                        // back-substitution branch handles it.
                        d[n] = x + p;
                        e[n - 1] = z;
                        e[n] = -z;
                    }
                    n -= 2;
                    iter = 0;
                }
                else
                {
                    // 尚未收敛，确定位移
                    x = H[n][n];
                    // x and y are the trailing diagonal entries and w is the product of the
                    // off-diagonal pair, and together they give the double shift.
                    y = 0.0;
                    w = 0.0;
                    if (l < n)
                    {
                        y = H[n - 1][n - 1];
                        w = H[n][n - 1] * H[n - 1][n];
                    }
                    // After 10 iterations without a split, x is subtracted from the active
                    // diagonal and recorded in exshift, and x, y and w are rebuilt from the last
                    // two subdiagonal magnitudes.
                    if (iter == 10)
                    {
                        exshift += x;
                        for (int i = 0; i <= n; i++)
                        {
                            H[i][i] -= x;
                        }
                        s = Math.Abs(H[n][n - 1]) + Math.Abs(H[n - 1][n - 2]);
                        x = y = 0.75 * s;
                        w = -0.4375 * s * s;
                    }
                    // At 30 iterations, a shift is taken from the trailing 2x2 formula, but only
                    // when s > 0, and it is also recorded in exshift.
                    if (iter == 30)
                    {
                        s = (y - x) / 2.0;
                        s = s * s + w;
                        if (s > 0)
                        {
                            s = Math.Sqrt(s);
                            if (y < x)
                            {
                                s = -s;
                            }
                            s = x - w / ((y - x) / 2.0 + s);
                            for (int i = 0; i <= n; i++)
                            {
                                H[i][i] -= s;
                            }
                            exshift += s;
                            x = y = w = 0.964;
                        }
                    }
                    iter++;

                    // 寻找两个相邻的可忽略次对角线元素
                    int m = n - 2;
                    // Searches from n-2 down to l for a start row m. There p, q and r, the
                    // normalized first column of the double-shift product, are large compared with
                    // the subdiagonal H[m][m-1].
                    while (m >= l)
                    {
                        z = H[m][m];
                        r = x - z;
                        s = y - z;
                        p = (r * s - w) / H[m + 1][m] + H[m][m + 1];
                        q = H[m + 1][m + 1] - z - r - s;
                        r = H[m + 2][m + 1];
                        s = Math.Abs(p) + Math.Abs(q) + Math.Abs(r);
                        p /= s;
                        q /= s;
                        r /= s;
                        if (m == l)
                        {
                            break;
                        }
                        if (Math.Abs(H[m][m - 1]) * (Math.Abs(q) + Math.Abs(r)) <
                            eps * (Math.Abs(p) * (Math.Abs(H[m - 1][m - 1]) + Math.Abs(z) + Math.Abs(H[m + 1][m + 1]))))
                        {
                            break;
                        }
                        m--;
                    }
                    // Clears the entries two and three below the diagonal from row m+2 onward, so
                    // the sweep starts from a clean Hessenberg shape.
                    for (int i = m + 2; i <= n; i++)
                    {
                        H[i][i - 2] = 0.0;
                        if (i > m + 2)
                        {
                            H[i][i - 3] = 0.0;
                        }
                    }

                    // 对行l..n和列m..n做双位移QR步
                    for (int k = m; k <= n - 1; k++)
                    {
                        // At k = n-1 the reflector has two entries and r is 0, so row or column
                        // k+2 is not touched.
                        bool notlast = (k != n - 1);
                        // For k > m, the reflector comes from the bulge in column k-1, and a zero
                        // bulge (x = 0) skips the step.
                        if (k != m)
                        {
                            p = H[k][k - 1];
                            q = H[k + 1][k - 1];
                            r = notlast ? H[k + 2][k - 1] : 0.0;
                            x = Math.Abs(p) + Math.Abs(q) + Math.Abs(r);
                            if (x == 0.0)
                            {
                                continue;
                            }
                            p /= x;
                            q /= x;
                            r /= x;
                        }
                        // s takes the sign of p so p + s does not cancel.
                        s = Math.Sqrt(p * p + q * q + r * r);
                        if (p < 0)
                        {
                            s = -s;
                        }
                        if (s != 0)
                        {
                            if (k != m)
                            {
                                H[k][k - 1] = -s * x;
                            }
                            else if (l != m)
                            {
                                H[k][k - 1] = -H[k][k - 1];
                            }
                            // x, y and z hold the reflector divided by s, and q and r are rescaled
                            // by p. The three loops then apply the reflector to rows k..k+2 of H,
                            // to the columns of H and to the columns of V.
                            p += s;
                            x = p / s;
                            y = q / s;
                            z = r / s;
                            q /= p;
                            r /= p;
                            for (int j = k; j < nn; j++)
                            {
                                p = H[k][j] + q * H[k + 1][j];
                                if (notlast)
                                {
                                    p += r * H[k + 2][j];
                                    H[k + 2][j] -= p * z;
                                }
                                H[k][j] -= p * x;
                                H[k + 1][j] -= p * y;
                            }
                            // The row limit min(n, k+3) covers the bulge below the Hessenberg
                            // band, because entries further down are zero.
                            for (int i = 0; i <= Math.Min(n, k + 3); i++)
                            {
                                p = x * H[i][k] + y * H[i][k + 1];
                                if (notlast)
                                {
                                    p += z * H[i][k + 2];
                                    H[i][k + 2] -= p * r;
                                }
                                H[i][k] -= p;
                                H[i][k + 1] -= p * q;
                            }
                            for (int i = 0; i < nn; i++)
                            {
                                p = x * V[i][k] + y * V[i][k + 1];
                                if (notlast)
                                {
                                    p += z * V[i][k + 2];
                                    V[i][k + 2] -= p * r;
                                }
                                V[i][k] -= p;
                                V[i][k + 1] -= p * q;
                            }
                        }
                    }
                }
            }

            // 回代求上三角形式的特征向量
            if (norm == 0.0)
            {
                // A zero norm means every Hessenberg entry is zero, so the back-substitution and
                // final transform are skipped and V keeps its value from orthes.
                return;
            }
            // For each eigenvalue, from the last one down, solves (T - λI)x = 0 by
            // back-substitution into column n of H, where T is the triangular upper part.
            for (n = nn - 1; n >= 0; n--)
            {
                p = d[n];
                q = e[n];
                if (q == 0)
                {
                    // 实特征向量
                    int l = n;
                    // Setting the last component to 1 fixes the vector's scale.
                    H[n][n] = 1.0;
                    for (int i = n - 1; i >= 0; i--)
                    {
                        w = H[i][i] - p;
                        r = 0.0;
                        for (int j = l; j <= n; j++)
                        {
                            r += H[i][j] * H[j][n];
                        }
                        // A negative e[i] marks the second row of a complex pair, whose w and r
                        // are saved in z and s. The next, lower i uses them to solve the 2x2
                        // system.
                        if (e[i] < 0.0)
                        {
                            z = w;
                            s = r;
                        }
                        else
                        {
                            l = i;
                            if (e[i] == 0.0)
                            {
                                // A zero pivot w is replaced by eps*norm so the division stays
                                // finite.
                                H[i][n] = w != 0.0 ? -r / w : -r / (eps * norm);
                            }
                            else
                            {
                                // Solves the 2x2 system for rows i and i+1, where q is the squared
                                // distance between the complex eigenvalue at i and p. The second
                                // unknown uses the equation with the larger pivot.
                                x = H[i][i + 1];
                                y = H[i + 1][i];
                                q = (d[i] - p) * (d[i] - p) + e[i] * e[i];
                                t = (x * s - z * r) / q;
                                H[i][n] = t;
                                H[i + 1][n] = Math.Abs(x) > Math.Abs(z) ? (-r - w * t) / x : (-s - y * t) / z;
                            }
                            // 防止上溢
                            t = Math.Abs(H[i][n]);
                            // If eps*t^2 exceeds 1, the filled part of the column is divided by t
                            // so later products cannot overflow.
                            if ((eps * t) * t > 1)
                            {
                                for (int j = i; j <= n; j++)
                                {
                                    H[j][n] /= t;
                                }
                            }
                        }
                    }
                }
                else if (q < 0)
                {
                    // 复特征向量：第n-1列为实部，第n列为虚部
                    int l = n - 1;
                    // Only the index with negative imaginary part enters this branch, and it
                    // writes the real part into column n-1 and the imaginary part into column n.
                    // Its partner at n-1 has e > 0, so neither branch runs for it.
                    if (Math.Abs(H[n][n - 1]) > Math.Abs(H[n - 1][n]))
                    {
                        H[n - 1][n - 1] = q / H[n][n - 1];
                        H[n - 1][n] = -(H[n][n] - p) / H[n][n - 1];
                    }
                    else
                    {
                        cdiv(0.0, -H[n - 1][n], H[n - 1][n - 1] - p, q, out double cr, out double ci);
                        H[n - 1][n - 1] = cr;
                        H[n - 1][n] = ci;
                    }
                    H[n][n - 1] = 0.0;
                    H[n][n] = 1.0;
                    for (int i = n - 2; i >= 0; i--)
                    {
                        double ra = 0.0;
                        double sa = 0.0;
                        for (int j = l; j <= n; j++)
                        {
                            ra += H[i][j] * H[j][n - 1];
                            sa += H[i][j] * H[j][n];
                        }
                        w = H[i][i] - p;
                        if (e[i] < 0.0)
                        {
                            z = w;
                            r = ra;
                            s = sa;
                        }
                        else
                        {
                            l = i;
                            if (e[i] == 0)
                            {
                                cdiv(-ra, -sa, w, q, out double cr, out double ci);
                                H[i][n - 1] = cr;
                                H[i][n] = ci;
                            }
                            else
                            {
                                x = H[i][i + 1];
                                y = H[i + 1][i];
                                // vr + i*vi is the complex pivot of the 2x2 system. If both parts
                                // are zero, vr is replaced by a small multiple of eps*norm so cdiv
                                // does not divide by zero.
                                double vr = (d[i] - p) * (d[i] - p) + e[i] * e[i] - q * q;
                                double vi = (d[i] - p) * 2.0 * q;
                                if (vr == 0.0 && vi == 0.0)
                                {
                                    vr = eps * norm * (Math.Abs(w) + Math.Abs(q) + Math.Abs(x) + Math.Abs(y) + Math.Abs(z));
                                }
                                cdiv(x * r - z * ra + q * sa, x * s - z * sa - q * ra, vr, vi, out double cr, out double ci);
                                H[i][n - 1] = cr;
                                H[i][n] = ci;
                                // The second row uses a real division by x when x dominates |z| +
                                // |q|, and otherwise a complex division by z + iq.
                                if (Math.Abs(x) > (Math.Abs(z) + Math.Abs(q)))
                                {
                                    H[i + 1][n - 1] = (-ra - w * H[i][n - 1] + q * H[i][n]) / x;
                                    H[i + 1][n] = (-sa - w * H[i][n] - q * H[i][n - 1]) / x;
                                }
                                else
                                {
                                    cdiv(-r - y * H[i][n - 1], -s - y * H[i][n], z, q, out cr, out ci);
                                    H[i + 1][n - 1] = cr;
                                    H[i + 1][n] = ci;
                                }
                            }
                            // 防止上溢
                            t = Math.Max(Math.Abs(H[i][n - 1]), Math.Abs(H[i][n]));
                            // The same overflow guard as in the real case, applied to both columns
                            // together.
                            if ((eps * t) * t > 1)
                            {
                                for (int j = i; j <= n; j++)
                                {
                                    H[j][n - 1] /= t;
                                    H[j][n] /= t;
                                }
                            }
                        }
                    }
                }
            }

            // 变换回原矩阵的特征向量
            for (int j = nn - 1; j >= 0; j--)
            {
                // V = V * (triangular eigenvectors), summing only k ≤ j because that matrix is
                // upper triangular. Going from j = nn-1 downward overwrites each column of V only
                // after every later column has used it.
                for (int i = 0; i < nn; i++)
                {
                    z = 0.0;
                    for (int k = 0; k <= j; k++)
                    {
                        z += V[i][k] * H[k][j];
                    }
                    V[i][j] = z;
                }
            }
        }

        /// <summary>
        /// 按特征值实部从大到小排序，虚部和V的列随之移动；实部相等的保持原有顺序
        /// </summary>
        /// <param name="V">特征向量矩阵</param>
        /// <param name="d">特征值的实部</param>
        /// <param name="e">特征值的虚部</param>
        public static void eigenSort(Matrix V, Vector d, Vector e)
        {
            // Insertion sort in descending order of d, where the strict < leaves equal real parts
            // in their existing order and every swap also moves e and the column of V. Example: d
            // = (1, 3, 2) becomes (3, 1, 2), then (3, 2, 1).
            for (int i = 1; i < d.Count; i++)
            {
                // An element stops once it meets a value that is at least as large, so two
                // adjacent entries with equal real parts, such as a conjugate pair, stay adjacent
                // and in order.
                for (int j = i; j > 0 && d[j - 1] < d[j]; j--)
                {
                    double t = d[j];
                    d[j] = d[j - 1];
                    d[j - 1] = t;
                    t = e[j];
                    e[j] = e[j - 1];
                    e[j - 1] = t;
                    for (int k = 0; k < V.Rows(); k++)
                    {
                        t = V[k][j];
                        V[k][j] = V[k][j - 1];
                        V[k][j - 1] = t;
                    }
                }
            }
        }

        /// <summary>
        /// 复数除法 (xr + i*xi) / (yr + i*yi)
        /// </summary>
        private static void cdiv(double xr, double xi, double yr, double yi, out double cdivr, out double cdivi)
        {
            double r, dv;
            // Divides by the larger of |yr| and |yi| to avoid overflow in yr^2 + yi^2. Example: (1
            // + 2i)/(3 + 4i) takes the else branch with r = 0.75 and dv = 6.25, giving 0.44 +
            // 0.08i.
            if (Math.Abs(yr) > Math.Abs(yi))
            {
                r = yi / yr;
                dv = yr + r * yi;
                cdivr = (xr + r * xi) / dv;
                cdivi = (xi - r * xr) / dv;
            }
            else
            {
                r = yr / yi;
                dv = yi + r * yr;
                cdivr = (r * xr + xi) / dv;
                cdivi = (r * xi - xr) / dv;
            }
        }
    }
}
