namespace Ixbera.Base.Binding
{
	/// <summary>
	/// Composite property with a typed value made up of components of type TScalar.
	/// </summary>
	public interface IPropertyComposite<TComposite, TScalar> : IPropertyComposite, IPropertyNumeric<TComposite>
	{
	}
}
