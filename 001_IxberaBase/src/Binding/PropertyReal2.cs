using Ixbera.Base.Math;

namespace Ixbera.Base.Binding
{
  /// <summary>
  /// Implements a mutable 2-vector of reals.
  ///
  /// <para>
  /// Prefix: v2
  /// </para>
  /// </summary>
  public sealed class PropertyReal2 : PropertyVector<Real2, double>, IPropertyReal2
  {
    /// <summary>
    /// Gets the property of the first component.
    /// </summary>
    public IPropertyReal Component1 { get; }

    /// <summary>
    /// Gets the property of the second component.
    /// </summary>
    public IPropertyReal Component2 { get; }
    #region Constructor

    /// <summary>
    /// Constructs an instance of the <see cref="PropertyReal2"/> class.
    /// </summary>
    public PropertyReal2()
    {
      // Create component properties:
      Component1 = new PropertyReal() { Label = "X" };
      // Both components get axis labels and are registered below for inheritance.
      Component2 = new PropertyReal() { Label = "Y" };

      // Register components for property inheritance:
      RegisterComponents(
        (PropertyReal)Component1,
        (PropertyReal)Component2
      );
    }

    #endregion
  }
}
