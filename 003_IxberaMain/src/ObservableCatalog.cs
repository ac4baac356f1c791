/*
 * Stores IUniqueObject items keyed by their Id and raises CollectionChanged when an add, remove or
 * clear happens. Membership, lookup and removal all go through the Id, so two different instances
 * that share an Id count as the same item. Enumeration returns the dictionary's values in the
 * dictionary's order.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using Ixbera.Base;

namespace Ixbera.Main
{
  public class ObservableCatalog<ItemType> :
    ICollection<ItemType>, INotifyCollectionChanged where ItemType : IUniqueObject
  {
    public int Count
    {
      get => _itemDictionary.Count;
    }

    public bool IsReadOnly
    {
      get => false;
    }

    public ItemType this[UniqueId id]
    {
      // Throws KeyNotFoundException when no item has this id.
      get => _itemDictionary[id];
    }

    public IEnumerable<UniqueId> Ids
    {
      get => _itemDictionary.Keys;
    }

    private Dictionary<UniqueId, ItemType> _itemDictionary;

    private NotifyCollectionChangedEventHandler _collectionChanged;

    public event NotifyCollectionChangedEventHandler CollectionChanged
    {
      add => _collectionChanged += value;
      remove => _collectionChanged -= value;
    }

    /// <summary>
    /// Null items and items whose Id is already present are skipped without an event, so the first
    /// instance stored for an Id stays.
    /// </summary>
    public void Add(ItemType item)
    {
      if (item == null)
        return;

      if (_itemDictionary.ContainsKey(item.Id))
        return;

      _itemDictionary.Add(item.Id, item);

      _collectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, item));
    }

    /// <summary>
    /// Removes by Id, so a different instance with the same Id removes the stored one. The event is
    /// raised only when something was actually removed.
    /// </summary>
    public bool Remove(ItemType item)
    {
      if (item == null)
        return false;

      var result = _itemDictionary.Remove(item.Id);

      if (result && _collectionChanged != null)
        _collectionChanged(this, new NotifyCollectionChangedEventArgs(
          NotifyCollectionChangedAction.Remove, item, 0));

      return result;
    }

    /// <summary>
    /// Raises a Reset event even when the catalog was already empty.
    /// </summary>
    public void Clear()
    {
      _itemDictionary.Clear();
      _collectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
    }

    public bool Contains(ItemType item) => _itemDictionary.ContainsKey(item.Id);

    public IEnumerator<ItemType> GetEnumerator() => _itemDictionary.Values.GetEnumerator();

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() =>
      _itemDictionary.Values.GetEnumerator();

    public void CopyTo(ItemType[] array, int arrayIndex) => _itemDictionary.Values.CopyTo(array, arrayIndex);

    public ObservableCatalog()
    {
      _itemDictionary = new Dictionary<UniqueId, ItemType>();
      _collectionChanged = null;
    }
  }
}
