namespace Ixbera.Base.Binding
{
	/// <summary>
	/// Vector property with a typed value made up of components of type TScalar.
	/// </summary>
	public interface IPropertyVector<TVector, TScalar> : IPropertyVector, IPropertyComposite<TVector, TScalar>
	{
	}
}
