/*
 * Callback signature that takes a serialization context and an existing entity instance.
 */
namespace Ixbera.Base.Data.Persistence
{
    using Ixbera.Base.Binding;

    public delegate void EntitySerializationMethod(IEntitySerializationContext context, IEntity entity);
}
