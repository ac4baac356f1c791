using Ixbera.Base.Math;

namespace Ixbera.Base.Binding
{
  /// <summary>
  /// Implements a quaternion.
  /// </summary>
  public sealed class PropertyQuaternion : PropertyVector<Quaternion, double>, IPropertyQuaternion
  {
    /// <summary>
    /// Gets a command that shows this property's editor.
    /// </summary>
    public ICommand ShowEditorCommand { get; }

    /// <summary>
    /// Gets the property of the first component.
    /// </summary>
    public IPropertyReal Component1 { get; }

    /// <summary>
    /// Gets the property of the second component.
    /// </summary>
    public IPropertyReal Component2 { get; }

    /// <summary>
    /// Gets the property of the third component.
    /// </summary>
    public IPropertyReal Component3 { get; }

    /// <summary>
    /// Gets the property of the fourth component.
    /// </summary>
    public IPropertyReal Component4 { get; }
    #region Constructor

    /// <summary>
    /// Constructs an instance of the <see cref="PropertyQuaternion"/> class.
    /// </summary>
    public PropertyQuaternion()
    {
      // This command has no action set here, so running it does nothing unless an action is
      // assigned later.
      ShowEditorCommand = new Command() { Caption = "Show Editor", Glyph = GlyphType.SpecialEditSmall };

      // Create component properties:
      Component1 = new PropertyReal() { Label = "X" };
      // The components are labelled X, Y, Z and W, in the same order as they are registered.
      Component2 = new PropertyReal() { Label = "Y" };
      Component3 = new PropertyReal() { Label = "Z" };
      Component4 = new PropertyReal() { Label = "W" };

      // Register components for property inheritance:
      RegisterComponents(
        (PropertyReal)Component1,
        (PropertyReal)Component2,
        (PropertyReal)Component3,
        (PropertyReal)Component4
      );
    }

    #endregion
  }
}
