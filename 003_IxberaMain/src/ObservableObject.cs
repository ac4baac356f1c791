using System.ComponentModel;

namespace Ixbera.Main
{
  /// <summary>
  /// Base class for objects that triggers update events.
  /// </summary>
  public abstract class ObservableObject : INotifyPropertyChanged
  {
    private PropertyChangedEventHandler _propertyChanged;

    public event PropertyChangedEventHandler PropertyChanged
    {
      add => _propertyChanged += value;
      remove => _propertyChanged -= value;
    }

    /// <summary>
    /// Triggers update event for the specific member variable.
    /// </summary>
    /// <param name="name">Name of the property.</param>
    public void UpdateProperty(string name)
    {
      _propertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
    }

    /// <summary>
    /// Sets and triggers update event if value is different.
    /// </summary>
    /// <typeparam name="PropertyType">Type of the property to update.</typeparam>
    /// <param name="field">Out. Member variable to set.</param>
    /// <param name="value">Value to set the member variable to.</param>
    /// <param name="name">Name of the property.</param>
    protected void Set<PropertyType>(ref PropertyType field, PropertyType value, string name)
    {
      // A null field counts as changed, so assigning null to a null field still raises
      // PropertyChanged. Value types go through boxed Equals.
      if (field == null || !field.Equals(value))
      {
        field = value;
        _propertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
      }
    }
  }
}
