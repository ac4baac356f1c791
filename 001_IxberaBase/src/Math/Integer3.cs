/*
 * Represents an immutable triple of long components with the same structure as Integer2:
 * arithmetic, predicates and equality forwarded to static Function helpers, division returning
 * Real3, and a component-wise CompareTo that is nonzero only when all three components agree in
 * direction. A constructor extends an Integer2 with a third component and the XY property drops
 * N3, so values pass between the two types. Range walks a three-dimensional box with N3 in the
 * outermost loop.
 */
using System;
using System.Collections.Generic;

using static Ixbera.Base.Math.Function;

namespace Ixbera.Base.Math
{
    public struct Integer3 : IComparable<Integer3>, IEquatable<Integer3>
    {
        private readonly long _n1;
        private readonly long _n2;
        private readonly long _n3;

        public long N1 => _n1;
        public long N2 => _n2;
        public long N3 => _n3;
        /// <summary>
        /// I, J, K and X, Y, Z are other names reading the same three fields as N1, N2, N3.
        /// </summary>
        public long I => _n1;
        public long J => _n2;
        public long K => _n3;
        public long X => _n1;
        public long Y => _n2;
        public long Z => _n3;

        /// <summary>
        /// XY drops N3 and keeps the first two components; new Integer3(v.XY, v.N3) rebuilds v.
        /// </summary>
        public Integer2 XY => new Integer2(N1, N2);
        public Integer3 XYZ => new Integer3(N1, N2, N3);

        /// <summary>
        /// Indices 0, 1 and 2 read N1, N2 and N3; anything from 3 up throws ArgumentException.
        /// </summary>
        public long this [ulong index]
        {
            get
            {
                switch (index)
                {
                case 0: // N1.
                    return N1;

                case 1: // N2.
                    return N2;

                case 2: // N3.
                    return N3;

                default:
                    throw new ArgumentException();
                }
            }
        }

        public long ComponentMin => Function.ComponentMin(this);
        public long ComponentMax => Function.ComponentMax(this);
        public long ComponentSum => Function.ComponentSum(this);
        public long ComponentProduct => Function.ComponentProduct(this);

        /// <summary>
        /// Unsigned forwards to Abs and Reversed to Negation, both in Function.
        /// </summary>
        public Integer3 Unsigned => Abs(this);
        public Integer3 Reversed => Negation(this);

        public bool IsZero => Function.IsZero(this);
        public bool IsUnit => Function.IsUnit(this);

        public static Integer3 Zero { get { return new Integer3(0, 0, 0); } }
        public static Integer3 One { get { return new Integer3(1, 1, 1); } }

        /// <summary>
        /// MinValue and MaxValue fill all three components with the long extremes.
        /// </summary>
        public static Integer3 MinValue { get { return All(long.MinValue); } }
        public static Integer3 MaxValue { get { return All(long.MaxValue); } }

        public static Integer3 AxisX { get { return new Integer3(1, 0, 0); } }
        public static Integer3 AxisY { get { return new Integer3(0, 1, 0); } }
        public static Integer3 AxisZ { get { return new Integer3(0, 0, 1); } }

        public static Integer3 AxisNegativeX { get { return new Integer3(-1, 0, 0); } }
        public static Integer3 AxisNegativeY { get { return new Integer3(0, -1, 0); } }
        public static Integer3 AxisNegativeZ { get { return new Integer3(0, 0, -1); } }

        /// <summary>
        /// Indices holds the valid indexer positions 0, 1 and 2.
        /// </summary>
        public static Integer3 Indices { get { return new Integer3(0, 1, 2); } }

        public long[] ToArray()
        {
            return new[] { N1, N2, N3 };
        }

        public bool Equals(Integer3 other)
        {
            return IsEqual(this, other);
        }

        public override bool Equals(object other)
        {
            return other is Integer3 && Equals((Integer3)other);
        }

        /// <summary>
        /// Nonzero only when all three comparisons agree strictly: (1, 2, 3) against (2, 3, 4)
        /// gives -1, while (1, 2, 9) against (2, 3, 4) gives 0 because N3 disagrees, even though
        /// the vectors differ.
        /// </summary>
        public int CompareTo(Integer3 other)
        {
            if ((N1.CompareTo(other.N1) == -1) && (N2.CompareTo(other.N2) == -1) && (N3.CompareTo(other.N3) == -1))
            {
                return -1;
            }
            else
            if ((N1.CompareTo(other.N1) == 1) && (N2.CompareTo(other.N2) == 1) && (N3.CompareTo(other.N3) == 1))
            {
                return 1;
            }
            else
            {
                return 0;
            }
        }

        public int CompareTo(object other)
        {
            // Anything other than a boxed Integer3, null included, throws ArgumentException.
            if (other is Integer3) 
            {
                return CompareTo((Integer3)other);
            }
            else
            {
                throw new ArgumentException();
            }
        }

        /// <summary>
        /// Folds N1, N2 and N3 in that order with the seed-1, multiply-by-397, XOR steps; int
        /// overflow wraps in the default unchecked context.
        /// </summary>
        public override int GetHashCode()
        {
            var hashCode = 1;

            hashCode = (hashCode * 397) ^ N1.GetHashCode();
            hashCode = (hashCode * 397) ^ N2.GetHashCode();
            hashCode = (hashCode * 397) ^ N3.GetHashCode();

            return hashCode;
        }

        public override string ToString()
        {
            // Produces text such as ( 1 | 2 | 3 ).
            return string.Format("( {0} | {1} | {2} )", N1, N2, N3);
        }

        public static long Get(Integer3 v, ulong index)
        {
            return v[index];
        }

        /// <summary>
        /// Each component is replaced only if index matches its position, so an index above 2
        /// returns an unchanged copy rather than throwing as Get does.
        /// </summary>
        public static Integer3 Set(Integer3 v, ulong index, long n)
        {
            return new Integer3(index == 0 ? n : v.N1, index == 1 ? n : v.N2, index == 2 ? n : v.N3);
        }

        public static Integer3 All(long n)
        {
            return new Integer3(n, n, n);
        }

        /// <summary>
        /// Lazily yields points with N1 varying fastest, then N2, then N3, all max bounds
        /// exclusive. With min (0, 0, 0), max (2, 1, 2) and unit step the order is (0, 0, 0), (1,
        /// 0, 0), (0, 0, 1), (1, 0, 1). Any min component not below its max gives an empty
        /// sequence; step components must be positive for the loops to finish.
        /// </summary>
        public static IEnumerable<Integer3> Range(Integer3 min, Integer3 max, Integer3 step)
        {
            for (long n3 = min.N3; n3 < max.N3; n3 += step.N3)
            {
                for (long n2 = min.N2; n2 < max.N2; n2 += step.N2)
                {
                    for (long n1 = min.N1; n1 < max.N1; n1 += step.N1)
                    {
                        yield return new Integer3(n1, n2, n3);
                    }
                }
            }
        }

        /// <summary>
        /// Defaults the step to One, covering every integer point in the half-open box.
        /// </summary>
        public static IEnumerable<Integer3> Range(Integer3 min, Integer3 max)
        {
            return Range(min, max, One);
        }

        public static Integer3 operator +(Integer3 v) // Unary plus operator.
        {
            return v;
        }

        public static Integer3 operator +(Integer3 v1, Integer3 v2) // Standard sum.
        {
            return SumStandard(v1, v2);
        }

        public static Integer3 operator +(Integer3 v, long n) // Scalar sum.
        {
            return SumScalar(v, n);
        }

        public static Integer3 operator +(long n, Integer3 v) // Scalar sum, swap order.
        {
            return SumScalar(n, v);
        }

        public static Integer3 operator -(Integer3 v) // Unary minus operator.
        {
            return Negation(v);
        }

        public static Integer3 operator -(Integer3 v1, Integer3 v2) // Standard difference.
        {
            return DifferenceStandard(v1, v2);
        }

        public static Integer3 operator -(Integer3 v, long n) // Scalar difference.
        {
            return DifferenceScalar(v, n);
        }

        public static Integer3 operator -(long n, Integer3 v) // Scalar difference, swap order.
        {
            return DifferenceScalar(n, v);
        }

        public static Integer3 operator *(Integer3 v1, Integer3 v2) // Hadamard product.
        {
            return ProductHadamard(v1, v2);
        }

        public static Integer3 operator *(Integer3 v, long n) // Scalar product.
        {
            return ProductScalar(v, n);
        }

        public static Integer3 operator *(long n, Integer3 v) // Scalar product, swap order.
        {
            return ProductScalar(n, v);
        }

        /// <summary>
        /// Division returns Real3 instead of Integer3.
        /// </summary>
        public static Real3 operator /(Integer3 v1, Integer3 v2) // Hadamard quotient.
        {
            return QuotientHadamard(v1, v2);
        }

        public static Real3 operator /(Integer3 v, long n) // Scalar quotient.
        {
            return QuotientScalar(v, n);
        }

        public static Real3 operator /(long n, Integer3 v) // Scalar quotient, swap order.
        {
            return QuotientScalar(n, v);
        }

        public static Integer3 operator <<(Integer3 v, int n) // Bit shifting left.
        {
            return ShiftLeft(v, n);
        }

        public static Integer3 operator >>(Integer3 v, int n) // Bit shifting right.
        {
            return ShiftRight(v, n);
        }

        /// <summary>
        /// These use CompareTo, so for mixed vectors like (1, 2, 9) and (2, 3, 4) both &lt;= and
        /// &gt;= are true while &lt; and &gt; are false.
        /// </summary>
        public static bool operator <(Integer3 v1, Integer3 v2)
        {
            return v1.CompareTo(v2) < 0;
        }

        public static bool operator >(Integer3 v1, Integer3 v2)
        {
            return v1.CompareTo(v2) > 0;
        }

        public static bool operator <=(Integer3 v1, Integer3 v2)
        {
            return v1.CompareTo(v2) <= 0;
        }

        public static bool operator >=(Integer3 v1, Integer3 v2)
        {
            return v1.CompareTo(v2) >= 0;
        }

        public static bool operator ==(Integer3 v1, Integer3 v2)
        {
            return v1.Equals(v2);
        }

        public static bool operator !=(Integer3 v1, Integer3 v2)
        {
            return !v1.Equals(v2);
        }

        /// <summary>
        /// Each component is cast to long separately; the source types' cast rules decide the
        /// result.
        /// </summary>
        public static explicit operator Integer3(Natural3 v)
        {
            return new Integer3((long)v.N1, (long)v.N2, (long)v.N3);
        }

        public static explicit operator Integer3(Real3 v)
        {
            return new Integer3((long)v.X1, (long)v.X2, (long)v.X3);
        }

        /// <summary>
        /// Extends a two-component vector with n3, which defaults to 0, so new Integer3(new
        /// Integer2(4, 5)) gives (4, 5, 0).
        /// </summary>
        public Integer3(Integer2 v, long n3 = 0)
        {
            _n1 = v.N1;
            _n2 = v.N2;
            _n3 = n3;
        }

        public Integer3(long n1, long n2, long n3)
        {
            _n1 = n1;
            _n2 = n2;
            _n3 = n3;
        }

        /// <summary>
        /// Requires a non-null array of exactly three elements read as N1, N2, N3, the order
        /// ToArray writes; otherwise it throws ArgumentException.
        /// </summary>
        public Integer3(long[] components)
        {
            if ((components != null) && (components.Length == 3))
            {
                _n1 = components[0];
                _n2 = components[1];
                _n3 = components[2];
            }
            else
            {
                throw new ArgumentException();
            }
        }
    }
}
