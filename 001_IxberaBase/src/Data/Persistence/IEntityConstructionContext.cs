/*
 * Inputs for constructing an entity, namely the environment table, the requested entity Type and
 * the entity's UniqueId.
 */
namespace Ixbera.Base.Data.Persistence
{
    using System;

    public interface IEntityConstructionContext
    {

        IEntityTable Environment { get; }

        Type EntityType { get; }

        UniqueId EntityId { get; }

    }
}
