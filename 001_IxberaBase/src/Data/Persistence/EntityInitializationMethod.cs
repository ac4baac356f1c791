/*
 * Callback signature that takes an initialization context and an existing entity instance.
 */
namespace Ixbera.Base.Data.Persistence
{
    using Ixbera.Base.Binding;

    public delegate void EntityInitializationMethod(IEntityInitializationContext context, IEntity entity);
}
