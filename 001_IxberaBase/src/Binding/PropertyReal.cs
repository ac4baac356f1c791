using System;
using System.Linq;
using Ixbera.Base.Text;

namespace Ixbera.Base.Binding
{
  /// <summary>
  /// Implements a mutable real value.
  ///
  /// <para>
  /// Prefix: r
  /// </para>
  /// </summary>
  public sealed class PropertyReal : PropertyScalar<double>, IPropertyReal
  {
    #region Methods

    /// <summary>
    /// Method for parsing a value from a string.
    /// </summary>
    /// <param name="text">Text to be parsed.</param>
    /// <param name="value">Value that has been parsed.</param>
    /// <returns>True if parsed successfully, false otherwise.</returns>
    protected override bool TryParse(string text, out double value)
    {
      // The keywords "min" and "max" match case-sensitively and map to the extreme doubles that
      // ToString prints with the same words.
      if (text == "min")
      {
        value = double.MinValue;
      }
      else if (text == "max")
      {
        value = double.MaxValue;
      }
      else
      {
        // Parsing uses the current culture, so the decimal separator depends on the machine's
        // settings.
        return double.TryParse(text, out value);
      }
      return true;
    }

    /// <summary>
    /// Method for converting a value to a string.
    /// </summary>
    /// <param name="value">Value to be converted.</param>
    /// <returns>Text that has been created.</returns>
    protected override string ToString(double value)
    {
      // The exact extremes are written as keywords so they round-trip through TryParse instead of
      // printing as long numbers.
      if (value == double.MinValue)
      {
        return "min";
      }
      else if (value == double.MaxValue)
      {
        return "max";
      }
      if (Format == NumericFormat.Fixed)
      {
        // Precision sets the number of decimal places, for example with Precision 2 the value
        // 1234.5 becomes "1,234.50". A negative Precision would throw.
        return value.ToString("#,##0." + new string('0', (int)Precision));
      }
      else if (Format == NumericFormat.Scientific)
      {
        // For example, with Precision 2 the value 12345 becomes "1.23e+4".
        return value.ToString("0." + new string('0', (int)Precision) + "e+0");
      }
      return value.ToString();
    }

    /// <summary>
    /// Method for testing two values of this property for equality.
    /// </summary>
    /// <param name="v1">The first property value.</param>
    /// <param name="v2">The second property value.</param>
    /// <returns>True, if the specified values are considered to be equal, false otherwise.</returns>
    protected override bool ValueEquals(double v1, double v2)
    {
      if (Format == NumericFormat.Fixed)
      {
        // Values count as equal when they round to the same displayed digit: with Precision 2,
        // 1.004 and 1.008 differ by 0.004, doubled to 0.008, which is less than 0.01.
        var delta = 2 * Math.Function.Abs(v1 - v2);
        var eps = Math.Function.Pow(10.0, -Precision);
        return delta < eps;
      }
      // Other formats compare exactly; Equals treats NaN as equal to NaN.
      return v1.Equals(v2);
    }

    #endregion

    #region Constructor

    /// <summary>
    /// Constructs an instance of the <see cref="PropertyReal"/> class.
    /// </summary>
    public PropertyReal()
    {
      // A fixed step of 0.1, whatever the precision, so repeated steps can build up binary
      // rounding error.
      Increment = (x) => { return x + 0.1; };
      Decrement = (x) => { return x - 0.1; };
    }

    #endregion
  }
}
