/*
 * Shared numeric property surface, with settable unit text plus a read-only precision and number
 * format.
 */
using Ixbera.Base.Math;
namespace Ixbera.Base.Binding
{
    public interface IPropertyNumeric : IProperty
    {

        string Unit { get; set; }

        long Precision { get; }

        NumericFormat Format { get; }

    }
}
