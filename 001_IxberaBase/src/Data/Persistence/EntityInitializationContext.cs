/*
 * Gives entity initialization code access to an archive reader's manifest and to its Content and
 * Environment entity tables, forwarding each property to the reader passed to the constructor.
 */
using System;

namespace Ixbera.Base.Data.Persistence
{
    internal class EntityInitializationContext : IEntityInitializationContext
    {
        public IArchiveManifest Manifest => Archive.Manifest;

        public IEntityTable Content => Archive.Content;

        public IEntityTable Environment => Archive.Environment;

        private ArchiveReader Archive { get; }

        #region Destructor

        public void Dispose()
        {
            ReleaseResources(true);
        }
        /// <summary>
        /// The class holds no resources, so release only suppresses finalization when called from
        /// Dispose.
        /// </summary>
        private void ReleaseResources(bool disposing)
        {
            if (disposing)
                GC.SuppressFinalize(this);
        }

        #endregion

        #region Constructors

        public EntityInitializationContext(ArchiveReader archive) => Archive = archive;

        ~EntityInitializationContext() => ReleaseResources(false);

        #endregion
    }
}
