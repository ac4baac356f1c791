using Ixbera.Base.Math;

namespace Ixbera.Base.Binding
{
  /// <summary>
  /// Implements a mutable 4-vector of integers.
  ///
  /// <para>
  /// Prefix: iV
  /// </para>
  /// </summary>
  public sealed class PropertyInteger4 : PropertyVector<Integer4, long>, IPropertyInteger4
  {
    /// <summary>
    /// Gets the property of the first component.
    /// </summary>
    public IPropertyInteger Component1 { get; }

    /// <summary>
    /// Gets the property of the second component.
    /// </summary>
    public IPropertyInteger Component2 { get; }

    /// <summary>
    /// Gets the property of the third component.
    /// </summary>
    public IPropertyInteger Component3 { get; }

    /// <summary>
    /// Gets the property of the fourth component.
    /// </summary>
    public IPropertyInteger Component4 { get; }
    #region Constructor

    /// <summary>
    /// Constructs an instance of the <see cref="PropertyInteger4"/> class.
    /// </summary>
    public PropertyInteger4()
    {
      // Create component properties:
      Component1 = new PropertyInteger() { Label = "X" };
      // Labels name the axes X, Y, Z and W for display; the matrix types give their components no
      // labels.
      Component2 = new PropertyInteger() { Label = "Y" };
      // The casts in the registration call below only hold because each component is created here
      // as the concrete property type.
      Component3 = new PropertyInteger() { Label = "Z" };
      // The fourth component is labelled W, matching the fourth quaternion component elsewhere in
      // the library.
      Component4 = new PropertyInteger() { Label = "W" };

      // Register components for property inheritance:
      RegisterComponents(
        (PropertyInteger)Component1,
        (PropertyInteger)Component2,
        (PropertyInteger)Component3,
        (PropertyInteger)Component4
      );
    }

    #endregion
  }
}
