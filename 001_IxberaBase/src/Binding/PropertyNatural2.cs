using Ixbera.Base.Math;

namespace Ixbera.Base.Binding
{
  /// <summary>
  /// Implements a mutable 2-vector of unsigned integers.
  ///
  /// <para>
  /// Prefix: u2
  /// </para>
  /// </summary>
  public sealed class PropertyNatural2 : PropertyVector<Natural2, ulong>, IPropertyNatural2
  {
    /// <summary>
    /// Gets the property of the first component.
    /// </summary>
    public IPropertyNatural Component1 { get; }

    /// <summary>
    /// Gets the property of the second component.
    /// </summary>
    public IPropertyNatural Component2 { get; }
    #region Constructor

    /// <summary>
    /// Constructs an instance of the <see cref="PropertyNatural2"/> class.
    /// </summary>
    public PropertyNatural2()
    {
      // Create component properties:
      Component1 = new PropertyNatural() { Label = "X" };
      // The components are labelled X and Y for display; both must be registered below.
      Component2 = new PropertyNatural() { Label = "Y" };

      // Register components for property inheritance:
      RegisterComponents(
        (PropertyNatural)Component1,
        (PropertyNatural)Component2
      );
    }

    #endregion
  }
}
