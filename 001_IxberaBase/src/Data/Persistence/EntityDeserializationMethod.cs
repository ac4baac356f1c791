/*
 * Callback signature that takes a deserialization context and an existing entity instance.
 */
namespace Ixbera.Base.Data.Persistence
{
    using Ixbera.Base.Binding;

    public delegate void EntityDeserializationMethod(IEntityDeserializationContext context, IEntity entity);
}
