/*
 * A feature that accepts and removes handlers of any generic type.
 */
using System.ComponentModel;

namespace Ixbera.Base.Binding
{
	public interface IEvent : IFeature, IViewModel, INotifyPropertyChanged, INamedObject, IUniqueObject
	{
		void Subscribe<THandler>(THandler handler);
		void Unsubscribe<THandler>(THandler handler);
	}
}
