using System;
using Ixbera;
using Ixbera.Base.Binding;

namespace Ixbera.Base.Data.Persistence
{
    /// <summary>
    /// Marks a method that constructs entities.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false, Inherited = false)]
    public class EntityConstructionAttribute : Attribute
    {
        /// <summary>
        /// Creates a new EntityConstructionAttribute object.
        /// </summary>
        public EntityConstructionAttribute()
        {
        }

    }

    /// <summary>
    /// Represents an archive import context.
    /// </summary>
    internal class EntityConstructionContext : IEntityConstructionContext, IDisposable
    {
        #region Public Interface (CLI)
        /// <summary>
        /// Forwards to the reader's environment table, which is the same table passed when the
        /// reader was created.
        /// </summary>
        public IEntityTable Environment { get { return Archive.Environment; } }

        public Type EntityType { get; }

        public UniqueId EntityId { get; }

        private ArchiveReader Archive { get; }

        /// <summary>
        /// Releases all resources allocated by this instance.
        /// </summary>
        public void Dispose()
        {
            ReleaseResources(true);
        }
        #endregion

        #region Implementation (CLI)

        /// <summary>
        /// The context holds no unmanaged resources. Disposing it only suppresses the finalizer.
        /// </summary>
        private void ReleaseResources(bool disposing)
        {
            if (disposing)
            {
                GC.SuppressFinalize(this);
            }
        }

        /// <summary>
        /// Describes one entity being constructed during a read. It carries the owning reader
        /// together with the type and id taken from the entity header.
        /// </summary>
        public EntityConstructionContext(ArchiveReader archive, Type entityType, UniqueId entityId)
        {
            this.Archive = archive;
            this.EntityType = entityType;
            this.EntityId = entityId;
        }

        /// <summary>
        /// Destructor.
        /// </summary>
        ~EntityConstructionContext()
        {
            ReleaseResources(false);
        }
        #endregion
    }
}
