using Ixbera.Base.Math;

namespace Ixbera.Base.Binding
{
  /// <summary>
  /// Implements a mutable 2x2-matrix of reals.
  /// 
  /// <para>
  /// Prefix: vM
  /// </para>
  /// </summary>
  public sealed class PropertyReal2x2 : PropertyMatrix<Real2x2, double>, IPropertyReal2x2
  {
    /// <summary>
    /// Gets the property of the first row's first column component.
    /// </summary>
    public IPropertyReal Component11 { get; }

    /// <summary>
    /// Gets the property of the first row's second column component.
    /// </summary>
    public IPropertyReal Component12 { get; }

    //---

    /// <summary>
    /// Gets the property of the second row's first column component.
    /// </summary>
    public IPropertyReal Component21 { get; }

    /// <summary>
    /// Gets the property of the second row's second column component.
    /// </summary>
    public IPropertyReal Component22 { get; }
    #region Constructor

    /// <summary>
    /// Constructs an instance of the <see cref="PropertyReal2x2"/> class.
    /// </summary>
    public PropertyReal2x2()
    {
      // Create component properties:
      Component11 = new PropertyReal();
      // Cells are created in row-major order with default precision and format, until inheritance
      // applies.
      Component12 = new PropertyReal();
      //---
      Component21 = new PropertyReal();
      // The second row completes the four cells, which are registered in the same order.
      Component22 = new PropertyReal();

      // Register components for property inheritance:
      RegisterComponents(
        (PropertyReal)Component11,
        (PropertyReal)Component12,
        //---
        (PropertyReal)Component21,
        (PropertyReal)Component22
      );
    }

    #endregion
  }
}
