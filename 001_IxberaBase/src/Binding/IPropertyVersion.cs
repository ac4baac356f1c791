namespace Ixbera.Base.Binding
{
	/// <summary>
	/// Bindable product version.
	/// </summary>
	public interface IPropertyVersion : IProperty<ProductVersion>
	{
	}
}
