namespace Ixbera.Base.Binding
{
	/// <summary>
	/// Bindable short identifier.
	/// </summary>
	public interface IPropertyShortId : IProperty<ShortId>
	{
	}
}
