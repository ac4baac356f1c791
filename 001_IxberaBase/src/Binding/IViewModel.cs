using System.ComponentModel;

namespace Ixbera.Base.Binding
{
	/// <summary>
	/// Named, uniquely identified object that reports changes of its members to bindings.
	/// </summary>
	public interface IViewModel : INotifyPropertyChanged, INamedObject, IUniqueObject
	{
	}
}
