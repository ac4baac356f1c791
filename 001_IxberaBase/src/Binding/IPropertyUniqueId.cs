/*
 * Property holding a UniqueId that also exposes a command for editing it.
 */
namespace Ixbera.Base.Binding
{
    public interface IPropertyUniqueId : IProperty<UniqueId>
    {

        ICommand EditCommand { get; }

    }
}
