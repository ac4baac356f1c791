/*
 * Typed list view model indexed by ulong. Items can be found, read and written by position, added
 * singly or in bulk, inserted, and removed by index, by item (returning a bool) or as a batch, and
 * Filter yields the items of a narrower class type.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;

namespace Ixbera.Base.Binding
{
	public interface IListViewModel<TItem> : IListViewModel, IViewModel, INotifyPropertyChanged, INamedObject, IUniqueObject, INotifyCollectionChanged, IEnumerable, IEnumerable<TItem>
	{
		ulong Count { get; }
		TItem this[ulong index] { get; set; }
		IEnumerable<TTarget> Filter<TTarget>() where TTarget : class, TItem;

		ulong Find(TItem item);

		TItem Get(ulong index);
		void Set(ulong index, TItem item);

		void Add(TItem item);
		void Add<T>(IEnumerable<T> items) where T : TItem;
		void Insert(ulong index, TItem item);

		void Remove(ulong index);
		bool Remove(TItem item);
		void Remove(IEnumerable<TItem> items);

		void Clear();
	}
}
