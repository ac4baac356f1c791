namespace Ixbera.Base.Binding
{
	/// <summary>
	/// Matrix property with a typed value made up of elements of type TScalar.
	/// </summary>
	public interface IPropertyMatrix<TMatrix, TScalar> : IPropertyMatrix, IPropertyComposite<TMatrix, TScalar>
	{
	}
}
