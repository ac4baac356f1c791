/*
 * Quaternion property with double elements, exposing four IPropertyReal components and a command
 * for showing an editor.
 */
namespace Ixbera.Base.Binding
{
    using Ixbera.Base.Math;

    public interface IPropertyQuaternion : IPropertyVector<Quaternion, double>
    {

        ICommand ShowEditorCommand { get; }

        IPropertyReal Component1 { get; }

        IPropertyReal Component2 { get; }

        IPropertyReal Component3 { get; }

        IPropertyReal Component4 { get; }

    }
}
