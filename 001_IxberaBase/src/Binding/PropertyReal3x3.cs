using Ixbera.Base.Math;

namespace Ixbera.Base.Binding
{
  /// <summary>
  /// Implements a mutable 3x3-matrix of reals.
  /// 
  /// <para>
  /// Prefix: vM
  /// </para>
  /// </summary>
  public sealed class PropertyReal3x3 : PropertyMatrix<Real3x3, double>, IPropertyReal3x3
  {
    /// <summary>
    /// Gets the property of the first row's first column component.
    /// </summary>
    public IPropertyReal Component11 { get; }

    /// <summary>
    /// Gets the property of the first row's second column component.
    /// </summary>
    public IPropertyReal Component12 { get; }

    /// <summary>
    /// Gets the property of the first row's third column component.
    /// </summary>
    public IPropertyReal Component13 { get; }

    //---

    /// <summary>
    /// Gets the property of the second row's first column component.
    /// </summary>
    public IPropertyReal Component21 { get; }

    /// <summary>
    /// Gets the property of the second row's second column component.
    /// </summary>
    public IPropertyReal Component22 { get; }

    /// <summary>
    /// Gets the property of the second row's third column component.
    /// </summary>
    public IPropertyReal Component23 { get; }

    //---

    /// <summary>
    /// Gets the property of the third row's first column component.
    /// </summary>
    public IPropertyReal Component31 { get; }

    /// <summary>
    /// Gets the property of the third row's second column component.
    /// </summary>
    public IPropertyReal Component32 { get; }

    /// <summary>
    /// Gets the property of the third row's third column component.
    /// </summary>
    public IPropertyReal Component33 { get; }
    #region Constructor

    /// <summary>
    /// Constructs an instance of the <see cref="PropertyReal3x3"/> class.
    /// </summary>
    public PropertyReal3x3()
    {
      // Create component properties:
      Component11 = new PropertyReal();
      // The nine cells are created row by row, matching the order of registration.
      Component12 = new PropertyReal();
      Component13 = new PropertyReal();
      //---
      Component21 = new PropertyReal();
      // The middle row; the matrix cells carry no labels.
      Component22 = new PropertyReal();
      Component23 = new PropertyReal();
      //--
      Component31 = new PropertyReal();
      // The last row completes the nine cells, each of which must appear in the registration list.
      Component32 = new PropertyReal();
      Component33 = new PropertyReal();

      // Register components for property inheritance:
      RegisterComponents(
        (PropertyReal)Component11,
        (PropertyReal)Component12,
        (PropertyReal)Component13,
        //---
        (PropertyReal)Component21,
        (PropertyReal)Component22,
        (PropertyReal)Component23,
        //---
        (PropertyReal)Component31,
        (PropertyReal)Component32,
        (PropertyReal)Component33
      );
    }

    #endregion
  }
}
