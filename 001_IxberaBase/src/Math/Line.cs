/*
 * Represents an immutable line in three-dimensional space as a support point and a direction
 * vector, both Real3, stored exactly as passed in. Equality goes through Function.IsEqual.
 * Hashing, printing and array conversion work directly on the two fields in support-then-direction
 * order.
 */
using System;

namespace Ixbera.Base.Math
{
  public struct Line
    : IEquatable<Line>
  {
    // Attributes: ===================================================================================================

    private readonly Real3 _Support;

    private readonly Real3 _Direction;

    // Properties: ===================================================================================================

    public Real3 Support { get { return _Support; } }

    public Real3 Direction { get { return _Direction; } }

    /// <summary>
    /// The three axis lines all pass through Real3.Zero, with PositiveX1, PositiveX2 and PositiveX3
    /// as their directions.
    /// </summary>
    public static Line AxisX { get { return new Line(Real3.Zero, Real3.PositiveX1); } }

    public static Line AxisY { get { return new Line(Real3.Zero, Real3.PositiveX2); } }

    public static Line AxisZ { get { return new Line(Real3.Zero, Real3.PositiveX3); } }

    // Functions: ====================================================================================================

    public Real3[] ToArray()
    {
      // Index 0 is the support and index 1 the direction, the same layout that FromArray and the
      // array constructor expect.
      return new Real3[] { _Support, _Direction };
    }

    public bool Equals(Line other)
    {
      return Function.IsEqual(this, other);
    }

    public override bool Equals(Object other)
    {
      return other is Line && Equals((Line)other);
    }

    public override int GetHashCode()
    {
      unchecked
      {
        // Combines the two vector hashes with a seed of 1, multiplying by 397 and XORing at each
        // step, wrapping inside unchecked.
        var hashCode = 1;
        hashCode = (hashCode * 397) ^ _Support.GetHashCode();
        hashCode = (hashCode * 397) ^ _Direction.GetHashCode();
        return hashCode;
      }
    }

    public override String ToString()
    {
      return String.Format("Line: Support = {0} | Direction = {1}", _Support, _Direction);
    }

    // Special functions: ============================================================================================

    public static Line FromArray(Real3[] values)
    {
      // Needs exactly two elements; a null array throws NullReferenceException at values.Length,
      // whereas the array constructor below turns null into ArgumentException.
      if (values.Length == 2) return new Line(values[0], values[1]);
      else throw new ArgumentException();
    }

    // Operators: ====================================================================================================

    public static Boolean operator ==(Line v1, Line v2) { return Function.IsEqual(v1, v2); }

    public static Boolean operator !=(Line v1, Line v2) { return !Function.IsEqual(v1, v2); }

    // Constructor: ==================================================================================================

    public Line(Real3 support, Real3 direction)
    {
      _Support = support;

      _Direction = direction;
    }

    public Line(Real3[] vertices)
    {
      // Null or any length other than two throws ArgumentException.
      if (vertices != null && vertices.Length == 2)
      {
        _Support = vertices[0];

        _Direction = vertices[1];
      }
      else throw new ArgumentException();
    }
  }
}
