using System.Globalization;

namespace Ixbera.Base.Binding
{
    /// <summary>
    /// Signed 64-bit scalar property; text is shown with thousands separators, for example 1234567
    /// as "1,234,567", using the current culture.
    /// </summary>
    public sealed class PropertyInteger : PropertyScalar<long>, IPropertyInteger
    {
        #region protected Methods

        /// <inheritdoc/>
        protected override bool TryParse(string text, out long value)
        {
            // Accepts group separators, so the "#,##0" form that ToString produces parses back.
            return long.TryParse(text, NumberStyles.Integer | NumberStyles.AllowThousands, CultureInfo.CurrentCulture, out value);
        }

        /// <inheritdoc/>
        protected override string ToString(long value)
        {
            return value.ToString("#,##0");
        }

        #endregion

        /// <summary>Initializes a new instance of the PropertyInteger class.</summary>
        public PropertyInteger()
        {
            Increment = x => x + 1;
            Decrement = x => x - 1;
        }
    }
}
