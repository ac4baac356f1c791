namespace Ixbera.Base.Binding
{
  /// <summary>
  /// Implements a mutable generic numeric value.
  /// </summary>
  public abstract class PropertyNumeric<TValue> : Property<TValue>, IPropertyNumeric<TValue>
  {
    private string _unit;
    /// <summary>
    /// Gets or sets the unit associated with this property.
    /// </summary>
    public string Unit
    {
      get
      {
        return _unit;
      }
      set
      {
        Set(ref _unit, value);
      }
    }

    private long _precision;
    /// <summary>
    /// Gets or sets the number of precision digits displayed in the UI for this property.
    /// </summary>
    public long Precision
    {
      get
      {
        return _precision;
      }
      set
      {
        Set(ref _precision, value);
      }
    }

    private NumericFormat _format;
    /// <summary>
    /// Gets or sets the numeric format displayed in the UI for this property.
    /// </summary>
    public NumericFormat Format
    {
      get
      {
        return _format;
      }
      set
      {
        Set(ref _format, value);
      }
    }

    /// <summary>
    /// Constructs an instance of the <see cref="PropertyNumeric{TValue}"/> class.
    /// </summary>
    public PropertyNumeric()
    {
      // An empty unit means that no unit is shown.
      _unit = string.Empty;
      // By default two digits are shown, for example 3.14159 is displayed as "3.14" in fixed
      // format.
      _precision = 2;
      // Fixed format also makes PropertyReal treat values as equal when they differ by less than
      // half a display step.
      _format = NumericFormat.Fixed;
    }
  }
}
