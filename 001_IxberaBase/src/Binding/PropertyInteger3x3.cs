using Ixbera.Base.Math;

namespace Ixbera.Base.Binding
{
  /// <summary>
  /// Implements a mutable 3x3-matrix of integers.
  ///
  /// <para>
  /// Prefix: iM
  /// </para>
  /// </summary>
  public sealed class PropertyInteger3x3 : PropertyMatrix<Integer3x3, long>, IPropertyInteger3x3
  {
    /// <summary>
    /// Gets the property of the first row's first column component.
    /// </summary>
    public IPropertyInteger Component11 { get; }

    /// <summary>
    /// Gets the property of the first row's second column component.
    /// </summary>
    public IPropertyInteger Component12 { get; }

    /// <summary>
    /// Gets the property of the first row's third column component.
    /// </summary>
    public IPropertyInteger Component13 { get; }

    //---

    /// <summary>
    /// Gets the property of the second row's first column component.
    /// </summary>
    public IPropertyInteger Component21 { get; }

    /// <summary>
    /// Gets the property of the second row's second column component.
    /// </summary>
    public IPropertyInteger Component22 { get; }

    /// <summary>
    /// Gets the property of the second row's third column component.
    /// </summary>
    public IPropertyInteger Component23 { get; }

    //---

    /// <summary>
    /// Gets the property of the third row's first column component.
    /// </summary>
    public IPropertyInteger Component31 { get; }

    /// <summary>
    /// Gets the property of the third row's second column component.
    /// </summary>
    public IPropertyInteger Component32 { get; }

    /// <summary>
    /// Gets the property of the third row's third column component.
    /// </summary>
    public IPropertyInteger Component33 { get; }
    #region Constructor

    /// <summary>
    /// Constructs an instance of the <see cref="PropertyInteger3x3"/> class.
    /// </summary>
    public PropertyInteger3x3()
    {
      // Create component properties:
      this.Component11 = new PropertyInteger();
      // Each component is a separate property instance; assigning one shared instance to two cells
      // would tie their values and events together.
      this.Component12 = new PropertyInteger();
      this.Component13 = new PropertyInteger();
      //---
      this.Component21 = new PropertyInteger();
      // The second row is built in the same order as the properties are declared, which keeps the
      // registration list below in row-major order.
      this.Component22 = new PropertyInteger();
      this.Component23 = new PropertyInteger();
      //--
      this.Component31 = new PropertyInteger();
      // The third row completes nine components; the registration list must name all nine or the
      // unlisted ones would not take part in property inheritance.
      this.Component32 = new PropertyInteger();
      this.Component33 = new PropertyInteger();

      // Register components for property inheritance:
      RegisterComponents(
        (PropertyInteger)Component11,
        (PropertyInteger)Component12,
        (PropertyInteger)Component13,
        //---
        (PropertyInteger)Component21,
        (PropertyInteger)Component22,
        (PropertyInteger)Component23,
        //---
        (PropertyInteger)Component31,
        (PropertyInteger)Component32,
        (PropertyInteger)Component33
      );
    }

    #endregion
  }
}
