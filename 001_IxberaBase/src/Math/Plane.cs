namespace Ixbera.Base.Math
{
  public struct Plane
  {
    // Attributes: ===================================================================================================

    private readonly Real3 _Support;

    private readonly Real3 _Tangent1;

    private readonly Real3 _Tangent2;

    // Properties: ===================================================================================================

    public Real3 Support { get { return _Support; } }

    public Real3 Tangent1 { get { return _Tangent1; } }

    public Real3 Tangent2 { get { return _Tangent2; } }

    // Constructor: ==================================================================================================

    public Plane(Real3 support, Real3 tangent1, Real3 tangent2)
    {
      _Support = support;

      _Tangent1 = tangent1;

      _Tangent2 = tangent2;
    }
  }
}
