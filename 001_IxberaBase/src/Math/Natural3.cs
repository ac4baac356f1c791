using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Ixbera.Base.Math
{
    /// <summary>
    /// Immutable three-component vector of ulong. N, I/J/K and X/Y/Z are aliases for the same three
    /// fields.
    /// </summary>
    public struct Natural3 : IComparable<Natural3>, IEquatable<Natural3>
    {
        private readonly ulong _n1, _n2, _n3;

        public ulong N1 { get { return _n1; } }
        public ulong N2 { get { return _n2; } }
        public ulong N3 { get { return _n3; } }

        public ulong I { get { return _n1; } }
        public ulong J { get { return _n2; } }
        public ulong K { get { return _n3; } }

        public ulong X { get { return _n1; } }
        public ulong Y { get { return _n2; } }
        public ulong Z { get { return _n3; } }

        public Natural2 XY { get { return new Natural2(N1, N2); } }
        public Natural3 XYZ { get { return new Natural3(N1, N2, N3); } }

        public ulong this[ulong index]
        {
            get
            {
                switch (index)
                {
                    case 0: return N1;
                    case 1: return N2;
                    case 2: return N3;
                    default: throw new ArgumentException();
                }
            }
        }

        public ulong ComponentMin { get { return Function.ComponentMin(this); } }
        public ulong ComponentMax { get { return Function.ComponentMax(this); } }
        public ulong ComponentSum { get { return Function.ComponentSum(this); } }
        public ulong ComponentProduct { get { return Function.ComponentProduct(this); } }
        public Integer3 Reversed { get { return Function.Negation(this); } }
        public bool IsZero { get { return Function.IsZero(this); } }
        public bool IsUnit { get { return Function.IsUnit(this); } }

        public static Natural3 Zero { get { return new Natural3(0, 0, 0); } }
        public static Natural3 One { get { return new Natural3(1, 1, 1); } }
        /// <summary>
        /// Because components are unsigned, All(0) is the smallest possible value of every
        /// component.
        /// </summary>
        public static Natural3 MinValue { get { return All(0); } }
        public static Natural3 MaxValue { get { return All(ulong.MaxValue); } }
        public static Natural3 AxisX { get { return new Natural3(1, 0, 0); } }
        public static Natural3 AxisY { get { return new Natural3(0, 1, 0); } }
        public static Natural3 AxisZ { get { return new Natural3(0, 0, 1); } }
        public static Natural3 Indices { get { return new Natural3(0, 1, 2); } }

        public ulong[] ToArray()
        {
            return new ulong[] { N1, N2, N3 };
        }

        public bool Equals(Natural3 other) { return Function.IsEqual(this, other); }
        public override bool Equals(object other) { return (other is Natural3) && Equals((Natural3)other); }

        /// <summary>
        /// Partial order: it returns -1 or 1 only when all three components are strictly smaller or
        /// strictly larger. Mixed components give 0, so (1,5,0) compared with (2,3,1) returns 0,
        /// and &lt;=, &gt;= treat the pair as both.
        /// </summary>
        public int CompareTo(Natural3 other)
        {
            if ((N1.CompareTo(other.N1) == -1) && (N2.CompareTo(other.N2) == -1) && (N3.CompareTo(other.N3) == -1)) return -1;
            if ((N1.CompareTo(other.N1) == 1) && (N2.CompareTo(other.N2) == 1) && (N3.CompareTo(other.N3) == 1)) return 1;
            return 0;
        }

        public int CompareTo(object other)
        {
            if (other is Natural3) return CompareTo((Natural3)other);
            throw new ArgumentException();
        }

        public override int GetHashCode()
        {
            unchecked
            {
                return (((1 * 397) ^ N1.GetHashCode()) * 397 ^ N2.GetHashCode()) * 397 ^ N3.GetHashCode();
            }
        }

        public override string ToString()
        {
            return string.Format("( {0} | {1} | {2} )", N1, N2, N3);
        }

        public static ulong Get(Natural3 v, ulong index)
        {
            return v[index];
        }

        /// <summary>
        /// Returns a copy with one component replaced. An index outside 0..2 returns an unchanged
        /// copy instead of throwing as the indexer does.
        /// </summary>
        public static Natural3 Set(Natural3 v, ulong index, ulong n)
        {
            return new Natural3(index == 0 ? n : v.N1, index == 1 ? n : v.N2, index == 2 ? n : v.N3);
        }

        public static Natural3 All(ulong n)
        {
            return new Natural3(n, n, n);
        }

        /// <summary>
        /// Lazily yields every grid point in the half-open box [min, max), with N1 varying fastest
        /// and N3 slowest. For example, min (0,0,0) and max (2,1,1) yield (0,0,0) then (1,0,0). If
        /// any min component is at least the matching max component, nothing is yielded. A zero
        /// step component where min is below max keeps that loop from ending.
        /// </summary>
        public static IEnumerable<Natural3> Range(Natural3 min, Natural3 max, Natural3 step)
        {
            for (ulong n3 = min.N3; n3 < max.N3; n3 += step.N3)
                for (ulong n2 = min.N2; n2 < max.N2; n2 += step.N2)
                    for (ulong n1 = min.N1; n1 < max.N1; n1 += step.N1)
                        yield return new Natural3(n1, n2, n3);
        }

        /// <summary>
        /// Uses a step of one on every axis, which visits each integer point in the box.
        /// </summary>
        public static IEnumerable<Natural3> Range(Natural3 min, Natural3 max)
        {
            return Range(min, max, One);
        }

        public static Natural3 operator +(Natural3 v1, Natural3 v2) { return Function.SumStandard(v1, v2); }
        public static Natural3 operator +(Natural3 v, ulong n) { return Function.SumScalar(v, n); }
        public static Natural3 operator +(ulong n, Natural3 v) { return Function.SumScalar(n, v); }
        public static Natural3 operator -(Natural3 v1, Natural3 v2) { return Function.DifferenceStandard(v1, v2); }
        public static Natural3 operator -(Natural3 v, ulong n) { return Function.DifferenceScalar(v, n); }
        public static Natural3 operator -(ulong n, Natural3 v) { return Function.DifferenceScalar(n, v); }
        public static Natural3 operator *(Natural3 v1, Natural3 v2) { return Function.ProductHadamard(v1, v2); }
        public static Natural3 operator *(Natural3 v, ulong n) { return Function.ProductScalar(v, n); }
        public static Natural3 operator *(ulong n, Natural3 v) { return Function.ProductScalar(n, v); }
        public static Natural3 operator /(Natural3 v1, Natural3 v2) { return Function.QuotientHadamard(v1, v2); }
        public static Natural3 operator /(Natural3 v, ulong n) { return Function.QuotientScalar(v, n); }
        public static Natural3 operator /(ulong n, Natural3 v) { return Function.QuotientScalar(n, v); }
        public static Natural3 operator %(Natural3 v1, Natural3 v2) { return Function.Modulo(v1, v2); }
        public static Natural3 operator <<(Natural3 v, int n) { return Function.ShiftLeft(v, n); }
        public static Natural3 operator >>(Natural3 v, int n) { return Function.ShiftRight(v, n); }
        public static bool operator <(Natural3 v1, Natural3 v2) { return v1.CompareTo(v2) < 0; }
        public static bool operator >(Natural3 v1, Natural3 v2) { return v1.CompareTo(v2) > 0; }
        public static bool operator <=(Natural3 v1, Natural3 v2) { return v1.CompareTo(v2) <= 0; }
        public static bool operator >=(Natural3 v1, Natural3 v2) { return v1.CompareTo(v2) >= 0; }
        public static bool operator ==(Natural3 v1, Natural3 v2) { return v1.Equals(v2); }
        public static bool operator !=(Natural3 v1, Natural3 v2) { return !v1.Equals(v2); }
        /// <summary>
        /// Each component is cast to ulong directly. In an unchecked context a negative component
        /// becomes a large value rather than raising an error.
        /// </summary>
        public static explicit operator Natural3(Integer3 v) { return new Natural3((ulong)v.N1, (ulong)v.N2, (ulong)v.N3); }
        public static explicit operator Natural3(Real3 v) { return new Natural3((ulong)v.X1, (ulong)v.X2, (ulong)v.X3); }

        /// <summary>
        /// Extends a two-component vector. The third component defaults to 0.
        /// </summary>
        public Natural3(Natural2 v, ulong n3 = 0)
        {
            _n1 = v.N1; _n2 = v.N2; _n3 = n3;
        }

        public Natural3(ulong n1, ulong n2, ulong n3)
        {
            _n1 = n1; _n2 = n2; _n3 = n3;
        }

        /// <summary>
        /// A null array and an array whose length is not 3 both throw ArgumentException.
        /// </summary>
        public Natural3(ulong[] components)
        {
            if ((components == null) || (components.Length != 3)) throw new ArgumentException();
            _n1 = components[0]; _n2 = components[1]; _n3 = components[2];
        }
    }
}
