using Ixbera.Base.Text;

namespace Ixbera.Base.Binding
{
  /// <summary>
  /// Defines a read-only generic matrix property.
  /// 
  /// <para>
  /// Derived instances are also known as "property sets", "property groups", or "property lists".
  /// </para>
  /// </summary>
  /// <typeparam name="TMatrix">The actual matrix type that composes this matrix property.</typeparam>
  /// <typeparam name="TScalar">The actual scalar type of each matrix element that composes this matrix property.</typeparam>
  public abstract class PropertyMatrix<TMatrix, TScalar> : PropertyComposite<TMatrix, TScalar>
  {
    /// <summary>
    /// Constructs an instance of the <see cref="PropertyMatrix{TMatrix, TScalar}"/> class.
    /// </summary>
    public PropertyMatrix() : base()
    {
    }
  }
}
