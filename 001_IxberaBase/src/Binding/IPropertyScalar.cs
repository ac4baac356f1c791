/*
 * Single-value numeric property that adds a label, settable text Input with a read-only Parsed
 * flag, and step-up and step-down methods.
 */
namespace Ixbera.Base.Binding
{
    using Ixbera.Base.Math;


    public interface IPropertyScalar : IPropertyNumeric
    {

        string Label { get; set; }

        string Input { get; set; }

        bool Parsed { get; }

        void Increase();

        void Decrease();

    }
}
