/*
 * Describes a half-open box of 3D cell indices: it includes Min and excludes Max on each axis.
 * RegularGridLayout uses it for the whole grid as (Zero, Resolution) and clips subdivision blocks
 * to that grid with the & operator. Ranges can be combined by union and intersection, grown one
 * cell at a time, and enumerated cell by cell.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Ixbera.Base.Math;

namespace Ixbera.Main.Data
{
  using IndexT = Natural3;


  public struct RegularRange: IEquatable<RegularRange>, IEnumerable<Natural3>
  {
    public Natural3 Min { get => _min; }
    public Natural3 Max { get => _max; }

    public Natural3 Size => Max - Min;

    public ulong CellCount => Size.ComponentProduct;

    /// <summary>
    /// A range counts as empty whenever Min &lt;= Max fails; the canonical Empty uses Min One and
    /// Max Zero so that it fails that test.
    /// </summary>
    public bool IsEmpty => !(Min <= Max);

    public static RegularRange Empty => new RegularRange(Natural3.One, Natural3.Zero);

    /// <summary>
    /// Upper bounds are exclusive: for Min (0,0,0) and Max (2,2,2), the cell (1,1,1) is inside but
    /// (2,0,0) is not.
    /// </summary>
    public bool Contains(Natural3 position)
    {
      return Min.N1 <= position.N1 && position.N1 < Max.N1 &&
             Min.N2 <= position.N2 && position.N2 < Max.N2 &&
             Min.N3 <= position.N3 && position.N3 < Max.N3;
    }

    public bool Intersects(RegularRange range) => Min < range.Max && Max > range.Min;

    public static RegularRange Intersection(RegularRange range1, RegularRange range2)
    {
      // Empty inputs return the canonical Empty at once, so no range is built from the bounds of
      // an empty operand.
      if (range1.IsEmpty || range2.IsEmpty)
        return Empty;

      return new RegularRange(Function.Max(range1.Min, range2.Min), Function.Min(range1.Max, range2.Max));
    }

    public static RegularRange Union(RegularRange range1, RegularRange range2)
    {
      if (range1.IsEmpty) return range2;
      if (range2.IsEmpty) return range1;

      return new RegularRange(Function.Min(range1.Min, range2.Min), Function.Max(range1.Max, range2.Max));
    }

    /// <summary>
    /// Max takes cell + 1 so that the added cell lies inside the exclusive upper bound; an empty
    /// range becomes the single-cell range [cell, cell + 1).
    /// </summary>
    public static RegularRange Union(RegularRange range, Natural3 cell)
    {
      if (range.IsEmpty) return new RegularRange(cell, cell + 1);

      return new RegularRange(Function.Min(range.Min, cell), Function.Max(range.Max, cell + 1));
    }

    #region Standard Procedures

    public bool Equals(RegularRange other)
    {
      return Min.Equals(other.Min) && Max.Equals(other.Max);
    }

    public override bool Equals(object other)
    {
      return other is RegularRange && Equals((RegularRange)other);
    }

    public override int GetHashCode()
    {
      unchecked
      {
        int hash = 1;
        hash = hash * 397 ^ Min.GetHashCode();
        hash = hash * 397 ^ Max.GetHashCode();
        return hash;
      }
    }
    
    public override string ToString() => string.Format("Min = {0:0.##} Max = {1:0.##}", Min, Max);

    #endregion
    #region IEnumerable

    /// <summary>
    /// N1 changes fastest, then N2, then N3, which is the same order RegularGridLayout.Subdivision
    /// uses for its blocks.
    /// </summary>
    public IEnumerator<Natural3> GetEnumerator()
    {
      for (ulong n3 = Min.N3; n3 < Max.N3; ++n3)
        for (ulong n2 = Min.N2; n2 < Max.N2; ++n2)
          for (ulong n1 = Min.N1; n1 < Max.N1; ++n1)
            yield return new Natural3(n1, n2, n3);
    }

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

    #endregion
    #region Operators

    public static RegularRange operator &(RegularRange range1, RegularRange range2) => Intersection(range1, range2);
    public static RegularRange operator |(RegularRange range1, RegularRange range2) => Union(range1, range2);
    public static RegularRange operator |(RegularRange range, Natural3 cell) => Union(range, cell);
    public static RegularRange operator |(Natural3 cell, RegularRange range) => Union(range, cell);

    #endregion
    #region Constructors

    public RegularRange(Natural3 min, Natural3 max)
    {
      _min = min;
      _max = max;
    }

    #endregion
    /// <summary>
    /// Backing fields.
    /// </summary>
    private readonly IndexT _min, _max;
  }
}
