using Ixbera.Base.Math;

namespace Ixbera.Base.Binding
{
  /// <summary>
  /// Implements a mutable 4-vector of unsigned integers.
  ///
  /// <para>
  /// Prefix: u4
  /// </para>
  /// </summary>
  public sealed class PropertyNatural4 : PropertyVector<Natural4, ulong>, IPropertyNatural4
  {
    /// <summary>
    /// Gets the property of the first component.
    /// </summary>
    public IPropertyNatural Component1 { get; }

    /// <summary>
    /// Gets the property of the second component.
    /// </summary>
    public IPropertyNatural Component2 { get; }

    /// <summary>
    /// Gets the property of the third component.
    /// </summary>
    public IPropertyNatural Component3 { get; }

    /// <summary>
    /// Gets the property of the fourth component.
    /// </summary>
    public IPropertyNatural Component4 { get; }
    #region Constructor

    /// <summary>
    /// Constructs an instance of the <see cref="PropertyNatural4"/> class.
    /// </summary>
    public PropertyNatural4()
    {
      // Create component properties:
      Component1 = new PropertyNatural() { Label = "X" };
      // Labels X, Y, Z and W name the components in the GUI.
      Component2 = new PropertyNatural() { Label = "Y" };
      // The casts below succeed only because each component is created as a PropertyNatural.
      Component3 = new PropertyNatural() { Label = "Z" };
      // The fourth axis uses W, as the other four-vectors and the quaternion do.
      Component4 = new PropertyNatural() { Label = "W" };

      // Register components for property inheritance:
      RegisterComponents(
        (PropertyNatural)Component1,
        (PropertyNatural)Component2,
        (PropertyNatural)Component3,
        (PropertyNatural)Component4
      );
    }

    #endregion
  }
}
