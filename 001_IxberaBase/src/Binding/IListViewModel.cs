/*
 * Untyped base for list view models that adds collection change notifications and an ItemsChanged
 * event.
 */
using System.Collections;
using System.Collections.Specialized;
using System.ComponentModel;

namespace Ixbera.Base.Binding
{
	public interface IListViewModel : IViewModel, INotifyPropertyChanged, INamedObject, IUniqueObject, INotifyCollectionChanged, IEnumerable
	{
		event ListItemsChangedHandler ItemsChanged;
	}
}
