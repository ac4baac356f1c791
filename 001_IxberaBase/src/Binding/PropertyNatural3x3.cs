using Ixbera.Base.Math;

namespace Ixbera.Base.Binding
{
  /// <summary>
  /// Implements a mutable 3x3-matrix of unsigned integers.
  /// 
  /// <para>
  /// Prefix: uM
  /// </para>
  /// </summary>
  public sealed class PropertyNatural3x3 : PropertyMatrix<Natural3x3, ulong>, IPropertyNatural3x3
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
    #region Constructor

    /// <summary>
    /// Constructs an instance of the <see cref="PropertyNatural3x3"/> class.
    /// </summary>
    public PropertyNatural3x3()
    {
      // Create component properties:
      Component11 = new PropertyNatural();
      // Cells are created row by row, matching the row-major order of registration.
      Component12 = new PropertyNatural();
      Component13 = new PropertyNatural();
      //---
      Component21 = new PropertyNatural();
      // The second row has the same layout; no labels are set on the matrix cells.
      Component22 = new PropertyNatural();
      Component23 = new PropertyNatural();
      //--
      Component31 = new PropertyNatural();
      // The last row completes the nine cells; each one must appear in the registration list.
      Component32 = new PropertyNatural();
      Component33 = new PropertyNatural();

      // Register components for property inheritance:
      RegisterComponents(
        (PropertyNatural)Component11,
        (PropertyNatural)Component12,
        (PropertyNatural)Component13,
        //---
        (PropertyNatural)Component21,
        (PropertyNatural)Component22,
        (PropertyNatural)Component23,
        //---
        (PropertyNatural)Component31,
        (PropertyNatural)Component32,
        (PropertyNatural)Component33
      );
    }

    #endregion
  }
}
