namespace Ixbera.Base.Math
{
  /// <summary>
  /// Ray along one of the six axis directions. The layout (origin, then direction) is passed to native code as is.
  /// </summary>
  public struct AlignedRay
  {
    // Attributes: ===================================================================================================

    private readonly Real3 _Origin;

    private readonly Real3.Direction _Direction;

    // Properties: ===================================================================================================

    public Real3 Origin { get { return _Origin; } }

    public Real3.Direction Direction { get { return _Direction; } }

    // Constructor: ==================================================================================================

    public AlignedRay(Real3 origin, Real3.Direction direction)
    {
      _Origin = origin;

      _Direction = direction;
    }
  }
}
