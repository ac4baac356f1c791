/*
 * Keeps entities in a dictionary keyed by Id, so each id maps to at most one entity. Add skips an
 * id that is already present and reports it. Lookups go either straight to the id or through a
 * scan of every entity for a type match. Enumeration yields the stored entities in the
 * dictionary's order.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Ixbera.Base.Data.Persistence
{
    internal sealed class EntityTable : IEntityTable
    {
        private Dictionary<UniqueId, global::Ixbera.Base.Binding.IEntity> Entities { get; }

        public IEnumerator<Binding.IEntity> GetEnumerator()
        {
            return Entities.Values.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return Entities.Values.GetEnumerator();
        }

        /// <summary>
        /// Returns false and keeps the existing entry when the id is already taken, so the first
        /// entity added for an id wins.
        /// </summary>
        public bool Add(Binding.IEntity entity)
        {
            if (!Entities.ContainsKey(entity.Id))
            {
                Entities.Add(entity.Id, entity);
                return true;
            }
            return false;
        }

        /// <summary>
        /// The result of each single Add is ignored, so duplicate ids in the sequence are dropped
        /// silently.
        /// </summary>
        public void Add(IEnumerable<Binding.IEntity> entities)
        {
            foreach (var entity in entities)
                Add(entity);
        }

        /// <summary>
        /// True only when the entity stored under that id is this same reference; a different
        /// object with an equal id gives false.
        /// </summary>
        public bool Contains(Binding.IEntity entity)
        {
            Binding.IEntity existing;
            return Entities.TryGetValue(entity.Id, out existing) && existing == entity;
        }

        /// <summary>
        /// Matches TEntity and any subtype. When several entities match, which one is returned
        /// depends on the dictionary's enumeration order.
        /// </summary>
        public bool TryFind<TEntity>(out TEntity entity) where TEntity : class
        {
            var candidates = from c in Entities where c.Value is TEntity select c.Value as TEntity;
            entity = candidates.Count() > 0 ? candidates.First() : null;
            return entity != null;
        }

        /// <summary>
        /// Requires the exact runtime type, so a subclass instance does not match a base type
        /// passed in.
        /// </summary>
        public bool TryFind(System.Type type, out Binding.IEntity entity)
        {
            var candidates = from c in Entities where c.Value.GetType() == type select c.Value;
            entity = candidates.Count() > 0 ? candidates.First() : null;
            return entity != null;
        }

        public bool TryFind(UniqueId id, out Binding.IEntity entity)
        {
            return Entities.TryGetValue(id, out entity);
        }

        public void Clear()
        {
            Entities.Clear();
        }

        public EntityTable()
            : this(Enumerable.Empty<global::Ixbera.Base.Binding.IEntity>())
        { }

        /// <summary>
        /// Uses Dictionary.Add directly, so, unlike Add, a repeated id here throws
        /// ArgumentException instead of being skipped.
        /// </summary>
        public EntityTable(IEnumerable<global::Ixbera.Base.Binding.IEntity> entities)
        {
            Entities = new Dictionary<UniqueId, global::Ixbera.Base.Binding.IEntity>();
            foreach (var entity in entities)
                Entities.Add(entity.Id, entity);
        }
    }
}
