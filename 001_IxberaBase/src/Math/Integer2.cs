/*
 * Represents an immutable pair of long components; its arithmetic, predicates and equality check
 * are forwarded to static Function helpers that the using static directive brings into scope.
 * Indexing, Set, Range and the comparison are worked out here. Division operators return Real2
 * rather than Integer2. Ordering is component-wise, so one vector counts as smaller or larger only
 * when both components agree, and == and the relational operators follow different rules.
 */
using System;
using System.Collections.Generic;

using static Ixbera.Base.Math.Function;

namespace Ixbera.Base.Math
{
    public struct Integer2 : IComparable<Integer2>, IEquatable<Integer2>
    {
        private readonly long _n1;
        private readonly long _n2;

        public long N1 => _n1;
        public long N2 => _n2;
        /// <summary>
        /// I, J and X, Y are other names for N1 and N2 and read the same two fields.
        /// </summary>
        public long I => _n1;
        public long J => _n2;
        public long X => _n1;
        public long Y => _n2;

        public Integer2 XY => new Integer2(N1, N2);

        /// <summary>
        /// Index 0 reads N1 and 1 reads N2; the ulong type rules out negatives, and any index of 2
        /// or more throws ArgumentException.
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

                default:
                    throw new ArgumentException();
                }
            }
        }

        public long ComponentMin => Function.ComponentMin(this);
        public long ComponentMax => Function.ComponentMax(this);
        public long ComponentSum => Function.ComponentSum(this);
        public long ComponentProduct => Function.ComponentProduct(this);

        public Integer2 Unsigned => Abs(this);
        public Integer2 Reversed => Negation(this);

        public bool IsZero => Function.IsZero(this);
        public bool IsUnit => Function.IsUnit(this);

        public static Integer2 Zero { get { return new Integer2(0, 0); } }
        public static Integer2 One { get { return new Integer2(1, 1); } }

        public static Integer2 MinValue { get { return All(long.MinValue); } }
        public static Integer2 MaxValue { get { return All(long.MaxValue); } }

        public static Integer2 AxisX { get { return new Integer2(1, 0); } }
        public static Integer2 AxisY { get { return new Integer2(0, 1); } }

        public static Integer2 AxisNegativeX { get { return new Integer2(-1, 0); } }
        public static Integer2 AxisNegativeY { get { return new Integer2(0, -1); } }

        /// <summary>
        /// Indices holds the valid indexer positions 0 and 1.
        /// </summary>
        public static Integer2 Indices { get { return new Integer2(0, 1); } }

        public long[] ToArray()
        {
            return new[] { N1, N2 };
        }

        public bool Equals(Integer2 other)
        {
            return IsEqual(this, other);
        }

        public override bool Equals(object other)
        {
            return other is Integer2 && Equals((Integer2)other);
        }

        /// <summary>
        /// Returns -1 only when both components are strictly smaller and 1 only when both are
        /// strictly larger; every other case, equal vectors included, yields 0. For example (1, 5)
        /// against (2, 3) gives 0, so a zero result does not mean Equals is true.
        /// </summary>
        public int CompareTo(Integer2 other)
        {
            if ((N1.CompareTo(other.N1) == -1) && (N2.CompareTo(other.N2) == -1))
            {
                return -1;
            }
            else
            if ((N1.CompareTo(other.N1) == 1) && (N2.CompareTo(other.N2) == 1))
            {
                return 1;
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Any argument that is not a boxed Integer2, null included, throws ArgumentException
        /// instead of being ordered.
        /// </summary>
        public int CompareTo(object other)
        {
            if (other is Integer2)
            {
                return CompareTo((Integer2)other);
            }
            else
            {
                throw new ArgumentException();
            }
        }

        /// <summary>
        /// Seeds with 1, then for N1 and then N2 multiplies by 397 and XORs in that component's
        /// hash, so swapping the components usually changes the result; the int arithmetic wraps on
        /// overflow in the default unchecked context.
        /// </summary>
        public override int GetHashCode()
        {
            var hashCode = 1;

            hashCode = (hashCode * 397) ^ N1.GetHashCode();
            hashCode = (hashCode * 397) ^ N2.GetHashCode();

            return hashCode;
        }

        public override string ToString()
        {
            // Produces text such as ( 3 | -4 ).
            return string.Format("( {0} | {1} )", N1, N2);
        }

        public static long Get(Integer2 v, ulong index)
        {
            return v[index];
        }

        /// <summary>
        /// Returns a copy with the component at index replaced, e.g. Set((3, 4), 1, 9) gives (3,
        /// 9); unlike Get, an index above 1 does not throw and returns an unchanged copy.
        /// </summary>
        public static Integer2 Set(Integer2 v, ulong index, long n)
        {
            return new Integer2(index == 0 ? n : v.N1, index == 1 ? n : v.N2);
        }

        public static Integer2 All(long n)
        {
            return new Integer2(n, n);
        }

        /// <summary>
        /// Lazily yields grid points with N1 varying fastest and N2 in the outer loop, each max
        /// bound exclusive. For min (0, 0), max (2, 2) and unit step the order is (0, 0), (1, 0),
        /// (0, 1), (1, 1). If either min component is not below its max nothing is yielded; step
        /// components must be positive for the loops to reach max.
        /// </summary>
        public static IEnumerable<Integer2> Range(Integer2 min, Integer2 max, Integer2 step)
        {
            for (long n2 = min.N2; n2 < max.N2; n2 += step.N2)
            {
                for (long n1 = min.N1; n1 < max.N1; n1 += step.N1)
                {
                    yield return new Integer2(n1, n2);
                }
            }
        }

        /// <summary>
        /// Uses One as the step, visiting every integer point of the half-open box.
        /// </summary>
        public static IEnumerable<Integer2> Range(Integer2 min, Integer2 max)
        {
            return Range(min, max, One);
        }

        public static Integer2 operator +(Integer2 v) // Unary plus operator.
        {
            return v;
        }

        public static Integer2 operator +(Integer2 v1, Integer2 v2) // Standard sum.
        {
            return SumStandard(v1, v2);
        }

        public static Integer2 operator +(Integer2 v, long n) // Scalar sum.
        {
            return SumScalar(v, n);
        }

        public static Integer2 operator +(long n, Integer2 v) // Scalar sum, swap order.
        {
            return SumScalar(n, v);
        }

        public static Integer2 operator -(Integer2 v) // Unary minus operator.
        {
            return Negation(v);
        }

        public static Integer2 operator -(Integer2 v1, Integer2 v2) // Standard difference.
        {
            return DifferenceStandard(v1, v2);
        }

        public static Integer2 operator -(Integer2 v, long n) // Scalar difference.
        {
            return DifferenceScalar(v, n);
        }

        public static Integer2 operator -(long n, Integer2 v) // Scalar difference, swap order.
        {
            return DifferenceScalar(n, v);
        }

        public static Integer2 operator *(Integer2 v1, Integer2 v2) // Hadamard product.
        {
            return ProductHadamard(v1, v2);
        }

        public static Integer2 operator *(Integer2 v, long n) // Scalar product.
        {
            return ProductScalar(v, n);
        }

        public static Integer2 operator *(long n, Integer2 v) // Scalar product, swap order.
        {
            return ProductScalar(n, v);
        }

        /// <summary>
        /// Division yields Real2 rather than Integer2, for both the component-wise and the scalar
        /// forms.
        /// </summary>
        public static Real2 operator /(Integer2 v1, Integer2 v2) // Hadamard quotient.
        {
            return QuotientHadamard(v1, v2);
        }

        public static Real2 operator /(Integer2 v, long n) // Scalar quotient.
        {
            return QuotientScalar(v, n);
        }

        public static Real2 operator /(long n, Integer2 v) // Scalar quotient, swap order.
        {
            return QuotientScalar(n, v);
        }

        public static Integer2 operator <<(Integer2 v, int n) // Bit shifting left.
        {
            return ShiftLeft(v, n);
        }

        public static Integer2 operator >>(Integer2 v, int n) // Bit shifting right.
        {
            return ShiftRight(v, n);
        }

        /// <summary>
        /// The relational operators reuse CompareTo, so with (1, 5) and (2, 3) neither &lt; nor
        /// &gt; holds while both &lt;= and &gt;= do.
        /// </summary>
        public static bool operator <(Integer2 v1, Integer2 v2)
        {
            return v1.CompareTo(v2) < 0;
        }

        public static bool operator >(Integer2 v1, Integer2 v2)
        {
            return v1.CompareTo(v2) > 0;
        }

        public static bool operator <=(Integer2 v1, Integer2 v2)
        {
            return v1.CompareTo(v2) <= 0;
        }

        public static bool operator >=(Integer2 v1, Integer2 v2)
        {
            return v1.CompareTo(v2) >= 0;
        }

        public static bool operator ==(Integer2 v1, Integer2 v2)
        {
            return v1.Equals(v2);
        }

        public static bool operator !=(Integer2 v1, Integer2 v2)
        {
            return !v1.Equals(v2);
        }

        public static explicit operator Integer2(Natural2 v)
        {
            return new Integer2((long)v.N1, (long)v.N2);
        }

        public static explicit operator Integer2(Real2 v)
        {
            return new Integer2((long)v.X1, (long)v.X2);
        }

        public Integer2(long n1, long n2)
        {
            _n1 = n1;
            _n2 = n2;
        }

        /// <summary>
        /// The array must be non-null with exactly two elements, read as N1 then N2 to match
        /// ToArray; anything else throws ArgumentException.
        /// </summary>
        public Integer2(long[] components)
        {
            if ((components != null) && (components.Length == 2))
            {
                _n1 = components[0];
                _n2 = components[1];
            }
            else
            {
                throw new ArgumentException();
            }
        }
    }
}
