namespace Ixbera.Base.Binding
{
	/// <summary>
	/// Numeric property with a typed value.
	/// </summary>
	public interface IPropertyNumeric<TValue> : IPropertyNumeric, IProperty<TValue>
	{
	}
}
