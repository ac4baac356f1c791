using Ixbera.Base;

namespace Ixbera.Main
{
  /// <summary>
  /// Base class for objects that triggers update events and have a unique, unmodifiable id.
  /// </summary>
  public abstract class ObservableUniqueObject : ObservableObject, IUniqueObject
  {
    private UniqueId _id;
    private string _name;

    /// <summary>
    /// Unique, unmodifiable identification number.
    /// </summary>
    public UniqueId Id => _id;

    /// <summary>
    /// Name or description of the object.
    /// </summary>
    public string Name
    {
      get => _name;
      set => Set(ref _name, value, nameof(Name));
    }

    /// <summary>
    /// Creates a new object with a unique pseudo-random id.
    /// </summary>
    public ObservableUniqueObject()
    {
      // Default name comes from the id, e.g. "Object " followed by the id in Microsoft format, so
      // each name starts out distinct.
      _id = UniqueId.CreateFromPRNG();
      _name = "Object " + _id.ToMicrosoftFormat();
    }

    /// <summary>
    /// Creates a new object with a specific unique id.
    /// </summary>
    /// <param name="id">Unique id.</param>
    /// <param name="name">Name of the object.</param>
    public ObservableUniqueObject(UniqueId id, string name)
    {
      _id = id;
      if (id == UniqueId.Nil)
        Log.Warning("Object initialized with invalid id.");
      _name = name;
      if (string.IsNullOrEmpty(name))
        Log.Warning("Object initialized with invalid name.");
    }
  }
}
