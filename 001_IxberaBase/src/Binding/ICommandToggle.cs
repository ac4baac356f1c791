/*
 * A command that also holds a boolean State and raises Toggled.
 */
using System.ComponentModel;

namespace Ixbera.Base.Binding
{
	public interface ICommandToggle : ICommand, IFeature, IViewModel, INotifyPropertyChanged, INamedObject, IUniqueObject
	{
		event System.EventHandler Toggled;

		bool State { get; set; }
	}
}
