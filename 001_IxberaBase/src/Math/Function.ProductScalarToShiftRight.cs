/*
 * Element-wise arithmetic over scalar, vector, matrix and quaternion value types, as one part of
 * the static partial Function class: scalar and triple products, ceiling, floor, element-wise and
 * scalar quotients, range wrapping, quaternion rotation, rounding and bit shifts. Most methods are
 * single expressions that build a new value from per-component operations, and no method keeps
 * state, so calls may come in any order. Repeat calls QuotientFloor, ProductTriple calls
 * ProductDot, ProductScalar and DifferenceStandard, and Rotate calls ProductCross. Integer
 * division on long and ulong throws on a zero divisor. Overloads that divide in double, including
 * those that first convert long components, give an infinity or NaN instead.
 */
using System;

#pragma warning disable 07029

namespace Ixbera.Base.Math
{
    public static partial class Function
    {
        #region Products

        /// <summary>
        /// Multiplies each of the four components by x. The next overload gives the same result
        /// with the operands swapped, because double multiplication is commutative.
        /// </summary>
        public static Quaternion ProductScalar(Quaternion q, double x)
            => new Quaternion(q.X * x, q.Y * x, q.Z * x, q.W * x);

        public static Quaternion ProductScalar(double x, Quaternion q)
            => new Quaternion(x * q.X, x * q.Y, x * q.Z, x * q.W);

        /// <summary>
        /// Scales v2 by ProductDot(v1, v3) and v3 by ProductDot(v1, v2), then takes
        /// DifferenceStandard of the two, giving v2(v1·v3) − v3(v1·v2). The formula needs no cross
        /// product, so the 2-, 3- and 4-component overloads share it. Example: v1 = (1, 0), v2 =
        /// (0, 1), v3 = (1, 1) gives (0, 1)·1 − (1, 1)·0 = (0, 1).
        /// </summary>
        public static Real2 ProductTriple(Real2 v1, Real2 v2, Real2 v3)
        {
            var u1 = ProductDot(v1, v3);
            var u2 = ProductDot(v1, v2);

            // Order matters here: w1 scales v2 and w2 scales v3, so swapping v2 and v3 negates the
            // result.
            var w1 = ProductScalar(v2, u1);
            var w2 = ProductScalar(v3, u2);

            return DifferenceStandard(w1, w2);
        }

        /// <summary>
        /// With ProductDot as the dot product, this equals v1 × (v2 × v3). Example: v1 = (1, 0, 0),
        /// v2 = (0, 1, 0), v3 = (1, 0, 0) gives (0, 1, 0)·1 − (1, 0, 0)·0 = (0, 1, 0), the same as
        /// the two cross products.
        /// </summary>
        public static Real3 ProductTriple(Real3 v1, Real3 v2, Real3 v3)
        {
            var u1 = ProductDot(v1, v3);
            var u2 = ProductDot(v1, v2);

            var w1 = ProductScalar(v2, u1);
            var w2 = ProductScalar(v3, u2);

            return DifferenceStandard(w1, w2);
        }

        /// <summary>
        /// Four-component version of the same formula. It is built from dot products alone, so it
        /// works even though four-dimensional vectors have no binary cross product.
        /// </summary>
        public static Real4 ProductTriple(Real4 v1, Real4 v2, Real4 v3)
        {
            var u1 = ProductDot(v1, v3);
            var u2 = ProductDot(v1, v2);

            var w1 = ProductScalar(v2, u1);
            var w2 = ProductScalar(v3, u2);

            return DifferenceStandard(w1, w2);
        }

        #endregion

        #region Quotients

        /// <summary>
        /// Takes the truncating quotient and adds one when the remainder is nonzero and the operands
        /// share a sign. For example, 7 and 3 give 2 + 1 = 3, and 6 and 3 give 2. A zero n2 throws
        /// DivideByZeroException.
        /// </summary>
        public static long QuotientCeiling(long n1, long n2)
            => n1 / n2 + ((n1 % n2 != 0 && (n1 < 0) == (n2 < 0)) ? 1 : 0);

        /// <summary>
        /// Each component uses the same rounding, so the zero-divisor rule of the long overload
        /// applies here too.
        /// </summary>
        public static Integer2 QuotientCeiling(Integer2 i1, Integer2 i2)
            => new Integer2(QuotientCeiling(i1.N1, i2.N1), QuotientCeiling(i1.N2, i2.N2));

        /// <summary>
        /// Each component goes through the long overload, so a zero in any component of i2 throws
        /// and no vector is returned. Example: (7, −7, 6) by (3, 2, 3) gives (3, −3, 2).
        /// </summary>
        public static Integer3 QuotientCeiling(Integer3 i1, Integer3 i2)
            => new Integer3(QuotientCeiling(i1.N1, i2.N1), QuotientCeiling(i1.N2, i2.N2), QuotientCeiling(i1.N3, i2.N3));

        /// <summary>
        /// Four-component form with the same per-component rule and the same exception on a zero
        /// component.
        /// </summary>
        public static Integer4 QuotientCeiling(Integer4 i1, Integer4 i2)
            => new Integer4(QuotientCeiling(i1.N1, i2.N1), QuotientCeiling(i1.N2, i2.N2), QuotientCeiling(i1.N3, i2.N3), QuotientCeiling(i1.N4, i2.N4));

        /// <summary>
        /// This uses add-then-divide rounding, so 10 and 4 give 13 /
        /// 4 = 3. The sum wraps silently when n1 + n2 − 1 exceeds ulong.MaxValue. A zero n2 throws.
        /// </summary>
        public static ulong QuotientCeiling(ulong n1, ulong n2)
            => (n1 + n2 - 1u) / n2;

        /// <summary>
        /// Repeats the ulong overload's add-then-divide expression inline for each component
        /// instead of calling it, so each component gets the same rounding and the same overflow
        /// behaviour.
        /// </summary>
        public static Natural2 QuotientCeiling(Natural2 i1, Natural2 i2)
            => new Natural2((i1.N1 + i2.N1 - 1u) / i2.N1, (i1.N2 + i2.N2 - 1u) / i2.N2);

        public static Natural3 QuotientCeiling(Natural3 i1, Natural3 i2)
            => new Natural3((i1.N1 + i2.N1 - 1u) / i2.N1, (i1.N2 + i2.N2 - 1u) / i2.N2, (i1.N3 + i2.N3 - 1u) / i2.N3);

        public static Natural4 QuotientCeiling(Natural4 i1, Natural4 i2)
            => new Natural4((i1.N1 + i2.N1 - 1u) / i2.N1, (i1.N2 + i2.N2 - 1u) / i2.N2, (i1.N3 + i2.N3 - 1u) / i2.N3, (i1.N4 + i2.N4 - 1u) / i2.N4);

        /// <summary>
        /// Divides in double and rounds up with Math.Ceiling: 7.0 and 2.0 give 4, and −7.0 and 2.0
        /// give −3. A zero x2 does not throw. The quotient becomes an infinity or NaN, which
        /// Ceiling returns unchanged.
        /// </summary>
        public static double QuotientCeiling(double x1, double x2)
            => System.Math.Ceiling(x1 / x2);

        /// <summary>
        /// Rounds each component's own quotient up. No component depends on another.
        /// </summary>
        public static Real2 QuotientCeiling(Real2 v1, Real2 v2)
            => new Real2(System.Math.Ceiling(v1.X1 / v2.X1), System.Math.Ceiling(v1.X2 / v2.X2));

        public static Real3 QuotientCeiling(Real3 v1, Real3 v2)
            => new Real3(System.Math.Ceiling(v1.X1 / v2.X1), System.Math.Ceiling(v1.X2 / v2.X2), System.Math.Ceiling(v1.X3 / v2.X3));

        public static Real4 QuotientCeiling(Real4 v1, Real4 v2)
            => new Real4(System.Math.Ceiling(v1.X1 / v2.X1), System.Math.Ceiling(v1.X2 / v2.X2), System.Math.Ceiling(v1.X3 / v2.X3), System.Math.Ceiling(v1.X4 / v2.X4));

        /// <summary>
        /// Takes the truncating quotient and subtracts one when the remainder is nonzero and the
        /// operands differ in sign. For example, 7 and 2 give 3, and −7 and 2 give −4. A zero n2
        /// throws.
        /// </summary>
        public static long QuotientFloor(long n1, long n2)
            => n1 / n2 - ((n1 % n2 != 0 && (n1 < 0) != (n2 < 0)) ? 1 : 0);

        /// <summary>
        /// Each component uses the long overload, so (−7, 7) by (2, 2) gives (−4, 3), and a zero
        /// component of i2 throws.
        /// </summary>
        public static Integer2 QuotientFloor(Integer2 i1, Integer2 i2)
            => new Integer2(QuotientFloor(i1.N1, i2.N1), QuotientFloor(i1.N2, i2.N2));

        public static Integer3 QuotientFloor(Integer3 i1, Integer3 i2)
            => new Integer3(QuotientFloor(i1.N1, i2.N1), QuotientFloor(i1.N2, i2.N2), QuotientFloor(i1.N3, i2.N3));

        public static Integer4 QuotientFloor(Integer4 i1, Integer4 i2)
            => new Integer4(QuotientFloor(i1.N1, i2.N1), QuotientFloor(i1.N2, i2.N2), QuotientFloor(i1.N3, i2.N3), QuotientFloor(i1.N4, i2.N4));

        /// <summary>
        /// Unsigned truncating division already rounds down, so no correction is needed: 7 and 2
        /// give 3. A zero n2 throws DivideByZeroException.
        /// </summary>
        public static ulong QuotientFloor(ulong n1, ulong n2)
            => n1 / n2;

        /// <summary>
        /// Plain division per component, the same as the ulong overload applied to each pair.
        /// </summary>
        public static Natural2 QuotientFloor(Natural2 i1, Natural2 i2)
            => new Natural2(i1.N1 / i2.N1, i1.N2 / i2.N2);

        public static Natural3 QuotientFloor(Natural3 i1, Natural3 i2)
            => new Natural3(i1.N1 / i2.N1, i1.N2 / i2.N2, i1.N3 / i2.N3);

        public static Natural4 QuotientFloor(Natural4 i1, Natural4 i2)
            => new Natural4(i1.N1 / i2.N1, i1.N2 / i2.N2, i1.N3 / i2.N3, i1.N4 / i2.N4);

        /// <summary>
        /// Floating division followed by Math.Floor: −7.0 and 2.0 give −4, matching the long
        /// overload. A zero x2 gives an infinity or NaN rather than an exception.
        /// </summary>
        public static double QuotientFloor(double x1, double x2)
            => System.Math.Floor(x1 / x2);
        
        /// <summary>
        /// Each component is floored on its own quotient. The 3- and 4-component overloads below
        /// follow the same pattern.
        /// </summary>
        public static Real2 QuotientFloor(Real2 v1, Real2 v2)
            => new Real2(System.Math.Floor(v1.X1 / v2.X1), System.Math.Floor(v1.X2 / v2.X2));

        public static Real3 QuotientFloor(Real3 v1, Real3 v2)
            => new Real3(System.Math.Floor(v1.X1 / v2.X1), System.Math.Floor(v1.X2 / v2.X2), System.Math.Floor(v1.X3 / v2.X3));

        public static Real4 QuotientFloor(Real4 v1, Real4 v2)
            => new Real4(System.Math.Floor(v1.X1 / v2.X1), System.Math.Floor(v1.X2 / v2.X2), System.Math.Floor(v1.X3 / v2.X3), System.Math.Floor(v1.X4 / v2.X4));

        /// <summary>
        /// Casting n2 to double makes the division floating point, so 7 and 2 give 3.5 rather than
        /// 3, and a zero n2 gives an infinity or NaN instead of throwing. Longs beyond 2^53 in
        /// magnitude can lose precision in the conversion.
        /// </summary>
        public static double QuotientHadamard(long n1, long n2)
            => n1 / (double)n2;

        /// <summary>
        /// Divides component by component in double, so the result is a Real vector, not an Integer
        /// one.
        /// </summary>
        public static Real2 QuotientHadamard(Integer2 i1, Integer2 i2)
            => new Real2(i1.N1 / (double)i2.N1, i1.N2 / (double)i2.N2);

        public static Real3 QuotientHadamard(Integer3 i1, Integer3 i2)
            => new Real3(i1.N1 / (double)i2.N1, i1.N2 / (double)i2.N2, i1.N3 / (double)i2.N3);

        public static Real4 QuotientHadamard(Integer4 i1, Integer4 i2)
            => new Real4(i1.N1 / (double)i2.N1, i1.N2 / (double)i2.N2, i1.N3 / (double)i2.N3, i1.N4 / (double)i2.N4);

        /// <summary>
        /// Divides each entry by the entry in the same position and takes each quotient in double.
        /// This is element-wise division, not multiplication by an inverse matrix.
        /// </summary>
        public static Real2x2 QuotientHadamard(Integer2x2 m1, Integer2x2 m2)
            => new Real2x2(m1.N11 / (double)m2.N11, m1.N12 / (double)m2.N12, m1.N21 / (double)m2.N21, m1.N22 / (double)m2.N22);

        public static Real3x3 QuotientHadamard(Integer3x3 m1, Integer3x3 m2)
            => new Real3x3(m1.N11 / (double)m2.N11, m1.N12 / (double)m2.N12, m1.N13 / (double)m2.N13,
                           m1.N21 / (double)m2.N21, m1.N22 / (double)m2.N22, m1.N23 / (double)m2.N23,
                           m1.N31 / (double)m2.N31, m1.N32 / (double)m2.N32, m1.N33 / (double)m2.N33);

        public static Real4x4 QuotientHadamard(Integer4x4 m1, Integer4x4 m2)
            => new Real4x4(m1.N11 / (double)m2.N11, m1.N12 / (double)m2.N12, m1.N13 / (double)m2.N13, m1.N14 / (double)m2.N14,
                           m1.N21 / (double)m2.N21, m1.N22 / (double)m2.N22, m1.N23 / (double)m2.N23, m1.N24 / (double)m2.N24,
                           m1.N31 / (double)m2.N31, m1.N32 / (double)m2.N32, m1.N33 / (double)m2.N33, m1.N34 / (double)m2.N34,
                           m1.N41 / (double)m2.N41, m1.N42 / (double)m2.N42, m1.N43 / (double)m2.N43, m1.N44 / (double)m2.N44);

        /// <summary>
        /// Integer truncating division, giving the same value as the ulong QuotientFloor. A zero n2
        /// throws.
        /// </summary>
        public static ulong QuotientHadamard(ulong n1, ulong n2)
            => n1 / n2;

        /// <summary>
        /// Plain per-component division, giving the same values as QuotientFloor for these types.
        /// </summary>
        public static Natural2 QuotientHadamard(Natural2 i1, Natural2 i2)
            => new Natural2(i1.N1 / i2.N1, i1.N2 / i2.N2);

        public static Natural3 QuotientHadamard(Natural3 i1, Natural3 i2)
            => new Natural3(i1.N1 / i2.N1, i1.N2 / i2.N2, i1.N3 / i2.N3);

        public static Natural4 QuotientHadamard(Natural4 i1, Natural4 i2)
            => new Natural4(i1.N1 / i2.N1, i1.N2 / i2.N2, i1.N3 / i2.N3, i1.N4 / i2.N4);

        /// <summary>
        /// Divides each entry by the entry in the same position and keeps the result in the Natural
        /// matrix type.
        /// </summary>
        public static Natural2x2 QuotientHadamard(Natural2x2 m1, Natural2x2 m2)
            => new Natural2x2(m1.N11 / m2.N11, m1.N12 / m2.N12, m1.N21 / m2.N21, m1.N22 / m2.N22);

        public static Natural3x3 QuotientHadamard(Natural3x3 m1, Natural3x3 m2)
            => new Natural3x3(m1.N11 / m2.N11, m1.N12 / m2.N12, m1.N13 / m2.N13,
                              m1.N21 / m2.N21, m1.N22 / m2.N22, m1.N23 / m2.N23,
                              m1.N31 / m2.N31, m1.N32 / m2.N32, m1.N33 / m2.N33);

        public static Natural4x4 QuotientHadamard(Natural4x4 m1, Natural4x4 m2)
            => new Natural4x4(m1.N11 / m2.N11, m1.N12 / m2.N12, m1.N13 / m2.N13, m1.N14 / m2.N14,
                              m1.N21 / m2.N21, m1.N22 / m2.N22, m1.N23 / m2.N23, m1.N24 / m2.N24,
                              m1.N31 / m2.N31, m1.N32 / m2.N32, m1.N33 / m2.N33, m1.N34 / m2.N34,
                              m1.N41 / m2.N41, m1.N42 / m2.N42, m1.N43 / m2.N43, m1.N44 / m2.N44);

        /// <summary>
        /// Floating division. The vector and matrix overloads below apply it to each matching pair
        /// of components.
        /// </summary>
        public static double QuotientHadamard(double x1, double x2)
            => x1 / x2;

        public static Real2 QuotientHadamard(Real2 v1, Real2 v2)
            => new Real2(v1.X1 / v2.X1, v1.X2 / v2.X2);

        public static Real3 QuotientHadamard(Real3 v1, Real3 v2)
            => new Real3(v1.X1 / v2.X1, v1.X2 / v2.X2, v1.X3 / v2.X3);

        public static Real4 QuotientHadamard(Real4 v1, Real4 v2)
            => new Real4(v1.X1 / v2.X1, v1.X2 / v2.X2, v1.X3 / v2.X3, v1.X4 / v2.X4);

        /// <summary>
        /// Entry-by-entry division, not the matrix quotient m1 · m2⁻¹.
        /// </summary>
        public static Real2x2 QuotientHadamard(Real2x2 m1, Real2x2 m2)
            => new Real2x2(m1.X11 / m2.X11, m1.X12 / m2.X12, m1.X21 / m2.X21, m1.X22 / m2.X22);

        public static Real3x3 QuotientHadamard(Real3x3 m1, Real3x3 m2)
            => new Real3x3(m1.X11 / m2.X11, m1.X12 / m2.X12, m1.X13 / m2.X13,
                           m1.X21 / m2.X21, m1.X22 / m2.X22, m1.X23 / m2.X23,
                           m1.X31 / m2.X31, m1.X32 / m2.X32, m1.X33 / m2.X33);

        public static Real4x4 QuotientHadamard(Real4x4 m1, Real4x4 m2)
            => new Real4x4(m1.X11 / m2.X11, m1.X12 / m2.X12, m1.X13 / m2.X13, m1.X14 / m2.X14,
                           m1.X21 / m2.X21, m1.X22 / m2.X22, m1.X23 / m2.X23, m1.X24 / m2.X24,
                           m1.X31 / m2.X31, m1.X32 / m2.X32, m1.X33 / m2.X33, m1.X34 / m2.X34,
                           m1.X41 / m2.X41, m1.X42 / m2.X42, m1.X43 / m2.X43, m1.X44 / m2.X44);

        /// <summary>
        /// Divides X, Y, Z and W separately. This is not quaternion division, which would multiply
        /// by the inverse of q2. A zero component in q2 gives an infinity or NaN in that slot only.
        /// </summary>
        public static Quaternion QuotientHadamard(Quaternion q1, Quaternion q2)
            => new Quaternion(q1.X / q2.X, q1.Y / q2.Y, q1.Z / q2.Z, q1.W / q2.W);

        /// <summary>
        /// Same as QuotientHadamard for two longs: the cast to double makes 7 and 2 give 3.5, and a
        /// zero n2 gives an infinity or NaN.
        /// </summary>
        public static double QuotientScalar(long n1, long n2)
            => n1 / (double)n2;

        /// <summary>
        /// Divides every component by the one scalar n in double. An n of 0 gives infinities or NaN
        /// rather than an exception.
        /// </summary>
        public static Real2 QuotientScalar(Integer2 v, long n)
            => new Real2(v.N1 / (double)n, v.N2 / (double)n);

        /// <summary>
        /// Argument order decides which side is the divisor. Here n is divided by each component,
        /// so n = 8 with (2, 4) gives (4, 2), while the previous overload with (2, 4) and 8 gives
        /// (0.25, 0.5).
        /// </summary>
        public static Real2 QuotientScalar(long n, Integer2 v)
            => new Real2(n / (double)v.N1, n / (double)v.N2);

        public static Real3 QuotientScalar(Integer3 v, long n)
            => new Real3(v.N1 / (double)n, v.N2 / (double)n, v.N3 / (double)n);

        public static Real3 QuotientScalar(long n, Integer3 v)
            => new Real3(n / (double)v.N1, n / (double)v.N2, n / (double)v.N3);

        public static Real4 QuotientScalar(Integer4 v, long n)
            => new Real4(v.N1 / (double)n, v.N2 / (double)n, v.N3 / (double)n, v.N4 / (double)n);

        public static Real4 QuotientScalar(long n, Integer4 v)
            => new Real4(n / (double)v.N1, n / (double)v.N2, n / (double)v.N3, n / (double)v.N4);

        /// <summary>
        /// Divides each matrix entry by n in double. The reverse-order overload below divides n by
        /// each entry instead.
        /// </summary>
        public static Real2x2 QuotientScalar(Integer2x2 m, long n)
            => new Real2x2(m.N11 / (double)n, m.N12 / (double)n, m.N21 / (double)n, m.N22 / (double)n);

        public static Real2x2 QuotientScalar(long n, Integer2x2 m)
            => new Real2x2(n / (double)m.N11, n / (double)m.N12, n / (double)m.N21, n / (double)m.N22);

        public static Real3x3 QuotientScalar(Integer3x3 m, long n)
            => new Real3x3(m.N11 / (double)n, m.N12 / (double)n, m.N13 / (double)n,
                           m.N21 / (double)n, m.N22 / (double)n, m.N23 / (double)n,
                           m.N31 / (double)n, m.N32 / (double)n, m.N33 / (double)n);

        public static Real3x3 QuotientScalar(long n, Integer3x3 m)
            => new Real3x3(n / (double)m.N11, n / (double)m.N12, n / (double)m.N13,
                           n / (double)m.N21, n / (double)m.N22, n / (double)m.N23,
                           n / (double)m.N31, n / (double)m.N32, n / (double)m.N33);

        public static Real4x4 QuotientScalar(Integer4x4 m, long n)
            => new Real4x4(m.N11 / (double)n, m.N12 / (double)n, m.N13 / (double)n, m.N14 / (double)n,
                           m.N21 / (double)n, m.N22 / (double)n, m.N23 / (double)n, m.N24 / (double)n,
                           m.N31 / (double)n, m.N32 / (double)n, m.N33 / (double)n, m.N34 / (double)n,
                           m.N41 / (double)n, m.N42 / (double)n, m.N43 / (double)n, m.N44 / (double)n);

        public static Real4x4 QuotientScalar(long n, Integer4x4 m)
            => new Real4x4(n / (double)m.N11, n / (double)m.N12, n / (double)m.N13, n / (double)m.N14,
                           n / (double)m.N21, n / (double)m.N22, n / (double)m.N23, n / (double)m.N24,
                           n / (double)m.N31, n / (double)m.N32, n / (double)m.N33, n / (double)m.N34,
                           n / (double)m.N41, n / (double)m.N42, n / (double)m.N43, n / (double)m.N44);

        /// <summary>
        /// Integer truncating division. A zero n2 throws.
        /// </summary>
        public static ulong QuotientScalar(ulong n1, ulong n2)
            => n1 / n2;

        /// <summary>
        /// Divides each component by n. The next overload reverses the roles and divides n by each
        /// component, so the two are not interchangeable.
        /// </summary>
        public static Natural2 QuotientScalar(Natural2 v, ulong n)
            => new Natural2(v.N1 / n, v.N2 / n);

        public static Natural2 QuotientScalar(ulong n, Natural2 v)
            => new Natural2(n / v.N1, n / v.N2);

        public static Natural3 QuotientScalar(Natural3 v, ulong n)
            => new Natural3(v.N1 / n, v.N2 / n, v.N3 / n);

        public static Natural3 QuotientScalar(ulong n, Natural3 v)
            => new Natural3(n / v.N1, n / v.N2, n / v.N3);

        public static Natural4 QuotientScalar(Natural4 v, ulong n)
            => new Natural4(v.N1 / n, v.N2 / n, v.N3 / n, v.N4 / n);

        public static Natural4 QuotientScalar(ulong n, Natural4 v)
            => new Natural4(n / v.N1, n / v.N2, n / v.N3, n / v.N4);

        /// <summary>
        /// Same rules as the vector overloads, applied to each of the four entries.
        /// </summary>
        public static Natural2x2 QuotientScalar(Natural2x2 m, ulong n)
            => new Natural2x2(m.N11 / n, m.N12 / n, m.N21 / n, m.N22 / n);

        public static Natural2x2 QuotientScalar(ulong n, Natural2x2 m)
            => new Natural2x2(n / m.N11, n / m.N12, n / m.N21, n / m.N22);

        public static Natural3x3 QuotientScalar(Natural3x3 m, ulong n)
            => new Natural3x3(m.N11 / n, m.N12 / n, m.N13 / n,
                              m.N21 / n, m.N22 / n, m.N23 / n,
                              m.N31 / n, m.N32 / n, m.N33 / n);

        public static Natural3x3 QuotientScalar(ulong n, Natural3x3 m)
            => new Natural3x3(n / m.N11, n / m.N12, n / m.N13,
                              n / m.N21, n / m.N22, n / m.N23,
                              n / m.N31, n / m.N32, n / m.N33);

        public static Natural4x4 QuotientScalar(Natural4x4 m, ulong n)
            => new Natural4x4(m.N11 / n, m.N12 / n, m.N13 / n, m.N14 / n,
                              m.N21 / n, m.N22 / n, m.N23 / n, m.N24 / n,
                              m.N31 / n, m.N32 / n, m.N33 / n, m.N34 / n,
                              m.N41 / n, m.N42 / n, m.N43 / n, m.N44 / n);

        public static Natural4x4 QuotientScalar(ulong n, Natural4x4 m)
            => new Natural4x4(n / m.N11, n / m.N12, n / m.N13, n / m.N14,
                              n / m.N21, n / m.N22, n / m.N23, n / m.N24,
                              n / m.N31, n / m.N32, n / m.N33, n / m.N34,
                              n / m.N41, n / m.N42, n / m.N43, n / m.N44);

        /// <summary>
        /// Plain double division. The overloads below apply it with one shared scalar, and those
        /// taking the scalar first divide it by each component.
        /// </summary>
        public static double QuotientScalar(double x1, double x2)
            => x1 / x2;

        public static Real2 QuotientScalar(Real2 v, double x)
            => new Real2(v.X1 / x, v.X2 / x);

        public static Real2 QuotientScalar(double x, Real2 v)
            => new Real2(x / v.X1, x / v.X2);

        public static Real3 QuotientScalar(Real3 v, double x)
            => new Real3(v.X1 / x, v.X2 / x, v.X3 / x);

        public static Real3 QuotientScalar(double x, Real3 v)
            => new Real3(x / v.X1, x / v.X2, x / v.X3);

        public static Real4 QuotientScalar(Real4 v, double x)
            => new Real4(v.X1 / x, v.X2 / x, v.X3 / x, v.X4 / x);

        public static Real4 QuotientScalar(double x, Real4 v)
            => new Real4(x / v.X1, x / v.X2, x / v.X3, x / v.X4);

        public static Real2x2 QuotientScalar(Real2x2 m, double x)
            => new Real2x2(m.X11 / x, m.X12 / x, m.X21 / x, m.X22 / x);

        /// <summary>
        /// Divides x by each entry, which gives x times the element-wise reciprocals, not x times
        /// the matrix inverse.
        /// </summary>
        public static Real2x2 QuotientScalar(double x, Real2x2 m)
            => new Real2x2(x / m.X11, x / m.X12, x / m.X21, x / m.X22);

        public static Real3x3 QuotientScalar(Real3x3 m, double x)
            => new Real3x3(m.X11 / x, m.X12 / x, m.X13 / x,
                           m.X21 / x, m.X22 / x, m.X23 / x,
                           m.X31 / x, m.X32 / x, m.X33 / x);

        public static Real3x3 QuotientScalar(double x, Real3x3 m)
            => new Real3x3(x / m.X11, x / m.X12, x / m.X13,
                           x / m.X21, x / m.X22, x / m.X23,
                           x / m.X31, x / m.X32, x / m.X33);

        public static Real4x4 QuotientScalar(Real4x4 m, double x)
            => new Real4x4(m.X11 / x, m.X12 / x, m.X13 / x, m.X14 / x,
                           m.X21 / x, m.X22 / x, m.X23 / x, m.X24 / x,
                           m.X31 / x, m.X32 / x, m.X33 / x, m.X34 / x,
                           m.X41 / x, m.X42 / x, m.X43 / x, m.X44 / x);

        public static Real4x4 QuotientScalar(double x, Real4x4 m)
            => new Real4x4(x / m.X11, x / m.X12, x / m.X13, x / m.X14,
                           x / m.X21, x / m.X22, x / m.X23, x / m.X24,
                           x / m.X31, x / m.X32, x / m.X33, x / m.X34,
                           x / m.X41, x / m.X42, x / m.X43, x / m.X44);

        /// <summary>
        /// Divides each component by x: for x = 2, components (2, 4, 6, 8) become (1, 2, 3, 4). A
        /// zero x gives infinities or NaN.
        /// </summary>
        public static Quaternion QuotientScalar(Quaternion q, double x)
            => new Quaternion(q.X / x, q.Y / x, q.Z / x, q.W / x);

        /// <summary>
        /// Divides x by each component separately. This is not x times the quaternion inverse.
        /// </summary>
        public static Quaternion QuotientScalar(double x, Quaternion q)
            => new Quaternion(x / q.X, x / q.Y, x / q.Z, x / q.W);

        #endregion

        /// <summary>
        /// Wraps n into the span starting at min with width max − min by subtracting whole spans.
        /// For example, 7 with min 0 and max 3 gives 7 − 2·3 = 1, and −1 gives −1 + 3 = 2, since the
        /// long QuotientFloor floors. Equal bounds throw DivideByZeroException.
        /// </summary>
        public static long Repeat(this long n, long min, long max)
            => n - (QuotientFloor(n - min, max - min) * (max - min));

        /// <summary>
        /// Same subtraction as the long overload, but in double, as an extension on double with a
        /// default span of [0, 1). When max &gt; min the result lies in [min, max): 2.5 gives 2.5 −
        /// 2 = 0.5, and −0.25 gives −0.25 − (−1) = 0.75. Rounding can still land exactly on max, as
        /// with x = −1e−20, where 1 − 1e−20 rounds to 1. Equal bounds give 0/0 = NaN, so the result
        /// is NaN instead of an exception.
        /// </summary>
        public static double Repeat(this double x, double min = 0, double max = 1)
            => x - (QuotientFloor(x - min, max - min) * (max - min));

        /// <summary>
        /// Applies the double formula to X and Y with one shared span. When max is below min the
        /// width is negative and each result falls in (max, min]. For example, min 1 and max 0 map
        /// 0 to 1.
        /// </summary>
        public static Real2 Repeat(Real2 v, double min = 0, double max = 1)
            => new Real2(v.X - (QuotientFloor(v.X - min, max - min) * (max - min)), v.Y - (QuotientFloor(v.Y - min, max - min) * (max - min)));

        /// <summary>
        /// Each axis uses its own span from min and max. An axis whose bounds are equal yields NaN
        /// on that axis, because its floor quotient is an infinity or NaN that is then multiplied
        /// by 0.
        /// </summary>
        public static Real2 Repeat(Real2 v, Real2 min, Real2 max)
            => new Real2(v.X - (QuotientFloor(v.X - min.X, max.X - min.X) * (max.X - min.X)), v.Y - (QuotientFloor(v.Y - min.Y, max.Y - min.Y) * (max.Y - min.Y)));

        /// <summary>
        /// Shared scalar span over X, Y and Z, with no check for equal bounds.
        /// </summary>
        public static Real3 Repeat(Real3 v, double min = 0, double max = 1)
            => new Real3(v.X - (QuotientFloor(v.X - min, max - min) * (max - min)), v.Y - (QuotientFloor(v.Y - min, max - min) * (max - min)), v.Z - (QuotientFloor(v.Z - min, max - min) * (max - min)));

        /// <summary>
        /// Each axis checks for equal bounds first and subtracts 0 there, so that axis passes
        /// through unchanged instead of becoming NaN. Example: v = (5, 5, 5), min = (0, 2, 0), max
        /// = (2, 2, 3) gives (5 − 2·2, 5, 5 − 1·3) = (1, 5, 2). Only this vector-bounds overload
        /// has the check.
        /// </summary>
        public static Real3 Repeat(Real3 v, Real3 min, Real3 max)
            => new Real3(v.X - (max.X == min.X ? 0 : QuotientFloor(v.X - min.X, max.X - min.X) * (max.X - min.X)), v.Y - (max.Y == min.Y ? 0 : QuotientFloor(v.Y - min.Y, max.Y - min.Y) * (max.Y - min.Y)), v.Z - (max.Z == min.Z ? 0 : QuotientFloor(v.Z - min.Z, max.Z - min.Z) * (max.Z - min.Z)));

        /// <summary>
        /// Shared scalar span over all four components, with no check for equal bounds.
        /// </summary>
        public static Real4 Repeat(Real4 v, double min = 0, double max = 1)
            => new Real4(v.X - (QuotientFloor(v.X - min, max - min) * (max - min)), v.Y - (QuotientFloor(v.Y - min, max - min) * (max - min)), v.Z - (QuotientFloor(v.Z - min, max - min) * (max - min)), v.W - (QuotientFloor(v.W - min, max - min) * (max - min)));

        /// <summary>
        /// Per-axis spans for four components. Equal bounds on an axis give NaN there, unlike the
        /// Real3 vector-bounds overload.
        /// </summary>
        public static Real4 Repeat(Real4 v, Real4 min, Real4 max)
            => new Real4(v.X - (QuotientFloor(v.X - min.X, max.X - min.X) * (max.X - min.X)), v.Y - (QuotientFloor(v.Y - min.Y, max.Y - min.Y) * (max.Y - min.Y)), v.Z - (QuotientFloor(v.Z - min.Z, max.Z - min.Z) * (max.Z - min.Z)), v.W - (QuotientFloor(v.W - min.W, max.W - min.W) * (max.W - min.W)));

        /// <summary>
        /// Rotates v without a full quaternion product. With u = q.XYZ, w = q.W and ProductCross as
        /// the cross product, v + 2w(u × v) + 2u × (u × v) equals q v q⁻¹ only when q has unit
        /// length. The method uses q as given, so a non-unit q does not give a pure rotation.
        /// </summary>
        public static Real3 Rotate(Quaternion q, Real3 v)
        {
            // t holds 2(u × v) and is reused both for the W term and for the second cross product.
            var t = 2d * ProductCross(q.XYZ, v);

            // Example: X = 0, Y = 0, Z = sin 45°, W = cos 45°, a 90° turn about Z, maps v = (1, 0,
            // 0) to (1, 0, 0) + (0, 1, 0) + (−1, 0, 0) = (0, 1, 0).
            return v + q.W * t + ProductCross(q.XYZ, t);
        }

        /// <summary>
        /// Math.Round(double, int) rounds midpoints to even, so with digits = 0, 2.5 gives 2 and
        /// 3.5 gives 4. It accepts 0 to 15 digits. The ulong is cast to int first, so a value from
        /// 16 to int.MaxValue throws ArgumentOutOfRangeException, while larger values are first cut
        /// to their low 32 bits in an unchecked context.
        /// </summary>
        public static double Round(double x, ulong digits = 0)
            => System.Math.Round(x, (int)digits);

        /// <summary>
        /// Every component is rounded with the same digit count and midpoint rule, so the same
        /// digit limits apply.
        /// </summary>
        public static Real2 Round(Real2 v, ulong digits = 0)
            => new Real2(System.Math.Round(v.X1, (int)digits), System.Math.Round(v.X2, (int)digits));

        public static Real3 Round(Real3 v, ulong digits = 0)
            => new Real3(System.Math.Round(v.X1, (int)digits), System.Math.Round(v.X2, (int)digits), System.Math.Round(v.X3, (int)digits));

        public static Real4 Round(Real4 v, ulong digits = 0)
            => new Real4(System.Math.Round(v.X1, (int)digits), System.Math.Round(v.X2, (int)digits), System.Math.Round(v.X3, (int)digits), System.Math.Round(v.X4, (int)digits));

        /// <summary>
        /// Each entry is rounded independently with the shared digit count.
        /// </summary>
        public static Real2x2 Round(Real2x2 m, ulong digits = 0)
            => new Real2x2(System.Math.Round(m.X11, (int)digits), System.Math.Round(m.X12, (int)digits),
                           System.Math.Round(m.X21, (int)digits), System.Math.Round(m.X22, (int)digits));

        public static Real3x3 Round(Real3x3 m, ulong digits = 0)
            => new Real3x3(System.Math.Round(m.X11, (int)digits), System.Math.Round(m.X12, (int)digits), System.Math.Round(m.X13, (int)digits),
                           System.Math.Round(m.X21, (int)digits), System.Math.Round(m.X22, (int)digits), System.Math.Round(m.X23, (int)digits),
                           System.Math.Round(m.X31, (int)digits), System.Math.Round(m.X32, (int)digits), System.Math.Round(m.X33, (int)digits));

        public static Real4x4 Round(Real4x4 m, ulong digits = 0)
            => new Real4x4(System.Math.Round(m.X11, (int)digits), System.Math.Round(m.X12, (int)digits), System.Math.Round(m.X13, (int)digits), System.Math.Round(m.X14, (int)digits),
                           System.Math.Round(m.X21, (int)digits), System.Math.Round(m.X22, (int)digits), System.Math.Round(m.X23, (int)digits), System.Math.Round(m.X24, (int)digits),
                           System.Math.Round(m.X31, (int)digits), System.Math.Round(m.X32, (int)digits), System.Math.Round(m.X33, (int)digits), System.Math.Round(m.X34, (int)digits),
                           System.Math.Round(m.X41, (int)digits), System.Math.Round(m.X42, (int)digits), System.Math.Round(m.X43, (int)digits), System.Math.Round(m.X44, (int)digits));

        /// <summary>
        /// C# masks a long shift count to its low six bits, so bits = 64 shifts by 0 and bits = −1
        /// shifts by 63. Bits moved past the top are dropped and the sign can change: 1L &lt;&lt;
        /// 63 gives long.MinValue.
        /// </summary>
        public static long ShiftLeft(long n, int bits)
            => n << bits;

        /// <summary>
        /// Each component shifts by the same count, with the count masking and overflow rules of
        /// its own type.
        /// </summary>
        public static Integer2 ShiftLeft(Integer2 v, int bits)
            => new Integer2(v.N1 << bits, v.N2 << bits);

        public static Integer3 ShiftLeft(Integer3 v, int bits)
            => new Integer3(v.N1 << bits, v.N2 << bits, v.N3 << bits);

        public static Integer4 ShiftLeft(Integer4 v, int bits)
            => new Integer4(v.N1 << bits, v.N2 << bits, v.N3 << bits, v.N4 << bits);

        /// <summary>
        /// Shifts every entry by the same count, element by element.
        /// </summary>
        public static Integer2x2 ShiftLeft(Integer2x2 m, int bits)
            => new Integer2x2(m.N11 << bits, m.N12 << bits, m.N21 << bits, m.N22 << bits);

        public static Integer3x3 ShiftLeft(Integer3x3 m, int bits)
            => new Integer3x3(m.N11 << bits, m.N12 << bits, m.N13 << bits,
                              m.N21 << bits, m.N22 << bits, m.N23 << bits,
                              m.N31 << bits, m.N32 << bits, m.N33 << bits);

        public static Integer4x4 ShiftLeft(Integer4x4 m, int bits)
            => new Integer4x4(m.N11 << bits, m.N12 << bits, m.N13 << bits, m.N14 << bits,
                              m.N21 << bits, m.N22 << bits, m.N23 << bits, m.N24 << bits,
                              m.N31 << bits, m.N32 << bits, m.N33 << bits, m.N34 << bits,
                              m.N41 << bits, m.N42 << bits, m.N43 << bits, m.N44 << bits);

        /// <summary>
        /// The count is masked to six bits as for long. With no sign bit, 1UL &lt;&lt; 63 stays
        /// positive at 9223372036854775808, and higher bits are dropped.
        /// </summary>
        public static ulong ShiftLeft(ulong n, int bits)
            => n << bits;

        /// <summary>
        /// Each component shifts left by the same count, using its own type's shift.
        /// </summary>
        public static Natural2 ShiftLeft(Natural2 v, int bits)
            => new Natural2(v.N1 << bits, v.N2 << bits);

        public static Natural3 ShiftLeft(Natural3 v, int bits)
            => new Natural3(v.N1 << bits, v.N2 << bits, v.N3 << bits);

        public static Natural4 ShiftLeft(Natural4 v, int bits)
            => new Natural4(v.N1 << bits, v.N2 << bits, v.N3 << bits, v.N4 << bits);

        public static Natural2x2 ShiftLeft(Natural2x2 m, int bits)
            => new Natural2x2(m.N11 << bits, m.N12 << bits, m.N21 << bits, m.N22 << bits);

        public static Natural3x3 ShiftLeft(Natural3x3 m, int bits)
            => new Natural3x3(m.N11 << bits, m.N12 << bits, m.N13 << bits,
                              m.N21 << bits, m.N22 << bits, m.N23 << bits,
                              m.N31 << bits, m.N32 << bits, m.N33 << bits);

        public static Natural4x4 ShiftLeft(Natural4x4 m, int bits)
            => new Natural4x4(m.N11 << bits, m.N12 << bits, m.N13 << bits, m.N14 << bits,
                              m.N21 << bits, m.N22 << bits, m.N23 << bits, m.N24 << bits,
                              m.N31 << bits, m.N32 << bits, m.N33 << bits, m.N34 << bits,
                              m.N41 << bits, m.N42 << bits, m.N43 << bits, m.N44 << bits);

        /// <summary>
        /// Arithmetic shift: the sign bit is copied in, so the result rounds toward negative
        /// infinity. −7 &gt;&gt; 1 gives −4, matching QuotientFloor(−7, 2), and −1 stays −1 for any
        /// count. The count is masked to six bits as in ShiftLeft.
        /// </summary>
        public static long ShiftRight(long n, int bits)
            => n >> bits;

        /// <summary>
        /// Each component shifts right by the same count, using its type's right shift.
        /// </summary>
        public static Integer2 ShiftRight(Integer2 v, int bits)
            => new Integer2(v.N1 >> bits, v.N2 >> bits);

        public static Integer3 ShiftRight(Integer3 v, int bits)
            => new Integer3(v.N1 >> bits, v.N2 >> bits, v.N3 >> bits);

        public static Integer4 ShiftRight(Integer4 v, int bits)
            => new Integer4(v.N1 >> bits, v.N2 >> bits, v.N3 >> bits, v.N4 >> bits);

        /// <summary>
        /// Shifts every entry of the 2x2 matrix right by the same count, element by element.
        /// </summary>
        public static Integer2x2 ShiftRight(Integer2x2 m, int bits)
            => new Integer2x2(m.N11 >> bits, m.N12 >> bits, m.N21 >> bits, m.N22 >> bits);
    }
}
