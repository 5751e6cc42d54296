/*
 * Exercises the eigen, singular value and LU solvers by checking the identities their results must
 * satisfy rather than exact vectors. Eigenpairs are tested through A·V = V·D, with complex pairs
 * stored as 2×2 blocks. SVD is tested by rebuilding A and checking orthogonality. LU is tested by
 * multiplying solutions back into A.
 */
using System;
using Rendario.LinearAlgebra;
using Xunit;
using static Rendario.LinearAlgebra.Tests.Helpers;

namespace Rendario.LinearAlgebra.Tests
{
    public class SolverTests
    {
        [Fact]
        public void SymmetricEigenproblem()
        {
            var a = M(new double[,] { { 2, -1, 0 }, { -1, 2, -1 }, { 0, -1, 2 } });
            var solver = new EigenSolver(a);
            var d = solver.GetRealEigenValues();
            var v = solver.GetEigenVectors();
            Close(V(2 + Math.Sqrt(2), 2, 2 - Math.Sqrt(2)), d);
            Close(V(0, 0, 0), solver.GetImagEigenValues());
            EigenPairsHold(a, d, solver.GetImagEigenValues(), v);
            // Input is symmetric, so the eigenvectors must be orthonormal and VᵀV must be the
            // identity.
            Close(I(3), v.Transpose() * v);
        }

        [Fact]
        public void NonSymmetricEigenproblemWithComplexPair()
        {
            var a = M(new double[,] { { 4, -2, 1 }, { 3, 6, -4 }, { 2, 1, 0 } });
            var solver = new EigenSolver(a);
            var d = solver.GetRealEigenValues();
            var e = solver.GetImagEigenValues();
            var v = solver.GetEigenVectors();
            // Trace check: 4.5+4.5+1 = 4+6+0 = 10. The pair comes first, with the positive
            // imaginary part before the negative one.
            Close(V(4.5, 4.5, 1), d);
            Close(V(Math.Sqrt(2.75), -Math.Sqrt(2.75), 0), e);
            EigenPairsHold(a, d, e, v);
        }

        [Fact]
        public void EigenvaluesSortDescendingAndKeepPairOrder()
        {
            var sym = M(new double[,] { { 1, 0, 0 }, { 0, 3, 0 }, { 0, 0, 2 } });
            var solver = new EigenSolver(sym);
            Close(V(3, 2, 1), solver.GetRealEigenValues());
            EigenPairsHold(sym, solver.GetRealEigenValues(), solver.GetImagEigenValues(), solver.GetEigenVectors());

            // hqr2 finds the pair 0 ± i before the real root 1.
            var rot = M(new double[,] { { 0, 0, -1 }, { 0, 1, 0 }, { 1, 0, 0 } });
            solver = new EigenSolver(rot);
            // The real root 1 sorts ahead of the pair whose real part is 0, and the pair keeps +i
            // before −i.
            Close(V(1, 0, 0), solver.GetRealEigenValues());
            Close(V(0, 1, -1), solver.GetImagEigenValues());
            EigenPairsHold(rot, solver.GetRealEigenValues(), solver.GetImagEigenValues(), solver.GetEigenVectors());
        }

        [Fact]
        public void NonSquareEigenproblemThrowsOnFirstGetter()
        {
            var solver = new EigenSolver(new Matrix(2, 3));
            // Construction succeeds on a non-square matrix, and the exception appears only when a
            // result is first requested.
            Assert.Throws<ArithmeticException>(() => solver.GetRealEigenValues());
        }

        [Fact]
        public void SingularValueDecomposition()
        {
            var a = M(new double[,] { { 1, 2 }, { 3, 4 }, { 5, 6 } });
            // A copy is passed, so the reconstruction below compares against the untouched input.
            var solver = new SVDSolver(new Matrix(a));
            var u = solver.getUVectors();
            var v = solver.getVVectors();
            var w = solver.getSingularValues();
            var diag = new Matrix(2, 2);
            diag[0][0] = w[0];
            diag[1][1] = w[1];
            Close(a, u * diag * v.Transpose());
            Close(I(2), u.Transpose() * u);
            Close(I(2), v.Transpose() * v);
            // Order is not asserted. The values are the square roots of the eigenvalues of AᵀA =
            // [[35,44],[44,56]], whose trace 91 and determinant 24 give about 9.5255 and 0.5143.
            Assert.Equal(0.5143, Math.Min(w[0], w[1]), 4);
            Assert.Equal(9.5255, Math.Max(w[0], w[1]), 4);
        }

        [Fact]
        public void SvdLeastSquaresSolve()
        {
            var u = M(new double[,] { { 1, 2 }, { 3, 4 }, { 5, 6 } });
            var w = new Vector(2);
            var v = new Matrix(2, 2);
            var x = new Vector(2);
            // svdcmp leaves U in u, and svbksb reads u as U next.
            SVD.svdcmp(u, w, v);
            SVD.svbksb(u, w, v, V(1, 2, 3), x);
            // An exact fit exists: 0.5 times the column (2,4,6) equals (1,2,3).
            Close(V(0, 0.5), x);
        }

        [Fact]
        public void SvdScalarHelpers()
        {
            // pythag gives the non-negative hypotenuse whatever the signs of its arguments.
            Assert.Equal(5, SVD.pythag(3, -4), 12);
            Assert.Equal(5, SVD.pythag(-4, 3), 12);
            Assert.Equal(0, SVD.pythag(0, 0));
            // SIGN takes the magnitude of its first argument and the sign of its second; a second
            // argument of zero counts as positive.
            Assert.Equal(-3, SVD.SIGN(3, -2));
            Assert.Equal(3, SVD.SIGN(-3, 0));
            Assert.Equal(9, SVD.SQR(-3));
        }

        [Fact]
        public void LuSolveAndInvert()
        {
            var a = M(new double[,] { { 11, 9, 24, 2 }, { 1, 5, 2, 6 }, { 3, 17, 18, 1 }, { 2, 5, 7, 1 } });
            Matrix p = new Matrix(4, 4), l = new Matrix(4, 4), u = new Matrix(4, 4);
            LU.DecomposeLU(a, p, l, u);
            var b = V(1, 2, 3, 4);
            // Multiplying the solution back by a must reproduce b.
            Close(b, a * LU.Solve(p, l, u, b));
            Close(I(4), a * LU.Invert(a, p, l, u));

            // The one of the first column lies in the last row.
            var perm = M(new double[,] { { 0, 1, 0 }, { 0, 0, 1 }, { 1, 0, 0 } });
            p = new Matrix(3, 3); l = new Matrix(3, 3); u = new Matrix(3, 3);
            LU.DecomposeLU(perm, p, l, u);
            // Rows read x1=1, x2=2, x0=3.
            Close(V(3, 1, 2), LU.Solve(p, l, u, V(1, 2, 3)));
        }

        [Fact]
        public void LuDeterminantCountsRowSwaps()
        {
            var a = M(new double[,] { { 1, 1, 0 }, { 2, 4, 7 }, { 1, 3, 5 } });
            Matrix p = new Matrix(3, 3), l = new Matrix(3, 3), u = new Matrix(3, 3);
            // Returns -1 after an odd number of row swaps.
            int sign = LU.DecomposeLU(a, p, l, u);
            Assert.Equal(-1, sign);
            // Cofactor expansion gives 1·(20−21) − 1·(10−7) = −4, which Det must reach from U and
            // the sign.
            Assert.Equal(-4, LU.Det(u, sign), 9);
        }

        [Fact]
        public void LuOfZeroRowThrowsSingular()
        {
            // After the first column is eliminated, the second pivot is zero.
            var a = M(new double[,] { { 1, 2 }, { 0, 0 } });
            var ex = Assert.Throws<ArithmeticException>(() => LU.DecomposeLU(a, new Matrix(2, 2), new Matrix(2, 2), new Matrix(2, 2)));
            Assert.Equal("Singular matrix", ex.Message);
        }

        /// <summary>
        /// 断言A·V = V·D，D的对角线为d，共轭复根对(d[j] ± i·e[j])占[[d, e], [-e, d]]块；V的每列都非零
        /// </summary>
        static void EigenPairsHold(Matrix a, Vector d, Vector e, Matrix v)
        {
            int n = d.Count;
            var block = new Matrix(n, n);
            // Columns j and j+1 of a pair hold the real and imaginary parts of the eigenvector for
            // d[j] + i·e[j]. The block [[d, e], [−e, d]] gives A·vr = d·vr − e·vi and A·vi = e·vr
            // + d·vi.
            for (int j = 0; j < n; j++)
            {
                block[j][j] = d[j];
                // A positive e marks the first member of a pair, so indexing j+1 requires that
                // such an entry is never last.
                if (e[j] > 0)
                {
                    block[j][j + 1] = e[j];
                    block[j + 1][j] = -e[j];
                }
            }
            Close(v * block, a * v);
            var t = v.Transpose();
            // A zero column would satisfy A·V = V·D trivially, so each transposed column must have
            // magnitude above 0.1.
            for (int j = 0; j < n; j++)
            {
                Assert.True(V(t[j].get_row()).Magnitude() > 0.1);
            }
        }
    }
}
