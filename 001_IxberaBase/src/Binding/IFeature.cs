/*
 * Shared members of every feature: caption, description, visibility, focus and reflected and
 * persistent flags.
 */
using System.ComponentModel;

namespace Ixbera.Base.Binding
{
	public interface IFeature : IViewModel, INotifyPropertyChanged, INamedObject, IUniqueObject
	{
		string Caption { get; set; }
		string Description { get; set; }
		bool Visible { get; set; }
		bool Focused { get; set; }
		bool Reflected { get; }
		bool Persistent { get; }
	}
}
