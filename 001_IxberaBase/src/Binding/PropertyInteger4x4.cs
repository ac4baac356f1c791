using Ixbera.Base.Math;

namespace Ixbera.Base.Binding
{
  /// <summary>
  /// Implements a mutable 4x4-matrix of integers.
  /// 
  /// <para>
  /// Prefix: iM
  /// </para>
  /// </summary>
  public sealed class PropertyInteger4x4 : PropertyMatrix<Integer4x4, long>, IPropertyInteger4x4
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

    /// <summary>
    /// Gets the property of the first row's fourth column component.
    /// </summary>
    public IPropertyInteger Component14 { get; }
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

    /// <summary>
    /// Gets the property of the second row's fourth column component.
    /// </summary>
    public IPropertyInteger Component24 { get; }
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

    /// <summary>
    /// Gets the property of the third row's fourth column component.
    /// </summary>
    public IPropertyInteger Component34 { get; }
    //---
    /// <summary>
    /// Gets the property of the fourth row's first column component.
    /// </summary>
    public IPropertyInteger Component41 { get; }

    /// <summary>
    /// Gets the property of the fourth row's second column component.
    /// </summary>
    public IPropertyInteger Component42 { get; }

    /// <summary>
    /// Gets the property of the fourth row's third column component.
    /// </summary>
    public IPropertyInteger Component43 { get; }

    /// <summary>
    /// Gets the property of the fourth row's fourth column component.
    /// </summary>
    public IPropertyInteger Component44 { get; }
    #region Constructor

    /// <summary>
    /// Constructs an instance of the <see cref="PropertyInteger4x4"/> class.
    /// </summary>
    public PropertyInteger4x4()
    {
      // Create component properties:
      Component11 = new PropertyInteger();
      // All sixteen components start as fresh instances with default settings until inheritance
      // from this matrix applies.
      Component12 = new PropertyInteger();
      Component13 = new PropertyInteger();
      Component14 = new PropertyInteger();
      //---
      Component21 = new PropertyInteger();
      // Rows are filled one at a time so that the order of creation matches the row-major order of
      // registration.
      Component22 = new PropertyInteger();
      Component23 = new PropertyInteger();
      Component24 = new PropertyInteger();
      //---
      Component31 = new PropertyInteger();
      // The third row follows the same pattern; its components have no labels, unlike vector
      // components.
      Component32 = new PropertyInteger();
      Component33 = new PropertyInteger();
      Component34 = new PropertyInteger();
      //---
      Component41 = new PropertyInteger();
      // The last row; sixteen components in all must reach the registration call, in the same
      // row-major order.
      Component42 = new PropertyInteger();
      Component43 = new PropertyInteger();
      Component44 = new PropertyInteger();

      // Register components for property inheritance:
      RegisterComponents(
        (PropertyInteger)Component11,
        (PropertyInteger)Component12,
        (PropertyInteger)Component13,
        (PropertyInteger)Component14,
        //---
        (PropertyInteger)Component21,
        (PropertyInteger)Component22,
        (PropertyInteger)Component23,
        (PropertyInteger)Component24,
        //---
        (PropertyInteger)Component31,
        (PropertyInteger)Component32,
        (PropertyInteger)Component33,
        (PropertyInteger)Component34,
        //---
        (PropertyInteger)Component41,
        (PropertyInteger)Component42,
        (PropertyInteger)Component43,
        (PropertyInteger)Component44
      );
    }

    #endregion
  }
}
