/*
 * Observable list view model with ulong indexing that reports every change three ways: property
 * notifications for Count and the indexer, standard collection-changed events for bindings, and
 * its own ItemsChanged records of Insert or Remove with the item and position. Public mutators
 * lead into four private steps (insert, remove, replace, clear). Each step changes the list first
 * and then raises its notifications in a fixed order. ListItemsChangedArgs and its action enum
 * describe one such item-level change.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;

namespace Ixbera.Base.Binding
{
    public enum ListItemsChangedAction
    {
        Insert = 0,
        Remove = 1
    }

    public delegate void ListItemsChangedHandler(object sender, ListItemsChangedArgs e);

    public sealed class ListItemsChangedArgs : EventArgs
    {
        #region Properties

        public ListItemsChangedAction Action { get; private set; }

        public object Item { get; private set; }

        /// <summary>
        /// Position of the item at the time of the change; for a clear every item is reported at 0.
        /// </summary>
        public ulong Index { get; private set; }

        #endregion

        #region Construction

        public ListItemsChangedArgs(ListItemsChangedAction action, object item, ulong index)
        {
            Action = action;
            Item = item;
            Index = index;
        }

        #endregion
    }

    public class ListViewModel<TItem> : ViewModel, IListViewModel<TItem>, IReadOnlyListViewModel<TItem>
    {
        /// <summary>
        /// Conventional property name bindings listen for to learn that indexed values changed.
        /// </summary>
        private const string IndexerName = "Item[]";

        #region Events

        private NotifyCollectionChangedEventHandler _CollectionChanged;

        public event NotifyCollectionChangedEventHandler CollectionChanged
        {
            add { _CollectionChanged += value; }
            remove { _CollectionChanged -= value; }
        }

        /// <summary>
        /// Item-level change feed: a replace is reported as a Remove followed by an Insert at the
        /// same index, so listeners only handle two actions.
        /// </summary>
        private ListItemsChangedHandler _ItemsChanged;

        public event ListItemsChangedHandler ItemsChanged
        {
            add { _ItemsChanged += value; }
            remove { _ItemsChanged -= value; }
        }

        #endregion

        #region Fields

        private List<TItem> _Items;

        #endregion

        #region Properties

        public ulong Count => (ulong)_Items.Count;

        public TItem this[ulong index]
        {
            get
            {
                int i = (int)index;
                return _Items[i];
            }

            set
            {
                int i = (int)index;

                if (i < 0 || i >= _Items.Count)
                    throw new IndexOutOfRangeException();

                SetItem(i, value);
            }
        }

        #endregion

        #region ICollection<object>

        /// <summary>
        /// Lazily yields items of type TTarget in list order; it reads the live list, so changing
        /// the list during enumeration makes the List enumerator throw.
        /// </summary>
        public IEnumerable<TTarget> Filter<TTarget>()
            where TTarget : class, TItem
        {
            foreach (TItem item in _Items)
                if (item is TTarget specific)
                    yield return specific;
        }

        public System.Collections.Generic.IEnumerator<TItem> GetEnumerator()
        {
            return _Items.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return _Items.GetEnumerator();
        }

        #endregion

        #region IListViewModel<object>

        public TItem Get(ulong index)
        {
            int i = (int)index;
            return _Items[i];
        }

        public void Set(ulong index, TItem item)
        {
            int i = (int)index;

            if (i < 0 || i >= _Items.Count)
                throw new IndexOutOfRangeException();

            SetItem(i, item);
        }

        public void Add(TItem item)
        {
            // Appending is an insert at the current end, so it raises the same notifications with
            // an index equal to the old Count.
            int index = _Items.Count;
            InsertItem(index, item);
        }

        /// <summary>
        /// Adds items one by one, so each item raises its own notifications rather than one batch
        /// event.
        /// </summary>
        public void Add<T>(IEnumerable<T> items)
            where T : TItem
        {
            foreach (T item in items)
                Add(item);
        }

        public void Insert(ulong index, TItem item)
        {
            int i = (int)index;

            // Unlike Set and Remove, Count itself is accepted here and means append; for a list of
            // 3, indices 0 through 3 pass.
            if (i < 0 || i > _Items.Count)
                throw new IndexOutOfRangeException();

            InsertItem(i, item);
        }

        public bool Contains(TItem item)
        {
            return _Items.Contains(item);
        }

        public ulong Find(TItem item)
        {
            // IndexOf gives -1 for a missing item, which the cast turns into ulong.MaxValue; check
            // Contains first or compare with that value.
            return (ulong)_Items.IndexOf(item);
        }

        /// <summary>
        /// Removes the first match of each given item; items not present are skipped without error.
        /// </summary>
        public void Remove(IEnumerable<TItem> items)
        {
            foreach (TItem item in items)
                Remove(item);
        }

        public bool Remove(TItem item)
        {
            // Only the first equal item is removed; when there is none it returns false and raises
            // nothing.
            int index = _Items.IndexOf(item);

            if (index < 0)
                return false;

            RemoveItem(index);
            return true;
        }

        public void Remove(ulong index)
        {
            int i = (int)index;

            if (i < 0 || i >= _Items.Count)
                throw new IndexOutOfRangeException();

            RemoveItem(i);
        }

        public void Clear()
        {
            ClearItems();
        }

        #endregion

        #region Modification

        private void ClearItems()
        {
            // The items are copied before clearing so each can still be reported after the list is
            // empty.
            TItem[] removed = _Items.ToArray();

            _Items.Clear();
            RaisePropertyChanged(nameof(Count));
            RaisePropertyChanged(IndexerName);

            // A clear reaches bindings as a single Reset, then ItemsChanged as one Remove per old
            // item in original order, each at index 0, as if taken from the front one at a time.
            NotifyCollectionChangedEventArgs collectionArgs = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset);

            _CollectionChanged?.Invoke(this, collectionArgs);

            for (ulong i = 0; i < (ulong)removed.LongLength; i++)
            {
                ListItemsChangedArgs itemArgs = new ListItemsChangedArgs(ListItemsChangedAction.Remove, removed[i], 0);

                _ItemsChanged?.Invoke(this, itemArgs);
            }
        }

        private void InsertItem(int index, TItem item)
        {
            _Items.Insert(index, item);
            RaisePropertyChanged(nameof(Count));
            RaisePropertyChanged(IndexerName);

            NotifyCollectionChangedEventArgs collectionArgs = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, item, index);

            _CollectionChanged?.Invoke(this, collectionArgs);

            ListItemsChangedArgs itemArgs = new ListItemsChangedArgs(ListItemsChangedAction.Insert, item, (ulong)index);

            _ItemsChanged?.Invoke(this, itemArgs);
        }

        private void RemoveItem(int index)
        {
            TItem removed = _Items[index];

            _Items.RemoveAt(index);
            RaisePropertyChanged(nameof(Count));
            RaisePropertyChanged(IndexerName);

            NotifyCollectionChangedEventArgs collectionArgs = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, removed, index);

            _CollectionChanged?.Invoke(this, collectionArgs);

            ListItemsChangedArgs itemArgs = new ListItemsChangedArgs(ListItemsChangedAction.Remove, removed, (ulong)index);

            _ItemsChanged?.Invoke(this, itemArgs);
        }

        private void SetItem(int index, TItem item)
        {
            TItem previous = _Items[index];

            _Items[index] = item;
            // A replace keeps the length, so only the indexer notification is raised, not Count.
            RaisePropertyChanged(IndexerName);

            // Replace carries both the new and the old item at the shared index.
            NotifyCollectionChangedEventArgs collectionArgs = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Replace, item, previous, index);

            _CollectionChanged?.Invoke(this, collectionArgs);

            ListItemsChangedArgs removeArgs = new ListItemsChangedArgs(ListItemsChangedAction.Remove, previous, (ulong)index);

            _ItemsChanged?.Invoke(this, removeArgs);

            ListItemsChangedArgs insertArgs = new ListItemsChangedArgs(ListItemsChangedAction.Insert, item, (ulong)index);

            _ItemsChanged?.Invoke(this, insertArgs);
        }

        #endregion

        #region Construction

        /// <summary>
        /// Each list gets its id from CreateFromPRNG, while features pass the Nil id.
        /// </summary>
        public ListViewModel()
          : base(UniqueId.CreateFromPRNG())
        {
            _Items = new List<TItem>();
        }

        #endregion
    }
}
