/*
 * Property holding a Logical value, with a settable bool view, a toggle command and a Toggle
 * method.
 */
namespace Ixbera.Base.Binding
{
    public interface IPropertyLogical : IProperty<Logical>
    {

        bool Boolean { get; set; }

        ICommand ToggleCommand { get; }

        void Toggle();

    }
}
