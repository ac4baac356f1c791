/*
 * Holds a triangle as three vertices set once in the constructor and only read afterwards; nothing
 * orders them or checks that they are distinct or not collinear.
 */
namespace Ixbera.Base.Math
{
  /// <summary>
  /// A default(Triangle) has all three vertices equal to default(Real3).
  /// </summary>
  public struct Triangle
  {
    // Attributes: ===================================================================================================

    private readonly Real3 _V1;

    private readonly Real3 _V2;

    private readonly Real3 _V3;

    // Properties: ===================================================================================================

    public Real3 V1 { get { return _V1; } }

    public Real3 V2 { get { return _V2; } }

    public Real3 V3 { get { return _V3; } }

    // Constructor: ==================================================================================================

    public Triangle(Real3 v1, Real3 v2, Real3 v3)
    {
      _V1 = v1;

      _V2 = v2;

      _V3 = v3;
    }
  }
}
