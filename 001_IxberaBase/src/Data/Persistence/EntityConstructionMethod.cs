/*
 * Callback that produces an entity from a construction context and hands it back through an out
 * parameter.
 */
namespace Ixbera.Base.Data.Persistence
{
    using Ixbera.Base.Binding;

    public delegate void EntityConstructionMethod(IEntityConstructionContext context, out IEntity entity);
}
