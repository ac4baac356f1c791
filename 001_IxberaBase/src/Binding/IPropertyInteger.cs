namespace Ixbera.Base.Binding
{
	/// <summary>
	/// Bindable integer scalar, editable as text through IPropertyScalar.
	/// </summary>
	public interface IPropertyInteger : IPropertyScalar, IProperty<long>
	{
	}
}
