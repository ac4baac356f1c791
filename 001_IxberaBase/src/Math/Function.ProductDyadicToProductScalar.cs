/*
 * Gathers the multiplication routines of the static Function class for long, ulong and double
 * scalars, for their 2-, 3- and 4-component vector types, for their 2x2, 3x3 and 4x4 matrix types,
 * and for quaternions. Each routine is overloaded by operand type across four families: the dyadic
 * product, which turns two vectors into a matrix; the element-wise Hadamard product; the matrix
 * product with a column vector or with another matrix; and scaling by a scalar. Quaternions also
 * get the Hamilton product. None of the shown methods writes to a field or to its arguments: each
 * one reads components, multiplies them in a fixed pattern and returns a newly constructed value,
 * so no call order is needed. The only method that calls another is the variadic Real4x4 matrix
 * product, which folds its operands through the two-matrix overload.
 */
namespace Ixbera.Base.Math
{
    /// <summary>
    /// Provides subroutines of mathematical operations.
    /// </summary>
    public static partial class Function
    {
        /// <summary>
        /// For plain scalars the dyadic product is ordinary multiplication. Outside a checked
        /// context a long product that overflows wraps instead of throwing; for example,
        /// long.MaxValue * 2 yields -2.
        /// </summary>
        public static long ProductDyadic(long n1, long n2)
        {
            return n1 * n2;
        }

        /// <summary>
        /// Forms the outer product v1·v2ᵀ: entry (i, j) is component i of v1 times component j of
        /// v2, and the entries are passed row by row. For v1 = (1, 2) and v2 = (3, 4) the rows are
        /// (3, 4) and (6, 8). Swapping v1 and v2 gives the transpose.
        /// </summary>
        public static Integer2x2 ProductDyadic(Integer2 v1, Integer2 v2)
        {
            return new Integer2x2(v1.N1 * v2.N1, v1.N1 * v2.N2,
                                  v1.N2 * v2.N1, v1.N2 * v2.N2);
        }

        /// <summary>
        /// Row i is v2 scaled by component i of v1. The result therefore has rank at most one, and
        /// a zero in v1 or v2 gives a matching zero row or zero column.
        /// </summary>
        public static Integer3x3 ProductDyadic(Integer3 v1, Integer3 v2)
        {
            return new Integer3x3(v1.N1 * v2.N1, v1.N1 * v2.N2, v1.N1 * v2.N3,
                                  v1.N2 * v2.N1, v1.N2 * v2.N2, v1.N2 * v2.N3,
                                  v1.N3 * v2.N1, v1.N3 * v2.N2, v1.N3 * v2.N3);
        }

        /// <summary>
        /// Each of the sixteen entries is a single multiplication with no summing, so the entry at
        /// row i, column j is exactly v1.Ni * v2.Nj.
        /// </summary>
        public static Integer4x4 ProductDyadic(Integer4 v1, Integer4 v2)
        {
            return new Integer4x4(v1.N1 * v2.N1, v1.N1 * v2.N2, v1.N1 * v2.N3, v1.N1 * v2.N4,
                                  v1.N2 * v2.N1, v1.N2 * v2.N2, v1.N2 * v2.N3, v1.N2 * v2.N4,
                                  v1.N3 * v2.N1, v1.N3 * v2.N2, v1.N3 * v2.N3, v1.N3 * v2.N4,
                                  v1.N4 * v2.N1, v1.N4 * v2.N2, v1.N4 * v2.N3, v1.N4 * v2.N4);
        }

        /// <summary>
        /// Unsigned scalar case. Outside a checked context ulong multiplication wraps modulo 2^64,
        /// so 2^32 * 2^32 yields 0 rather than failing.
        /// </summary>
        public static ulong ProductDyadic(ulong n1, ulong n2)
        {
            return n1 * n2;
        }

        /// <summary>
        /// Uses the same layout as the integer version: row 1 is v2 scaled by v1.N1 and row 2 is v2
        /// scaled by v1.N2.
        /// </summary>
        public static Natural2x2 ProductDyadic(Natural2 v1, Natural2 v2)
        {
            return new Natural2x2(v1.N1 * v2.N1, v1.N1 * v2.N2,
                                  v1.N2 * v2.N1, v1.N2 * v2.N2);
        }

        /// <summary>
        /// Row i holds v1's i-th component times each component of v2, nine products in all, passed
        /// in row order.
        /// </summary>
        public static Natural3x3 ProductDyadic(Natural3 v1, Natural3 v2)
        {
            return new Natural3x3(v1.N1 * v2.N1, v1.N1 * v2.N2, v1.N1 * v2.N3,
                                  v1.N2 * v2.N1, v1.N2 * v2.N2, v1.N2 * v2.N3,
                                  v1.N3 * v2.N1, v1.N3 * v2.N2, v1.N3 * v2.N3);
        }

        /// <summary>
        /// Sixteen products with the same row-by-row layout as the other four-dimensional outer
        /// products.
        /// </summary>
        public static Natural4x4 ProductDyadic(Natural4 v1, Natural4 v2)
        {
            return new Natural4x4(v1.N1 * v2.N1, v1.N1 * v2.N2, v1.N1 * v2.N3, v1.N1 * v2.N4,
                                  v1.N2 * v2.N1, v1.N2 * v2.N2, v1.N2 * v2.N3, v1.N2 * v2.N4,
                                  v1.N3 * v2.N1, v1.N3 * v2.N2, v1.N3 * v2.N3, v1.N3 * v2.N4,
                                  v1.N4 * v2.N1, v1.N4 * v2.N2, v1.N4 * v2.N3, v1.N4 * v2.N4);
        }

        /// <summary>
        /// Real scalar case. In double arithmetic an overflow yields an infinity and a NaN operand
        /// yields NaN; neither throws.
        /// </summary>
        public static double ProductDyadic(double x1, double x2)
        {
            return x1 * x2;
        }

        /// <summary>
        /// For v1 = (1, 2) and v2 = (0.5, -1) the rows are (0.5, -1) and (1, -2).
        /// </summary>
        public static Real2x2 ProductDyadic(Real2 v1, Real2 v2)
        {
            return new Real2x2(v1.X1 * v2.X1, v1.X1 * v2.X2,
                               v1.X2 * v2.X1, v1.X2 * v2.X2);
        }

        /// <summary>
        /// Passing the result and a vector u to ProductMatrix(Real3x3, Real3) gives v1 scaled by
        /// the dot product of v2 and u, because (v1·v2ᵀ)·u = v1·(v2·u).
        /// </summary>
        public static Real3x3 ProductDyadic(Real3 v1, Real3 v2)
        {
            return new Real3x3(v1.X1 * v2.X1, v1.X1 * v2.X2, v1.X1 * v2.X3,
                               v1.X2 * v2.X1, v1.X2 * v2.X2, v1.X2 * v2.X3,
                               v1.X3 * v2.X1, v1.X3 * v2.X2, v1.X3 * v2.X3);
        }

        /// <summary>
        /// Sixteen independent double products, laid out row by row like the other outer products.
        /// </summary>
        public static Real4x4 ProductDyadic(Real4 v1, Real4 v2)
        {
            return new Real4x4(v1.X1 * v2.X1, v1.X1 * v2.X2, v1.X1 * v2.X3, v1.X1 * v2.X4,
                               v1.X2 * v2.X1, v1.X2 * v2.X2, v1.X2 * v2.X3, v1.X2 * v2.X4,
                               v1.X3 * v2.X1, v1.X3 * v2.X2, v1.X3 * v2.X3, v1.X3 * v2.X4,
                               v1.X4 * v2.X1, v1.X4 * v2.X2, v1.X4 * v2.X3, v1.X4 * v2.X4);
        }

        /// <summary>
        /// For scalars the Hadamard product is plain multiplication, the same as the dyadic and
        /// scalar overloads of the same type.
        /// </summary>
        public static long ProductHadamard(long n1, long n2)
        {
            return n1 * n2;
        }

        /// <summary>
        /// Multiplies matching components only, with no cross terms; (2, 3) and (4, 5) give (8,
        /// 15). Unlike the matrix product, this operation is commutative.
        /// </summary>
        public static Integer2 ProductHadamard(Integer2 i1, Integer2 i2)
        {
            return new Integer2(i1.N1 * i2.N1, i1.N2 * i2.N2);
        }

        /// <summary>
        /// A zero in either input zeroes exactly that component of the result and leaves the others
        /// alone.
        /// </summary>
        public static Integer3 ProductHadamard(Integer3 i1, Integer3 i2)
        {
            return new Integer3(i1.N1 * i2.N1, i1.N2 * i2.N2, i1.N3 * i2.N3);
        }

        /// <summary>
        /// Four matching-component products, in N1 to N4 order.
        /// </summary>
        public static Integer4 ProductHadamard(Integer4 i1, Integer4 i2)
        {
            return new Integer4(i1.N1 * i2.N1, i1.N2 * i2.N2, i1.N3 * i2.N3, i1.N4 * i2.N4);
        }

        /// <summary>
        /// Entry (i, j) is m1(i, j) times m2(i, j), which is not the ProductMatrix result. Squaring
        /// [[1, 2], [3, 4]] this way gives [[1, 4], [9, 16]], whereas the matrix product gives [[7,
        /// 10], [15, 22]].
        /// </summary>
        public static Integer2x2 ProductHadamard(Integer2x2 m1, Integer2x2 m2)
        {
            return new Integer2x2(m1.N11 * m2.N11, m1.N12 * m2.N12,
                                  m1.N21 * m2.N21, m1.N22 * m2.N22);
        }

        /// <summary>
        /// Nine matching-entry products, passed row by row.
        /// </summary>
        public static Integer3x3 ProductHadamard(Integer3x3 m1, Integer3x3 m2)
        {
            return new Integer3x3(m1.N11 * m2.N11, m1.N12 * m2.N12, m1.N13 * m2.N13,
                                  m1.N21 * m2.N21, m1.N22 * m2.N22, m1.N23 * m2.N23,
                                  m1.N31 * m2.N31, m1.N32 * m2.N32, m1.N33 * m2.N33);
        }

        /// <summary>
        /// Sixteen matching-entry products. The order of m1 and m2 does not affect the result.
        /// </summary>
        public static Integer4x4 ProductHadamard(Integer4x4 m1, Integer4x4 m2)
        {
            return new Integer4x4(m1.N11 * m2.N11, m1.N12 * m2.N12, m1.N13 * m2.N13, m1.N14 * m2.N14,
                                  m1.N21 * m2.N21, m1.N22 * m2.N22, m1.N23 * m2.N23, m1.N24 * m2.N24,
                                  m1.N31 * m2.N31, m1.N32 * m2.N32, m1.N33 * m2.N33, m1.N34 * m2.N34,
                                  m1.N41 * m2.N41, m1.N42 * m2.N42, m1.N43 * m2.N43, m1.N44 * m2.N44);
        }

        /// <summary>
        /// Unsigned scalar case, which is plain multiplication and wraps modulo 2^64 outside a
        /// checked context.
        /// </summary>
        public static ulong ProductHadamard(ulong n1, ulong n2)
        {
            return n1 * n2;
        }

        /// <summary>
        /// Natural-vector counterpart of the integer version: component k of the result is i1.Nk *
        /// i2.Nk.
        /// </summary>
        public static Natural2 ProductHadamard(Natural2 i1, Natural2 i2)
        {
            return new Natural2(i1.N1 * i2.N1, i1.N2 * i2.N2);
        }

        public static Natural3 ProductHadamard(Natural3 i1, Natural3 i2)
        {
            return new Natural3(i1.N1 * i2.N1, i1.N2 * i2.N2, i1.N3 * i2.N3);
        }

        /// <summary>
        /// Four matching-component products.
        /// </summary>
        public static Natural4 ProductHadamard(Natural4 i1, Natural4 i2)
        {
            return new Natural4(i1.N1 * i2.N1, i1.N2 * i2.N2, i1.N3 * i2.N3, i1.N4 * i2.N4);
        }

        /// <summary>
        /// Entry-by-entry product of two natural 2x2 matrices; no row-by-column sums are formed.
        /// </summary>
        public static Natural2x2 ProductHadamard(Natural2x2 m1, Natural2x2 m2)
        {
            return new Natural2x2(m1.N11 * m2.N11, m1.N12 * m2.N12,
                                  m1.N21 * m2.N21, m1.N22 * m2.N22);
        }

        /// <summary>
        /// Nine matching-entry products in row order.
        /// </summary>
        public static Natural3x3 ProductHadamard(Natural3x3 m1, Natural3x3 m2)
        {
            return new Natural3x3(m1.N11 * m2.N11, m1.N12 * m2.N12, m1.N13 * m2.N13,
                                  m1.N21 * m2.N21, m1.N22 * m2.N22, m1.N23 * m2.N23,
                                  m1.N31 * m2.N31, m1.N32 * m2.N32, m1.N33 * m2.N33);
        }

        /// <summary>
        /// Sixteen matching-entry products in row order.
        /// </summary>
        public static Natural4x4 ProductHadamard(Natural4x4 m1, Natural4x4 m2)
        {
            return new Natural4x4(m1.N11 * m2.N11, m1.N12 * m2.N12, m1.N13 * m2.N13, m1.N14 * m2.N14,
                                  m1.N21 * m2.N21, m1.N22 * m2.N22, m1.N23 * m2.N23, m1.N24 * m2.N24,
                                  m1.N31 * m2.N31, m1.N32 * m2.N32, m1.N33 * m2.N33, m1.N34 * m2.N34,
                                  m1.N41 * m2.N41, m1.N42 * m2.N42, m1.N43 * m2.N43, m1.N44 * m2.N44);
        }

        /// <summary>
        /// Real scalar case, identical to the double dyadic and scalar overloads.
        /// </summary>
        public static double ProductHadamard(double x1, double x2)
        {
            return x1 * x2;
        }

        /// <summary>
        /// Multiplies matching components; (1.5, 2) and (2, -0.5) give (3, -1).
        /// </summary>
        public static Real2 ProductHadamard(Real2 v1, Real2 v2)
        {
            return new Real2(v1.X1 * v2.X1, v1.X2 * v2.X2);
        }

        public static Real3 ProductHadamard(Real3 v1, Real3 v2)
        {
            return new Real3(v1.X1 * v2.X1, v1.X2 * v2.X2, v1.X3 * v2.X3);
        }

        /// <summary>
        /// Four matching-component double products.
        /// </summary>
        public static Real4 ProductHadamard(Real4 v1, Real4 v2)
        {
            return new Real4(v1.X1 * v2.X1, v1.X2 * v2.X2, v1.X3 * v2.X3, v1.X4 * v2.X4);
        }

        /// <summary>
        /// With the identity matrix as m2, the result keeps the diagonal of m1 and zeroes its
        /// off-diagonal entries.
        /// </summary>
        public static Real2x2 ProductHadamard(Real2x2 m1, Real2x2 m2)
        {
            return new Real2x2(m1.X11 * m2.X11, m1.X12 * m2.X12,
                               m1.X21 * m2.X21, m1.X22 * m2.X22);
        }

        /// <summary>
        /// Nine matching-entry double products in row order.
        /// </summary>
        public static Real3x3 ProductHadamard(Real3x3 m1, Real3x3 m2)
        {
            return new Real3x3(m1.X11 * m2.X11, m1.X12 * m2.X12, m1.X13 * m2.X13,
                               m1.X21 * m2.X21, m1.X22 * m2.X22, m1.X23 * m2.X23,
                               m1.X31 * m2.X31, m1.X32 * m2.X32, m1.X33 * m2.X33);
        }

        /// <summary>
        /// Sixteen matching-entry double products in row order.
        /// </summary>
        public static Real4x4 ProductHadamard(Real4x4 m1, Real4x4 m2)
        {
            return new Real4x4(m1.X11 * m2.X11, m1.X12 * m2.X12, m1.X13 * m2.X13, m1.X14 * m2.X14,
                               m1.X21 * m2.X21, m1.X22 * m2.X22, m1.X23 * m2.X23, m1.X24 * m2.X24,
                               m1.X31 * m2.X31, m1.X32 * m2.X32, m1.X33 * m2.X33, m1.X34 * m2.X34,
                               m1.X41 * m2.X41, m1.X42 * m2.X42, m1.X43 * m2.X43, m1.X44 * m2.X44);
        }

        /// <summary>
        /// Computes the HADAMARD PRODUCT of <paramref name="q1"/> and <paramref name="q2"/>.
        /// </summary>
        /// <param name="q1">A QUATERNION.</param>
        /// <param name="q2">A QUATERNION.</param>
        /// <returns>(<paramref name="q1"/> * <paramref name="q2"/>)_<sup>H</sup></returns>
        public static Quaternion ProductHadamard(Quaternion q1, Quaternion q2)
        {
            // Works component by component, so it is commutative and does not follow quaternion
            // algebra. For example, i and j give the zero quaternion here, whereas ProductHamilton
            // gives k.
            return new Quaternion(q1.X * q2.X, q1.Y * q2.Y, q1.Z * q2.Z, q1.W * q2.W);
        }

        /// <summary>
        /// Computes the HAMILTON PRODUCT of <paramref name="q1"/> and <paramref name="q2"/>.
        /// </summary>
        /// <param name="q1">A QUATERNION.</param>
        /// <param name="q2">A QUATERNION.</param>
        /// <returns>(<paramref name="q1"/> * <paramref name="q2"/>)_<sup>H</sup></returns>
        public static Quaternion ProductHamilton(Quaternion q1, Quaternion q2)
        {
            // Expands (w1 + x1·i + y1·j + z1·k)(w2 + x2·i + y2·j + z2·k) using i² = j² = k² = ijk
            // = -1. The arguments follow the X, Y, Z, W order that the Hadamard overload passes,
            // so the last one is the scalar part. The product is not commutative: with q1 = i (X =
            // 1) and q2 = j (Y = 1), only the term x1·y2 survives, in Z, giving k. Swapping the
            // operands leaves -y1·x2 in Z, giving -k. In exact arithmetic the norm of the result
            // equals the product of the two norms.
            return new Quaternion(q1.W * q2.X + q1.X * q2.W + q1.Y * q2.Z - q1.Z * q2.Y,
                                  q1.W * q2.Y - q1.X * q2.Z + q1.Y * q2.W + q1.Z * q2.X,
                                  q1.W * q2.Z + q1.X * q2.Y - q1.Y * q2.X + q1.Z * q2.W,
                                  q1.W * q2.W - q1.X * q2.X - q1.Y * q2.Y - q1.Z * q2.Z);
        }

        /// <summary>
        /// Treats v as a column vector, so component i is row i of m dotted with v. For m = [[1,
        /// 2], [3, 4]] and v = (5, 6) the result is (1·5 + 2·6, 3·5 + 4·6) = (17, 39).
        /// </summary>
        public static Integer2 ProductMatrix(Integer2x2 m, Integer2 v)
        {
            return new Integer2(m.N11 * v.N1 + m.N12 * v.N2,
                                m.N21 * v.N1 + m.N22 * v.N2);
        }

        /// <summary>
        /// Uses the same row-dot-vector rule with three terms per component; the identity matrix
        /// returns v unchanged.
        /// </summary>
        public static Integer3 ProductMatrix(Integer3x3 m, Integer3 v)
        {
            return new Integer3(m.N11 * v.N1 + m.N12 * v.N2 + m.N13 * v.N3,
                                m.N21 * v.N1 + m.N22 * v.N2 + m.N23 * v.N3,
                                m.N31 * v.N1 + m.N32 * v.N2 + m.N33 * v.N3);
        }

        /// <summary>
        /// Component i is m.Ni1·v.N1 + m.Ni2·v.N2 + m.Ni3·v.N3 + m.Ni4·v.N4.
        /// </summary>
        public static Integer4 ProductMatrix(Integer4x4 m, Integer4 v)
        {
            return new Integer4(m.N11 * v.N1 + m.N12 * v.N2 + m.N13 * v.N3 + m.N14 * v.N4,
                                m.N21 * v.N1 + m.N22 * v.N2 + m.N23 * v.N3 + m.N24 * v.N4,
                                m.N31 * v.N1 + m.N32 * v.N2 + m.N33 * v.N3 + m.N34 * v.N4,
                                m.N41 * v.N1 + m.N42 * v.N2 + m.N43 * v.N3 + m.N44 * v.N4);
        }

        /// <summary>
        /// Computes a·b: entry (i, j) is row i of a dotted with column j of b, and the four entries
        /// are passed row by row. The order of the operands matters. With a = [[1, 2], [3, 4]] and
        /// b = [[0, 1], [1, 0]], a·b = [[2, 1], [4, 3]] swaps a's columns, while b·a = [[3, 4], [1,
        /// 2]] swaps its rows.
        /// </summary>
        public static Integer2x2 ProductMatrix(Integer2x2 a, Integer2x2 b)
        {
            return new Integer2x2(a.N11 * b.N11 + a.N12 * b.N21,
                                  a.N11 * b.N12 + a.N12 * b.N22,
                                  a.N21 * b.N11 + a.N22 * b.N21,
                                  a.N21 * b.N12 + a.N22 * b.N22);
        }

        /// <summary>
        /// The arguments run row by row, so the first three are row 1 of a against columns 1, 2 and
        /// 3 of b. Passing the result and a vector to ProductMatrix(m, v) is the same as applying b
        /// to the vector first and then a.
        /// </summary>
        public static Integer3x3 ProductMatrix(Integer3x3 a, Integer3x3 b)
        {
            return new Integer3x3(a.N11 * b.N11 + a.N12 * b.N21 + a.N13 * b.N31,
                                  a.N11 * b.N12 + a.N12 * b.N22 + a.N13 * b.N32,
                                  a.N11 * b.N13 + a.N12 * b.N23 + a.N13 * b.N33,
                                  a.N21 * b.N11 + a.N22 * b.N21 + a.N23 * b.N31,
                                  a.N21 * b.N12 + a.N22 * b.N22 + a.N23 * b.N32,
                                  a.N21 * b.N13 + a.N22 * b.N23 + a.N23 * b.N33,
                                  a.N31 * b.N11 + a.N32 * b.N21 + a.N33 * b.N31,
                                  a.N31 * b.N12 + a.N32 * b.N22 + a.N33 * b.N32,
                                  a.N31 * b.N13 + a.N32 * b.N23 + a.N33 * b.N33);
        }

        /// <summary>
        /// Sixteen entries, each a four-term dot product of a row of a with a column of b, for
        /// sixty-four multiplications in all.
        /// </summary>
        public static Integer4x4 ProductMatrix(Integer4x4 a, Integer4x4 b)
        {
            return new Integer4x4(a.N11 * b.N11 + a.N12 * b.N21 + a.N13 * b.N31 + a.N14 * b.N41,
                                  a.N11 * b.N12 + a.N12 * b.N22 + a.N13 * b.N32 + a.N14 * b.N42,
                                  a.N11 * b.N13 + a.N12 * b.N23 + a.N13 * b.N33 + a.N14 * b.N43,
                                  a.N11 * b.N14 + a.N12 * b.N24 + a.N13 * b.N34 + a.N14 * b.N44,
                                  a.N21 * b.N11 + a.N22 * b.N21 + a.N23 * b.N31 + a.N24 * b.N41,
                                  a.N21 * b.N12 + a.N22 * b.N22 + a.N23 * b.N32 + a.N24 * b.N42,
                                  a.N21 * b.N13 + a.N22 * b.N23 + a.N23 * b.N33 + a.N24 * b.N43,
                                  a.N21 * b.N14 + a.N22 * b.N24 + a.N23 * b.N34 + a.N24 * b.N44,
                                  a.N31 * b.N11 + a.N32 * b.N21 + a.N33 * b.N31 + a.N34 * b.N41,
                                  a.N31 * b.N12 + a.N32 * b.N22 + a.N33 * b.N32 + a.N34 * b.N42,
                                  a.N31 * b.N13 + a.N32 * b.N23 + a.N33 * b.N33 + a.N34 * b.N43,
                                  a.N31 * b.N14 + a.N32 * b.N24 + a.N33 * b.N34 + a.N34 * b.N44,
                                  a.N41 * b.N11 + a.N42 * b.N21 + a.N43 * b.N31 + a.N44 * b.N41,
                                  a.N41 * b.N12 + a.N42 * b.N22 + a.N43 * b.N32 + a.N44 * b.N42,
                                  a.N41 * b.N13 + a.N42 * b.N23 + a.N43 * b.N33 + a.N44 * b.N43,
                                  a.N41 * b.N14 + a.N42 * b.N24 + a.N43 * b.N34 + a.N44 * b.N44);
        }

        /// <summary>
        /// Natural counterpart of the integer matrix-vector product; component i is row i of m
        /// dotted with v.
        /// </summary>
        public static Natural2 ProductMatrix(Natural2x2 m, Natural2 v)
        {
            return new Natural2(m.N11 * v.N1 + m.N12 * v.N2,
                                m.N21 * v.N1 + m.N22 * v.N2);
        }

        /// <summary>
        /// Three-term row-dot-vector sums, one per output component.
        /// </summary>
        public static Natural3 ProductMatrix(Natural3x3 m, Natural3 v)
        {
            return new Natural3(m.N11 * v.N1 + m.N12 * v.N2 + m.N13 * v.N3,
                                m.N21 * v.N1 + m.N22 * v.N2 + m.N23 * v.N3,
                                m.N31 * v.N1 + m.N32 * v.N2 + m.N33 * v.N3);
        }

        /// <summary>
        /// Four-term row-dot-vector sums, one per output component.
        /// </summary>
        public static Natural4 ProductMatrix(Natural4x4 m, Natural4 v)
        {
            return new Natural4(m.N11 * v.N1 + m.N12 * v.N2 + m.N13 * v.N3 + m.N14 * v.N4,
                                m.N21 * v.N1 + m.N22 * v.N2 + m.N23 * v.N3 + m.N24 * v.N4,
                                m.N31 * v.N1 + m.N32 * v.N2 + m.N33 * v.N3 + m.N34 * v.N4,
                                m.N41 * v.N1 + m.N42 * v.N2 + m.N43 * v.N3 + m.N44 * v.N4);
        }

        /// <summary>
        /// Natural 2x2 product a·b. As with the integer version, swapping a and b generally changes
        /// the result.
        /// </summary>
        public static Natural2x2 ProductMatrix(Natural2x2 a, Natural2x2 b)
        {
            return new Natural2x2(a.N11 * b.N11 + a.N12 * b.N21,
                                  a.N11 * b.N12 + a.N12 * b.N22,
                                  a.N21 * b.N11 + a.N22 * b.N21,
                                  a.N21 * b.N12 + a.N22 * b.N22);
        }

        /// <summary>
        /// Each of the nine entries is a three-term row-of-a by column-of-b sum, passed row by row.
        /// </summary>
        public static Natural3x3 ProductMatrix(Natural3x3 a, Natural3x3 b)
        {
            return new Natural3x3(a.N11 * b.N11 + a.N12 * b.N21 + a.N13 * b.N31,
                                  a.N11 * b.N12 + a.N12 * b.N22 + a.N13 * b.N32,
                                  a.N11 * b.N13 + a.N12 * b.N23 + a.N13 * b.N33,
                                  a.N21 * b.N11 + a.N22 * b.N21 + a.N23 * b.N31,
                                  a.N21 * b.N12 + a.N22 * b.N22 + a.N23 * b.N32,
                                  a.N21 * b.N13 + a.N22 * b.N23 + a.N23 * b.N33,
                                  a.N31 * b.N11 + a.N32 * b.N21 + a.N33 * b.N31,
                                  a.N31 * b.N12 + a.N32 * b.N22 + a.N33 * b.N32,
                                  a.N31 * b.N13 + a.N32 * b.N23 + a.N33 * b.N33);
        }

        /// <summary>
        /// Sixteen four-term sums, passed row by row, with a as the left factor.
        /// </summary>
        public static Natural4x4 ProductMatrix(Natural4x4 a, Natural4x4 b)
        {
            return new Natural4x4(a.N11 * b.N11 + a.N12 * b.N21 + a.N13 * b.N31 + a.N14 * b.N41,
                                  a.N11 * b.N12 + a.N12 * b.N22 + a.N13 * b.N32 + a.N14 * b.N42,
                                  a.N11 * b.N13 + a.N12 * b.N23 + a.N13 * b.N33 + a.N14 * b.N43,
                                  a.N11 * b.N14 + a.N12 * b.N24 + a.N13 * b.N34 + a.N14 * b.N44,
                                  a.N21 * b.N11 + a.N22 * b.N21 + a.N23 * b.N31 + a.N24 * b.N41,
                                  a.N21 * b.N12 + a.N22 * b.N22 + a.N23 * b.N32 + a.N24 * b.N42,
                                  a.N21 * b.N13 + a.N22 * b.N23 + a.N23 * b.N33 + a.N24 * b.N43,
                                  a.N21 * b.N14 + a.N22 * b.N24 + a.N23 * b.N34 + a.N24 * b.N44,
                                  a.N31 * b.N11 + a.N32 * b.N21 + a.N33 * b.N31 + a.N34 * b.N41,
                                  a.N31 * b.N12 + a.N32 * b.N22 + a.N33 * b.N32 + a.N34 * b.N42,
                                  a.N31 * b.N13 + a.N32 * b.N23 + a.N33 * b.N33 + a.N34 * b.N43,
                                  a.N31 * b.N14 + a.N32 * b.N24 + a.N33 * b.N34 + a.N34 * b.N44,
                                  a.N41 * b.N11 + a.N42 * b.N21 + a.N43 * b.N31 + a.N44 * b.N41,
                                  a.N41 * b.N12 + a.N42 * b.N22 + a.N43 * b.N32 + a.N44 * b.N42,
                                  a.N41 * b.N13 + a.N42 * b.N23 + a.N43 * b.N33 + a.N44 * b.N43,
                                  a.N41 * b.N14 + a.N42 * b.N24 + a.N43 * b.N34 + a.N44 * b.N44);
        }

        /// <summary>
        /// Real matrix times column vector, using the same row-dot-vector rule as the integer
        /// overloads.
        /// </summary>
        public static Real2 ProductMatrix(Real2x2 m, Real2 v)
        {
            return new Real2(m.X11 * v.X1 + m.X12 * v.X2,
                             m.X21 * v.X1 + m.X22 * v.X2);
        }

        /// <summary>
        /// Each component is a three-term double dot product, so rounding can make the result
        /// differ slightly from exact arithmetic.
        /// </summary>
        public static Real3 ProductMatrix(Real3x3 m, Real3 v)
        {
            return new Real3(m.X11 * v.X1 + m.X12 * v.X2 + m.X13 * v.X3,
                             m.X21 * v.X1 + m.X22 * v.X2 + m.X23 * v.X3,
                             m.X31 * v.X1 + m.X32 * v.X2 + m.X33 * v.X3);
        }

        /// <summary>
        /// With a homogeneous point (x, y, z, 1), the fourth column of m adds directly into each
        /// component, because that column is multiplied by 1.
        /// </summary>
        public static Real4 ProductMatrix(Real4x4 m, Real4 v)
        {
            return new Real4(m.X11 * v.X1 + m.X12 * v.X2 + m.X13 * v.X3 + m.X14 * v.X4,
                             m.X21 * v.X1 + m.X22 * v.X2 + m.X23 * v.X3 + m.X24 * v.X4,
                             m.X31 * v.X1 + m.X32 * v.X2 + m.X33 * v.X3 + m.X34 * v.X4,
                             m.X41 * v.X1 + m.X42 * v.X2 + m.X43 * v.X3 + m.X44 * v.X4);
        }

        /// <summary>
        /// Real 2x2 product a·b. In double arithmetic (a·b)·c and a·(b·c) can differ in the last
        /// bits because of rounding.
        /// </summary>
        public static Real2x2 ProductMatrix(Real2x2 a, Real2x2 b)
        {
            return new Real2x2(a.X11 * b.X11 + a.X12 * b.X21,
                               a.X11 * b.X12 + a.X12 * b.X22,
                               a.X21 * b.X11 + a.X22 * b.X21,
                               a.X21 * b.X12 + a.X22 * b.X22);
        }

        /// <summary>
        /// Nine three-term sums, passed row by row, with a as the left factor.
        /// </summary>
        public static Real3x3 ProductMatrix(Real3x3 a, Real3x3 b)
        {
            return new Real3x3(a.X11*b.X11 + a.X12*b.X21 + a.X13*b.X31,
                               a.X11*b.X12 + a.X12*b.X22 + a.X13*b.X32,
                               a.X11*b.X13 + a.X12*b.X23 + a.X13*b.X33,
                               a.X21*b.X11 + a.X22*b.X21 + a.X23*b.X31,
                               a.X21*b.X12 + a.X22*b.X22 + a.X23*b.X32,
                               a.X21*b.X13 + a.X22*b.X23 + a.X23*b.X33,
                               a.X31*b.X11 + a.X32*b.X21 + a.X33*b.X31,
                               a.X31*b.X12 + a.X32*b.X22 + a.X33*b.X32,
                               a.X31*b.X13 + a.X32*b.X23 + a.X33*b.X33);
        }

        /// <summary>
        /// Because the first parameter is declared with this, the method can also be called as
        /// a.ProductMatrix(b). Either way a stays the left factor, so the call form does not change
        /// the result.
        /// </summary>
        public static Real4x4 ProductMatrix(this Real4x4 a, Real4x4 b)
        {
            return new Real4x4(a.X11*b.X11 + a.X12*b.X21 + a.X13*b.X31 + a.X14*b.X41,
                               a.X11*b.X12 + a.X12*b.X22 + a.X13*b.X32 + a.X14*b.X42,
                               a.X11*b.X13 + a.X12*b.X23 + a.X13*b.X33 + a.X14*b.X43,
                               a.X11*b.X14 + a.X12*b.X24 + a.X13*b.X34 + a.X14*b.X44,
                               a.X21*b.X11 + a.X22*b.X21 + a.X23*b.X31 + a.X24*b.X41,
                               a.X21*b.X12 + a.X22*b.X22 + a.X23*b.X32 + a.X24*b.X42,
                               a.X21*b.X13 + a.X22*b.X23 + a.X23*b.X33 + a.X24*b.X43,
                               a.X21*b.X14 + a.X22*b.X24 + a.X23*b.X34 + a.X24*b.X44,
                               a.X31*b.X11 + a.X32*b.X21 + a.X33*b.X31 + a.X34*b.X41,
                               a.X31*b.X12 + a.X32*b.X22 + a.X33*b.X32 + a.X34*b.X42,
                               a.X31*b.X13 + a.X32*b.X23 + a.X33*b.X33 + a.X34*b.X43,
                               a.X31*b.X14 + a.X32*b.X24 + a.X33*b.X34 + a.X34*b.X44,
                               a.X41*b.X11 + a.X42*b.X21 + a.X43*b.X31 + a.X44*b.X41,
                               a.X41*b.X12 + a.X42*b.X22 + a.X43*b.X32 + a.X44*b.X42,
                               a.X41*b.X13 + a.X42*b.X23 + a.X43*b.X33 + a.X44*b.X43,
                               a.X41*b.X14 + a.X42*b.X24 + a.X43*b.X34 + a.X44*b.X44);
        }

        /// <summary>
        /// Folds from the left: given A, B and C it computes (A·B)·C, which keeps the order of the
        /// arguments. When the result is later applied to a vector, the last operand acts on that
        /// vector first.
        /// </summary>
        public static Real4x4 ProductMatrix(params Real4x4[] operands)
        {
            // Fewer than two operands, including an empty call, throws ArgumentException. A single
            // matrix is therefore never returned as a one-factor product.
            if (operands.Length < 2)
            {
                throw new System.ArgumentException("At least two operands are required.");
            }

            // Seeds the running product with the first operand, so the loop starts at index 1 and
            // performs Length - 1 two-matrix products. For example, four operands take three
            // products.
            Real4x4 product = operands[0];
            for (int i = 1; i < operands.Length; i++)
            {
                // This call binds to the two-matrix overload rather than back to this params
                // overload, because C# prefers a candidate that applies in its normal form over
                // one that needs params expansion. The line therefore does not recurse.
                product = ProductMatrix(product, operands[i]);
            }

            return product;
        }

        /// <summary>
        /// Long scalar times long scalar; it wraps on overflow outside a checked context.
        /// </summary>
        public static long ProductScalar(long n1, long n2)
        {
            return n1 * n2;
        }

        /// <summary>
        /// Scales each component of v by n. The overload with the scalar first returns the same
        /// components, so callers can place the scalar on either side.
        /// </summary>
        public static Integer2 ProductScalar(Integer2 v, long n)
        {
            return new Integer2(v.N1 * n, v.N2 * n);
        }

        /// <summary>
        /// Scalar-first form of the overload above; (3, -1) scaled by 2 gives (6, -2) in either
        /// form.
        /// </summary>
        public static Integer2 ProductScalar(long n, Integer2 v)
        {
            return new Integer2(n * v.N1, n * v.N2);
        }

        /// <summary>
        /// Multiplies each of the three components by n.
        /// </summary>
        public static Integer3 ProductScalar(Integer3 v, long n)
        {
            return new Integer3(v.N1 * n, v.N2 * n, v.N3 * n);
        }

        public static Integer3 ProductScalar(long n, Integer3 v)
        {
            return new Integer3(n * v.N1, n * v.N2, n * v.N3);
        }

        /// <summary>
        /// Multiplies each of the four components by n; n = 0 yields the zero vector.
        /// </summary>
        public static Integer4 ProductScalar(Integer4 v, long n)
        {
            return new Integer4(v.N1 * n, v.N2 * n, v.N3 * n, v.N4 * n);
        }

        public static Integer4 ProductScalar(long n, Integer4 v)
        {
            return new Integer4(n * v.N1, n * v.N2, n * v.N3, n * v.N4);
        }

        /// <summary>
        /// Multiplies every matrix entry by n, not just the diagonal, so this is not the same as
        /// adding n times the identity.
        /// </summary>
        public static Integer2x2 ProductScalar(Integer2x2 m, long n)
        {
            return new Integer2x2(m.N11 * n, m.N12 * n, m.N21 * n, m.N22 * n);
        }

        public static Integer2x2 ProductScalar(long n, Integer2x2 m)
        {
            return new Integer2x2(n * m.N11, n * m.N12, n * m.N21, n * m.N22);
        }

        /// <summary>
        /// Nine entry-by-scalar products, passed row by row.
        /// </summary>
        public static Integer3x3 ProductScalar(Integer3x3 m, long n)
        {
            return new Integer3x3(m.N11 * n, m.N12 * n, m.N13 * n,
                                  m.N21 * n, m.N22 * n, m.N23 * n,
                                  m.N31 * n, m.N32 * n, m.N33 * n);
        }

        public static Integer3x3 ProductScalar(long n, Integer3x3 m)
        {
            return new Integer3x3(n * m.N11, n * m.N12, n * m.N13,
                                  n * m.N21, n * m.N22, n * m.N23,
                                  n * m.N31, n * m.N32, n * m.N33);
        }

        /// <summary>
        /// Sixteen entry-by-scalar products, passed row by row; the scalar-first overload below
        /// produces the same entries.
        /// </summary>
        public static Integer4x4 ProductScalar(Integer4x4 m, long n)
        {
            return new Integer4x4(m.N11 * n, m.N12 * n, m.N13 * n, m.N14 * n,
                                  m.N21 * n, m.N22 * n, m.N23 * n, m.N24 * n,
                                  m.N31 * n, m.N32 * n, m.N33 * n, m.N34 * n,
                                  m.N41 * n, m.N42 * n, m.N43 * n, m.N44 * n);
        }

        public static Integer4x4 ProductScalar(long n, Integer4x4 m)
        {
            return new Integer4x4(n * m.N11, n * m.N12, n * m.N13, n * m.N14,
                                  n * m.N21, n * m.N22, n * m.N23, n * m.N24,
                                  n * m.N31, n * m.N32, n * m.N33, n * m.N34,
                                  n * m.N41, n * m.N42, n * m.N43, n * m.N44);
        }

        /// <summary>
        /// Unsigned scalar product, which wraps modulo 2^64 outside a checked context.
        /// </summary>
        public static ulong ProductScalar(ulong n1, ulong n2)
        {
            return n1 * n2;
        }

        /// <summary>
        /// Scales each natural component by the ulong n; the scalar-first overload below gives the
        /// same components.
        /// </summary>
        public static Natural2 ProductScalar(Natural2 v, ulong n)
        {
            return new Natural2(v.N1 * n, v.N2 * n);
        }

        public static Natural2 ProductScalar(ulong n, Natural2 v)
        {
            return new Natural2(n * v.N1, n * v.N2);
        }

        /// <summary>
        /// Three component products with n on the right.
        /// </summary>
        public static Natural3 ProductScalar(Natural3 v, ulong n)
        {
            return new Natural3(v.N1 * n, v.N2 * n, v.N3 * n);
        }

        public static Natural3 ProductScalar(ulong n, Natural3 v)
        {
            return new Natural3(n * v.N1, n * v.N2, n * v.N3);
        }

        /// <summary>
        /// Four component products with n on the right.
        /// </summary>
        public static Natural4 ProductScalar(Natural4 v, ulong n)
        {
            return new Natural4(v.N1 * n, v.N2 * n, v.N3 * n, v.N4 * n);
        }

        public static Natural4 ProductScalar(ulong n, Natural4 v)
        {
            return new Natural4(n * v.N1, n * v.N2, n * v.N3, n * v.N4);
        }

        /// <summary>
        /// Scales all four entries of the natural 2x2 matrix by n.
        /// </summary>
        public static Natural2x2 ProductScalar(Natural2x2 m, ulong n)
        {
            return new Natural2x2(m.N11 * n, m.N12 * n, m.N21 * n, m.N22 * n);
        }

        public static Natural2x2 ProductScalar(ulong n, Natural2x2 m)
        {
            return new Natural2x2(n * m.N11, n * m.N12, n * m.N21, n * m.N22);
        }

        /// <summary>
        /// Nine entry-by-scalar products in row order.
        /// </summary>
        public static Natural3x3 ProductScalar(Natural3x3 m, ulong n)
        {
            return new Natural3x3(m.N11 * n, m.N12 * n, m.N13 * n,
                                  m.N21 * n, m.N22 * n, m.N23 * n,
                                  m.N31 * n, m.N32 * n, m.N33 * n);
        }

        public static Natural3x3 ProductScalar(ulong n, Natural3x3 m)
        {
            return new Natural3x3(n * m.N11, n * m.N12, n * m.N13,
                                  n * m.N21, n * m.N22, n * m.N23,
                                  n * m.N31, n * m.N32, n * m.N33);
        }

        /// <summary>
        /// Sixteen entry-by-scalar products in row order.
        /// </summary>
        public static Natural4x4 ProductScalar(Natural4x4 m, ulong n)
        {
            return new Natural4x4(m.N11 * n, m.N12 * n, m.N13 * n, m.N14 * n,
                                  m.N21 * n, m.N22 * n, m.N23 * n, m.N24 * n,
                                  m.N31 * n, m.N32 * n, m.N33 * n, m.N34 * n,
                                  m.N41 * n, m.N42 * n, m.N43 * n, m.N44 * n);
        }

        public static Natural4x4 ProductScalar(ulong n, Natural4x4 m)
        {
            return new Natural4x4(n * m.N11, n * m.N12, n * m.N13, n * m.N14,
                                  n * m.N21, n * m.N22, n * m.N23, n * m.N24,
                                  n * m.N31, n * m.N32, n * m.N33, n * m.N34,
                                  n * m.N41, n * m.N42, n * m.N43, n * m.N44);
        }

        /// <summary>
        /// Double scalar product; overflow gives an infinity and a NaN operand gives NaN.
        /// </summary>
        public static double ProductScalar(double x1, double x2)
        {
            return x1 * x2;
        }

        /// <summary>
        /// (1.5, -2) times 2 gives (3, -4). Scaling by 0 gives zero components, except that an
        /// infinite or NaN component becomes NaN.
        /// </summary>
        public static Real2 ProductScalar(Real2 v, double x)
        {
            return new Real2(v.X1 * x, v.X2 * x);
        }

        public static Real2 ProductScalar(double x, Real2 v)
        {
            return new Real2(x * v.X1, x * v.X2);
        }

        /// <summary>
        /// Three double products with x on the right; x = -1 negates the vector.
        /// </summary>
        public static Real3 ProductScalar(Real3 v, double x)
        {
            return new Real3(v.X1 * x, v.X2 * x, v.X3 * x);
        }

        public static Real3 ProductScalar(double x, Real3 v)
        {
            return new Real3(x * v.X1, x * v.X2, x * v.X3);
        }

        /// <summary>
        /// Four double products with x on the right.
        /// </summary>
        public static Real4 ProductScalar(Real4 v, double x)
        {
            return new Real4(v.X1 * x, v.X2 * x, v.X3 * x, v.X4 * x);
        }

        public static Real4 ProductScalar(double x, Real4 v)
        {
            return new Real4(x * v.X1, x * v.X2, x * v.X3, x * v.X4);
        }

        /// <summary>
        /// Scales all four entries by x; x = 0.5 halves each one.
        /// </summary>
        public static Real2x2 ProductScalar(Real2x2 m, double x)
        {
            return new Real2x2(m.X11 * x, m.X12 * x, m.X21 * x, m.X22 * x);
        }

        public static Real2x2 ProductScalar(double x, Real2x2 m)
        {
            return new Real2x2(x * m.X11, x * m.X12, x * m.X21, x * m.X22);
        }

        /// <summary>
        /// Nine entry-by-scalar double products in row order.
        /// </summary>
        public static Real3x3 ProductScalar(Real3x3 m, double x)
        {
            return new Real3x3(m.X11 * x, m.X12 * x, m.X13 * x,
                               m.X21 * x, m.X22 * x, m.X23 * x,
                               m.X31 * x, m.X32 * x, m.X33 * x);
        }

        public static Real3x3 ProductScalar(double x, Real3x3 m)
        {
            return new Real3x3(x * m.X11, x * m.X12, x * m.X13,
                               x * m.X21, x * m.X22, x * m.X23,
                               x * m.X31, x * m.X32, x * m.X33);
        }

        /// <summary>
        /// Sixteen entry-by-scalar products in row order. This includes the fourth row and column,
        /// so scaling a homogeneous transform this way also scales its translation and its
        /// bottom-right entry.
        /// </summary>
        public static Real4x4 ProductScalar(Real4x4 m, double x)
        {
            return new Real4x4(m.X11 * x, m.X12 * x, m.X13 * x, m.X14 * x,
                               m.X21 * x, m.X22 * x, m.X23 * x, m.X24 * x,
                               m.X31 * x, m.X32 * x, m.X33 * x, m.X34 * x,
                               m.X41 * x, m.X42 * x, m.X43 * x, m.X44 * x);
        }

        /// <summary>
        /// Scalar-first form; double multiplication is commutative, so the entries match the
        /// overload above exactly.
        /// </summary>
        public static Real4x4 ProductScalar(double x, Real4x4 m)
        {
            return new Real4x4(x * m.X11, x * m.X12, x * m.X13, x * m.X14,
                               x * m.X21, x * m.X22, x * m.X23, x * m.X24,
                               x * m.X31, x * m.X32, x * m.X33, x * m.X34,
                               x * m.X41, x * m.X42, x * m.X43, x * m.X44);
        }
    }
}
