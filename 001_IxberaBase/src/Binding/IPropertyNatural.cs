namespace Ixbera.Base.Binding
{
	/// <summary>
	/// Bindable natural scalar, editable as text through IPropertyScalar.
	/// </summary>
	public interface IPropertyNatural : IPropertyScalar, IProperty<ulong>
	{
	}
}
