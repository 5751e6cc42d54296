/*
 * Checks the dense Matrix and Vector types with small hand-worked inputs. Each test either
 * compares results with Close or asserts that mismatched sizes raise ArithmeticException.
 */
using System;
using Rendario.LinearAlgebra;
using Xunit;
using static Rendario.LinearAlgebra.Tests.Helpers;

namespace Rendario.LinearAlgebra.Tests
{
    public class MatrixVectorTests
    {
        [Fact]
        public void MatrixArithmetic()
        {
            var a = M(new double[,] { { 1, 2 }, { 3, 4 } });
            var b = M(new double[,] { { 5, 6 }, { 7, 8 } });
            // Row by column: 1·5+2·7=19, 1·6+2·8=22, 3·5+4·7=43, 3·6+4·8=50.
            Close(M(new double[,] { { 19, 22 }, { 43, 50 } }), a * b);
            Close(V(5, 11), a * V(1, 2));
            Close(M(new double[,] { { 2, 4 }, { 6, 8 } }), a * 2);
            Close(M(new double[,] { { 2, 4 }, { 6, 8 } }), 2 * a);
            Close(M(new double[,] { { 6, 8 }, { 10, 12 } }), a + b);
            Close(M(new double[,] { { 4, 4 }, { 4, 4 } }), b - a);
        }

        [Fact]
        public void MultiplyWithMismatchedSizesThrows()
        {
            var a = new Matrix(2, 3);
            // A 2×3 left operand needs a right operand with 3 rows, or a vector of 3 elements, so
            // both products must throw.
            Assert.Throws<ArithmeticException>(() => a * new Matrix(2, 3));
            Assert.Throws<ArithmeticException>(() => a * new Vector(2));
        }

        [Fact]
        public void MatrixUtilities()
        {
            var a = M(new double[,] { { 1, 2, 3 }, { 4, 5, 6 } });
            // Writing into the copy and then reading the source checks that the copy constructor
            // does not share row storage with it.
            var copy = new Matrix(a);
            copy[0][0] = 9;
            Assert.Equal(1, a[0][0]);
            Close(M(new double[,] { { 1, 4 }, { 2, 5 }, { 3, 6 } }), a.Transpose());
            // Elements are separated by single spaces, and every row ends with CRLF, including the
            // last.
            Assert.Equal("1 2 3\r\n4 5 6\r\n", a.ToMatrixString());
            Assert.False(a.IsMatrixSymmetric());
            Assert.True(M(new double[,] { { 1, 7 }, { 7, 2 } }).IsMatrixSymmetric());
            Assert.False(M(new double[,] { { 1, 7 }, { 6, 2 } }).IsMatrixSymmetric());
            copy.ZeroArray();
            Close(new Matrix(2, 3), copy);
            var id = new Matrix(a);
            // On a non-square matrix, ones go only where the row index equals the column index.
            id.ToIdentity();
            Close(M(new double[,] { { 1, 0, 0 }, { 0, 1, 0 } }), id);
        }

        [Fact]
        public void VectorOperations()
        {
            var u = V(1, 2, 2);
            var copy = new Vector(u);
            copy[0] = 9;
            Assert.Equal(1, u[0]);
            Assert.Equal(3, u.Size());
            // Unlike the matrix form, each element is followed by a space, which leaves a trailing
            // one.
            Assert.Equal("1 2 2 ", u.ToVectorString());
            // sqrt(1+4+4)=3, and the dot product on the next line is 3+2+8=13.
            Assert.Equal(3, u.Magnitude(), 12);
            Assert.Equal(13, u.Dot(V(3, 1, 4)), 12);
            Close(V(0, 0, 1), V(1, 0, 0).CrossProduct(V(0, 1, 0)));
        }

        [Fact]
        public void VectorSizeErrorsThrow()
        {
            Assert.Throws<ArithmeticException>(() => V(1, 2).Dot(V(1, 2, 3)));
            // The cross product accepts only three-element vectors, so both a pair of size 2 and a
            // 3-with-4 pair throw.
            Assert.Throws<ArithmeticException>(() => V(1, 2).CrossProduct(V(1, 2)));
            Assert.Throws<ArithmeticException>(() => V(1, 2, 3).CrossProduct(V(1, 2, 3, 4)));
        }
    }
}
