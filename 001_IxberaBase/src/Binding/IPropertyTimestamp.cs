namespace Ixbera.Base.Binding
{
	/// <summary>
	/// Bindable point in time, with the text shown for it.
	/// </summary>
	public interface IPropertyTimestamp : IProperty<Timestamp>
	{
		string Text { get; }
	}
}
