namespace Ixbera.Base.Binding
{
	/// <summary>
	/// Bindable real scalar, editable as text through IPropertyScalar.
	/// </summary>
	public interface IPropertyReal : IPropertyScalar, IProperty<double>
	{
	}
}
