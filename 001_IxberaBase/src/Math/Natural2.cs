/*
 * Holds an immutable pair of unsigned 64-bit integers whose two components can be read as N1/N2,
 * I/J or X/Y. Arithmetic, aggregates and tests hand the value to static helpers on Function. Range
 * enumerates points of a rectangular grid, and the explicit conversions bring Integer2 and Real2
 * values into the unsigned range without range checks.
 */
using System;
using System.Collections.Generic;

namespace Ixbera.Base.Math
{
  public struct Natural2
    : IComparable<Natural2>, IEquatable<Natural2>
  {
    // Attributes: ===================================================================================================

    /// <summary>Row</summary>
    private readonly UInt64 _n1;

    /// <summary>Column</summary>
    private readonly UInt64 _n2;

    // Properties: ===================================================================================================

    public UInt64 N1 { get { return _n1; } }
    public UInt64 N2 { get { return _n2; } }

    public UInt64 I { get { return _n1; } }
    public UInt64 J { get { return _n2; } }

    public UInt64 X { get { return _n1; } }
    public UInt64 Y { get { return _n2; } }

    /// <summary>
    /// Returns a copy with the same components in the same order.
    /// </summary>
    public Natural2 XY { get { return new Natural2(N1, N2); } }

    /// <summary>
    /// Index 0 gives N1 and index 1 gives N2; any other index throws ArgumentException.
    /// </summary>
    public UInt64 this[UInt64 index]
    {
      get
      {
        switch (index)
        {
          case 0: return N1;
          case 1: return N2;

          default: throw new ArgumentException();
        }
      }
    }

    public UInt64 ComponentMin { get { return Function.ComponentMin(this); } }
    public UInt64 ComponentMax { get { return Function.ComponentMax(this); } }
    public UInt64 ComponentSum { get { return Function.ComponentSum(this); } }
    public UInt64 ComponentProduct { get { return Function.ComponentProduct(this); } }

    /// <summary>
    /// Reversed is an Integer2 produced by Function.Negation, so its components are signed rather
    /// than unsigned.
    /// </summary>
    public Integer2 Reversed { get { return Function.Negation(this); } }

    public Boolean IsZero { get { return Function.IsZero(this); } }
    public Boolean IsUnit { get { return Function.IsUnit(this); } }

    public static Natural2 Zero { get { return new Natural2(0x0000000000000000U, 0x0000000000000000U); } }
    public static Natural2 One { get { return new Natural2(0x0000000000000001U, 0x0000000000000001U); } }
    /// <summary>
    /// MinValue equals Zero, and MaxValue holds UInt64.MaxValue in both components.
    /// </summary>
    public static Natural2 MinValue { get { return All(0x0000000000000000U); } }
    public static Natural2 MaxValue { get { return All(0xFFFFFFFFFFFFFFFFU); } }

    public static Natural2 AxisX { get { return new Natural2(0x0000000000000001U, 0x0000000000000000U); } }
    public static Natural2 AxisY { get { return new Natural2(0x0000000000000000U, 0x0000000000000001U); } }

    /// <summary>
    /// Indices holds (0, 1), the same value as AxisY.
    /// </summary>
    public static Natural2 Indices { get { return new Natural2(0x0000000000000000U, 0x0000000000000001U); } }

    // Functions: ====================================================================================================

    public UInt64[] ToArray()
    {
      return new UInt64[] { N1, N2 };
    }

    public bool Equals(Natural2 other)
    {
      return Function.IsEqual(this, other);
    }

    public override bool Equals(Object other)
    {
      return other is Natural2 && Equals((Natural2)other);
    }

    public Int32 CompareTo(Natural2 other)
    {
      // Returns -1 only when both components are strictly smaller and +1 only when both are
      // strictly greater; anything else is 0. So (1, 5) against (2, 3) compares as 0 although the
      // values differ, and both <= and >= hold for that pair.
      if (N1.CompareTo(other.N1) < 0) { if (N2.CompareTo(other.N2) < 0) { return -1; } }

      if (N1.CompareTo(other.N1) > 0) { if (N2.CompareTo(other.N2) > 0) { return +1; } }

      return 0;
    }

    public Int32 CompareTo(Object other)
    {
      // Null or any other type throws ArgumentException.
      if (other is Natural2) return CompareTo((Natural2)other);
      else throw new ArgumentException();
    }

    public override Int32 GetHashCode()
    {
      unchecked
      {
        // Seed 1, then for each component multiply by 397 and XOR in its hash, wrapping silently
        // inside unchecked.
        var hashCode = 1;
        hashCode = (hashCode * 397) ^ N1.GetHashCode();
        hashCode = (hashCode * 397) ^ N2.GetHashCode();
        return hashCode;
      }
    }

    public override String ToString()
    {
      return String.Format("( {0} | {1} )", N1, N2);
    }

    // Get & set functions: ==========================================================================================

    public static UInt64 Get(Natural2 v, UInt64 index)
    {
      return v[index];
    }

    public static Natural2 Set(Natural2 v, UInt64 index, UInt64 n)
    {
      // Returns a new value with the component at index replaced. An index other than 0 or 1
      // matches neither test and returns an unchanged copy, unlike Get, which throws.
      return new Natural2(index == 0 ? n : v.N1, index == 1 ? n : v.N2);
    }

    // Special functions: ============================================================================================

    public static Natural2 All(UInt64 n)
    {
      return new Natural2(n, n);
    }

    public static IEnumerable<Natural2> Range(Natural2 min, Natural2 max, Natural2 step)
    {
      // Yields points with min inclusive and max exclusive on each axis, with N1 varying fastest.
      // For example, min (0, 0), max (2, 2) and step One give (0, 0), (1, 0), (0, 1), (1, 1).
      // Nothing runs until the sequence is enumerated. A zero step component on an axis where min
      // is below max never advances that loop.
      for (var n2 = min.N2; n2 < max.N2; n2 += step.N2)
      {
        for (var n1 = min.N1; n1 < max.N1; n1 += step.N1)
        {
          yield return new Natural2(n1, n2);
        }
      }
    }

    public static IEnumerable<Natural2> Range(Natural2 min, Natural2 max)
    {
      // Steps by one in both components.
      return Natural2.Range(min, max, One);
    }

    // Operators: ====================================================================================================

    public static Natural2 operator +(Natural2 v1, Natural2 v2) { return Function.SumStandard(v1, v2); }
    public static Natural2 operator +(Natural2 v, UInt64 n) { return Function.SumScalar(v, n); }
    public static Natural2 operator +(UInt64 n, Natural2 v) { return Function.SumScalar(n, v); }

    public static Natural2 operator -(Natural2 v1, Natural2 v2) { return Function.DifferenceStandard(v1, v2); }
    public static Natural2 operator -(Natural2 v, UInt64 n) { return Function.DifferenceScalar(v, n); }
    public static Natural2 operator -(UInt64 n, Natural2 v) { return Function.DifferenceScalar(n, v); }

    public static Natural2 operator *(Natural2 v1, Natural2 v2) { return Function.ProductHadamard(v1, v2); }
    public static Natural2 operator *(Natural2 v, UInt64 n) { return Function.ProductScalar(v, n); }
    public static Natural2 operator *(UInt64 n, Natural2 v) { return Function.ProductScalar(n, v); }

    public static Natural2 operator /(Natural2 v1, Natural2 v2) { return Function.QuotientHadamard(v1, v2); }
    public static Natural2 operator /(Natural2 v, UInt64 n) { return Function.QuotientScalar(v, n); }
    public static Natural2 operator /(UInt64 n, Natural2 v) { return Function.QuotientScalar(n, v); }

    public static Natural2 operator %(Natural2 v1, Natural2 v2) { return Function.Modulo(v1, v2); }

    public static Natural2 operator <<(Natural2 v, Int32 n) { return Function.ShiftLeft(v, n); }
    public static Natural2 operator >>(Natural2 v, Int32 n) { return Function.ShiftRight(v, n); }

    public static Boolean operator <(Natural2 v1, Natural2 v2) { return v1.CompareTo(v2) < 0; }
    public static Boolean operator >(Natural2 v1, Natural2 v2) { return v1.CompareTo(v2) > 0; }
    public static Boolean operator <=(Natural2 v1, Natural2 v2) { return v1.CompareTo(v2) <= 0; }
    public static Boolean operator >=(Natural2 v1, Natural2 v2) { return v1.CompareTo(v2) >= 0; }
    public static Boolean operator ==(Natural2 v1, Natural2 v2) { return v1.Equals(v2); }
    public static Boolean operator !=(Natural2 v1, Natural2 v2) { return !v1.Equals(v2); }

    // Constructor: ==================================================================================================

    public static explicit operator Natural2(Integer2 v) { return new Natural2(unchecked((UInt64)v.N1), unchecked((UInt64)v.N2)); }

    /// <summary>
    /// Each double is truncated toward zero, so 3.7 becomes 3. In this unchecked context, values
    /// outside the UInt64 range give an unspecified result rather than an exception.
    /// </summary>
    public static explicit operator Natural2(Real2 v) { return new Natural2(unchecked((UInt64)v.X1), unchecked((UInt64)v.X2)); }

    public Natural2(UInt64 n1, UInt64 n2)
    {
      _n1 = n1;
      _n2 = n2;
    }

    public Natural2(UInt64[] components)
    {
      // Null or any length other than two throws ArgumentException.
      if (components != null && components.Length == 2)
      {
        _n1 = components[0];
        _n2 = components[1];
      }
      else throw new ArgumentException();
    }
  }
}
