/*
 * Holds a line segment as two endpoints fixed at construction; Length is not stored but computed
 * from them on every read through Function.Distance.
 */
using System;

namespace Ixbera.Base.Math
{
  /// <summary>
  /// As a struct, default(Segment) has both endpoints set to default(Real3).
  /// </summary>
  public struct Segment
  {
    // Attributes: ===================================================================================================

    private readonly Real3 _V1;

    private readonly Real3 _V2;

    // Properties: ===================================================================================================

    public Real3 V1 { get { return _V1; } }

    public Real3 V2 { get { return _V2; } }

    public Double Length { get { return Function.Distance(_V1, _V2); } }

    // Constructor: ==================================================================================================

    public Segment(Real3 v1, Real3 v2)
    {
      _V1 = v1;

      _V2 = v2;
    }
  }
}
