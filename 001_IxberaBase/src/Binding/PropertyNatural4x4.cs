using Ixbera.Base.Math;

namespace Ixbera.Base.Binding
{
  /// <summary>
  /// Implements a mutable 4x4-matrix of unsigned integers.
  /// 
  /// <para>
  /// Prefix: uM
  /// </para>
  /// </summary>
  public sealed class PropertyNatural4x4 : PropertyMatrix<Natural4x4, ulong>, IPropertyNatural4x4
  {
    /// <summary>
    /// Gets the property of the first row's first column component.
    /// </summary>
    public IPropertyNatural Component11 { get; }

    /// <summary>
    /// Gets the property of the first row's second column component.
    /// </summary>
    public IPropertyNatural Component12 { get; }

    /// <summary>
    /// Gets the property of the first row's third column component.
    /// </summary>
    public IPropertyNatural Component13 { get; }

    /// <summary>
    /// Gets the property of the first row's fourth column component.
    /// </summary>
    public IPropertyNatural Component14 { get; }
    //---
    /// <summary>
    /// Gets the property of the second row's first column component.
    /// </summary>
    public IPropertyNatural Component21 { get; }

    /// <summary>
    /// Gets the property of the second row's second column component.
    /// </summary>
    public IPropertyNatural Component22 { get; }

    /// <summary>
    /// Gets the property of the second row's third column component.
    /// </summary>
    public IPropertyNatural Component23 { get; }

    /// <summary>
    /// Gets the property of the second row's fourth column component.
    /// </summary>
    public IPropertyNatural Component24 { get; }
    //---
    /// <summary>
    /// Gets the property of the third row's first column component.
    /// </summary>
    public IPropertyNatural Component31 { get; }

    /// <summary>
    /// Gets the property of the third row's second column component.
    /// </summary>
    public IPropertyNatural Component32 { get; }

    /// <summary>
    /// Gets the property of the third row's third column component.
    /// </summary>
    public IPropertyNatural Component33 { get; }

    /// <summary>
    /// Gets the property of the third row's fourth column component.
    /// </summary>
    public IPropertyNatural Component34 { get; }
    //---
    /// <summary>
    /// Gets the property of the fourth row's first column component.
    /// </summary>
    public IPropertyNatural Component41 { get; }

    /// <summary>
    /// Gets the property of the fourth row's second column component.
    /// </summary>
    public IPropertyNatural Component42 { get; }

    /// <summary>
    /// Gets the property of the fourth row's third column component.
    /// </summary>
    public IPropertyNatural Component43 { get; }

    /// <summary>
    /// Gets the property of the fourth row's fourth column component.
    /// </summary>
    public IPropertyNatural Component44 { get; }
    #region Constructor

    /// <summary>
    /// Constructs an instance of the <see cref="PropertyNatural4x4"/> class.
    /// </summary>
    public PropertyNatural4x4()
    {
      // Create component properties:
      Component11 = new PropertyNatural();
      // Sixteen independent cells are created in row-major order, matching the registration order.
      Component12 = new PropertyNatural();
      Component13 = new PropertyNatural();
      Component14 = new PropertyNatural();
      //---
      Component21 = new PropertyNatural();
      // The second row; its cells start with default settings until inheritance applies.
      Component22 = new PropertyNatural();
      Component23 = new PropertyNatural();
      Component24 = new PropertyNatural();
      //---
      Component31 = new PropertyNatural();
      // The third row follows the same pattern as the rows above.
      Component32 = new PropertyNatural();
      Component33 = new PropertyNatural();
      Component34 = new PropertyNatural();
      //---
      Component41 = new PropertyNatural();
      // The final row; all sixteen cells must be listed in the registration call.
      Component42 = new PropertyNatural();
      Component43 = new PropertyNatural();
      Component44 = new PropertyNatural();

      // Register components for property inheritance:
      RegisterComponents(
        (PropertyNatural)Component11,
        (PropertyNatural)Component12,
        (PropertyNatural)Component13,
        (PropertyNatural)Component14,
        //---
        (PropertyNatural)Component21,
        (PropertyNatural)Component22,
        (PropertyNatural)Component23,
        (PropertyNatural)Component24,
        //---
        (PropertyNatural)Component31,
        (PropertyNatural)Component32,
        (PropertyNatural)Component33,
        (PropertyNatural)Component34,
        //---
        (PropertyNatural)Component41,
        (PropertyNatural)Component42,
        (PropertyNatural)Component43,
        (PropertyNatural)Component44
      );
    }

    #endregion
  }
}
