namespace Ixbera.Base.Binding
{
  /// <summary>
  /// Implements a mutable string value.
  /// </summary>
  public sealed class PropertyPassword : Property<string>, IPropertyPassword
  {
    #region Constructor

    /// <summary>
    /// Constructs an instance of the <see cref="PropertyPassword"/> class.
    /// </summary>
    public PropertyPassword()
    {
    }

    #endregion
  }
}
