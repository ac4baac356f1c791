/*
 * Element-wise helpers for the library's fixed-size integer, natural and real vectors and
 * matrices: right shift, sign, sine, square root, tangent, scalar and element-wise addition, plus
 * trace, transpose and 4x4 transforms of 3-component values. Nearly every overload reads the
 * components of its argument, applies one scalar operation to each, and builds a new value through
 * the type's constructor; no method writes to its arguments, and no state is kept between calls.
 * The transform methods work differently: they lift a Real3 into a Real4, multiply through
 * ProductMatrix, and keep XYZ. The argument types pick the overload, and no call order is
 * required.
 */
using System;

namespace Ixbera.Base.Math
{
    public static partial class Function
    {
        /// <summary>
        /// Shifts each of the nine components right by the same count. For signed components the
        /// shift is arithmetic, so negative values round toward negative infinity: -7 &gt;&gt; 1
        /// gives -4, not -3, and -1 stays -1 for any count. C# masks the count to the width of the
        /// left operand, so a count equal to that width shifts by nothing.
        /// </summary>
        public static Integer3x3 ShiftRight(Integer3x3 m, int bits)
        {
            return new Integer3x3
            (
                m.N11 >> bits, m.N12 >> bits, m.N13 >> bits,
                m.N21 >> bits, m.N22 >> bits, m.N23 >> bits,
                m.N31 >> bits, m.N32 >> bits, m.N33 >> bits
            );
        }

        /// <summary>
        /// Applies the same per-component shift to all sixteen entries, with the rounding and
        /// count-masking rules of the 3x3 overload: 12 &gt;&gt; 2 gives 3, -12 &gt;&gt; 2 gives -3,
        /// and -13 &gt;&gt; 2 gives -4.
        /// </summary>
        public static Integer4x4 ShiftRight(Integer4x4 m, int bits)
        {
            return new Integer4x4
            (
                m.N11 >> bits, m.N12 >> bits, m.N13 >> bits, m.N14 >> bits,
                m.N21 >> bits, m.N22 >> bits, m.N23 >> bits, m.N24 >> bits,
                m.N31 >> bits, m.N32 >> bits, m.N33 >> bits, m.N34 >> bits,
                m.N41 >> bits, m.N42 >> bits, m.N43 >> bits, m.N44 >> bits
            );
        }

        /// <summary>
        /// On ulong the shift is logical and fills with zeros, which makes it floor division by
        /// 2^bits. C# uses only the low six bits of the count, so bits = 64 returns n unchanged,
        /// bits = 65 shifts by 1, and bits = -1 shifts by 63.
        /// </summary>
        public static ulong ShiftRight(ulong n, int bits)
        {
            return n >> bits;
        }

        /// <summary>
        /// The components are unsigned, because SumScalar adds a ulong to them, so each shift is a
        /// floor division by 2^bits. For example, (9, 4) shifted by 2 gives (2, 1). The two
        /// components are shifted independently and never carry bits into each other.
        /// </summary>
        public static Natural2 ShiftRight(Natural2 v, int bits)
        {
            return new Natural2
            (
                v.N1 >> bits,
                v.N2 >> bits
            );
        }

        /// <summary>
        /// Same independent per-component shift over three components: (8, 7, 1) shifted by 3 gives
        /// (1, 0, 0).
        /// </summary>
        public static Natural3 ShiftRight(Natural3 v, int bits)
        {
            return new Natural3
            (
                v.N1 >> bits,
                v.N2 >> bits,
                v.N3 >> bits
            );
        }

        /// <summary>
        /// Four-component version. A component below 2^bits always becomes 0, so for a large enough
        /// count (still inside the masked range) the result is the zero vector.
        /// </summary>
        public static Natural4 ShiftRight(Natural4 v, int bits)
        {
            return new Natural4
            (
                v.N1 >> bits,
                v.N2 >> bits,
                v.N3 >> bits,
                v.N4 >> bits
            );
        }

        /// <summary>
        /// Shifts every entry of the 2x2 natural matrix, off-diagonal entries included. This scales
        /// the whole matrix down by 2^bits with per-entry flooring, so [[5, 6], [7, 8]] &gt;&gt; 1
        /// gives [[2, 3], [3, 4]].
        /// </summary>
        public static Natural2x2 ShiftRight(Natural2x2 m, int bits)
        {
            return new Natural2x2
            (
                m.N11 >> bits, m.N12 >> bits,
                m.N21 >> bits, m.N22 >> bits
            );
        }

        /// <summary>
        /// Same entry-wise floor shift over nine entries. Flooring happens per entry, so the result
        /// can differ from shifting a product or a sum of entries afterwards.
        /// </summary>
        public static Natural3x3 ShiftRight(Natural3x3 m, int bits)
        {
            return new Natural3x3
            (
                m.N11 >> bits, m.N12 >> bits, m.N13 >> bits,
                m.N21 >> bits, m.N22 >> bits, m.N23 >> bits,
                m.N31 >> bits, m.N32 >> bits, m.N33 >> bits
            );
        }

        /// <summary>
        /// Sixteen-entry version of the entry-wise natural shift, with the same masking of the
        /// count as the scalar ulong overload.
        /// </summary>
        public static Natural4x4 ShiftRight(Natural4x4 m, int bits)
        {
            return new Natural4x4
            (
                m.N11 >> bits, m.N12 >> bits, m.N13 >> bits, m.N14 >> bits,
                m.N21 >> bits, m.N22 >> bits, m.N23 >> bits, m.N24 >> bits,
                m.N31 >> bits, m.N32 >> bits, m.N33 >> bits, m.N34 >> bits,
                m.N41 >> bits, m.N42 >> bits, m.N43 >> bits, m.N44 >> bits
            );
        }

        /// <summary>
        /// Unsigned values can't be negative, so the result is only 0 or 1: 0 maps to 0 and any
        /// positive value, such as 7, maps to 1.
        /// </summary>
        public static ulong Sign(ulong n)
        {
            return n > 0 ? 1UL : 0UL;
        }

        /// <summary>
        /// Maps each component to 0 or 1 independently, so (0, 42) gives (0, 1). The result works
        /// as a per-component nonzero mask.
        /// </summary>
        public static Natural2 Sign(Natural2 v)
        {
            return new Natural2
            (
                v.N1 > 0 ? 1UL : 0UL,
                v.N2 > 0 ? 1UL : 0UL
            );
        }

        /// <summary>
        /// Three-component mask: (3, 0, 9) gives (1, 0, 1).
        /// </summary>
        public static Natural3 Sign(Natural3 v)
        {
            return new Natural3
            (
                v.N1 > 0 ? 1UL : 0UL,
                v.N2 > 0 ? 1UL : 0UL,
                v.N3 > 0 ? 1UL : 0UL
            );
        }

        /// <summary>
        /// Four-component version of the 0/1 nonzero mask.
        /// </summary>
        public static Natural4 Sign(Natural4 v)
        {
            return new Natural4
            (
                v.N1 > 0 ? 1UL : 0UL,
                v.N2 > 0 ? 1UL : 0UL,
                v.N3 > 0 ? 1UL : 0UL,
                v.N4 > 0 ? 1UL : 0UL
            );
        }

        /// <summary>
        /// Entry-wise 0/1 mask of a 2x2 natural matrix: [[0, 5], [2, 0]] gives [[0, 1], [1, 0]].
        /// </summary>
        public static Natural2x2 Sign(Natural2x2 m)
        {
            return new Natural2x2
            (
                m.N11 > 0 ? 1UL : 0UL, m.N12 > 0 ? 1UL : 0UL,
                m.N21 > 0 ? 1UL : 0UL, m.N22 > 0 ? 1UL : 0UL
            );
        }

        /// <summary>
        /// Nine-entry version of the nonzero mask. Every entry is tested independently.
        /// </summary>
        public static Natural3x3 Sign(Natural3x3 m)
        {
            return new Natural3x3
            (
                m.N11 > 0 ? 1UL : 0UL, m.N12 > 0 ? 1UL : 0UL, m.N13 > 0 ? 1UL : 0UL,
                m.N21 > 0 ? 1UL : 0UL, m.N22 > 0 ? 1UL : 0UL, m.N23 > 0 ? 1UL : 0UL,
                m.N31 > 0 ? 1UL : 0UL, m.N32 > 0 ? 1UL : 0UL, m.N33 > 0 ? 1UL : 0UL
            );
        }

        /// <summary>
        /// Sixteen-entry version of the nonzero mask, with the same per-entry rule.
        /// </summary>
        public static Natural4x4 Sign(Natural4x4 m)
        {
            return new Natural4x4
            (
                m.N11 > 0 ? 1UL : 0UL, m.N12 > 0 ? 1UL : 0UL, m.N13 > 0 ? 1UL : 0UL, m.N14 > 0 ? 1UL : 0UL,
                m.N21 > 0 ? 1UL : 0UL, m.N22 > 0 ? 1UL : 0UL, m.N23 > 0 ? 1UL : 0UL, m.N24 > 0 ? 1UL : 0UL,
                m.N31 > 0 ? 1UL : 0UL, m.N32 > 0 ? 1UL : 0UL, m.N33 > 0 ? 1UL : 0UL, m.N34 > 0 ? 1UL : 0UL,
                m.N41 > 0 ? 1UL : 0UL, m.N42 > 0 ? 1UL : 0UL, m.N43 > 0 ? 1UL : 0UL, m.N44 > 0 ? 1UL : 0UL
            );
        }

        /// <summary>
        /// Math.Sign returns an int of -1, 0 or 1, which widens to long here. Unlike negation, it
        /// can't overflow on long.MinValue, which gives -1.
        /// </summary>
        public static long Sign(long n)
        {
            return System.Math.Sign(n);
        }

        /// <summary>
        /// Takes each component's sign on its own, so (-5, 0) gives (-1, 0).
        /// </summary>
        public static Integer2 Sign(Integer2 v)
        {
            return new Integer2(System.Math.Sign(v.N1), System.Math.Sign(v.N2));
        }

        /// <summary>
        /// Three-component sign: (-2, 7, 0) gives (-1, 1, 0).
        /// </summary>
        public static Integer3 Sign(Integer3 v)
        {
            return new Integer3(System.Math.Sign(v.N1), System.Math.Sign(v.N2), System.Math.Sign(v.N3));
        }

        /// <summary>
        /// Four-component version; the results always lie in {-1, 0, 1}.
        /// </summary>
        public static Integer4 Sign(Integer4 v)
        {
            return new Integer4(System.Math.Sign(v.N1), System.Math.Sign(v.N2), System.Math.Sign(v.N3), System.Math.Sign(v.N4));
        }

        /// <summary>
        /// Entry-wise sign of a 2x2 integer matrix. It gives a sign pattern, not a determinant
        /// sign: [[3, -1], [0, 4]] gives [[1, -1], [0, 1]].
        /// </summary>
        public static Integer2x2 Sign(Integer2x2 m)
        {
            return new Integer2x2
            (
                System.Math.Sign(m.N11), System.Math.Sign(m.N12),
                System.Math.Sign(m.N21), System.Math.Sign(m.N22)
            );
        }

        /// <summary>
        /// Nine-entry version of the entry-wise integer sign.
        /// </summary>
        public static Integer3x3 Sign(Integer3x3 m)
        {
            return new Integer3x3
            (
                System.Math.Sign(m.N11), System.Math.Sign(m.N12), System.Math.Sign(m.N13),
                System.Math.Sign(m.N21), System.Math.Sign(m.N22), System.Math.Sign(m.N23),
                System.Math.Sign(m.N31), System.Math.Sign(m.N32), System.Math.Sign(m.N33)
            );
        }

        /// <summary>
        /// Sixteen-entry version of the entry-wise integer sign.
        /// </summary>
        public static Integer4x4 Sign(Integer4x4 m)
        {
            return new Integer4x4
            (
                System.Math.Sign(m.N11), System.Math.Sign(m.N12), System.Math.Sign(m.N13), System.Math.Sign(m.N14),
                System.Math.Sign(m.N21), System.Math.Sign(m.N22), System.Math.Sign(m.N23), System.Math.Sign(m.N24),
                System.Math.Sign(m.N31), System.Math.Sign(m.N32), System.Math.Sign(m.N33), System.Math.Sign(m.N34),
                System.Math.Sign(m.N41), System.Math.Sign(m.N42), System.Math.Sign(m.N43), System.Math.Sign(m.N44)
            );
        }

        /// <summary>
        /// Math.Sign on a double returns an int of -1, 0 or 1, converted back to double. Both +0.0
        /// and -0.0 give 0, infinities give ±1, and NaN throws ArithmeticException.
        /// </summary>
        public static double Sign(double x)
        {
            return System.Math.Sign(x);
        }

        /// <summary>
        /// A NaN in any component throws before the Real2 is built, so a partly valid vector can't
        /// be returned. Otherwise (-0.5, 3) gives (-1, 1).
        /// </summary>
        public static Real2 Sign(Real2 v)
        {
            return new Real2(System.Math.Sign(v.X1), System.Math.Sign(v.X2));
        }

        /// <summary>
        /// Three-component version; the NaN rule applies to every component.
        /// </summary>
        public static Real3 Sign(Real3 v)
        {
            return new Real3(System.Math.Sign(v.X1), System.Math.Sign(v.X2), System.Math.Sign(v.X3));
        }

        /// <summary>
        /// Four-component version; any NaN among the four components makes the call throw.
        /// </summary>
        public static Real4 Sign(Real4 v)
        {
            return new Real4(System.Math.Sign(v.X1), System.Math.Sign(v.X2), System.Math.Sign(v.X3), System.Math.Sign(v.X4));
        }

        /// <summary>
        /// Entry-wise sign of a real 2x2 matrix. A NaN entry throws, as in the scalar overload.
        /// </summary>
        public static Real2x2 Sign(Real2x2 m)
        {
            return new Real2x2
            (
                System.Math.Sign(m.X11), System.Math.Sign(m.X12),
                System.Math.Sign(m.X21), System.Math.Sign(m.X22)
            );
        }

        /// <summary>
        /// Nine-entry version of the entry-wise real sign.
        /// </summary>
        public static Real3x3 Sign(Real3x3 m)
        {
            return new Real3x3
            (
                System.Math.Sign(m.X11), System.Math.Sign(m.X12), System.Math.Sign(m.X13),
                System.Math.Sign(m.X21), System.Math.Sign(m.X22), System.Math.Sign(m.X23),
                System.Math.Sign(m.X31), System.Math.Sign(m.X32), System.Math.Sign(m.X33)
            );
        }

        /// <summary>
        /// Sixteen-entry version. Any one of the sixteen NaN checks can throw.
        /// </summary>
        public static Real4x4 Sign(Real4x4 m)
        {
            return new Real4x4
            (
                System.Math.Sign(m.X11), System.Math.Sign(m.X12), System.Math.Sign(m.X13), System.Math.Sign(m.X14),
                System.Math.Sign(m.X21), System.Math.Sign(m.X22), System.Math.Sign(m.X23), System.Math.Sign(m.X24),
                System.Math.Sign(m.X31), System.Math.Sign(m.X32), System.Math.Sign(m.X33), System.Math.Sign(m.X34),
                System.Math.Sign(m.X41), System.Math.Sign(m.X42), System.Math.Sign(m.X43), System.Math.Sign(m.X44)
            );
        }

        /// <summary>
        /// Takes the argument in radians. Sin(Math.PI / 2) is 1, while NaN and ±infinity give NaN.
        /// </summary>
        public static double Sin(double x)
        {
            return System.Math.Sin(x);
        }

        /// <summary>
        /// Sine of each component separately; (0, Math.PI / 2) gives (0, 1).
        /// </summary>
        public static Real2 Sin(Real2 v)
        {
            return new Real2(System.Math.Sin(v.X1), System.Math.Sin(v.X2));
        }

        /// <summary>
        /// Three-component sine, one radian angle per component.
        /// </summary>
        public static Real3 Sin(Real3 v)
        {
            return new Real3(System.Math.Sin(v.X1), System.Math.Sin(v.X2), System.Math.Sin(v.X3));
        }

        /// <summary>
        /// Four-component sine, one radian angle per component.
        /// </summary>
        public static Real4 Sin(Real4 v)
        {
            return new Real4(System.Math.Sin(v.X1), System.Math.Sin(v.X2), System.Math.Sin(v.X3), System.Math.Sin(v.X4));
        }

        /// <summary>
        /// Entry-wise sine, not a matrix function, so it doesn't follow rules such as sin of a
        /// matrix commuting with that matrix.
        /// </summary>
        public static Real2x2 Sin(Real2x2 m)
        {
            return new Real2x2(System.Math.Sin(m.X11), System.Math.Sin(m.X12), System.Math.Sin(m.X21), System.Math.Sin(m.X22));
        }

        /// <summary>
        /// Nine-entry version of the entry-wise sine.
        /// </summary>
        public static Real3x3 Sin(Real3x3 m)
        {
            return new Real3x3
            (
                System.Math.Sin(m.X11), System.Math.Sin(m.X12), System.Math.Sin(m.X13),
                System.Math.Sin(m.X21), System.Math.Sin(m.X22), System.Math.Sin(m.X23),
                System.Math.Sin(m.X31), System.Math.Sin(m.X32), System.Math.Sin(m.X33)
            );
        }

        /// <summary>
        /// Sixteen-entry version of the entry-wise sine.
        /// </summary>
        public static Real4x4 Sin(Real4x4 m)
        {
            return new Real4x4
            (
                System.Math.Sin(m.X11), System.Math.Sin(m.X12), System.Math.Sin(m.X13), System.Math.Sin(m.X14),
                System.Math.Sin(m.X21), System.Math.Sin(m.X22), System.Math.Sin(m.X23), System.Math.Sin(m.X24),
                System.Math.Sin(m.X31), System.Math.Sin(m.X32), System.Math.Sin(m.X33), System.Math.Sin(m.X34),
                System.Math.Sin(m.X41), System.Math.Sin(m.X42), System.Math.Sin(m.X43), System.Math.Sin(m.X44)
            );
        }

        /// <summary>
        /// A negative argument gives NaN rather than throwing. -0.0 gives -0.0 and +infinity gives
        /// +infinity; for example Sqrt(2.25) is 1.5.
        /// </summary>
        public static double Sqrt(double x)
        {
            return System.Math.Sqrt(x);
        }

        /// <summary>
        /// Square root of each component: (4, 2.25) gives (2, 1.5). A negative component turns only
        /// that component into NaN.
        /// </summary>
        public static Real2 Sqrt(Real2 v)
        {
            return new Real2(System.Math.Sqrt(v.X1), System.Math.Sqrt(v.X2));
        }

        /// <summary>
        /// Three-component version; NaN in one component doesn't affect the others.
        /// </summary>
        public static Real3 Sqrt(Real3 v)
        {
            return new Real3(System.Math.Sqrt(v.X1), System.Math.Sqrt(v.X2), System.Math.Sqrt(v.X3));
        }

        /// <summary>
        /// Four-component version with the same per-component NaN behaviour.
        /// </summary>
        public static Real4 Sqrt(Real4 v)
        {
            return new Real4(System.Math.Sqrt(v.X1), System.Math.Sqrt(v.X2), System.Math.Sqrt(v.X3), System.Math.Sqrt(v.X4));
        }

        /// <summary>
        /// Entry-wise root, not a matrix square root. Multiplying the result by itself gives m only
        /// in special cases, such as a diagonal matrix with non-negative entries: [[4, 0], [0, 9]]
        /// gives [[2, 0], [0, 3]].
        /// </summary>
        public static Real2x2 Sqrt(Real2x2 m)
        {
            return new Real2x2
            (
                System.Math.Sqrt(m.X11), System.Math.Sqrt(m.X12),
                System.Math.Sqrt(m.X21), System.Math.Sqrt(m.X22)
            );
        }

        /// <summary>
        /// Nine-entry version of the entry-wise root.
        /// </summary>
        public static Real3x3 Sqrt(Real3x3 m)
        {
            return new Real3x3
            (
                System.Math.Sqrt(m.X11), System.Math.Sqrt(m.X12), System.Math.Sqrt(m.X13),
                System.Math.Sqrt(m.X21), System.Math.Sqrt(m.X22), System.Math.Sqrt(m.X23),
                System.Math.Sqrt(m.X31), System.Math.Sqrt(m.X32), System.Math.Sqrt(m.X33)
            );
        }

        /// <summary>
        /// Sixteen-entry version of the entry-wise root.
        /// </summary>
        public static Real4x4 Sqrt(Real4x4 m)
        {
            return new Real4x4
            (
                System.Math.Sqrt(m.X11), System.Math.Sqrt(m.X12), System.Math.Sqrt(m.X13), System.Math.Sqrt(m.X14),
                System.Math.Sqrt(m.X21), System.Math.Sqrt(m.X22), System.Math.Sqrt(m.X23), System.Math.Sqrt(m.X24),
                System.Math.Sqrt(m.X31), System.Math.Sqrt(m.X32), System.Math.Sqrt(m.X33), System.Math.Sqrt(m.X34),
                System.Math.Sqrt(m.X41), System.Math.Sqrt(m.X42), System.Math.Sqrt(m.X43), System.Math.Sqrt(m.X44)
            );
        }

        /// <summary>
        /// In the default unchecked context long overflow wraps, so long.MaxValue + 1 gives
        /// long.MinValue; under checked arithmetic it throws OverflowException.
        /// </summary>
        public static long SumScalar(long n1, long n2)
        {
            return n1 + n2;
        }

        /// <summary>
        /// Adds n to every component: (1, -2) plus 3 gives (4, 1). The reversed-argument overload
        /// below exists so the scalar can be written on either side with the same result.
        /// </summary>
        public static Integer2 SumScalar(Integer2 v, long n)
        {
            return new Integer2(v.N1 + n, v.N2 + n);
        }

        /// <summary>
        /// Mirror of the vector-first overload. Integer addition is commutative, so both orders
        /// agree exactly, wrapping included.
        /// </summary>
        public static Integer2 SumScalar(long n, Integer2 v)
        {
            return new Integer2(n + v.N1, n + v.N2);
        }

        /// <summary>
        /// Three-component version of adding a scalar to every component.
        /// </summary>
        public static Integer3 SumScalar(Integer3 v, long n)
        {
            return new Integer3(v.N1 + n, v.N2 + n, v.N3 + n);
        }

        public static Integer3 SumScalar(long n, Integer3 v)
        {
            return new Integer3(n + v.N1, n + v.N2, n + v.N3);
        }

        /// <summary>
        /// Four-component version. Each component can overflow independently of the others.
        /// </summary>
        public static Integer4 SumScalar(Integer4 v, long n)
        {
            return new Integer4(v.N1 + n, v.N2 + n, v.N3 + n, v.N4 + n);
        }

        public static Integer4 SumScalar(long n, Integer4 v)
        {
            return new Integer4(n + v.N1, n + v.N2, n + v.N3, n + v.N4);
        }

        /// <summary>
        /// Adds n to all four entries, including the off-diagonal ones. This differs from adding n
        /// times the identity: [[1, 2], [3, 4]] plus 1 gives [[2, 3], [4, 5]].
        /// </summary>
        public static Integer2x2 SumScalar(Integer2x2 m, long n)
        {
            return new Integer2x2
            (
                m.N11 + n, m.N12 + n,
                m.N21 + n, m.N22 + n
            );
        }

        /// <summary>
        /// Scalar-first mirror of the 2x2 overload, with the same result.
        /// </summary>
        public static Integer2x2 SumScalar(long n, Integer2x2 m)
        {
            return new Integer2x2
            (
                n + m.N11, n + m.N12,
                n + m.N21, n + m.N22
            );
        }

        /// <summary>
        /// Nine-entry version; every entry gets n, not just the diagonal.
        /// </summary>
        public static Integer3x3 SumScalar(Integer3x3 m, long n)
        {
            return new Integer3x3
            (
                m.N11 + n, m.N12 + n, m.N13 + n,
                m.N21 + n, m.N22 + n, m.N23 + n,
                m.N31 + n, m.N32 + n, m.N33 + n
            );
        }

        public static Integer3x3 SumScalar(long n, Integer3x3 m)
        {
            return new Integer3x3
            (
                n + m.N11, n + m.N12, n + m.N13,
                n + m.N21, n + m.N22, n + m.N23,
                n + m.N31, n + m.N32, n + m.N33
            );
        }

        /// <summary>
        /// Sixteen-entry version of adding a scalar to every entry.
        /// </summary>
        public static Integer4x4 SumScalar(Integer4x4 m, long n)
        {
            return new Integer4x4
            (
                m.N11 + n, m.N12 + n, m.N13 + n, m.N14 + n,
                m.N21 + n, m.N22 + n, m.N23 + n, m.N24 + n,
                m.N31 + n, m.N32 + n, m.N33 + n, m.N34 + n,
                m.N41 + n, m.N42 + n, m.N43 + n, m.N44 + n
            );
        }

        public static Integer4x4 SumScalar(long n, Integer4x4 m)
        {
            return new Integer4x4
            (
                n + m.N11, n + m.N12, n + m.N13, n + m.N14,
                n + m.N21, n + m.N22, n + m.N23, n + m.N24,
                n + m.N31, n + m.N32, n + m.N33, n + m.N34,
                n + m.N41, n + m.N42, n + m.N43, n + m.N44
            );
        }

        /// <summary>
        /// Unsigned addition wraps modulo 2^64 when unchecked, so ulong.MaxValue + 1 gives 0; under
        /// checked arithmetic it throws OverflowException.
        /// </summary>
        public static ulong SumScalar(ulong n1, ulong n2)
        {
            return n1 + n2;
        }

        /// <summary>
        /// Each sum is computed in ulong arithmetic because n is ulong, so every component wraps on
        /// its own. For example, (5, 6) plus 10 gives (15, 16).
        /// </summary>
        public static Natural2 SumScalar(Natural2 v, ulong n)
        {
            return new Natural2(v.N1 + n, v.N2 + n);
        }

        public static Natural2 SumScalar(ulong n, Natural2 v)
        {
            return new Natural2(n + v.N1, n + v.N2);
        }

        /// <summary>
        /// Three-component unsigned version of adding a scalar to every component.
        /// </summary>
        public static Natural3 SumScalar(Natural3 v, ulong n)
        {
            return new Natural3(v.N1 + n, v.N2 + n, v.N3 + n);
        }

        public static Natural3 SumScalar(ulong n, Natural3 v)
        {
            return new Natural3(n + v.N1, n + v.N2, n + v.N3);
        }

        /// <summary>
        /// Four-component unsigned version, with the same per-component wrapping.
        /// </summary>
        public static Natural4 SumScalar(Natural4 v, ulong n)
        {
            return new Natural4(v.N1 + n, v.N2 + n, v.N3 + n, v.N4 + n);
        }

        public static Natural4 SumScalar(ulong n, Natural4 v)
        {
            return new Natural4(n + v.N1, n + v.N2, n + v.N3, n + v.N4);
        }

        /// <summary>
        /// Adds n to every entry of the natural 2x2 matrix, off-diagonal entries included.
        /// </summary>
        public static Natural2x2 SumScalar(Natural2x2 m, ulong n)
        {
            return new Natural2x2
            (
                m.N11 + n, m.N12 + n,
                m.N21 + n, m.N22 + n
            );
        }

        public static Natural2x2 SumScalar(ulong n, Natural2x2 m)
        {
            return new Natural2x2
            (
                n + m.N11, n + m.N12,
                n + m.N21, n + m.N22
            );
        }

        /// <summary>
        /// Nine-entry unsigned version of the scalar add.
        /// </summary>
        public static Natural3x3 SumScalar(Natural3x3 m, ulong n)
        {
            return new Natural3x3
            (
                m.N11 + n, m.N12 + n, m.N13 + n,
                m.N21 + n, m.N22 + n, m.N23 + n,
                m.N31 + n, m.N32 + n, m.N33 + n
            );
        }

        public static Natural3x3 SumScalar(ulong n, Natural3x3 m)
        {
            return new Natural3x3
            (
                n + m.N11, n + m.N12, n + m.N13,
                n + m.N21, n + m.N22, n + m.N23,
                n + m.N31, n + m.N32, n + m.N33
            );
        }

        /// <summary>
        /// Sixteen-entry unsigned version of the scalar add.
        /// </summary>
        public static Natural4x4 SumScalar(Natural4x4 m, ulong n)
        {
            return new Natural4x4
            (
                m.N11 + n, m.N12 + n, m.N13 + n, m.N14 + n,
                m.N21 + n, m.N22 + n, m.N23 + n, m.N24 + n,
                m.N31 + n, m.N32 + n, m.N33 + n, m.N34 + n,
                m.N41 + n, m.N42 + n, m.N43 + n, m.N44 + n
            );
        }

        public static Natural4x4 SumScalar(ulong n, Natural4x4 m)
        {
            return new Natural4x4
            (
                n + m.N11, n + m.N12, n + m.N13, n + m.N14,
                n + m.N21, n + m.N22, n + m.N23, n + m.N24,
                n + m.N31, n + m.N32, n + m.N33, n + m.N34,
                n + m.N41, n + m.N42, n + m.N43, n + m.N44
            );
        }

        /// <summary>
        /// Double addition never throws. Overflow goes to ±infinity, and infinity plus -infinity
        /// gives NaN.
        /// </summary>
        public static double SumScalar(double x1, double x2)
        {
            return x1 + x2;
        }

        /// <summary>
        /// Adds x to each component: (1.5, -2) plus 0.5 gives (2, -1.5).
        /// </summary>
        public static Real2 SumScalar(Real2 v, double x)
        {
            return new Real2(v.X1 + x, v.X2 + x);
        }

        public static Real2 SumScalar(double x, Real2 v)
        {
            return new Real2(x + v.X1, x + v.X2);
        }

        /// <summary>
        /// Three-component real version of the scalar add.
        /// </summary>
        public static Real3 SumScalar(Real3 v, double x)
        {
            return new Real3(v.X1 + x, v.X2 + x, v.X3 + x);
        }

        public static Real3 SumScalar(double x, Real3 v)
        {
            return new Real3(x + v.X1, x + v.X2, x + v.X3);
        }

        /// <summary>
        /// Four-component real version of the scalar add.
        /// </summary>
        public static Real4 SumScalar(Real4 v, double x)
        {
            return new Real4(v.X1 + x, v.X2 + x, v.X3 + x, v.X4 + x);
        }

        public static Real4 SumScalar(double x, Real4 v)
        {
            return new Real4(x + v.X1, x + v.X2, x + v.X3, x + v.X4);
        }

        /// <summary>
        /// Adds x to every entry of the real 2x2 matrix, not just its diagonal.
        /// </summary>
        public static Real2x2 SumScalar(Real2x2 m, double x)
        {
            return new Real2x2
            (
                m.X11 + x, m.X12 + x,
                m.X21 + x, m.X22 + x
            );
        }

        public static Real2x2 SumScalar(double x, Real2x2 m)
        {
            return new Real2x2
            (
                x + m.X11, x + m.X12,
                x + m.X21, x + m.X22
            );
        }

        /// <summary>
        /// Nine-entry real version of the scalar add.
        /// </summary>
        public static Real3x3 SumScalar(Real3x3 m, double x)
        {
            return new Real3x3
            (
                m.X11 + x, m.X12 + x, m.X13 + x,
                m.X21 + x, m.X22 + x, m.X23 + x,
                m.X31 + x, m.X32 + x, m.X33 + x
            );
        }

        public static Real3x3 SumScalar(double x, Real3x3 m)
        {
            return new Real3x3
            (
                x + m.X11, x + m.X12, x + m.X13,
                x + m.X21, x + m.X22, x + m.X23,
                x + m.X31, x + m.X32, x + m.X33
            );
        }

        /// <summary>
        /// Sixteen-entry real version of the scalar add.
        /// </summary>
        public static Real4x4 SumScalar(Real4x4 m, double x)
        {
            return new Real4x4
            (
                m.X11 + x, m.X12 + x, m.X13 + x, m.X14 + x,
                m.X21 + x, m.X22 + x, m.X23 + x, m.X24 + x,
                m.X31 + x, m.X32 + x, m.X33 + x, m.X34 + x,
                m.X41 + x, m.X42 + x, m.X43 + x, m.X44 + x
            );
        }

        public static Real4x4 SumScalar(double x, Real4x4 m)
        {
            return new Real4x4
            (
                x + m.X11, x + m.X12, x + m.X13, x + m.X14,
                x + m.X21, x + m.X22, x + m.X23, x + m.X24,
                x + m.X31, x + m.X32, x + m.X33, x + m.X34,
                x + m.X41, x + m.X42, x + m.X43, x + m.X44
            );
        }

        /// <summary>
        /// Element-wise addition of two values of the same shape; for plain scalars it matches
        /// SumScalar.
        /// </summary>
        public static long SumStandard(long n1, long n2)
        {
            return n1 + n2;
        }

        /// <summary>
        /// Adds matching components: (1, 2) plus (3, 4) gives (4, 6). Overflow wraps or throws per
        /// component, as in SumScalar.
        /// </summary>
        public static Integer2 SumStandard(Integer2 v1, Integer2 v2)
        {
            return new Integer2(v1.N1 + v2.N1, v1.N2 + v2.N2);
        }

        public static Integer3 SumStandard(Integer3 v1, Integer3 v2)
        {
            return new Integer3(v1.N1 + v2.N1, v1.N2 + v2.N2, v1.N3 + v2.N3);
        }

        public static Integer4 SumStandard(Integer4 v1, Integer4 v2)
        {
            return new Integer4(v1.N1 + v2.N1, v1.N2 + v2.N2, v1.N3 + v2.N3, v1.N4 + v2.N4);
        }

        /// <summary>
        /// Matrix addition entry by entry: [[1, 0], [0, 1]] plus [[2, 3], [4, 5]] gives [[3, 3],
        /// [4, 6]].
        /// </summary>
        public static Integer2x2 SumStandard(Integer2x2 m1, Integer2x2 m2)
        {
            return new Integer2x2
            (
                m1.N11 + m2.N11, m1.N12 + m2.N12,
                m1.N21 + m2.N21, m1.N22 + m2.N22
            );
        }

        /// <summary>
        /// Nine-entry integer version of entry-wise addition.
        /// </summary>
        public static Integer3x3 SumStandard(Integer3x3 m1, Integer3x3 m2)
        {
            return new Integer3x3
            (
                m1.N11 + m2.N11, m1.N12 + m2.N12, m1.N13 + m2.N13,
                m1.N21 + m2.N21, m1.N22 + m2.N22, m1.N23 + m2.N23,
                m1.N31 + m2.N31, m1.N32 + m2.N32, m1.N33 + m2.N33
            );
        }

        /// <summary>
        /// Sixteen-entry integer version of entry-wise addition.
        /// </summary>
        public static Integer4x4 SumStandard(Integer4x4 m1, Integer4x4 m2)
        {
            return new Integer4x4
            (
                m1.N11 + m2.N11, m1.N12 + m2.N12, m1.N13 + m2.N13, m1.N14 + m2.N14,
                m1.N21 + m2.N21, m1.N22 + m2.N22, m1.N23 + m2.N23, m1.N24 + m2.N24,
                m1.N31 + m2.N31, m1.N32 + m2.N32, m1.N33 + m2.N33, m1.N34 + m2.N34,
                m1.N41 + m2.N41, m1.N42 + m2.N42, m1.N43 + m2.N43, m1.N44 + m2.N44
            );
        }

        /// <summary>
        /// Unsigned scalar addition, wrapping modulo 2^64 when unchecked.
        /// </summary>
        public static ulong SumStandard(ulong n1, ulong n2)
        {
            return n1 + n2;
        }

        /// <summary>
        /// Adds natural vectors component-wise; every component wraps independently on overflow.
        /// </summary>
        public static Natural2 SumStandard(Natural2 v1, Natural2 v2)
        {
            return new Natural2(v1.N1 + v2.N1, v1.N2 + v2.N2);
        }

        public static Natural3 SumStandard(Natural3 v1, Natural3 v2)
        {
            return new Natural3(v1.N1 + v2.N1, v1.N2 + v2.N2, v1.N3 + v2.N3);
        }

        public static Natural4 SumStandard(Natural4 v1, Natural4 v2)
        {
            return new Natural4(v1.N1 + v2.N1, v1.N2 + v2.N2, v1.N3 + v2.N3, v1.N4 + v2.N4);
        }

        /// <summary>
        /// Entry-wise addition of natural 2x2 matrices.
        /// </summary>
        public static Natural2x2 SumStandard(Natural2x2 m1, Natural2x2 m2)
        {
            return new Natural2x2
            (
                m1.N11 + m2.N11, m1.N12 + m2.N12,
                m1.N21 + m2.N21, m1.N22 + m2.N22
            );
        }

        public static Natural3x3 SumStandard(Natural3x3 m1, Natural3x3 m2)
        {
            return new Natural3x3
            (
                m1.N11 + m2.N11, m1.N12 + m2.N12, m1.N13 + m2.N13,
                m1.N21 + m2.N21, m1.N22 + m2.N22, m1.N23 + m2.N23,
                m1.N31 + m2.N31, m1.N32 + m2.N32, m1.N33 + m2.N33
            );
        }

        public static Natural4x4 SumStandard(Natural4x4 m1, Natural4x4 m2)
        {
            return new Natural4x4
            (
                m1.N11 + m2.N11, m1.N12 + m2.N12, m1.N13 + m2.N13, m1.N14 + m2.N14,
                m1.N21 + m2.N21, m1.N22 + m2.N22, m1.N23 + m2.N23, m1.N24 + m2.N24,
                m1.N31 + m2.N31, m1.N32 + m2.N32, m1.N33 + m2.N33, m1.N34 + m2.N34,
                m1.N41 + m2.N41, m1.N42 + m2.N42, m1.N43 + m2.N43, m1.N44 + m2.N44
            );
        }

        /// <summary>
        /// Real scalar addition with IEEE rules: no exception, and overflow goes to infinity.
        /// </summary>
        public static double SumStandard(double x1, double x2)
        {
            return x1 + x2;
        }

        /// <summary>
        /// Adds matching real components: (0.5, 1) plus (0.25, -1) gives (0.75, 0).
        /// </summary>
        public static Real2 SumStandard(Real2 v1, Real2 v2)
        {
            return new Real2(v1.X1 + v2.X1, v1.X2 + v2.X2);
        }

        public static Real3 SumStandard(Real3 v1, Real3 v2)
        {
            return new Real3(v1.X1 + v2.X1, v1.X2 + v2.X2, v1.X3 + v2.X3);
        }

        public static Real4 SumStandard(Real4 v1, Real4 v2)
        {
            return new Real4(v1.X1 + v2.X1, v1.X2 + v2.X2, v1.X3 + v2.X3, v1.X4 + v2.X4);
        }

        /// <summary>
        /// Entry-wise addition of real 2x2 matrices.
        /// </summary>
        public static Real2x2 SumStandard(Real2x2 m1, Real2x2 m2)
        {
            return new Real2x2
            (
                m1.X11 + m2.X11, m1.X12 + m2.X12,
                m1.X21 + m2.X21, m1.X22 + m2.X22
            );
        }

        public static Real3x3 SumStandard(Real3x3 m1, Real3x3 m2)
        {
            return new Real3x3
            (
                m1.X11 + m2.X11, m1.X12 + m2.X12, m1.X13 + m2.X13,
                m1.X21 + m2.X21, m1.X22 + m2.X22, m1.X23 + m2.X23,
                m1.X31 + m2.X31, m1.X32 + m2.X32, m1.X33 + m2.X33
            );
        }

        public static Real4x4 SumStandard(Real4x4 m1, Real4x4 m2)
        {
            return new Real4x4
            (
                m1.X11 + m2.X11, m1.X12 + m2.X12, m1.X13 + m2.X13, m1.X14 + m2.X14,
                m1.X21 + m2.X21, m1.X22 + m2.X22, m1.X23 + m2.X23, m1.X24 + m2.X24,
                m1.X31 + m2.X31, m1.X32 + m2.X32, m1.X33 + m2.X33, m1.X34 + m2.X34,
                m1.X41 + m2.X41, m1.X42 + m2.X42, m1.X43 + m2.X43, m1.X44 + m2.X44
            );
        }

        /// <summary>
        /// Adds the four components pairwise and does not renormalize. Two unit-length inputs can
        /// therefore give a result that isn't unit length: (0, 0, 0, 1) added to itself gives (0,
        /// 0, 0, 2), whose length is 2.
        /// </summary>
        public static Quaternion SumStandard(Quaternion q1, Quaternion q2)
        {
            return new Quaternion(q1.X + q2.X, q1.Y + q2.Y, q1.Z + q2.Z, q1.W + q2.W);
        }

        /// <summary>
        /// Takes the argument in radians. Math.PI / 2 isn't exactly representable, so Tan near it
        /// returns a very large finite value rather than infinity.
        /// </summary>
        public static double Tan(double x)
        {
            return System.Math.Tan(x);
        }

        /// <summary>
        /// Tangent of each component separately, with the same near-pole behaviour in every
        /// component.
        /// </summary>
        public static Real2 Tan(Real2 v)
        {
            return new Real2(System.Math.Tan(v.X1), System.Math.Tan(v.X2));
        }

        public static Real3 Tan(Real3 v)
        {
            return new Real3(System.Math.Tan(v.X1), System.Math.Tan(v.X2), System.Math.Tan(v.X3));
        }

        public static Real4 Tan(Real4 v)
        {
            return new Real4(System.Math.Tan(v.X1), System.Math.Tan(v.X2), System.Math.Tan(v.X3), System.Math.Tan(v.X4));
        }

        /// <summary>
        /// Entry-wise tangent, not a matrix function.
        /// </summary>
        public static Real2x2 Tan(Real2x2 m)
        {
            return new Real2x2(System.Math.Tan(m.X11), System.Math.Tan(m.X12), System.Math.Tan(m.X21), System.Math.Tan(m.X22));
        }

        public static Real3x3 Tan(Real3x3 m)
        {
            return new Real3x3
            (
                System.Math.Tan(m.X11), System.Math.Tan(m.X12), System.Math.Tan(m.X13),
                System.Math.Tan(m.X21), System.Math.Tan(m.X22), System.Math.Tan(m.X23),
                System.Math.Tan(m.X31), System.Math.Tan(m.X32), System.Math.Tan(m.X33)
            );
        }

        public static Real4x4 Tan(Real4x4 m)
        {
            return new Real4x4
            (
                System.Math.Tan(m.X11), System.Math.Tan(m.X12), System.Math.Tan(m.X13), System.Math.Tan(m.X14),
                System.Math.Tan(m.X21), System.Math.Tan(m.X22), System.Math.Tan(m.X23), System.Math.Tan(m.X24),
                System.Math.Tan(m.X31), System.Math.Tan(m.X32), System.Math.Tan(m.X33), System.Math.Tan(m.X34),
                System.Math.Tan(m.X41), System.Math.Tan(m.X42), System.Math.Tan(m.X43), System.Math.Tan(m.X44)
            );
        }

        /// <summary>
        /// Sums the main-diagonal entries: [[1, 2], [3, 4]] gives 1 + 4 = 5. Off-diagonal entries
        /// are ignored, and the sum can overflow like any integer addition.
        /// </summary>
        public static long Trace(Integer2x2 m)
        {
            return m.N11 + m.N22;
        }

        /// <summary>
        /// Trace of a 3x3 integer matrix: N11 + N22 + N33.
        /// </summary>
        public static long Trace(Integer3x3 m)
        {
            return m.N11 + m.N22 + m.N33;
        }

        /// <summary>
        /// Trace of a 4x4 integer matrix, summing the four diagonal entries.
        /// </summary>
        public static long Trace(Integer4x4 m)
        {
            return m.N11 + m.N22 + m.N33 + m.N44;
        }

        /// <summary>
        /// Unsigned trace, which wraps modulo 2^64 when unchecked.
        /// </summary>
        public static ulong Trace(Natural2x2 m)
        {
            return m.N11 + m.N22;
        }

        public static ulong Trace(Natural3x3 m)
        {
            return m.N11 + m.N22 + m.N33;
        }

        public static ulong Trace(Natural4x4 m)
        {
            return m.N11 + m.N22 + m.N33 + m.N44;
        }

        /// <summary>
        /// Real trace. A single NaN on the diagonal makes the result NaN.
        /// </summary>
        public static double Trace(Real2x2 m)
        {
            return m.X11 + m.X22;
        }

        public static double Trace(Real3x3 m)
        {
            return m.X11 + m.X22 + m.X33;
        }

        public static double Trace(Real4x4 m)
        {
            return m.X11 + m.X22 + m.X33 + m.X44;
        }

        /// <summary>
        /// With w = 0, m's translation terms drop out. The product is then scaled to unit length by
        /// Normalization, so any scale in m doesn't reach the result: a uniform scale of 2 maps (1,
        /// 0, 0) to (2, 0, 0), which normalizes back to (1, 0, 0).
        /// </summary>
        public static Real3 TransformDirection(Real4x4 m, Real3 v)
        {
            return Normalization(ProductMatrix(m, new Real4(v, 0)).XYZ);
        }

        /// <summary>
        /// Multiplies v by the inverse of the transpose of the 3x3 matrix that
        /// Real3x3.RotationMatrix builds from m. When that matrix carries a non-uniform scale such
        /// as diag(2, 1, 1), the inverse-transpose diag(0.5, 1, 1) maps normal (1, 1, 0) to (0.5,
        /// 1, 0), which stays perpendicular to the scaled plane x + 2y = 0. Unlike
        /// TransformDirection, the result is not normalized.
        /// </summary>
        public static Real3 TransformNormal(Real4x4 m, Real3 v)
        {
            return ProductMatrix(Inverse(Transpose(Real3x3.RotationMatrix(m))), v).XYZ;
        }
         
        /// <summary>
        /// Declared as an extension method, unlike its neighbours, so it can be called as
        /// m.TransformPosition(v). With w = 1, m's translation terms apply, so a translation of (5,
        /// 0, 0) moves (1, 2, 3) to (6, 2, 3). XYZ is taken without dividing by w, so no
        /// perspective divide happens here.
        /// </summary>
        public static Real3 TransformPosition(this Real4x4 m, Real3 v)
        {
            return ProductMatrix(m, new Real4(v, 1)).XYZ;
        }

        /// <summary>
        /// With w = 0 the translation terms are dropped, but unlike TransformDirection nothing is
        /// normalized, so scale survives: a uniform scale of 2 maps (1, 0, 0) to (2, 0, 0).
        /// </summary>
        public static Real3 TransformVector(Real4x4 m, Real3 v)
        {
            return ProductMatrix(m, new Real4(v, 0)).XYZ;
        }

        /// <summary>
        /// Lists m's columns as the new rows, so entry (i, j) becomes (j, i) and the diagonal stays
        /// put: [[1, 2], [3, 4]] gives [[1, 3], [2, 4]]. Transposing twice returns the original
        /// matrix.
        /// </summary>
        public static Integer2x2 Transpose(Integer2x2 m)
        {
            return new Integer2x2
            (
                m.N11, m.N21,
                m.N12, m.N22
            );
        }

        /// <summary>
        /// Same column-to-row swap over nine entries. N11, N22 and N33 stay in place, and each
        /// off-diagonal pair trades places.
        /// </summary>
        public static Integer3x3 Transpose(Integer3x3 m)
        {
            return new Integer3x3
            (
                m.N11, m.N21, m.N31,
                m.N12, m.N22, m.N32,
                m.N13, m.N23, m.N33
            );
        }

        /// <summary>
        /// Sixteen-entry transpose; the four diagonal entries stay fixed and the six off-diagonal
        /// pairs swap.
        /// </summary>
        public static Integer4x4 Transpose(Integer4x4 m)
        {
            return new Integer4x4
            (
                m.N11, m.N21, m.N31, m.N41,
                m.N12, m.N22, m.N32, m.N42,
                m.N13, m.N23, m.N33, m.N43,
                m.N14, m.N24, m.N34, m.N44
            );
        }

        /// <summary>
        /// Natural 2x2 transpose; only N12 and N21 trade places.
        /// </summary>
        public static Natural2x2 Transpose(Natural2x2 m)
        {
            return new Natural2x2
            (
                m.N11, m.N21,
                m.N12, m.N22
            );
        }

        /// <summary>
        /// Natural 3x3 transpose; the three off-diagonal pairs swap, and the trace is unchanged.
        /// </summary>
        public static Natural3x3 Transpose(Natural3x3 m)
        {
            return new Natural3x3
            (
                m.N11, m.N21, m.N31,
                m.N12, m.N22, m.N32,
                m.N13, m.N23, m.N33
            );
        }
    }
}
