using Ixbera.Base.Math;

namespace Ixbera.Base.Binding
{
  /// <summary>
  /// Implements a mutable 2x2-matrix of unsigned integers.
  /// 
  /// <para>
  /// Prefix: uM
  /// </para>
  /// </summary>
  public sealed class PropertyNatural2x2 : PropertyMatrix<Natural2x2, ulong>, IPropertyNatural2x2
  {
    /// <summary>
    /// Gets the property of the first row's first column component.
    /// </summary>
    public IPropertyNatural Component11 { get; }

    /// <summary>
    /// Gets the property of the first row's second column component.
    /// </summary>
    public IPropertyNatural Component12 { get; }

    //---

    /// <summary>
    /// Gets the property of the second row's first column component.
    /// </summary>
    public IPropertyNatural Component21 { get; }

    /// <summary>
    /// Gets the property of the second row's second column component.
    /// </summary>
    public IPropertyNatural Component22 { get; }
    #region Constructor

    /// <summary>
    /// Constructs an instance of the <see cref="PropertyNatural2x2"/> class.
    /// </summary>
    public PropertyNatural2x2()
    {
      // Create component properties:
      Component11 = new PropertyNatural();
      // Each cell is its own property, created in row-major order.
      Component12 = new PropertyNatural();
      //---
      Component21 = new PropertyNatural();
      // The second row completes the four cells that are passed to registration in the same order.
      Component22 = new PropertyNatural();

      // Register components for property inheritance:
      RegisterComponents(
        (PropertyNatural)Component11,
        (PropertyNatural)Component12,
        //---
        (PropertyNatural)Component21,
        (PropertyNatural)Component22
      );
    }

    #endregion
  }
}
