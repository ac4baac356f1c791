/*
 * Contract for a bindable entity that owns a collection of features and a persistence layout. It
 * is initialized with a list of dependencies, destroyed later, and can raise inspector open and
 * close notifications.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace Ixbera.Base.Binding
{
	public interface IEntity : IViewModel, INotifyPropertyChanged, INamedObject, IUniqueObject
	{
		bool Initialized { get; }
		bool Destroyed { get; }
		bool Persistent { get; set; }
		bool Restricted { get; set; }

		ObservableCollection<IFeature> Features { get; }
		IEnumerable<IFeature> PersistenceLayout { get; }

		void Initialize(IReadOnlyEntityList dependencies);
		void Destroy();
		void RaiseInspectorOpen();
		void RaiseInspectorClose();
	}
}
