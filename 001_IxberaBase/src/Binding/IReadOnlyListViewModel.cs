/*
 * Read-only list view model. The non-generic base raises collection-changed notifications and an
 * ItemsChanged event, while the generic form adds ulong-indexed access, a Count, and lookup and
 * filtering by type.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;

namespace Ixbera.Base.Binding
{
    public interface IReadOnlyListViewModel : IViewModel, INotifyCollectionChanged, IEnumerable
    {

        event ListItemsChangedHandler ItemsChanged;

    }

    public interface IReadOnlyListViewModel<TItem> : IReadOnlyListViewModel, IEnumerable<TItem>
    {

        ulong Count { get; }

        TItem this[ulong index] { get; }

        /// <summary>
        /// TTarget must be a reference type that derives from TItem.
        /// </summary>
        IEnumerable<TTarget> Filter<TTarget>()
            where TTarget : class, TItem;

        ulong Find(TItem item);

        TItem Get(ulong index);

    }
}
