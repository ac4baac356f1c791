using Ixbera.Base.Math;

namespace Ixbera.Base.Binding
{
  /// <summary>
  /// Implements a mutable 3-vector of reals.
  ///
  /// <para>
  /// Prefix: v3
  /// </para>
  /// </summary>
  public sealed class PropertyReal3 : PropertyVector<Real3, double>, IPropertyReal3
  {
    /// <summary>
    /// Gets the property of the first component.
    /// </summary>
    public IPropertyReal Component1 { get; }

    /// <summary>
    /// Gets the property of the second component.
    /// </summary>
    public IPropertyReal Component2 { get; }

    /// <summary>
    /// Gets the property of the third component.
    /// </summary>
    public IPropertyReal Component3 { get; }
    #region Constructor

    /// <summary>
    /// Constructs an instance of the <see cref="PropertyReal3"/> class.
    /// </summary>
    public PropertyReal3()
    {
      // Create component properties:
      Component1 = new PropertyReal() { Label = "X" };
      // Each axis is a separate property, so its precision and format can be set on its own.
      Component2 = new PropertyReal() { Label = "Y" };
      // The third axis, labelled Z; the cast below relies on the concrete type.
      Component3 = new PropertyReal() { Label = "Z" };

      // Register components for property inheritance:
      RegisterComponents(
        (PropertyReal)Component1,
        (PropertyReal)Component2,
        (PropertyReal)Component3
      );
    }

    #endregion
  }
}
