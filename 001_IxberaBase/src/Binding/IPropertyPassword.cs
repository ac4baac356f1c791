namespace Ixbera.Base.Binding
{
	/// <summary>
	/// Bindable text that the user-interface masks while it is typed.
	/// </summary>
	public interface IPropertyPassword : IProperty<string>
	{
	}
}
