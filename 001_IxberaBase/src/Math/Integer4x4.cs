/*
 * Holds an immutable 4×4 matrix of 64-bit signed integers in sixteen read-only fields, with
 * N11..N44 named by row, then column. Trace, Determinant, the component aggregates, the Is tests
 * and the arithmetic operators hand a copy of the value to static helpers on Function. The struct
 * itself stores the entries and reads them by flat index, by row and column, by row or by column.
 * It also builds, compares, hashes, prints and serializes matrices. The flat index order, ToArray,
 * the array constructor and the binary layout all use the same row-major sequence, so a change to
 * one must be carried to the others.
 */
using System;
using System.IO;

namespace Ixbera.Base.Math
{
  public struct Integer4x4
    : IComparable<Integer4x4>, IEquatable<Integer4x4>
  {
    // Attributes: ===================================================================================================

    /// <summary>Matrix entry in row 1 and column 1</summary>
    private readonly long _n11;
    /// <summary>Matrix entry in row 1 and column 2</summary>
    private readonly long _n12;
    /// <summary>Matrix entry in row 1 and column 3</summary>
    private readonly long _n13;
    /// <summary>Matrix entry in row 1 and column 4</summary>
    private readonly long _n14;
    /// <summary>Matrix entry in row 2 and column 1</summary>
    private readonly long _n21;
    /// <summary>Matrix entry in row 2 and column 2</summary>
    private readonly long _n22;
    /// <summary>Matrix entry in row 2 and column 3</summary>
    private readonly long _n23;
    /// <summary>Matrix entry in row 2 and column 4</summary>
    private readonly long _n24;
    /// <summary>Matrix entry in row 3 and column 1</summary>
    private readonly long _n31;
    /// <summary>Matrix entry in row 3 and column 2</summary>
    private readonly long _n32;
    /// <summary>Matrix entry in row 3 and column 3</summary>
    private readonly long _n33;
    /// <summary>Matrix entry in row 3 and column 4</summary>
    private readonly long _n34;
    /// <summary>Matrix entry in row 4 and column 1</summary>
    private readonly long _n41;
    /// <summary>Matrix entry in row 4 and column 2</summary>
    private readonly long _n42;
    /// <summary>Matrix entry in row 4 and column 3</summary>
    private readonly long _n43;
    /// <summary>Matrix entry in row 4 and column 4</summary>
    private readonly long _n44;

    // Properties: ===================================================================================================

    public long N11 { get { return _n11; } }
    public long N12 { get { return _n12; } }
    public long N13 { get { return _n13; } }
    public long N14 { get { return _n14; } }

    public long N21 { get { return _n21; } }
    public long N22 { get { return _n22; } }
    public long N23 { get { return _n23; } }
    public long N24 { get { return _n24; } }

    public long N31 { get { return _n31; } }
    public long N32 { get { return _n32; } }
    public long N33 { get { return _n33; } }
    public long N34 { get { return _n34; } }

    public long N41 { get { return _n41; } }
    public long N42 { get { return _n42; } }
    public long N43 { get { return _n43; } }
    public long N44 { get { return _n44; } }

    /// <summary>
    /// Maps a zero-based row and column onto the flat row-major index and reuses the single-index
    /// getter. For example, row 2, column 1 gives 2*4+1 = 9, which returns N32. The range check
    /// happens on the combined index in the getter below.
    /// </summary>
    public long this[ulong row, ulong column] { get { return this[row * 4 + column]; } }

    /// <summary>
    /// Flat row-major access: indices 0-3 are row 1, 4-7 row 2, 8-11 row 3 and 12-15 row 4,
    /// matching ToArray and the array constructor.
    /// </summary>
    public long this[ulong index]
    {
      get
      {
        switch (index)
        {
          case 0: return N11;
          case 1: return N12;
          case 2: return N13;
          case 3: return N14;

          case 4: return N21;
          case 5: return N22;
          case 6: return N23;
          case 7: return N24;

          case 8: return N31;
          case 9: return N32;
          case 10: return N33;
          case 11: return N34;

          case 12: return N41;
          case 13: return N42;
          case 14: return N43;
          case 15: return N44;

          // Any index above 15 throws ArgumentException; the index is unsigned, so there is no
          // negative case.
          default: throw new ArgumentException();
        }
      }
    }

    /// <summary>
    /// These values are recomputed by Function on every access, because the struct has no field to
    /// cache them.
    /// </summary>
    public long Trace { get { return Function.Trace(this); } }
    public long Determinant { get { return Function.Determinant(this); } }

    public long ComponentMin { get { return Function.ComponentMin(this); } }
    public long ComponentMax { get { return Function.ComponentMax(this); } }
    public long ComponentSum { get { return Function.ComponentSum(this); } }
    public long ComponentProduct { get { return Function.ComponentProduct(this); } }

    /// <summary>
    /// Both return new matrices; this value is unchanged because all fields are readonly.
    /// </summary>
    public Integer4x4 Negated { get { return Function.Negation(this); } }
    public Integer4x4 Transposed { get { return Function.Transpose(this); } }

    public bool IsZero { get { return Function.IsZero(this); } }
    public bool IsIdentity { get { return Function.IsIdentity(this); } }
    public bool IsSymmetric { get { return Function.IsSymmetric(this); } }
    public bool IsAntiSymmetric { get { return Function.IsAntiSymmetric(this); } }
    public bool IsOrthogonal { get { return Function.IsOrthogonal(this); } }

    /// <summary>
    /// Zero and Identity build a fresh value on every access; Identity puts 1 at flat indices 0, 5,
    /// 10 and 15 and 0 elsewhere.
    /// </summary>
    public static Integer4x4 Zero { get { return new Integer4x4(0L, 0L, 0L, 0L, 0L, 0L, 0L, 0L, 0L, 0L, 0L, 0L, 0L, 0L, 0L, 0L); } }
    public static Integer4x4 Identity { get { return new Integer4x4(1L, 0L, 0L, 0L, 0L, 1L, 0L, 0L, 0L, 0L, 1L, 0L, 0L, 0L, 0L, 1L); } }

    // Functions: ====================================================================================================

    public Integer4 GetColumn(ulong index)
    {
      // Gathers one zero-based column from top to bottom into an Integer4, so column 0 is (N11,
      // N21, N31, N41); indices above 3 throw ArgumentException.
      switch (index)
      {
        case 0: return new Integer4(N11, N21, N31, N41);
        case 1: return new Integer4(N12, N22, N32, N42);
        case 2: return new Integer4(N13, N23, N33, N43);
        case 3: return new Integer4(N14, N24, N34, N44);

        default: throw new ArgumentException();
      }
    }

    public Integer4 GetRow(ulong index)
    {
      // Gathers one zero-based row from left to right, so row 1 is (N21, N22, N23, N24); indices
      // above 3 throw ArgumentException.
      switch (index)
      {
        case 0: return new Integer4(N11, N12, N13, N14);
        case 1: return new Integer4(N21, N22, N23, N24);
        case 2: return new Integer4(N31, N32, N33, N34);
        case 3: return new Integer4(N41, N42, N43, N44);

        default: throw new ArgumentException();
      }
    }

    public long[] ToArray()
    {
      // Returns a new array in the same order as the flat indexer, so ToArray()[k] equals this[k]
      // and feeding it to the array constructor rebuilds the same entries.
      return new[] { N11, N12, N13, N14, N21, N22, N23, N24, N31, N32, N33, N34, N41, N42, N43, N44 };
    }

    public bool Equals(Integer4x4 other)
    {
      // Equality is decided by Function.IsEqual; Equals(Object), == and != all route through here.
      return Function.IsEqual(this, other);
    }

    public override bool Equals(Object other)
    {
      // A null or a boxed value of another type yields false instead of throwing.
      return other is Integer4x4 && Equals((Integer4x4)other);
    }

    public int CompareTo(Integer4x4 other)
    {
      // Returns -1 only when every one of the sixteen entries is strictly smaller than the
      // matching entry of other, tested in row-major order through nested ifs.
      if (N11.CompareTo(other.N11) < 0) { if (N12.CompareTo(other.N12) < 0) { if (N13.CompareTo(other.N13) < 0) { if (N14.CompareTo(other.N14) < 0) { if (N21.CompareTo(other.N21) < 0) { if (N22.CompareTo(other.N22) < 0) { if (N23.CompareTo(other.N23) < 0) { if (N24.CompareTo(other.N24) < 0) { if (N31.CompareTo(other.N31) < 0) { if (N32.CompareTo(other.N32) < 0) { if (N33.CompareTo(other.N33) < 0) { if (N34.CompareTo(other.N34) < 0) { if (N41.CompareTo(other.N41) < 0) { if (N42.CompareTo(other.N42) < 0) { if (N43.CompareTo(other.N43) < 0) { if (N44.CompareTo(other.N44) < 0) { return -1; } } } } } } } } } } } } } } } }
      // Likewise returns +1 only when every entry is strictly greater.
      if (N11.CompareTo(other.N11) > 0) { if (N12.CompareTo(other.N12) > 0) { if (N13.CompareTo(other.N13) > 0) { if (N14.CompareTo(other.N14) > 0) { if (N21.CompareTo(other.N21) > 0) { if (N22.CompareTo(other.N22) > 0) { if (N23.CompareTo(other.N23) > 0) { if (N24.CompareTo(other.N24) > 0) { if (N31.CompareTo(other.N31) > 0) { if (N32.CompareTo(other.N32) > 0) { if (N33.CompareTo(other.N33) > 0) { if (N34.CompareTo(other.N34) > 0) { if (N41.CompareTo(other.N41) > 0) { if (N42.CompareTo(other.N42) > 0) { if (N43.CompareTo(other.N43) > 0) { if (N44.CompareTo(other.N44) > 0) { return 1; } } } } } } } } } } } } } } } }
      // Every other case gives 0, including matrices that differ. If N11 is smaller but N12 is
      // larger, neither chain completes and the result is 0, so 0 does not mean Equals is true.
      return 0;
    }

    public int CompareTo(Object other)
    {
      // Null or any other type throws ArgumentException.
      if (other is Integer4x4) return CompareTo((Integer4x4)other);
      else throw new ArgumentException();
    }

    public override int GetHashCode()
    {
      unchecked
      {
        // Starts at 1 and, for each entry in row-major order, multiplies by 397 and XORs in the
        // entry's hash. The unchecked block lets the multiplication wrap instead of throwing in a
        // checked build.
        var hashCode = 1;
        hashCode = (hashCode * 397) ^ N11.GetHashCode();
        hashCode = (hashCode * 397) ^ N12.GetHashCode();
        hashCode = (hashCode * 397) ^ N13.GetHashCode();
        hashCode = (hashCode * 397) ^ N14.GetHashCode();
        hashCode = (hashCode * 397) ^ N21.GetHashCode();
        hashCode = (hashCode * 397) ^ N22.GetHashCode();
        hashCode = (hashCode * 397) ^ N23.GetHashCode();
        hashCode = (hashCode * 397) ^ N24.GetHashCode();
        hashCode = (hashCode * 397) ^ N31.GetHashCode();
        hashCode = (hashCode * 397) ^ N32.GetHashCode();
        hashCode = (hashCode * 397) ^ N33.GetHashCode();
        hashCode = (hashCode * 397) ^ N34.GetHashCode();
        hashCode = (hashCode * 397) ^ N41.GetHashCode();
        hashCode = (hashCode * 397) ^ N42.GetHashCode();
        hashCode = (hashCode * 397) ^ N43.GetHashCode();
        hashCode = (hashCode * 397) ^ N44.GetHashCode();
        return hashCode;
      }
    }

    public override String ToString()
    {
      // Every cell gets one width: the longer printed length of ComponentMin and ComponentMax, so
      // a minus sign counts. With ComponentMin -120 and ComponentMax 7 the lengths are 4 and 1,
      // giving width 4.
      var Length1 = $"{ComponentMin}".Length;
      var Length2 = $"{ComponentMax}".Length;

      var Length = Length2 > Length1 ? Length2 : Length1;

      // A run of box-drawing horizontal characters as long as one cell, used in the top and bottom
      // borders.
      var nMinusSignsString = new String('─', Length);

      // Builds the alignment part of a composite format item, such as ",4", so {00,4} right-aligns
      // N11 in four characters.
      var lengthArgument = ("," + Length);

      // A border line is a corner, a dash, four cell-width runs joined by single dashes, a dash
      // and a corner, which is 4w+7 characters. A row line is │ and a space, four cells separated
      // by spaces, then a space and │, also 4w+7, so with width 4 every line has 23 characters.
      // Lines are joined by \n, and format indices 00..15 take the entries in row-major order.
      return String.Format("┌─" + nMinusSignsString + "─" + nMinusSignsString + "─" + nMinusSignsString + "─" + nMinusSignsString + "─┐\n│ {00" + lengthArgument + "} {01" + lengthArgument + "} {02" + lengthArgument + "} {03" + lengthArgument + "} │\n│ {04" + lengthArgument + "} {05" + lengthArgument + "} {06" + lengthArgument + "} {07" + lengthArgument + "} │\n│ {08" + lengthArgument + "} {09" + lengthArgument + "} {10" + lengthArgument + "} {11" + lengthArgument + "} │\n│ {12" + lengthArgument + "} {13" + lengthArgument + "} {14" + lengthArgument + "} {15" + lengthArgument + "} │\n└─" + nMinusSignsString + "─" + nMinusSignsString + "─" + nMinusSignsString + "─" + nMinusSignsString + "─┘", N11, N12, N13, N14, N21, N22, N23, N24, N31, N32, N33, N34, N41, N42, N43, N44);
    }

    // Special functions: ============================================================================================

    public static Integer4x4 FromColumns(Integer4 c1, Integer4 c2, Integer4 c3, Integer4 c4)
    {
      // Each argument becomes a column: the N1 components of c1..c4 form the first row, so c2.N1
      // lands in N12 and c1.N2 in N21.
      return new Integer4x4(c1.N1, c2.N1, c3.N1, c4.N1, c1.N2, c2.N2, c3.N2, c4.N2, c1.N3, c2.N3, c3.N3, c4.N3, c1.N4, c2.N4, c3.N4, c4.N4);
    }

    public static Integer4x4 FromRows(Integer4 r1, Integer4 r2, Integer4 r3, Integer4 r4)
    {
      // Each argument becomes a row copied left to right, so r2.N3 lands in N23.
      return new Integer4x4(r1.N1, r1.N2, r1.N3, r1.N4, r2.N1, r2.N2, r2.N3, r2.N4, r3.N1, r3.N2, r3.N3, r3.N4, r4.N1, r4.N2, r4.N3, r4.N4);
    }

    public static Integer4x4 FromDiagonal(Integer4 diagonal)
    {
      // Puts the four components on the main diagonal at flat indices 0, 5, 10 and 15, with zero
      // everywhere else; a diagonal of four ones gives the same entries as Identity.
      return new Integer4x4(diagonal.N1, 0L, 0L, 0L, 0L, diagonal.N2, 0L, 0L, 0L, 0L, diagonal.N3, 0L, 0L, 0L, 0L, diagonal.N4);
    }

    // Operators: ====================================================================================================

    public static Integer4x4 operator +(Integer4x4 m) { return m; }
    public static Integer4x4 operator +(Integer4x4 m1, Integer4x4 m2) { return Function.SumStandard(m1, m2); }
    public static Integer4x4 operator +(Integer4x4 m, long n) { return Function.SumScalar(m, n); }
    public static Integer4x4 operator +(long n, Integer4x4 m) { return Function.SumScalar(n, m); }

    public static Integer4x4 operator -(Integer4x4 m) { return Function.Negation(m); }
    public static Integer4x4 operator -(Integer4x4 m1, Integer4x4 m2) { return Function.DifferenceStandard(m1, m2); }
    public static Integer4x4 operator -(Integer4x4 m, long n) { return Function.DifferenceScalar(m, n); }
    public static Integer4x4 operator -(long n, Integer4x4 m) { return Function.DifferenceScalar(n, m); }

    /// <summary>
    /// The matrix-by-matrix * forwards to Function.ProductHadamard.
    /// </summary>
    public static Integer4x4 operator *(Integer4x4 m1, Integer4x4 m2) { return Function.ProductHadamard(m1, m2); }
    public static Integer4x4 operator *(Integer4x4 m, long n) { return Function.ProductScalar(m, n); }
    public static Integer4x4 operator *(long n, Integer4x4 m) { return Function.ProductScalar(n, m); }

    /// <summary>
    /// All three division forms return Real4x4, not Integer4x4.
    /// </summary>
    public static Real4x4 operator /(Integer4x4 m1, Integer4x4 m2) { return Function.QuotientHadamard(m1, m2); }
    public static Real4x4 operator /(Integer4x4 m, long n) { return Function.QuotientScalar(m, n); }
    public static Real4x4 operator /(long n, Integer4x4 m) { return Function.QuotientScalar(n, m); }

    /// <summary>
    /// The shift count is an int, as C# requires for the second operand of an overloaded shift
    /// operator.
    /// </summary>
    public static Integer4x4 operator <<(Integer4x4 m, int n) { return Function.ShiftLeft(m, n); }
    public static Integer4x4 operator >>(Integer4x4 m, int n) { return Function.ShiftRight(m, n); }

    /// <summary>
    /// The ordering operators inherit CompareTo's all-entries rule, so for a mixed pair both m1
    /// &lt;= m2 and m1 &gt;= m2 are true while m1 == m2 may be false.
    /// </summary>
    public static Boolean operator <(Integer4x4 m1, Integer4x4 m2) { return m1.CompareTo(m2) < 0; }
    public static Boolean operator >(Integer4x4 m1, Integer4x4 m2) { return m1.CompareTo(m2) > 0; }
    public static Boolean operator <=(Integer4x4 m1, Integer4x4 m2) { return m1.CompareTo(m2) <= 0; }
    public static Boolean operator >=(Integer4x4 m1, Integer4x4 m2) { return m1.CompareTo(m2) >= 0; }
    /// <summary>
    /// == and != use Equals, not CompareTo, so they do not follow the ordering rule above.
    /// </summary>
    public static Boolean operator ==(Integer4x4 m1, Integer4x4 m2) { return m1.Equals(m2); }
    public static Boolean operator !=(Integer4x4 m1, Integer4x4 m2) { return !m1.Equals(m2); }

    // Serialization: ================================================================================================

    public static void Serialize(Integer4x4 instance, BinaryWriter writer)
    {
      // Writes the sixteen entries as 8-byte integers in row-major order, 128 bytes in all;
      // Deserialize must read them back in exactly this order.
      unchecked { writer.Write(instance.N11); }
      unchecked { writer.Write(instance.N12); }
      unchecked { writer.Write(instance.N13); }
      unchecked { writer.Write(instance.N14); }

      unchecked { writer.Write(instance.N21); }
      unchecked { writer.Write(instance.N22); }
      unchecked { writer.Write(instance.N23); }
      unchecked { writer.Write(instance.N24); }

      unchecked { writer.Write(instance.N31); }
      unchecked { writer.Write(instance.N32); }
      unchecked { writer.Write(instance.N33); }
      unchecked { writer.Write(instance.N34); }

      unchecked { writer.Write(instance.N41); }
      unchecked { writer.Write(instance.N42); }
      unchecked { writer.Write(instance.N43); }
      unchecked { writer.Write(instance.N44); }
    }

    public static Integer4x4 Deserialize(BinaryReader reader)
    {
      // Reads sixteen Int64 values in the order Serialize wrote them. Fewer than 128 remaining
      // bytes make ReadInt64 throw EndOfStreamException before any matrix is built.
      var n11 = unchecked(reader.ReadInt64());
      var n12 = unchecked(reader.ReadInt64());
      var n13 = unchecked(reader.ReadInt64());
      var n14 = unchecked(reader.ReadInt64());

      var n21 = unchecked(reader.ReadInt64());
      var n22 = unchecked(reader.ReadInt64());
      var n23 = unchecked(reader.ReadInt64());
      var n24 = unchecked(reader.ReadInt64());

      var n31 = unchecked(reader.ReadInt64());
      var n32 = unchecked(reader.ReadInt64());
      var n33 = unchecked(reader.ReadInt64());
      var n34 = unchecked(reader.ReadInt64());

      var n41 = unchecked(reader.ReadInt64());
      var n42 = unchecked(reader.ReadInt64());
      var n43 = unchecked(reader.ReadInt64());
      var n44 = unchecked(reader.ReadInt64());

      return new Integer4x4(n11, n12, n13, n14, n21, n22, n23, n24, n31, n32, n33, n34, n41, n42, n43, n44);
    }
    /// <summary>
    /// Arguments are given row by row. The parameter names hide the same-named properties, so each
    /// assignment stores the argument, not the property.
    /// </summary>
    public Integer4x4(Int64 N11, Int64 N12, Int64 N13, Int64 N14, Int64 N21, Int64 N22, Int64 N23, Int64 N24, Int64 N31, Int64 N32, Int64 N33, Int64 N34, Int64 N41, Int64 N42, Int64 N43, Int64 N44)
    {
      _n11 = N11;
      _n12 = N12;
      _n13 = N13;
      _n14 = N14;
      _n21 = N21;
      _n22 = N22;
      _n23 = N23;
      _n24 = N24;
      _n31 = N31;
      _n32 = N32;
      _n33 = N33;
      _n34 = N34;
      _n41 = N41;
      _n42 = N42;
      _n43 = N43;
      _n44 = N44;
    }

    public Integer4x4(Int64[] array)
    {
      // Only an array of exactly sixteen values is accepted, read in row-major order. Any other
      // length throws ArgumentException, and a null array fails at the Length access with
      // NullReferenceException.
      if (array.Length == 16)
      {
        _n11 = array[0];
        _n12 = array[1];
        _n13 = array[2];
        _n14 = array[3];

        _n21 = array[4];
        _n22 = array[5];
        _n23 = array[6];
        _n24 = array[7];

        _n31 = array[8];
        _n32 = array[9];
        _n33 = array[10];
        _n34 = array[11];

        _n41 = array[12];
        _n42 = array[13];
        _n43 = array[14];
        _n44 = array[15];
      }
      else throw new ArgumentException();
    }
  }
}
