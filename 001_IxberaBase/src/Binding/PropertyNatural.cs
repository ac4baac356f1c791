using System.Globalization;
using System.Linq;
using Ixbera.Base.Text;

namespace Ixbera.Base.Binding
{
  /// <summary>
  /// Implements a mutable unsigned integer value.
  ///
  /// <para>
  /// Prefix: a
  /// </para>
  /// </summary>
  public sealed class PropertyNatural : PropertyScalar<ulong>, IPropertyNatural
  {
    #region Methods

    /// <summary>
    /// Method for parsing a value from a string.
    /// </summary>
    /// <param name="text">Text to be parsed.</param>
    /// <param name="value">Value that has been parsed.</param>
    /// <returns>True if parsed successfully, false otherwise.</returns>
    protected override bool TryParse(string text, out ulong value)
    {
      // Grouping separators such as those written by ToString are accepted here, so "1,000"
      // parses; negative input fails.
      return ulong.TryParse(text, NumberStyles.Integer | NumberStyles.AllowThousands, CultureInfo.CurrentCulture, out value);
    }

    /// <summary>
    /// Method for converting a value to a string.
    /// </summary>
    /// <param name="value">Value to be converted.</param>
    /// <returns>Text that has been created.</returns>
    protected override string ToString(ulong value)
    {
      // The format has no decimals and groups thousands, for example 1234567 shows as "1,234,567".
      return value.ToString("#,##0");
    }

    #endregion

    #region Constructor

    /// <summary>
    /// Constructs an instance of the <see cref="PropertyNatural"/> class.
    /// </summary>
    public PropertyNatural()
    {
      // Stepping uses unsigned arithmetic: decrementing 0 wraps around to ulong.MaxValue unless
      // checked arithmetic is in force.
      Increment = (x) => { return x + 1; };
      Decrement = (x) => { return x - 1; };
    }

    #endregion
  }
}
