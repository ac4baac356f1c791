using Ixbera.Base.Math;

namespace Ixbera.Base.Binding
{
  /// <summary>
  /// Implements a mutable 3-vector of unsigned integers.
  ///
  /// <para>
  /// Prefix: u3
  /// </para>
  /// </summary>
  public sealed class PropertyNatural3 : PropertyVector<Natural3, ulong>, IPropertyNatural3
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
    #region Constructor

    /// <summary>
    /// Constructs an instance of the <see cref="PropertyNatural3"/> class.
    /// </summary>
    public PropertyNatural3()
    {
      // Create component properties:
      Component1 = new PropertyNatural() { Label = "X" };
      // Each axis gets its own property and label; all of them are registered below for
      // inheritance.
      Component2 = new PropertyNatural() { Label = "Y" };
      // The third axis, labelled Z; the casts below rely on the concrete type created here.
      Component3 = new PropertyNatural() { Label = "Z" };

      // Register components for property inheritance:
      RegisterComponents(
        (PropertyNatural)Component1,
        (PropertyNatural)Component2,
        (PropertyNatural)Component3
      );
    }

    #endregion
  }
}
