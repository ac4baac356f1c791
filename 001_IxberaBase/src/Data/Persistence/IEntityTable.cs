/*
 * Enumerable set of entities with a membership test and three TryFind lookups, by generic type, by
 * Type and by UniqueId.
 */
namespace Ixbera.Base.Data.Persistence
{
    using System;
    using System.Collections.Generic;

    using Ixbera.Base.Binding;

    public interface IEntityTable : IEnumerable<IEntity>
    {

        bool Contains(IEntity entity);

        /// <summary>
        /// The generic lookup limits TEntity to reference types and returns the match, possibly
        /// null, through the out parameter.
        /// </summary>
        bool TryFind<TEntity>(out TEntity? entity) where TEntity : class;

        bool TryFind(
            Type type,
            out IEntity? entity);

        bool TryFind(
            UniqueId id,
            out IEntity? entity);

    }
}
