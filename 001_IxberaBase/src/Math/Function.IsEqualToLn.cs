/*
 * Provides exact-value predicates and a few per-element helpers for the library's vector, matrix,
 * quaternion and geometric types. It covers tests for equality, identity, orthogonality, symmetry,
 * unit length, finiteness and zero, plus linear interpolation and the natural logarithm. Each test
 * compares components with the primitive Equals method and no tolerance. The nested ifs stop at
 * the first component that fails, and they read matrices row by row. Several tests are built from
 * others: the geometric IsEqual overloads call the overloads that match their members' types,
 * IsOrthogonal forms a product through ProductMatrix and reads its IsIdentity, and IsUnit goes
 * through ProductDot. None of the shown methods writes a field; Lerp only reassigns its own t
 * parameter.
 */
namespace Ixbera.Base.Math
{
    static public partial class Function
    {
        /// <summary>
        /// N2 is compared only after N1 matches, and the final return false catches a mismatch in
        /// N1. The method returns true only when both components are equal under their own Equals,
        /// which makes it the same as N1-equal &amp;&amp; N2-equal.
        /// </summary>
        static public bool IsEqual(Natural2 v1, Natural2 v2)
        {
            if (v1.N1.Equals(v2.N1))
            {
                return v1.N2.Equals(v2.N2);
            }
            return false;
        }

        /// <summary>
        /// This is the same short-circuit chain over three components in the order N1, N2, N3.
        /// Comparing (1, 2, 3) with (1, 5, 3) stops at N2, never reads N3, and falls through to the
        /// closing return false.
        /// </summary>
        static public bool IsEqual(Natural3 v1, Natural3 v2)
        {
            if (v1.N1.Equals(v2.N1))
            {
                if (v1.N2.Equals(v2.N2))
                {
                    return v1.N3.Equals(v2.N3);
                }
            }
            return false;
        }

        /// <summary>
        /// The four-component version. Each added component needs its own nested level, with the
        /// last comparison returned from the innermost block, so that a mismatch in any component
        /// reaches the closing false.
        /// </summary>
        static public bool IsEqual(Natural4 v1, Natural4 v2)
        {
            if (v1.N1.Equals(v2.N1))
            {
                if (v1.N2.Equals(v2.N2))
                {
                    if (v1.N3.Equals(v2.N3))
                    {
                        return v1.N4.Equals(v2.N4);
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Entries are visited row by row as N11, N12, N21, N22, and the first unequal entry ends
        /// the check. The order changes how many entries are read but never the result; all four
        /// must match for true.
        /// </summary>
        static public bool IsEqual(Natural2x2 m1, Natural2x2 m2)
        {
            if (m1.N11.Equals(m2.N11))
            {
                if (m1.N12.Equals(m2.N12))
                {
                    if (m1.N21.Equals(m2.N21))
                    {
                        return m1.N22.Equals(m2.N22);
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Nine entries are compared in row-major order, from N11 through N33, and each level
        /// guards the next. A matrix that differs only in N33 passes eight checks before the
        /// innermost return yields false.
        /// </summary>
        static public bool IsEqual(Natural3x3 m1, Natural3x3 m2)
        {
            if (m1.N11.Equals(m2.N11))
            {
                if (m1.N12.Equals(m2.N12))
                {
                    if (m1.N13.Equals(m2.N13))
                    {
                        if (m1.N21.Equals(m2.N21))
                        {
                            if (m1.N22.Equals(m2.N22))
                            {
                                if (m1.N23.Equals(m2.N23))
                                {
                                    if (m1.N31.Equals(m2.N31))
                                    {
                                        if (m1.N32.Equals(m2.N32))
                                        {
                                            return m1.N33.Equals(m2.N33);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Sixteen nested levels are compared in the same row-major order. Each level holds exactly
        /// one entry, so removing a level would stop that entry from being compared at all.
        /// </summary>
        static public bool IsEqual(Natural4x4 m1, Natural4x4 m2)
        {
            if (m1.N11.Equals(m2.N11))
            {
                if (m1.N12.Equals(m2.N12))
                {
                    if (m1.N13.Equals(m2.N13))
                    {
                        if (m1.N14.Equals(m2.N14))
                        {
                            if (m1.N21.Equals(m2.N21))
                            {
                                if (m1.N22.Equals(m2.N22))
                                {
                                    if (m1.N23.Equals(m2.N23))
                                    {
                                        if (m1.N24.Equals(m2.N24))
                                        {
                                            if (m1.N31.Equals(m2.N31))
                                            {
                                                if (m1.N32.Equals(m2.N32))
                                                {
                                                    if (m1.N33.Equals(m2.N33))
                                                    {
                                                        if (m1.N34.Equals(m2.N34))
                                                        {
                                                            if (m1.N41.Equals(m2.N41))
                                                            {
                                                                if (m1.N42.Equals(m2.N42))
                                                                {
                                                                    if (m1.N43.Equals(m2.N43))
                                                                    {
                                                                        return m1.N44.Equals(m2.N44);
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// double.Equals is used instead of ==, so two NaN values count as equal here while ==
        /// would call them unequal; 0.0 and -0.0 count as equal under both. No tolerance applies,
        /// so 0.1 + 0.2 compared with 0.3 gives false.
        /// </summary>
        static public bool IsEqual(double x1, double x2)
        {
            return x1.Equals(x2);
        }

        /// <summary>
        /// Each component gets the same exact comparison as the double overload, which also treats
        /// NaN as equal to NaN, first X1 and then X2. Any rounding difference in either component
        /// makes the vectors unequal.
        /// </summary>
        static public bool IsEqual(Real2 v1, Real2 v2)
        {
            if (v1.X1.Equals(v2.X1))
            {
                return v1.X2.Equals(v2.X2);
            }
            return false;
        }

        /// <summary>
        /// Three components are compared exactly in order X1, X2, X3, and the first mismatch skips
        /// the remaining ones.
        /// </summary>
        static public bool IsEqual(Real3 v1, Real3 v2)
        {
            if (v1.X1.Equals(v2.X1))
            {
                if (v1.X2.Equals(v2.X2))
                {
                    return v1.X3.Equals(v2.X3);
                }
            }
            return false;
        }

        /// <summary>
        /// Four components, X1 through X4, are compared exactly with short-circuiting. A NaN in the
        /// same slot of both vectors does not break equality, because double.Equals treats NaN as
        /// equal to NaN.
        /// </summary>
        static public bool IsEqual(Real4 v1, Real4 v2)
        {
            if (v1.X1.Equals(v2.X1))
            {
                if (v1.X2.Equals(v2.X2))
                {
                    if (v1.X3.Equals(v2.X3))
                    {
                        return v1.X4.Equals(v2.X4);
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Entries of the real 2x2 matrix are compared exactly in row-major order. -0.0 and 0.0 in
        /// the same slot count as equal.
        /// </summary>
        static public bool IsEqual(Real2x2 m1, Real2x2 m2)
        {
            if (m1.X11.Equals(m2.X11))
            {
                if (m1.X12.Equals(m2.X12))
                {
                    if (m1.X21.Equals(m2.X21))
                    {
                        return m1.X22.Equals(m2.X22);
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Nine exact comparisons run from X11 to X33, and the chain leaves at the first entry that
        /// differs.
        /// </summary>
        static public bool IsEqual(Real3x3 m1, Real3x3 m2)
        {
            if (m1.X11.Equals(m2.X11))
            {
                if (m1.X12.Equals(m2.X12))
                {
                    if (m1.X13.Equals(m2.X13))
                    {
                        if (m1.X21.Equals(m2.X21))
                        {
                            if (m1.X22.Equals(m2.X22))
                            {
                                if (m1.X23.Equals(m2.X23))
                                {
                                    if (m1.X31.Equals(m2.X31))
                                    {
                                        if (m1.X32.Equals(m2.X32))
                                        {
                                            return m1.X33.Equals(m2.X33);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Sixteen exact comparisons in row-major order. A result that should equal another but
        /// differs by one rounding step in any entry returns false.
        /// </summary>
        static public bool IsEqual(Real4x4 m1, Real4x4 m2)
        {
            if (m1.X11.Equals(m2.X11))
            {
                if (m1.X12.Equals(m2.X12))
                {
                    if (m1.X13.Equals(m2.X13))
                    {
                        if (m1.X14.Equals(m2.X14))
                        {
                            if (m1.X21.Equals(m2.X21))
                            {
                                if (m1.X22.Equals(m2.X22))
                                {
                                    if (m1.X23.Equals(m2.X23))
                                    {
                                        if (m1.X24.Equals(m2.X24))
                                        {
                                            if (m1.X31.Equals(m2.X31))
                                            {
                                                if (m1.X32.Equals(m2.X32))
                                                {
                                                    if (m1.X33.Equals(m2.X33))
                                                    {
                                                        if (m1.X34.Equals(m2.X34))
                                                        {
                                                            if (m1.X41.Equals(m2.X41))
                                                            {
                                                                if (m1.X42.Equals(m2.X42))
                                                                {
                                                                    if (m1.X43.Equals(m2.X43))
                                                                    {
                                                                        return m1.X44.Equals(m2.X44);
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// X, Y, Z and W are compared in that order, each exactly. A quaternion and its negation,
        /// such as (0, 0, 0, 1) and (0, 0, 0, -1), are reported unequal because only component-wise
        /// equality is tested.
        /// </summary>
        static public bool IsEqual(Quaternion q1, Quaternion q2)
        {
            if (q1.X.Equals(q2.X))
            {
                if (q1.Y.Equals(q2.Y))
                {
                    if (q1.Z.Equals(q2.Z))
                    {
                        return q1.W.Equals(q2.W);
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// This delegates to the IsEqual overloads that match the types of Support and Direction,
        /// and &amp;&amp; skips Direction when Support already differs. Only the stored fields are
        /// compared, so two lines over the same points with a different support point or a scaled
        /// direction come out unequal.
        /// </summary>
        static public bool IsEqual(Line l1, Line l2)
        {
            return Function.IsEqual(l1.Support, l2.Support) && Function.IsEqual(l1.Direction, l2.Direction);
        }

        /// <summary>
        /// V1 is compared with V1 and V2 with V2, and swapped endpoints are never tried. A segment
        /// from A to B compared with one from B to A gives false unless A equals B.
        /// </summary>
        static public bool IsEqual(Segment s1, Segment s2)
        {
            return Function.IsEqual(s1.V1, s2.V1) && Function.IsEqual(s1.V2, s2.V2);
        }

        /// <summary>
        /// Three member comparisons are joined by &amp;&amp;: the support, then each tangent in its
        /// own slot. Two planes that hold the same tangents in swapped slots compare unequal.
        /// </summary>
        static public bool IsEqual(Plane p1, Plane p2)
        {
            return Function.IsEqual(p1.Support, p2.Support) && Function.IsEqual(p1.Tangent1, p2.Tangent1) && Function.IsEqual(p1.Tangent2, p2.Tangent2);
        }

        /// <summary>
        /// Vertices are matched slot by slot, V1 with V1, V2 with V2 and V3 with V3. The same
        /// triangle stored in rotated order, (B, C, A) against (A, B, C), gives false.
        /// </summary>
        static public bool IsEqual(Triangle t1, Triangle t2)
        {
            return Function.IsEqual(t1.V1, t2.V1) && Function.IsEqual(t1.V2, t2.V2) && Function.IsEqual(t1.V3, t2.V3);
        }

        /// <summary>
        /// The literal 1 converts to long, so this is the typed long comparison. For a scalar, the
        /// identity is just the value 1.
        /// </summary>
        static public bool IsIdentity(long n)
        {
            return n.Equals(1);
        }

        // IsIdentity方法：判断矩阵是否为单位矩阵
        static public bool IsIdentity(Integer2x2 m)
        {
            // Diagonal entries must be 1 and off-diagonal entries 0. The chain reads N11, N12,
            // N21, N22 and returns false at the first entry that breaks the pattern, so a matrix
            // with N12 = 3 stops at the second test.
            if (m.N11.Equals(1))
            {
                if (m.N12.Equals(0))
                {
                    if (m.N21.Equals(0))
                    {
                        return m.N22.Equals(1);
                    }
                }
            }
            return false;
        }

        static public bool IsIdentity(Integer3x3 m)
        {
            // The expected pattern by rows is 1 0 0 / 0 1 0 / 0 0 1. Each nested test pairs one
            // entry with the value the identity needs at that position: 1 when the row equals the
            // column, otherwise 0.
            if (m.N11.Equals(1))
            {
                if (m.N12.Equals(0))
                {
                    if (m.N13.Equals(0))
                    {
                        if (m.N21.Equals(0))
                        {
                            if (m.N22.Equals(1))
                            {
                                if (m.N23.Equals(0))
                                {
                                    if (m.N31.Equals(0))
                                    {
                                        if (m.N32.Equals(0))
                                        {
                                            return m.N33.Equals(1);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return false;
        }

        static public bool IsIdentity(Integer4x4 m)
        {
            // The 4x4 pattern checks 1 at N11, N22, N33 and N44 and 0 at the twelve other
            // positions, still in row-major order.
            if (m.N11.Equals(1))
            {
                if (m.N12.Equals(0))
                {
                    if (m.N13.Equals(0))
                    {
                        if (m.N14.Equals(0))
                        {
                            if (m.N21.Equals(0))
                            {
                                if (m.N22.Equals(1))
                                {
                                    if (m.N23.Equals(0))
                                    {
                                        if (m.N24.Equals(0))
                                        {
                                            if (m.N31.Equals(0))
                                            {
                                                if (m.N32.Equals(0))
                                                {
                                                    if (m.N33.Equals(1))
                                                    {
                                                        if (m.N34.Equals(0))
                                                        {
                                                            if (m.N41.Equals(0))
                                                            {
                                                                if (m.N42.Equals(0))
                                                                {
                                                                    if (m.N43.Equals(0))
                                                                    {
                                                                        return m.N44.Equals(1);
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// The constant 1 converts implicitly to ulong, so the comparison uses the typed ulong
        /// Equals.
        /// </summary>
        static public bool IsIdentity(ulong n)
        {
            return n.Equals(1);
        }

        // IsIdentity方法：判断矩阵是否为单位矩阵
        static public bool IsIdentity(Natural2x2 m)
        {
            // This follows the same pattern as the Integer version: 1 on the diagonal, 0
            // elsewhere, checked in the order N11, N12, N21, N22.
            if (m.N11.Equals(1))
            {
                if (m.N12.Equals(0))
                {
                    if (m.N21.Equals(0))
                    {
                        return m.N22.Equals(1);
                    }
                }
            }
            return false;
        }

        static public bool IsIdentity(Natural3x3 m)
        {
            // The Natural 3x3 identity check expects 1 at N11, N22 and N33 and 0 at the six
            // off-diagonal positions.
            if (m.N11.Equals(1))
            {
                if (m.N12.Equals(0))
                {
                    if (m.N13.Equals(0))
                    {
                        if (m.N21.Equals(0))
                        {
                            if (m.N22.Equals(1))
                            {
                                if (m.N23.Equals(0))
                                {
                                    if (m.N31.Equals(0))
                                    {
                                        if (m.N32.Equals(0))
                                        {
                                            return m.N33.Equals(1);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return false;
        }

        static public bool IsIdentity(Natural4x4 m)
        {
            // Each of the sixteen entries is tested against the value the 4x4 identity has there.
            // The first entry that differs, wherever it is, ends the check with false.
            if (m.N11.Equals(1))
            {
                if (m.N12.Equals(0))
                {
                    if (m.N13.Equals(0))
                    {
                        if (m.N14.Equals(0))
                        {
                            if (m.N21.Equals(0))
                            {
                                if (m.N22.Equals(1))
                                {
                                    if (m.N23.Equals(0))
                                    {
                                        if (m.N24.Equals(0))
                                        {
                                            if (m.N31.Equals(0))
                                            {
                                                if (m.N32.Equals(0))
                                                {
                                                    if (m.N33.Equals(1))
                                                    {
                                                        if (m.N34.Equals(0))
                                                        {
                                                            if (m.N41.Equals(0))
                                                            {
                                                                if (m.N42.Equals(0))
                                                                {
                                                                    if (m.N43.Equals(0))
                                                                    {
                                                                        return m.N44.Equals(1);
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// The comparison with 1d is exact: 0.9999999999999999 is rejected, and NaN never equals 1.
        /// </summary>
        static public bool IsIdentity(double x)
        {
            return x.Equals(1d);
        }

        static public bool IsIdentity(Real2x2 m)
        {
            // The real 2x2 identity test uses exact comparisons with 1d and 0d. A -0.0 off the
            // diagonal still passes, because double.Equals treats it as equal to 0.0.
            if (m.X11.Equals(1d))
            {
                if (m.X12.Equals(0d))
                {
                    if (m.X21.Equals(0d))
                    {
                        return m.X22.Equals(1d);
                    }
                }
            }
            return false;
        }

        static public bool IsIdentity(Real3x3 m)
        {
            // Nine exact comparisons are made against the 3x3 identity pattern. A matrix computed
            // with rounding, such as a product that leaves 1e-17 off the diagonal, returns false.
            if (m.X11.Equals(1d))
            {
                if (m.X12.Equals(0d))
                {
                    if (m.X13.Equals(0d))
                    {
                        if (m.X21.Equals(0d))
                        {
                            if (m.X22.Equals(1d))
                            {
                                if (m.X23.Equals(0d))
                                {
                                    if (m.X31.Equals(0d))
                                    {
                                        if (m.X32.Equals(0d))
                                        {
                                            return m.X33.Equals(1d);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return false;
        }

        static public bool IsIdentity(Real4x4 m)
        {
            // Sixteen exact comparisons are made against the 4x4 identity, with 1d on the diagonal
            // and 0d elsewhere.
            if (m.X11.Equals(1d))
            {
                if (m.X12.Equals(0d))
                {
                    if (m.X13.Equals(0d))
                    {
                        if (m.X14.Equals(0d))
                        {
                            if (m.X21.Equals(0d))
                            {
                                if (m.X22.Equals(1d))
                                {
                                    if (m.X23.Equals(0d))
                                    {
                                        if (m.X24.Equals(0d))
                                        {
                                            if (m.X31.Equals(0d))
                                            {
                                                if (m.X32.Equals(0d))
                                                {
                                                    if (m.X33.Equals(1d))
                                                    {
                                                        if (m.X34.Equals(0d))
                                                        {
                                                            if (m.X41.Equals(0d))
                                                            {
                                                                if (m.X42.Equals(0d))
                                                                {
                                                                    if (m.X43.Equals(0d))
                                                                    {
                                                                        return m.X44.Equals(1d);
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Only X = Y = Z = 0 with W = 1 is accepted, and W is the component compared with 1. (0,
        /// 0, 0, -1) returns false, while -0.0 in X, Y or Z is accepted because it equals 0.0.
        /// </summary>
        static public bool IsIdentity(Quaternion q)
        {
            if (q.X.Equals(0d))
            {
                if (q.Y.Equals(0d))
                {
                    if (q.Z.Equals(0d))
                    {
                        return q.W.Equals(1d);
                    }
                }
            }
            return false;
        }

        // IsOrthogonal方法：判断矩阵是否为正交矩阵
        static public bool IsOrthogonal(Integer2x2 m)
        {
            // m is multiplied by its transpose through ProductMatrix, and IsIdentity is read on
            // the product, so orthogonal here means m times m-transposed is the identity. With the
            // ordinary matrix product, [[0, 1], [-1, 0]] gives [[1, 0], [0, 1]] and true, while
            // [[1, 1], [0, 1]] gives [[2, 1], [1, 1]] and false.
            return Function.ProductMatrix(m, m.Transposed).IsIdentity;
        }

        static public bool IsOrthogonal(Integer3x3 m)
        {
            // This is the same test in three dimensions. Only m times m-transposed is formed, and
            // for a square matrix that product being the identity also makes m-transposed times m
            // the identity.
            return Function.ProductMatrix(m, m.Transposed).IsIdentity;
        }

        static public bool IsOrthogonal(Integer4x4 m)
        {
            // The whole 4x4 product is built before any entry is compared with the identity, even
            // when the first row already rules the matrix out.
            return Function.ProductMatrix(m, m.Transposed).IsIdentity;
        }

        static public bool IsOrthogonal(Natural2x2 m)
        {
            // This is the product-with-transpose test for Natural matrices. The identity and a
            // swap such as [[0, 1], [1, 0]] pass, since that swap times its transpose is the
            // identity.
            return Function.ProductMatrix(m, m.Transposed).IsIdentity;
        }

        static public bool IsOrthogonal(Natural3x3 m)
        {
            // The Natural 3x3 version passes any matrix that reorders rows of the identity, such
            // as [[0, 0, 1], [1, 0, 0], [0, 1, 0]], and fails any row with two nonzero entries.
            return Function.ProductMatrix(m, m.Transposed).IsIdentity;
        }

        static public bool IsOrthogonal(Natural4x4 m)
        {
            // The Natural 4x4 version returns the identity test of the full sixteen-entry product.
            return Function.ProductMatrix(m, m.Transposed).IsIdentity;
        }

        static public bool IsOrthogonal(Real2x2 m)
        {
            // Both the product and the identity test are exact on doubles. A rotation matrix built
            // from cosine and sine of a general angle can miss 1 or 0 by a rounding step and
            // return false, while exact matrices such as [[0, -1], [1, 0]] pass.
            return Function.ProductMatrix(m, m.Transposed).IsIdentity;
        }

        static public bool IsOrthogonal(Real3x3 m)
        {
            // The real 3x3 version has the same exactness rule: every diagonal entry of the
            // product must be exactly 1d and every other entry exactly 0d.
            return Function.ProductMatrix(m, m.Transposed).IsIdentity;
        }

        static public bool IsOrthogonal(Real4x4 m)
        {
            // The real 4x4 version forms sixteen dot products of rows, each of which must land
            // exactly on 1d or 0d for the result to be true.
            return Function.ProductMatrix(m, m.Transposed).IsIdentity;
        }

        // IsSymmetric方法：判断矩阵是否为对称矩阵
        static public bool IsSymmetric(Integer2x2 m)
        {
            // A 2x2 matrix has one off-diagonal pair, so comparing N12 with N21 is the whole test.
            // Diagonal entries always equal themselves and are not read.
            return m.N12.Equals(m.N21);
        }

        static public bool IsSymmetric(Integer3x3 m)
        {
            // The three mirrored pairs (12, 21), (13, 31) and (23, 32) are checked. For [[1, 2,
            // 3], [2, 5, 6], [3, 6, 9]] all three match and the result is true.
            if (m.N12.Equals(m.N21))
            {
                if (m.N13.Equals(m.N31))
                {
                    return m.N23.Equals(m.N32);
                }
            }
            return false;
        }

        static public bool IsSymmetric(Integer4x4 m)
        {
            // Six mirrored pairs cover every entry above the diagonal against its partner below,
            // and the chain stops at the first pair that differs.
            if (m.N12.Equals(m.N21))
            {
                if (m.N13.Equals(m.N31))
                {
                    if (m.N14.Equals(m.N41))
                    {
                        if (m.N23.Equals(m.N32))
                        {
                            if (m.N24.Equals(m.N42))
                            {
                                return m.N34.Equals(m.N43);
                            }
                        }
                    }
                }
            }
            return false;
        }

        static public bool IsSymmetric(Natural2x2 m)
        {
            // The Natural 2x2 symmetry test compares only the single off-diagonal pair, N12 with
            // N21.
            return m.N12.Equals(m.N21);
        }

        static public bool IsSymmetric(Natural3x3 m)
        {
            // The Natural 3x3 version compares the same three mirrored pairs as the Integer
            // version, in the same order.
            if (m.N12.Equals(m.N21))
            {
                if (m.N13.Equals(m.N31))
                {
                    return m.N23.Equals(m.N32);
                }
            }
            return false;
        }

        static public bool IsSymmetric(Natural4x4 m)
        {
            // The Natural 4x4 version compares six pairs, from (12, 21) to (34, 43). The diagonal
            // N11, N22, N33 and N44 is never read.
            if (m.N12.Equals(m.N21))
            {
                if (m.N13.Equals(m.N31))
                {
                    if (m.N14.Equals(m.N41))
                    {
                        if (m.N23.Equals(m.N32))
                        {
                            if (m.N24.Equals(m.N42))
                            {
                                return m.N34.Equals(m.N43);
                            }
                        }
                    }
                }
            }
            return false;
        }

        static public bool IsSymmetric(Real2x2 m)
        {
            // X12 is compared exactly with X21, so a NaN in both slots counts as symmetric under
            // double.Equals.
            return m.X12.Equals(m.X21);
        }

        static public bool IsSymmetric(Real3x3 m)
        {
            // The three real mirrored pairs are compared exactly, and a difference of one rounding
            // step in any pair makes the matrix non-symmetric.
            if (m.X12.Equals(m.X21))
            {
                if (m.X13.Equals(m.X31))
                {
                    return m.X23.Equals(m.X32);
                }
            }
            return false;
        }

        static public bool IsSymmetric(Real4x4 m)
        {
            // The six real mirrored pairs above and below the diagonal are compared exactly with
            // short-circuiting.
            if (m.X12.Equals(m.X21))
            {
                if (m.X13.Equals(m.X31))
                {
                    if (m.X14.Equals(m.X41))
                    {
                        if (m.X23.Equals(m.X32))
                        {
                            if (m.X24.Equals(m.X42))
                            {
                                return m.X34.Equals(m.X43);
                            }
                        }
                    }
                }
            }
            return false;
        }

        static public bool IsUnit(long n)
        {
            // For a scalar, unit means the value 1 itself; -1 returns false even though its
            // magnitude is 1.
            return n.Equals(1);
        }

        static public bool IsUnit(Integer2 v)
        {
            // ProductDot(v, v) is compared with 1 instead of taking a square root: as a dot
            // product it is the squared length, and a squared length of 1 means a length of 1.
            // Among integer vectors only those with a single 1 or -1 and the rest 0 pass, such as
            // (0, -1); (1, 1) gives 2 and fails.
            return Function.ProductDot(v, v).Equals(1);
        }

        static public bool IsUnit(Integer3 v)
        {
            // In three dimensions the passing integer vectors are the six with one component of 1
            // or -1, such as (0, 0, -1); (1, 1, 0) gives 2.
            return Function.ProductDot(v, v).Equals(1);
        }

        static public bool IsUnit(Integer4 v)
        {
            // The four-component integer version passes only vectors with exactly one nonzero
            // component equal to 1 or -1.
            return Function.ProductDot(v, v).Equals(1);
        }

        static public bool IsUnit(ulong n)
        {
            // The constant 1 converts to ulong, so this is the typed ulong comparison.
            return n.Equals(1);
        }

        static public bool IsUnit(Natural2 v)
        {
            // This is the same squared-length test. With natural components, (1, 0) and (0, 1) are
            // the vectors that pass.
            return Function.ProductDot(v, v).Equals(1);
        }

        static public bool IsUnit(Natural3 v)
        {
            // The Natural3 version passes only (1, 0, 0), (0, 1, 0) and (0, 0, 1) when ProductDot
            // is the sum of component products.
            return Function.ProductDot(v, v).Equals(1);
        }

        static public bool IsUnit(Natural4 v)
        {
            // The Natural4 version accepts a single component equal to 1 with the other three 0.
            return Function.ProductDot(v, v).Equals(1);
        }

        static public bool IsUnit(double x)
        {
            // Only exactly 1d passes; -1d and values a rounding step away from 1 do not.
            return x.Equals(1d);
        }

        static public bool IsUnit(Real2 v)
        {
            // The squared length is compared exactly with 1d. (0, 1) passes, while a vector
            // normalized by division can land one rounding step from 1 and fail, since no
            // tolerance is applied.
            return Function.ProductDot(v, v).Equals(1d);
        }

        static public bool IsUnit(Real3 v)
        {
            // The Real3 version applies the same exact comparison of the squared length with 1d,
            // without a square root.
            return Function.ProductDot(v, v).Equals(1d);
        }

        static public bool IsUnit(Real4 v)
        {
            // The Real4 version compares the four-component squared length exactly with 1d.
            return Function.ProductDot(v, v).Equals(1d);
        }

        static public bool IsValid(double x)
        {
            // A double is valid here when it is finite. Both infinities and NaN are rejected,
            // while every ordinary value, including 0, -0 and the smallest subnormals, passes.
            return !double.IsInfinity(x) && !double.IsNaN(x);
        }

        static public bool IsValid(Real2 v)
        {
            // Each component gets both checks, joined by && so evaluation stops at the first
            // infinite or NaN component. The vector is valid only when every component is finite.
            return !double.IsInfinity(v.X1) && !double.IsNaN(v.X1) && !double.IsInfinity(v.X2) && !double.IsNaN(v.X2);
        }

        static public bool IsValid(Real3 v)
        {
            // The Real3 version repeats the same pair of checks for X1, X2 and X3; (1, NaN, 0)
            // fails at X2 and X3 is not read.
            return !double.IsInfinity(v.X1) && !double.IsNaN(v.X1) && !double.IsInfinity(v.X2) && !double.IsNaN(v.X2) && !double.IsInfinity(v.X3) && !double.IsNaN(v.X3);
        }

        static public bool IsValid(Real4 v)
        {
            // The Real4 version requires all four components to be finite and stops at the first
            // that is not.
            return !double.IsInfinity(v.X1) && !double.IsNaN(v.X1) && !double.IsInfinity(v.X2) && !double.IsNaN(v.X2) && !double.IsInfinity(v.X3) && !double.IsNaN(v.X3) && !double.IsInfinity(v.X4) && !double.IsNaN(v.X4);
        }

        static public bool IsValid(Real2x2 m)
        {
            // The four matrix entries are checked in row-major order. Any infinite or NaN entry
            // makes the whole matrix invalid.
            return !double.IsInfinity(m.X11) && !double.IsNaN(m.X11) && !double.IsInfinity(m.X12) && !double.IsNaN(m.X12) && !double.IsInfinity(m.X21) && !double.IsNaN(m.X21) && !double.IsInfinity(m.X22) && !double.IsNaN(m.X22);
        }

        static public bool IsValid(Real3x3 m)
        {
            // Nine entries, three per source line in row order, must each be finite.
            return !double.IsInfinity(m.X11) && !double.IsNaN(m.X11) && !double.IsInfinity(m.X12) && !double.IsNaN(m.X12) && !double.IsInfinity(m.X13) && !double.IsNaN(m.X13) &&
                   !double.IsInfinity(m.X21) && !double.IsNaN(m.X21) && !double.IsInfinity(m.X22) && !double.IsNaN(m.X22) && !double.IsInfinity(m.X23) && !double.IsNaN(m.X23) &&
                   !double.IsInfinity(m.X31) && !double.IsNaN(m.X31) && !double.IsInfinity(m.X32) && !double.IsNaN(m.X32) && !double.IsInfinity(m.X33) && !double.IsNaN(m.X33);
        }

        static public bool IsValid(Real4x4 m)
        {
            // Sixteen entries are checked row by row, four per source line. Evaluation stops at
            // the first entry that is infinite or NaN.
            return !double.IsInfinity(m.X11) && !double.IsNaN(m.X11) && !double.IsInfinity(m.X12) && !double.IsNaN(m.X12) && !double.IsInfinity(m.X13) && !double.IsNaN(m.X13) && !double.IsInfinity(m.X14) && !double.IsNaN(m.X14) &&
                   !double.IsInfinity(m.X21) && !double.IsNaN(m.X21) && !double.IsInfinity(m.X22) && !double.IsNaN(m.X22) && !double.IsInfinity(m.X23) && !double.IsNaN(m.X23) && !double.IsInfinity(m.X24) && !double.IsNaN(m.X24) &&
                   !double.IsInfinity(m.X31) && !double.IsNaN(m.X31) && !double.IsInfinity(m.X32) && !double.IsNaN(m.X32) && !double.IsInfinity(m.X33) && !double.IsNaN(m.X33) && !double.IsInfinity(m.X34) && !double.IsNaN(m.X34) &&
                   !double.IsInfinity(m.X41) && !double.IsNaN(m.X41) && !double.IsInfinity(m.X42) && !double.IsNaN(m.X42) && !double.IsInfinity(m.X43) && !double.IsNaN(m.X43) && !double.IsInfinity(m.X44) && !double.IsNaN(m.X44);
        }

        static public bool IsValid(Quaternion q)
        {
            // X, Y, Z and W must all be finite. This is useful after Lerp or Ln-style arithmetic,
            // where an infinity or NaN in one component spreads into the others.
            return !double.IsInfinity(q.X) && !double.IsNaN(q.X) && !double.IsInfinity(q.Y) && !double.IsNaN(q.Y) && !double.IsInfinity(q.Z) && !double.IsNaN(q.Z)
                   && !double.IsInfinity(q.W) && !double.IsNaN(q.W);
        }

        // IsZero方法：判断是否相等于标量或系数为0的向量、矩阵
        static public bool IsZero(long n)
        {
            // This is a typed comparison with 0, since the literal converts to long.
            return n.Equals(0);
        }

        static public bool IsZero(Integer2 v)
        {
            // Both components must be 0, and N2 is read only when N1 already is.
            if (v.N1.Equals(0))
            {
                return v.N2.Equals(0);
            }
            return false;
        }

        static public bool IsZero(Integer3 v)
        {
            // The Integer3 zero test checks N1, N2 and N3 in order and leaves at the first nonzero
            // component.
            if (v.N1.Equals(0))
            {
                if (v.N2.Equals(0))
                {
                    return v.N3.Equals(0);
                }
            }
            return false;
        }

        static public bool IsZero(Integer4 v)
        {
            // The Integer4 version requires all four components to be 0.
            if (v.N1.Equals(0))
            {
                if (v.N2.Equals(0))
                {
                    if (v.N3.Equals(0))
                    {
                        return v.N4.Equals(0);
                    }
                }
            }
            return false;
        }

        static public bool IsZero(Integer2x2 m)
        {
            // Every entry of the Integer 2x2 matrix must be 0; the first nonzero entry in
            // row-major order ends the check.
            if (m.N11.Equals(0))
            {
                if (m.N12.Equals(0))
                {
                    if (m.N21.Equals(0))
                    {
                        return m.N22.Equals(0);
                    }
                }
            }
            return false;
        }

        static public bool IsZero(Integer3x3 m)
        {
            // The Integer 3x3 version checks nine entries against 0, from N11 through N33.
            if (m.N11.Equals(0))
            {
                if (m.N12.Equals(0))
                {
                    if (m.N13.Equals(0))
                    {
                        if (m.N21.Equals(0))
                        {
                            if (m.N22.Equals(0))
                            {
                                if (m.N23.Equals(0))
                                {
                                    if (m.N31.Equals(0))
                                    {
                                        if (m.N32.Equals(0))
                                        {
                                            return m.N33.Equals(0);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return false;
        }

        static public bool IsZero(Integer4x4 m)
        {
            // The Integer 4x4 version checks sixteen entries against 0 in row-major order.
            if (m.N11.Equals(0))
            {
                if (m.N12.Equals(0))
                {
                    if (m.N13.Equals(0))
                    {
                        if (m.N14.Equals(0))
                        {
                            if (m.N21.Equals(0))
                            {
                                if (m.N22.Equals(0))
                                {
                                    if (m.N23.Equals(0))
                                    {
                                        if (m.N24.Equals(0))
                                        {
                                            if (m.N31.Equals(0))
                                            {
                                                if (m.N32.Equals(0))
                                                {
                                                    if (m.N33.Equals(0))
                                                    {
                                                        if (m.N34.Equals(0))
                                                        {
                                                            if (m.N41.Equals(0))
                                                            {
                                                                if (m.N42.Equals(0))
                                                                {
                                                                    if (m.N43.Equals(0))
                                                                    {
                                                                        return m.N44.Equals(0);
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return false;
        }

        static public bool IsZero(ulong n)
        {
            // The literal 0 converts to ulong, so this is a typed comparison.
            return n.Equals(0);
        }

        static public bool IsZero(Natural2 v)
        {
            // Both Natural2 components must be 0, and N2 is checked only after N1.
            if (v.N1.Equals(0))
            {
                return v.N2.Equals(0);
            }
            return false;
        }

        static public bool IsZero(Natural3 v)
        {
            // The Natural3 version requires N1, N2 and N3 to all be 0.
            if (v.N1.Equals(0))
            {
                if (v.N2.Equals(0))
                {
                    return v.N3.Equals(0);
                }
            }
            return false;
        }

        static public bool IsZero(Natural4 v)
        {
            // The Natural4 version passes only when all four components are 0.
            if (v.N1.Equals(0))
            {
                if (v.N2.Equals(0))
                {
                    if (v.N3.Equals(0))
                    {
                        return v.N4.Equals(0);
                    }
                }
            }
            return false;
        }

        static public bool IsZero(Natural2x2 m)
        {
            // The Natural 2x2 zero test checks four entries in row-major order.
            if (m.N11.Equals(0))
            {
                if (m.N12.Equals(0))
                {
                    if (m.N21.Equals(0))
                    {
                        return m.N22.Equals(0);
                    }
                }
            }
            return false;
        }

        static public bool IsZero(Natural3x3 m)
        {
            // The Natural 3x3 version checks nine entries against 0 and stops at the first nonzero
            // one.
            if (m.N11.Equals(0))
            {
                if (m.N12.Equals(0))
                {
                    if (m.N13.Equals(0))
                    {
                        if (m.N21.Equals(0))
                        {
                            if (m.N22.Equals(0))
                            {
                                if (m.N23.Equals(0))
                                {
                                    if (m.N31.Equals(0))
                                    {
                                        if (m.N32.Equals(0))
                                        {
                                            return m.N33.Equals(0);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return false;
        }

        static public bool IsZero(Natural4x4 m)
        {
            // The Natural 4x4 version checks sixteen entries against 0 in row-major order.
            if (m.N11.Equals(0))
            {
                if (m.N12.Equals(0))
                {
                    if (m.N13.Equals(0))
                    {
                        if (m.N14.Equals(0))
                        {
                            if (m.N21.Equals(0))
                            {
                                if (m.N22.Equals(0))
                                {
                                    if (m.N23.Equals(0))
                                    {
                                        if (m.N24.Equals(0))
                                        {
                                            if (m.N31.Equals(0))
                                            {
                                                if (m.N32.Equals(0))
                                                {
                                                    if (m.N33.Equals(0))
                                                    {
                                                        if (m.N34.Equals(0))
                                                        {
                                                            if (m.N41.Equals(0))
                                                            {
                                                                if (m.N42.Equals(0))
                                                                {
                                                                    if (m.N43.Equals(0))
                                                                    {
                                                                        return m.N44.Equals(0);
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return false;
        }

        static public bool IsZero(double x)
        {
            // This is an exact zero test. -0.0 counts because double.Equals treats it as equal to
            // 0.0, but a tiny residue such as 1e-300 does not, and NaN never does.
            return x.Equals(0d);
        }

        static public bool IsZero(Real2 v)
        {
            // Both components must be exactly 0d; -0.0 counts as zero.
            if (v.X1.Equals(0d))
            {
                return v.X2.Equals(0d);
            }
            return false;
        }

        static public bool IsZero(Real3 v)
        {
            // The Real3 version requires X1, X2 and X3 to be exactly zero.
            if (v.X1.Equals(0d))
            {
                if (v.X2.Equals(0d))
                {
                    return v.X3.Equals(0d);
                }
            }
            return false;
        }

        static public bool IsZero(Real4 v)
        {
            // The Real4 version requires all four components to be exactly zero, with no
            // tolerance.
            if (v.X1.Equals(0d))
            {
                if (v.X2.Equals(0d))
                {
                    if (v.X3.Equals(0d))
                    {
                        return v.X4.Equals(0d);
                    }
                }
            }
            return false;
        }

        static public bool IsZero(Real2x2 m)
        {
            // All four entries of the real 2x2 matrix must be exactly 0d.
            if (m.X11.Equals(0d))
            {
                if (m.X12.Equals(0d))
                {
                    if (m.X21.Equals(0d))
                    {
                        return m.X22.Equals(0d);
                    }
                }
            }
            return false;
        }

        static public bool IsZero(Real3x3 m)
        {
            // The real 3x3 version checks nine entries exactly against 0d in row-major order.
            if (m.X11.Equals(0d))
            {
                if (m.X12.Equals(0d))
                {
                    if (m.X13.Equals(0d))
                    {
                        if (m.X21.Equals(0d))
                        {
                            if (m.X22.Equals(0d))
                            {
                                if (m.X23.Equals(0d))
                                {
                                    if (m.X31.Equals(0d))
                                    {
                                        if (m.X32.Equals(0d))
                                        {
                                            return m.X33.Equals(0d);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return false;
        }

        static public bool IsZero(Real4x4 m)
        {
            // The real 4x4 version checks sixteen entries exactly against 0d, and any entry that
            // is not exactly zero gives false.
            if (m.X11.Equals(0d))
            {
                if (m.X12.Equals(0d))
                {
                    if (m.X13.Equals(0d))
                    {
                        if (m.X14.Equals(0d))
                        {
                            if (m.X21.Equals(0d))
                            {
                                if (m.X22.Equals(0d))
                                {
                                    if (m.X23.Equals(0d))
                                    {
                                        if (m.X24.Equals(0d))
                                        {
                                            if (m.X31.Equals(0d))
                                            {
                                                if (m.X32.Equals(0d))
                                                {
                                                    if (m.X33.Equals(0d))
                                                    {
                                                        if (m.X34.Equals(0d))
                                                        {
                                                            if (m.X41.Equals(0d))
                                                            {
                                                                if (m.X42.Equals(0d))
                                                                {
                                                                    if (m.X43.Equals(0d))
                                                                    {
                                                                        return m.X44.Equals(0d);
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return false;
        }

        static public bool IsZero(Quaternion q)
        {
            // All four components must be zero. This is not the identity quaternion, which has W =
            // 1.
            if (q.X.Equals(0d))
            {
                if (q.Y.Equals(0d))
                {
                    if (q.Z.Equals(0d))
                    {
                        return q.W.Equals(0d);
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// x1 and x2 are blended as x1 * (1 - t) + x2 * t. With x1 = 2, x2 = 10 and t = 0.25 the
        /// result is 2 * 0.75 + 10 * 0.25 = 4. For finite x1 and x2, t = 0 returns x1 and t = 1
        /// returns x2 exactly, because the other term is multiplied by 0.
        /// </summary>
        static public double Lerp(double x1, double x2, double t, bool clamp = false)
        {
            // When clamp is true, t first goes through Function.Clamp with bounds 0d and 1d. When
            // it is false, t is used as given, so t = 1.5 with the numbers above extrapolates to 2
            // * -0.5 + 10 * 1.5 = 14.
            t = clamp ? Function.Clamp(t, 0d, 1d) : t;
            return x1 * (1 - t) + x2 * t;
        }

        static public Real2 Lerp(Real2 v1, Real2 v2, double t, bool clamp = false)
        {
            t = clamp ? Function.Clamp(t, 0d, 1d) : t;
            // Every component shares the same weight t, and the Real2 scale and add operators
            // combine the two endpoints.
            return v1 * (1 - t) + v2 * t;
        }

        static public Real2 Lerp(Real2 v1, Real2 v2, Real2 t, bool clamp = false)
        {
            // Here t is a vector: it is clamped through the Real2 overload of Clamp, and Real2.One
            // - t gives the complementary weights. With a per-component product, each axis is
            // blended by its own fraction, so t = (0, 1) takes X1 from v1 and X2 from v2.
            t = clamp ? Function.Clamp(t, 0d, 1d) : t;
            return v1 * (Real2.One - t) + v2 * t;
        }

        static public Real3 Lerp(Real3 v1, Real3 v2, double t, bool clamp = false)
        {
            t = clamp ? Function.Clamp(t, 0d, 1d) : t;
            // The Real3 version with one scalar weight gives v1 at t = 0 and v2 at t = 1.
            return v1 * (1 - t) + v2 * t;
        }

        static public Real3 Lerp(Real3 v1, Real3 v2, Real3 t, bool clamp = false)
        {
            t = clamp ? Function.Clamp(t, 0d, 1d) : t;
            // The Real3 version with a weight per axis uses Real3.One - t as the complementary
            // weights, the same way as the Real2 overload.
            return v1 * (Real3.One - t) + v2 * t;
        }

        static public Real4 Lerp(Real4 v1, Real4 v2, double t, bool clamp = false)
        {
            t = clamp ? Function.Clamp(t, 0d, 1d) : t;
            // The Real4 version with one scalar weight applies the same x1 * (1 - t) + x2 * t rule
            // to all four components.
            return v1 * (1 - t) + v2 * t;
        }

        static public Real4 Lerp(Real4 v1, Real4 v2, Real4 t, bool clamp = false)
        {
            t = clamp ? Function.Clamp(t, 0d, 1d) : t;
            // The Real4 version takes separate weights per component, clamped through the Real4
            // overload of Clamp when clamp is true.
            return v1 * (Real4.One - t) + v2 * t;
        }

        static public Quaternion Lerp(Quaternion q1, Quaternion q2, double t, bool clamp = false)
        {
            t = clamp ? Function.Clamp(t, 0d, 1d) : t;
            // This is a plain weighted sum of components with no renormalisation in this method.
            // Blending (0, 0, 0, 1) and (1, 0, 0, 0) at t = 0.5 gives (0.5, 0, 0, 0.5), whose
            // length is about 0.707, so the result need not have unit length.
            return q1 * (1 - t) + q2 * t;
        }

        // Ln方法：以自然常数 e 为底求对数
        static public double Ln(double x)
        {
            // System.Math.Log gives the natural logarithm and does not throw. An argument of 0
            // yields negative infinity, a negative argument or NaN yields NaN, and positive
            // infinity yields positive infinity, and IsValid can detect such results.
            return System.Math.Log(x);
        }

        static public Real2 Ln(Real2 v)
        {
            // The logarithm is applied to each component on its own, so a zero component becomes
            // negative infinity without affecting the other component.
            return new Real2(System.Math.Log(v.X1), System.Math.Log(v.X2));
        }

        static public Real3 Ln(Real3 v)
        {
            // The Real3 version applies three independent logarithms; (1, e, 0) maps to (0, 1,
            // negative infinity).
            return new Real3(System.Math.Log(v.X1), System.Math.Log(v.X2), System.Math.Log(v.X3));
        }

        static public Real4 Ln(Real4 v)
        {
            // The Real4 version applies the logarithm to each of the four components separately.
            return new Real4(System.Math.Log(v.X1), System.Math.Log(v.X2), System.Math.Log(v.X3), System.Math.Log(v.X4));
        }

        static public Real2x2 Ln(Real2x2 m)
        {
            // The logarithm is taken of each entry separately, passed in X11, X12, X21, X22 order,
            // which is not the matrix logarithm. The identity matrix maps to [[0, negative
            // infinity], [negative infinity, 0]] because Log(0) is negative infinity.
            return new Real2x2(System.Math.Log(m.X11), System.Math.Log(m.X12), System.Math.Log(m.X21), System.Math.Log(m.X22));
        }
    }
}
