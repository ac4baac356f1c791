/*
 * Holds element-wise and reducing helpers for three families of fixed-size vector and matrix
 * types: Integer types read as long, Natural types read as ulong, and Real types read as double.
 * There are also helpers for a four-part Quaternion. Each overload either builds a new value
 * element by element (Clamp, Cos, DifferenceScalar, Conjugation) or folds all elements into one
 * scalar (Component, ComponentMax, ComponentMin, ComponentProduct, ComponentSum, Determinant).
 * None of these methods reads or writes a field or changes its arguments, so calls have no
 * required order. Integer and Natural arithmetic follows C# overflow rules: it wraps in an
 * unchecked context and throws OverflowException in a checked one.
 */
namespace Ixbera.Base.Math
{
    public static partial class Function
    {
        /// <summary>
        /// Clamps each of the nine elements on its own, against the matching element of min and
        /// max. Max is applied first and Min last, so when a min element exceeds its max element,
        /// the max element wins. For example, with value 0, min 3 and max 1, Max gives 3 and Min
        /// then gives 1.
        /// </summary>
        public static Real3x3 Clamp(Real3x3 m, Real3x3 min, Real3x3 max)
        {
            return new Real3x3(
                System.Math.Min(System.Math.Max(m.X11, min.X11), max.X11),
                System.Math.Min(System.Math.Max(m.X12, min.X12), max.X12),
                System.Math.Min(System.Math.Max(m.X13, min.X13), max.X13),
                System.Math.Min(System.Math.Max(m.X21, min.X21), max.X21),
                System.Math.Min(System.Math.Max(m.X22, min.X22), max.X22),
                System.Math.Min(System.Math.Max(m.X23, min.X23), max.X23),
                System.Math.Min(System.Math.Max(m.X31, min.X31), max.X31),
                System.Math.Min(System.Math.Max(m.X32, min.X32), max.X32),
                System.Math.Min(System.Math.Max(m.X33, min.X33), max.X33));
        }

        /// <summary>
        /// Uses one pair of scalar bounds for all sixteen elements. With the defaults 0 and 1,
        /// every element is forced into the unit interval: 1.7 becomes 1, -0.2 becomes 0 and 0.4 is
        /// kept. As in the per-element overloads, max wins when min is greater than max, because
        /// Min is applied last.
        /// </summary>
        public static Real4x4 Clamp(Real4x4 m, double min = 0, double max = 1)
        {
            return new Real4x4(
                System.Math.Min(System.Math.Max(m.X11, min), max),
                System.Math.Min(System.Math.Max(m.X12, min), max),
                System.Math.Min(System.Math.Max(m.X13, min), max),
                System.Math.Min(System.Math.Max(m.X14, min), max),
                System.Math.Min(System.Math.Max(m.X21, min), max),
                System.Math.Min(System.Math.Max(m.X22, min), max),
                System.Math.Min(System.Math.Max(m.X23, min), max),
                System.Math.Min(System.Math.Max(m.X24, min), max),
                System.Math.Min(System.Math.Max(m.X31, min), max),
                System.Math.Min(System.Math.Max(m.X32, min), max),
                System.Math.Min(System.Math.Max(m.X33, min), max),
                System.Math.Min(System.Math.Max(m.X34, min), max),
                System.Math.Min(System.Math.Max(m.X41, min), max),
                System.Math.Min(System.Math.Max(m.X42, min), max),
                System.Math.Min(System.Math.Max(m.X43, min), max),
                System.Math.Min(System.Math.Max(m.X44, min), max));
        }

        /// <summary>
        /// Works like the Real3x3 overload, but over sixteen elements, each with its own bound
        /// taken from the same position in min and max. The bounds are not checked against each
        /// other. If min.X11 is 5 and max.X11 is 2, X11 always comes out as 2.
        /// </summary>
        public static Real4x4 Clamp(Real4x4 m, Real4x4 min, Real4x4 max)
        {
            return new Real4x4(
                System.Math.Min(System.Math.Max(m.X11, min.X11), max.X11),
                System.Math.Min(System.Math.Max(m.X12, min.X12), max.X12),
                System.Math.Min(System.Math.Max(m.X13, min.X13), max.X13),
                System.Math.Min(System.Math.Max(m.X14, min.X14), max.X14),
                System.Math.Min(System.Math.Max(m.X21, min.X21), max.X21),
                System.Math.Min(System.Math.Max(m.X22, min.X22), max.X22),
                System.Math.Min(System.Math.Max(m.X23, min.X23), max.X23),
                System.Math.Min(System.Math.Max(m.X24, min.X24), max.X24),
                System.Math.Min(System.Math.Max(m.X31, min.X31), max.X31),
                System.Math.Min(System.Math.Max(m.X32, min.X32), max.X32),
                System.Math.Min(System.Math.Max(m.X33, min.X33), max.X33),
                System.Math.Min(System.Math.Max(m.X34, min.X34), max.X34),
                System.Math.Min(System.Math.Max(m.X41, min.X41), max.X41),
                System.Math.Min(System.Math.Max(m.X42, min.X42), max.X42),
                System.Math.Min(System.Math.Max(m.X43, min.X43), max.X43),
                System.Math.Min(System.Math.Max(m.X44, min.X44), max.X44));
        }

        /// <summary>
        /// Clamps X, Y, Z and W one by one, without treating the quaternion as a rotation. The
        /// result is therefore not normalised. For example, (0, 0, 0, 1) clamped with a max W of
        /// 0.5 becomes (0, 0, 0, 0.5), whose length is 0.5, not 1.
        /// </summary>
        public static Quaternion Clamp(Quaternion v, Quaternion min, Quaternion max)
        {
            return new Quaternion(
                System.Math.Min(System.Math.Max(v.X, min.X), max.X),
                System.Math.Min(System.Math.Max(v.Y, min.Y), max.Y),
                System.Math.Min(System.Math.Max(v.Z, min.Z), max.Z),
                System.Math.Min(System.Math.Max(v.W, min.W), max.W));
        }

        /// <summary>
        /// Forwards to the type's single-index indexer, which takes a ulong. The valid range of
        /// index and what happens outside it are decided by that indexer, not here.
        /// </summary>
        public static long Component(Integer2 v, ulong index)
        {
            return v[index];
        }

        public static long Component(Integer3 v, ulong index)
        {
            return v[index];
        }

        public static long Component(Integer4 v, ulong index)
        {
            return v[index];
        }

        /// <summary>
        /// Matrix overloads take one flat index, not a row and column pair. Which element a given
        /// index picks is decided by the matrix type's indexer. The loops in ComponentMax and
        /// ComponentMin use the separate two-index indexer instead.
        /// </summary>
        public static long Component(Integer2x2 m, ulong index)
        {
            return m[index];
        }

        public static long Component(Integer3x3 m, ulong index)
        {
            return m[index];
        }

        public static long Component(Integer4x4 m, ulong index)
        {
            return m[index];
        }

        /// <summary>
        /// Natural overloads mirror the Integer ones, but return the element as ulong.
        /// </summary>
        public static ulong Component(Natural2 v, ulong index)
        {
            return v[index];
        }

        public static ulong Component(Natural3 v, ulong index)
        {
            return v[index];
        }

        public static ulong Component(Natural4 v, ulong index)
        {
            return v[index];
        }

        public static ulong Component(Natural2x2 m, ulong index)
        {
            return m[index];
        }

        public static ulong Component(Natural3x3 m, ulong index)
        {
            return m[index];
        }

        public static ulong Component(Natural4x4 m, ulong index)
        {
            return m[index];
        }

        /// <summary>
        /// Real overloads mirror the Integer and Natural ones, but return double.
        /// </summary>
        public static double Component(Real2 v, ulong index)
        {
            return v[index];
        }

        public static double Component(Real3 v, ulong index)
        {
            return v[index];
        }

        public static double Component(Real4 v, ulong index)
        {
            return v[index];
        }

        public static double Component(Real2x2 m, ulong index)
        {
            return m[index];
        }

        public static double Component(Real3x3 m, ulong index)
        {
            return m[index];
        }

        public static double Component(Real4x4 m, ulong index)
        {
            return m[index];
        }

        /// <summary>
        /// Vector maxima are built from nested calls to System.Math.Max, with no loop. For example,
        /// Integer3 (4, -9, 6) gives Max(-9, 6) = 6 and then Max(4, 6) = 6.
        /// </summary>
        public static long ComponentMax(Integer2 v)
        {
            return System.Math.Max(v.N1, v.N2);
        }

        public static long ComponentMax(Integer3 v)
        {
            return System.Math.Max(v.N1, System.Math.Max(v.N2, v.N3));
        }

        public static long ComponentMax(Integer4 v)
        {
            return System.Math.Max(v.N1, System.Math.Max(v.N2,
                System.Math.Max(v.N3, v.N4)));
        }

        /// <summary>
        /// The running result is seeded with long.MinValue, which no long element can be below. The
        /// first element therefore replaces the seed, unless it equals that value. Trace for [[3,
        /// -1], [7, 2]]: MinValue, then 3, stays 3, then 7, stays 7. The result is 7.
        /// </summary>
        public static long ComponentMax(Integer2x2 m)
        {
            var result = long.MinValue;
            // The outer loop walks the first index and the inner loop the second, so all four
            // elements pass through the comparison. The strict > keeps the earlier value when two
            // elements tie, which does not change the result.
            for (ulong i = 0; 2 > i; ++i)
                for (ulong j = 0; 2 > j; ++j)
                    result = m[i, j] > result ? m[i, j] : result;
            return result;
        }

        /// <summary>
        /// Same seed-and-scan method as the 2x2 overload, with both loop bounds raised to 3, so all
        /// nine elements are compared.
        /// </summary>
        public static long ComponentMax(Integer3x3 m)
        {
            var result = long.MinValue;
            for (ulong i = 0; 3 > i; ++i)
                for (ulong j = 0; 3 > j; ++j)
                    result = m[i, j] > result ? m[i, j] : result;
            return result;
        }

        /// <summary>
        /// Same method with bounds of 4, scanning all sixteen elements in the order of the first
        /// index, then the second.
        /// </summary>
        public static long ComponentMax(Integer4x4 m)
        {
            var result = long.MinValue;
            for (ulong i = 0; 4 > i; ++i)
                for (ulong j = 0; 4 > j; ++j)
                    result = m[i, j] > result ? m[i, j] : result;
            return result;
        }

        /// <summary>
        /// Natural vector maxima use the ulong overload of System.Math.Max, so components are
        /// compared as unsigned values.
        /// </summary>
        public static ulong ComponentMax(Natural2 v)
        {
            return System.Math.Max(v.N1, v.N2);
        }

        public static ulong ComponentMax(Natural3 v)
        {
            return System.Math.Max(v.N1, System.Math.Max(v.N2, v.N3));
        }

        public static ulong ComponentMax(Natural4 v)
        {
            return System.Math.Max(v.N1, System.Math.Max(v.N2,
                System.Math.Max(v.N3, v.N4)));
        }

        /// <summary>
        /// The seed is 0, the smallest ulong, which plays the role that long.MinValue plays for
        /// Integer matrices. A matrix whose elements are all 0 returns 0.
        /// </summary>
        public static ulong ComponentMax(Natural2x2 m)
        {
            ulong result = 0;
            for (ulong i = 0; 2 > i; ++i)
                for (ulong j = 0; 2 > j; ++j)
                    result = m[i, j] > result ? m[i, j] : result;
            return result;
        }

        public static ulong ComponentMax(Natural3x3 m)
        {
            ulong result = 0;
            for (ulong i = 0; 3 > i; ++i)
                for (ulong j = 0; 3 > j; ++j)
                    result = m[i, j] > result ? m[i, j] : result;
            return result;
        }

        public static ulong ComponentMax(Natural4x4 m)
        {
            ulong result = 0;
            for (ulong i = 0; 4 > i; ++i)
                for (ulong j = 0; 4 > j; ++j)
                    result = m[i, j] > result ? m[i, j] : result;
            return result;
        }

        /// <summary>
        /// Real vector maxima use the double overload of System.Math.Max, nested from the last
        /// component outward.
        /// </summary>
        public static double ComponentMax(Real2 v)
        {
            return System.Math.Max(v.X1, v.X2);
        }

        public static double ComponentMax(Real3 v)
        {
            return System.Math.Max(v.X1, System.Math.Max(v.X2, v.X3));
        }

        public static double ComponentMax(Real4 v)
        {
            return System.Math.Max(v.X1, System.Math.Max(v.X2,
                System.Math.Max(v.X3, v.X4)));
        }

        /// <summary>
        /// The seed is double.MinValue, the most negative finite double, and the scan replaces it
        /// with any larger element. For [[0.5, -2], [1.5, 1]], the result goes from the seed to
        /// 0.5, then 1.5, and stays at 1.5.
        /// </summary>
        public static double ComponentMax(Real2x2 m)
        {
            var result = double.MinValue;
            for (ulong i = 0; 2 > i; ++i)
                for (ulong j = 0; 2 > j; ++j)
                    result = m[i, j] > result ? m[i, j] : result;
            return result;
        }

        public static double ComponentMax(Real3x3 m)
        {
            var result = double.MinValue;
            for (ulong i = 0; 3 > i; ++i)
                for (ulong j = 0; 3 > j; ++j)
                    result = m[i, j] > result ? m[i, j] : result;
            return result;
        }

        public static double ComponentMax(Real4x4 m)
        {
            var result = double.MinValue;
            for (ulong i = 0; 4 > i; ++i)
                for (ulong j = 0; 4 > j; ++j)
                    result = m[i, j] > result ? m[i, j] : result;
            return result;
        }

        /// <summary>
        /// Mirror of the ComponentMax vector overloads, using System.Math.Min. For example,
        /// Integer2 (4, -9) gives -9.
        /// </summary>
        public static long ComponentMin(Integer2 v)
        {
            return System.Math.Min(v.N1, v.N2);
        }

        public static long ComponentMin(Integer3 v)
        {
            return System.Math.Min(v.N1, System.Math.Min(v.N2, v.N3));
        }

        public static long ComponentMin(Integer4 v)
        {
            return System.Math.Min(v.N1,
                System.Math.Min(v.N2, System.Math.Min(v.N3, v.N4)));
        }

        /// <summary>
        /// The seed is long.MaxValue, which no element can exceed, and the strict &lt; keeps the
        /// smaller value. Trace for [[3, -1], [7, 2]]: MaxValue, then 3, then -1. Later elements 7
        /// and 2 do not replace it, so the result is -1.
        /// </summary>
        public static long ComponentMin(Integer2x2 m)
        {
            var result = long.MaxValue;
            for (ulong i = 0; 2 > i; ++i)
                for (ulong j = 0; 2 > j; ++j)
                    result = m[i, j] < result ? m[i, j] : result;
            return result;
        }

        /// <summary>
        /// Same scan as the 2x2 overload, over all nine elements.
        /// </summary>
        public static long ComponentMin(Integer3x3 m)
        {
            var result = long.MaxValue;
            for (ulong i = 0; 3 > i; ++i)
                for (ulong j = 0; 3 > j; ++j)
                    result = m[i, j] < result ? m[i, j] : result;
            return result;
        }

        /// <summary>
        /// Same scan as the 2x2 overload, over all sixteen elements.
        /// </summary>
        public static long ComponentMin(Integer4x4 m)
        {
            var result = long.MaxValue;
            for (ulong i = 0; 4 > i; ++i)
                for (ulong j = 0; 4 > j; ++j)
                    result = m[i, j] < result ? m[i, j] : result;
            return result;
        }

        public static ulong ComponentMin(Natural2 v)
        {
            return System.Math.Min(v.N1, v.N2);
        }

        public static ulong ComponentMin(Natural3 v)
        {
            return System.Math.Min(v.N1, System.Math.Min(v.N2, v.N3));
        }

        public static ulong ComponentMin(Natural4 v)
        {
            return System.Math.Min(v.N1,
                System.Math.Min(v.N2, System.Math.Min(v.N3, v.N4)));
        }

        /// <summary>
        /// The seed is ulong.MaxValue, the largest ulong. A Natural matrix filled with
        /// ulong.MaxValue therefore returns that same value.
        /// </summary>
        public static ulong ComponentMin(Natural2x2 m)
        {
            var result = ulong.MaxValue;
            for (ulong i = 0; 2 > i; ++i)
                for (ulong j = 0; 2 > j; ++j)
                    result = m[i, j] < result ? m[i, j] : result;
            return result;
        }

        public static ulong ComponentMin(Natural3x3 m)
        {
            var result = ulong.MaxValue;
            for (ulong i = 0; 3 > i; ++i)
                for (ulong j = 0; 3 > j; ++j)
                    result = m[i, j] < result ? m[i, j] : result;
            return result;
        }

        public static ulong ComponentMin(Natural4x4 m)
        {
            var result = ulong.MaxValue;
            for (ulong i = 0; 4 > i; ++i)
                for (ulong j = 0; 4 > j; ++j)
                    result = m[i, j] < result ? m[i, j] : result;
            return result;
        }

        /// <summary>
        /// Real vector minima use the double overload of System.Math.Min.
        /// </summary>
        public static double ComponentMin(Real2 v)
        {
            return System.Math.Min(v.X1, v.X2);
        }

        public static double ComponentMin(Real3 v)
        {
            return System.Math.Min(v.X1, System.Math.Min(v.X2, v.X3));
        }

        public static double ComponentMin(Real4 v)
        {
            return System.Math.Min(v.X1, System.Math.Min(v.X2,
                System.Math.Min(v.X3, v.X4)));
        }

        /// <summary>
        /// The seed is double.MaxValue, the largest finite double. Every element below it replaces
        /// it during the scan.
        /// </summary>
        public static double ComponentMin(Real2x2 m)
        {
            var result = double.MaxValue;
            for (ulong i = 0; 2 > i; ++i)
                for (ulong j = 0; 2 > j; ++j)
                    result = m[i, j] < result ? m[i, j] : result;
            return result;
        }

        public static double ComponentMin(Real3x3 m)
        {
            var result = double.MaxValue;
            for (ulong i = 0; 3 > i; ++i)
                for (ulong j = 0; 3 > j; ++j)
                    result = m[i, j] < result ? m[i, j] : result;
            return result;
        }

        public static double ComponentMin(Real4x4 m)
        {
            var result = double.MaxValue;
            for (ulong i = 0; 4 > i; ++i)
                for (ulong j = 0; 4 > j; ++j)
                    result = m[i, j] < result ? m[i, j] : result;
            return result;
        }

        /// <summary>
        /// Multiplies the components left to right in long arithmetic. Integer3 (2, -3, 4) gives 2
        /// * -3 = -6, then -6 * 4 = -24. Any zero component makes the result 0. A product beyond
        /// the long range wraps or throws, depending on the checked context.
        /// </summary>
        public static long ComponentProduct(Integer2 v)
        {
            return v.N1 * v.N2;
        }

        public static long ComponentProduct(Integer3 v)
        {
            return v.N1 * v.N2 * v.N3;
        }

        public static long ComponentProduct(Integer4 v)
        {
            return v.N1 * v.N2 * v.N3 * v.N4;
        }

        /// <summary>
        /// Matrix products multiply every element, written row by row, so a 4x4 multiplies sixteen
        /// factors. This is not a determinant. For [[1, 2], [3, 4]] the result is 24.
        /// </summary>
        public static long ComponentProduct(Integer2x2 m)
        {
            return m.N11 * m.N12 * m.N21 * m.N22;
        }

        public static long ComponentProduct(Integer3x3 m)
        {
            return m.N11 * m.N12 * m.N13 * m.N21 * m.N22 * m.N23 *
                m.N31 * m.N32 * m.N33;
        }

        public static long ComponentProduct(Integer4x4 m)
        {
            return m.N11 * m.N12 * m.N13 * m.N14 * m.N21 * m.N22 * m.N23 * m.N24 *
                m.N31 * m.N32 * m.N33 * m.N34 * m.N41 * m.N42 * m.N43 * m.N44;
        }

        /// <summary>
        /// Natural products use ulong arithmetic. They stay non-negative, but wrap or throw once
        /// they pass ulong.MaxValue, as the Integer versions do with long.
        /// </summary>
        public static ulong ComponentProduct(Natural2 v)
        {
            return v.N1 * v.N2;
        }

        public static ulong ComponentProduct(Natural3 v)
        {
            return v.N1 * v.N2 * v.N3;
        }

        public static ulong ComponentProduct(Natural4 v)
        {
            return v.N1 * v.N2 * v.N3 * v.N4;
        }

        public static ulong ComponentProduct(Natural2x2 m)
        {
            return m.N11 * m.N12 * m.N21 * m.N22;
        }

        public static ulong ComponentProduct(Natural3x3 m)
        {
            return m.N11 * m.N12 * m.N13 * m.N21 * m.N22 * m.N23 *
                m.N31 * m.N32 * m.N33;
        }

        public static ulong ComponentProduct(Natural4x4 m)
        {
            return m.N11 * m.N12 * m.N13 * m.N14 * m.N21 * m.N22 * m.N23 * m.N24 *
                m.N31 * m.N32 * m.N33 * m.N34 * m.N41 * m.N42 * m.N43 * m.N44;
        }

        /// <summary>
        /// Real products are floating-point. A product too large for the type goes to infinity
        /// instead of wrapping, unlike the Integer and Natural families.
        /// </summary>
        public static double ComponentProduct(Real2 v)
        {
            return v.X1 * v.X2;
        }

        public static double ComponentProduct(Real3 v)
        {
            return v.X1 * v.X2 * v.X3;
        }

        public static double ComponentProduct(Real4 v)
        {
            return v.X1 * v.X2 * v.X3 * v.X4;
        }

        public static double ComponentProduct(Real2x2 m)
        {
            return m.X11 * m.X12 * m.X21 * m.X22;
        }

        public static double ComponentProduct(Real3x3 m)
        {
            return m.X11 * m.X12 * m.X13 * m.X21 * m.X22 * m.X23 *
                m.X31 * m.X32 * m.X33;
        }

        public static double ComponentProduct(Real4x4 m)
        {
            return m.X11 * m.X12 * m.X13 * m.X14 * m.X21 * m.X22 * m.X23 * m.X24 *
                m.X31 * m.X32 * m.X33 * m.X34 * m.X41 * m.X42 * m.X43 * m.X44;
        }

        /// <summary>
        /// Adds the components left to right in long arithmetic. Integer3 (5, -2, 4) gives 3, then
        /// 7. Sums beyond the long range follow the same overflow rule as the products.
        /// </summary>
        public static long ComponentSum(Integer2 v)
        {
            return v.N1 + v.N2;
        }

        public static long ComponentSum(Integer3 v)
        {
            return v.N1 + v.N2 + v.N3;
        }

        public static long ComponentSum(Integer4 v)
        {
            return v.N1 + v.N2 + v.N3 + v.N4;
        }

        /// <summary>
        /// Matrix sums cover every element, not only the diagonal. For [[1, 2], [3, 4]] the result
        /// is 1 + 2 + 3 + 4 = 10.
        /// </summary>
        public static long ComponentSum(Integer2x2 m)
        {
            return m.N11 + m.N12 + m.N21 + m.N22;
        }

        public static long ComponentSum(Integer3x3 m)
        {
            return m.N11 + m.N12 + m.N13 + m.N21 + m.N22 + m.N23 +
                m.N31 + m.N32 + m.N33;
        }

        public static long ComponentSum(Integer4x4 m)
        {
            return m.N11 + m.N12 + m.N13 + m.N14 + m.N21 + m.N22 + m.N23 + m.N24 +
                m.N31 + m.N32 + m.N33 + m.N34 + m.N41 + m.N42 + m.N43 + m.N44;
        }

        /// <summary>
        /// Natural sums are done in ulong. Sums past ulong.MaxValue wrap in an unchecked context
        /// and throw in a checked one.
        /// </summary>
        public static ulong ComponentSum(Natural2 v)
        {
            return v.N1 + v.N2;
        }

        public static ulong ComponentSum(Natural3 v)
        {
            return v.N1 + v.N2 + v.N3;
        }

        public static ulong ComponentSum(Natural4 v)
        {
            return v.N1 + v.N2 + v.N3 + v.N4;
        }

        public static ulong ComponentSum(Natural2x2 m)
        {
            return m.N11 + m.N12 + m.N21 + m.N22;
        }

        public static ulong ComponentSum(Natural3x3 m)
        {
            return m.N11 + m.N12 + m.N13 + m.N21 + m.N22 + m.N23 +
                m.N31 + m.N32 + m.N33;
        }

        public static ulong ComponentSum(Natural4x4 m)
        {
            return m.N11 + m.N12 + m.N13 + m.N14 + m.N21 + m.N22 + m.N23 + m.N24 +
                m.N31 + m.N32 + m.N33 + m.N34 + m.N41 + m.N42 + m.N43 + m.N44;
        }

        /// <summary>
        /// Real sums are added strictly left to right. With values of very different sizes, that
        /// order decides how rounding falls.
        /// </summary>
        public static double ComponentSum(Real2 v)
        {
            return v.X1 + v.X2;
        }

        public static double ComponentSum(Real3 v)
        {
            return v.X1 + v.X2 + v.X3;
        }

        public static double ComponentSum(Real4 v)
        {
            return v.X1 + v.X2 + v.X3 + v.X4;
        }

        public static double ComponentSum(Real2x2 m)
        {
            return m.X11 + m.X12 + m.X21 + m.X22;
        }

        public static double ComponentSum(Real3x3 m)
        {
            return m.X11 + m.X12 + m.X13 + m.X21 + m.X22 + m.X23 +
                m.X31 + m.X32 + m.X33;
        }

        public static double ComponentSum(Real4x4 m)
        {
            return m.X11 + m.X12 + m.X13 + m.X14 + m.X21 + m.X22 + m.X23 + m.X24 +
                m.X31 + m.X32 + m.X33 + m.X34 + m.X41 + m.X42 + m.X43 + m.X44;
        }

        /// <summary>
        /// Negates X, Y and Z and keeps W, so W acts as the scalar part. For example, (1, 2, 3, 4)
        /// becomes (-1, -2, -3, 4). For a unit quaternion, the conjugate is also its inverse.
        /// </summary>
        public static Quaternion Conjugation(Quaternion q)
        {
            return new Quaternion(-q.X, -q.Y, -q.Z, q.W);
        }

        /// <summary>
        /// System.Math.Cos takes its argument in radians. For example, Cos(Math.PI) is -1.
        /// </summary>
        public static double Cos(double x)
        {
            return System.Math.Cos(x);
        }

        /// <summary>
        /// Vector overloads apply the scalar cosine to each component on its own.
        /// </summary>
        public static Real2 Cos(Real2 v)
        {
            return new Real2(
                System.Math.Cos(v.X1),
                System.Math.Cos(v.X2));
        }

        public static Real3 Cos(Real3 v)
        {
            return new Real3(
                System.Math.Cos(v.X1),
                System.Math.Cos(v.X2),
                System.Math.Cos(v.X3));
        }

        public static Real4 Cos(Real4 v)
        {
            return new Real4(
                System.Math.Cos(v.X1),
                System.Math.Cos(v.X2),
                System.Math.Cos(v.X3),
                System.Math.Cos(v.X4));
        }

        /// <summary>
        /// Takes the cosine of each element on its own; this is not the matrix cosine series. The
        /// identity matrix becomes cos 1 (about 0.5403) on the diagonal, and cos 0 = 1 off it.
        /// </summary>
        public static Real2x2 Cos(Real2x2 m)
        {
            return new Real2x2(
                System.Math.Cos(m.X11),
                System.Math.Cos(m.X12),
                System.Math.Cos(m.X21),
                System.Math.Cos(m.X22));
        }

        public static Real3x3 Cos(Real3x3 m)
        {
            return new Real3x3(
                System.Math.Cos(m.X11),
                System.Math.Cos(m.X12),
                System.Math.Cos(m.X13),
                System.Math.Cos(m.X21),
                System.Math.Cos(m.X22),
                System.Math.Cos(m.X23),
                System.Math.Cos(m.X31),
                System.Math.Cos(m.X32),
                System.Math.Cos(m.X33));
        }

        public static Real4x4 Cos(Real4x4 m)
        {
            return new Real4x4(
                System.Math.Cos(m.X11),
                System.Math.Cos(m.X12),
                System.Math.Cos(m.X13),
                System.Math.Cos(m.X14),
                System.Math.Cos(m.X21),
                System.Math.Cos(m.X22),
                System.Math.Cos(m.X23),
                System.Math.Cos(m.X24),
                System.Math.Cos(m.X31),
                System.Math.Cos(m.X32),
                System.Math.Cos(m.X33),
                System.Math.Cos(m.X34),
                System.Math.Cos(m.X41),
                System.Math.Cos(m.X42),
                System.Math.Cos(m.X43),
                System.Math.Cos(m.X44));
        }

        /// <summary>
        /// Uses the 2x2 formula ad - bc in long arithmetic. For [[1, 2], [3, 4]] the result is 1 *
        /// 4 - 2 * 3 = -2.
        /// </summary>
        public static long Determinant(Integer2x2 m)
        {
            return m.N11 * m.N22 - m.N12 * m.N21;
        }

        /// <summary>
        /// Expands by cofactors along the first row. The middle cofactor has its sign folded in:
        /// N23 * N31 - N21 * N33 equals -(N21 * N33 - N23 * N31). For diag(2, 3, 4), only the first
        /// term remains: 2 * (3 * 4 - 0) = 24.
        /// </summary>
        public static long Determinant(Integer3x3 m)
        {
            return m.N11 * (m.N22 * m.N33 - m.N23 * m.N32)
                + m.N12 * (m.N23 * m.N31 - m.N21 * m.N33)
                + m.N13 * (m.N21 * m.N32 - m.N22 * m.N31);
        }

        /// <summary>
        /// Sums all 24 permutation products in twelve groups. Each group fixes the columns taken
        /// from rows 1 and 2, one of the twelve ordered pairs of distinct columns. It multiplies
        /// them by a difference of two products over the remaining columns in rows 3 and 4. Each
        /// difference is ordered to match the permutation's sign. For the identity, only the first
        /// group is non-zero: 1 * 1 * (1 * 1 - 0) = 1.
        /// </summary>
        public static long Determinant(Integer4x4 m)
        {
            return m.N11 * m.N22 * (m.N33 * m.N44 - m.N34 * m.N43)
                + m.N11 * m.N23 * (m.N34 * m.N42 - m.N32 * m.N44)
                + m.N11 * m.N24 * (m.N32 * m.N43 - m.N33 * m.N42)
                + m.N12 * m.N21 * (m.N34 * m.N43 - m.N33 * m.N44)
                + m.N12 * m.N23 * (m.N31 * m.N44 - m.N34 * m.N41)
                + m.N12 * m.N24 * (m.N33 * m.N41 - m.N31 * m.N43)
                + m.N13 * m.N21 * (m.N32 * m.N44 - m.N34 * m.N42)
                + m.N13 * m.N22 * (m.N34 * m.N41 - m.N31 * m.N44)
                + m.N13 * m.N24 * (m.N31 * m.N42 - m.N32 * m.N41)
                + m.N14 * m.N21 * (m.N33 * m.N42 - m.N32 * m.N43)
                + m.N14 * m.N22 * (m.N31 * m.N43 - m.N33 * m.N41)
                + m.N14 * m.N23 * (m.N32 * m.N41 - m.N31 * m.N42);
        }

        /// <summary>
        /// Uses the same formula in ulong. Because ulong cannot hold a negative value, [[1, 2], [3,
        /// 4]] gives 4 - 6. That wraps to 2^64 - 2 in an unchecked context and throws
        /// OverflowException in a checked one.
        /// </summary>
        public static ulong Determinant(Natural2x2 m)
        {
            return m.N11 * m.N22 - m.N12 * m.N21;
        }

        /// <summary>
        /// Same cofactor expansion as the Integer 3x3 overload. Any inner difference that would be
        /// negative wraps. In an unchecked context, the final value still equals the true
        /// determinant modulo 2^64.
        /// </summary>
        public static ulong Determinant(Natural3x3 m)
        {
            return m.N11 * (m.N22 * m.N33 - m.N23 * m.N32)
                + m.N12 * (m.N23 * m.N31 - m.N21 * m.N33)
                + m.N13 * (m.N21 * m.N32 - m.N22 * m.N31);
        }

        /// <summary>
        /// Same twelve groups as the Integer 4x4 overload. The same modulo-2^64 rule applies
        /// whenever an inner difference or the total would fall below zero.
        /// </summary>
        public static ulong Determinant(Natural4x4 m)
        {
            return m.N11 * m.N22 * (m.N33 * m.N44 - m.N34 * m.N43)
                + m.N11 * m.N23 * (m.N34 * m.N42 - m.N32 * m.N44)
                + m.N11 * m.N24 * (m.N32 * m.N43 - m.N33 * m.N42)
                + m.N12 * m.N21 * (m.N34 * m.N43 - m.N33 * m.N44)
                + m.N12 * m.N23 * (m.N31 * m.N44 - m.N34 * m.N41)
                + m.N12 * m.N24 * (m.N33 * m.N41 - m.N31 * m.N43)
                + m.N13 * m.N21 * (m.N32 * m.N44 - m.N34 * m.N42)
                + m.N13 * m.N22 * (m.N34 * m.N41 - m.N31 * m.N44)
                + m.N13 * m.N24 * (m.N31 * m.N42 - m.N32 * m.N41)
                + m.N14 * m.N21 * (m.N33 * m.N42 - m.N32 * m.N43)
                + m.N14 * m.N22 * (m.N31 * m.N43 - m.N33 * m.N41)
                + m.N14 * m.N23 * (m.N32 * m.N41 - m.N31 * m.N42);
        }

        /// <summary>
        /// Real determinants use the same formulas as the Integer ones, in floating point. The
        /// differences can therefore lose precision to cancellation.
        /// </summary>
        public static double Determinant(Real2x2 m)
        {
            return m.X11 * m.X22 - m.X12 * m.X21;
        }

        public static double Determinant(Real3x3 m)
        {
            return m.X11 * (m.X22 * m.X33 - m.X23 * m.X32)
                + m.X12 * (m.X23 * m.X31 - m.X21 * m.X33)
                + m.X13 * (m.X21 * m.X32 - m.X22 * m.X31);
        }

        /// <summary>
        /// Same pairing of the 24 terms as the Integer 4x4 version, written with the X elements.
        /// </summary>
        public static double Determinant(Real4x4 m)
        {
            return m.X11 * m.X22 * (m.X33 * m.X44 - m.X34 * m.X43)
                + m.X11 * m.X23 * (m.X34 * m.X42 - m.X32 * m.X44)
                + m.X11 * m.X24 * (m.X32 * m.X43 - m.X33 * m.X42)
                + m.X12 * m.X21 * (m.X34 * m.X43 - m.X33 * m.X44)
                + m.X12 * m.X23 * (m.X31 * m.X44 - m.X34 * m.X41)
                + m.X12 * m.X24 * (m.X33 * m.X41 - m.X31 * m.X43)
                + m.X13 * m.X21 * (m.X32 * m.X44 - m.X34 * m.X42)
                + m.X13 * m.X22 * (m.X34 * m.X41 - m.X31 * m.X44)
                + m.X13 * m.X24 * (m.X31 * m.X42 - m.X32 * m.X41)
                + m.X14 * m.X21 * (m.X33 * m.X42 - m.X32 * m.X43)
                + m.X14 * m.X22 * (m.X31 * m.X43 - m.X33 * m.X41)
                + m.X14 * m.X23 * (m.X32 * m.X41 - m.X31 * m.X42);
        }

        /// <summary>
        /// The scalar overload lets this name cover plain long subtraction as well, for example
        /// DifferenceScalar(5, 8) = -3.
        /// </summary>
        public static long DifferenceScalar(long n1, long n2)
        {
            return n1 - n2;
        }

        /// <summary>
        /// Subtracts the scalar from each component. Integer2 (5, 7) minus 2 gives (3, 5).
        /// </summary>
        public static Integer2 DifferenceScalar(Integer2 v, long n)
        {
            return new Integer2(v.N1 - n, v.N2 - n);
        }

        /// <summary>
        /// The operand order is reversed: each component is subtracted from the scalar. 2 minus
        /// Integer2 (5, 7) gives (-3, -5), the negation of the other overload's result.
        /// </summary>
        public static Integer2 DifferenceScalar(long n, Integer2 v)
        {
            return new Integer2(n - v.N1, n - v.N2);
        }

        public static Integer3 DifferenceScalar(Integer3 v, long n)
        {
            return new Integer3(v.N1 - n, v.N2 - n, v.N3 - n);
        }

        public static Integer3 DifferenceScalar(long n, Integer3 v)
        {
            return new Integer3(n - v.N1, n - v.N2, n - v.N3);
        }

        public static Integer4 DifferenceScalar(Integer4 v, long n)
        {
            return new Integer4(v.N1 - n, v.N2 - n, v.N3 - n, v.N4 - n);
        }

        public static Integer4 DifferenceScalar(long n, Integer4 v)
        {
            return new Integer4(n - v.N1, n - v.N2, n - v.N3, n - v.N4);
        }

        /// <summary>
        /// Matrix overloads pass the constructor arguments row by row, N11, N12, N21, N22, so each
        /// result element stays in its original position.
        /// </summary>
        public static Integer2x2 DifferenceScalar(Integer2x2 m, long n)
        {
            return new Integer2x2(m.N11 - n, m.N12 - n, m.N21 - n, m.N22 - n);
        }

        public static Integer2x2 DifferenceScalar(long n, Integer2x2 m)
        {
            return new Integer2x2(n - m.N11, n - m.N12, n - m.N21, n - m.N22);
        }

        public static Integer3x3 DifferenceScalar(Integer3x3 m, long n)
        {
            return new Integer3x3(
                m.N11 - n, m.N12 - n, m.N13 - n,
                m.N21 - n, m.N22 - n, m.N23 - n,
                m.N31 - n, m.N32 - n, m.N33 - n);
        }

        /// <summary>
        /// Scalar-first matrix form: each element becomes n minus that element, for all nine
        /// positions.
        /// </summary>
        public static Integer3x3 DifferenceScalar(long n, Integer3x3 m)
        {
            return new Integer3x3(
                n - m.N11, n - m.N12, n - m.N13,
                n - m.N21, n - m.N22, n - m.N23,
                n - m.N31, n - m.N32, n - m.N33);
        }

        public static Integer4x4 DifferenceScalar(Integer4x4 m, long n)
        {
            return new Integer4x4(
                m.N11 - n, m.N12 - n, m.N13 - n, m.N14 - n,
                m.N21 - n, m.N22 - n, m.N23 - n, m.N24 - n,
                m.N31 - n, m.N32 - n, m.N33 - n, m.N34 - n,
                m.N41 - n, m.N42 - n, m.N43 - n, m.N44 - n);
        }

        public static Integer4x4 DifferenceScalar(long n, Integer4x4 m)
        {
            return new Integer4x4(
                n - m.N11, n - m.N12, n - m.N13, n - m.N14,
                n - m.N21, n - m.N22, n - m.N23, n - m.N24,
                n - m.N31, n - m.N32, n - m.N33, n - m.N34,
                n - m.N41, n - m.N42, n - m.N43, n - m.N44);
        }

        /// <summary>
        /// Plain ulong subtraction. DifferenceScalar(3, 5) wraps to 2^64 - 2 in an unchecked
        /// context and throws in a checked one.
        /// </summary>
        public static ulong DifferenceScalar(ulong n1, ulong n2)
        {
            return n1 - n2;
        }

        /// <summary>
        /// Wraps or throws for any component smaller than n. Natural2 (5, 1) minus 3 gives 2 for
        /// the first component, and for the second 1 - 3 falls under the ulong overflow rule.
        /// </summary>
        public static Natural2 DifferenceScalar(Natural2 v, ulong n)
        {
            return new Natural2(v.N1 - n, v.N2 - n);
        }

        /// <summary>
        /// Here the failing case is the other way round: any component larger than n goes below
        /// zero. For example, 4 minus Natural2 (3, 6) gives 1, and 4 - 6 wraps or throws.
        /// </summary>
        public static Natural2 DifferenceScalar(ulong n, Natural2 v)
        {
            return new Natural2(n - v.N1, n - v.N2);
        }

        public static Natural3 DifferenceScalar(Natural3 v, ulong n)
        {
            return new Natural3(v.N1 - n, v.N2 - n, v.N3 - n);
        }

        public static Natural3 DifferenceScalar(ulong n, Natural3 v)
        {
            return new Natural3(n - v.N1, n - v.N2, n - v.N3);
        }

        public static Natural4 DifferenceScalar(Natural4 v, ulong n)
        {
            return new Natural4(v.N1 - n, v.N2 - n, v.N3 - n, v.N4 - n);
        }

        public static Natural4 DifferenceScalar(ulong n, Natural4 v)
        {
            return new Natural4(n - v.N1, n - v.N2, n - v.N3, n - v.N4);
        }

        public static Natural2x2 DifferenceScalar(Natural2x2 m, ulong n)
        {
            return new Natural2x2(m.N11 - n, m.N12 - n, m.N21 - n, m.N22 - n);
        }

        public static Natural2x2 DifferenceScalar(ulong n, Natural2x2 m)
        {
            return new Natural2x2(n - m.N11, n - m.N12, n - m.N21, n - m.N22);
        }

        /// <summary>
        /// Natural matrix forms follow the same per-element rule as the vectors. Each of the nine
        /// or sixteen subtractions can wrap or throw on its own.
        /// </summary>
        public static Natural3x3 DifferenceScalar(Natural3x3 m, ulong n)
        {
            return new Natural3x3(
                m.N11 - n, m.N12 - n, m.N13 - n,
                m.N21 - n, m.N22 - n, m.N23 - n,
                m.N31 - n, m.N32 - n, m.N33 - n);
        }

        public static Natural3x3 DifferenceScalar(ulong n, Natural3x3 m)
        {
            return new Natural3x3(
                n - m.N11, n - m.N12, n - m.N13,
                n - m.N21, n - m.N22, n - m.N23,
                n - m.N31, n - m.N32, n - m.N33);
        }

        public static Natural4x4 DifferenceScalar(Natural4x4 m, ulong n)
        {
            return new Natural4x4(
                m.N11 - n, m.N12 - n, m.N13 - n, m.N14 - n,
                m.N21 - n, m.N22 - n, m.N23 - n, m.N24 - n,
                m.N31 - n, m.N32 - n, m.N33 - n, m.N34 - n,
                m.N41 - n, m.N42 - n, m.N43 - n, m.N44 - n);
        }

        public static Natural4x4 DifferenceScalar(ulong n, Natural4x4 m)
        {
            return new Natural4x4(
                n - m.N11, n - m.N12, n - m.N13, n - m.N14,
                n - m.N21, n - m.N22, n - m.N23, n - m.N24,
                n - m.N31, n - m.N32, n - m.N33, n - m.N34,
                n - m.N41, n - m.N42, n - m.N43, n - m.N44);
        }

        /// <summary>
        /// Plain double subtraction, so this name also covers scalar reals, for example
        /// DifferenceScalar(1.5, 4.0) = -2.5.
        /// </summary>
        public static double DifferenceScalar(double x1, double x2)
        {
            return x1 - x2;
        }

        /// <summary>
        /// Subtracts the scalar from each component. Real2 (1.5, 3) minus 0.5 gives (1, 2.5).
        /// </summary>
        public static Real2 DifferenceScalar(Real2 v, double x)
        {
            return new Real2(v.X1 - x, v.X2 - x);
        }

        /// <summary>
        /// Subtracts each component from the scalar. 1 minus Real2 (1.5, 3) gives (-0.5, -2).
        /// </summary>
        public static Real2 DifferenceScalar(double x, Real2 v)
        {
            return new Real2(x - v.X1, x - v.X2);
        }

        public static Real3 DifferenceScalar(Real3 v, double x)
        {
            return new Real3(v.X1 - x, v.X2 - x, v.X3 - x);
        }

        public static Real3 DifferenceScalar(double x, Real3 v)
        {
            return new Real3(x - v.X1, x - v.X2, x - v.X3);
        }

        public static Real4 DifferenceScalar(Real4 v, double x)
        {
            return new Real4(v.X1 - x, v.X2 - x, v.X3 - x, v.X4 - x);
        }

        public static Real4 DifferenceScalar(double x, Real4 v)
        {
            return new Real4(x - v.X1, x - v.X2, x - v.X3, x - v.X4);
        }

        /// <summary>
        /// The matrix forms keep the row-by-row order X11, X12, X21, X22 and shift every element by
        /// the same scalar. The determinant is therefore generally not preserved.
        /// </summary>
        public static Real2x2 DifferenceScalar(Real2x2 m, double x)
        {
            return new Real2x2(m.X11 - x,m. X12 - x, m.X21 - x, m.X22 - x);
        }

        /// <summary>
        /// Scalar-first matrix form: 1 minus [[1, 2], [3, 4]] gives [[0, -1], [-2, -3]].
        /// </summary>
        public static Real2x2 DifferenceScalar(double x, Real2x2 m)
        {
            return new Real2x2(x - m.X11, x - m.X12, x - m.X21, x - m.X22);
        }
    }
}
