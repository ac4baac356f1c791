/*
 * Disposable archive reader. ProbeFile tests a path, ReadFromFile runs as a coroutine task on the
 * given clock with an optional password, and Content, Environment and Manifest expose two entity
 * tables and the archive metadata.
 */
namespace Ixbera.Base.Data.Persistence
{
    using System;

    using Ixbera.Base.Async;
    using Ixbera.Base.Binding;

    public interface IArchiveReader : IDisposable
    {

        IEntityTable Content { get; }

        IEntityTable Environment { get; }

        IArchiveManifest Manifest { get; }

        bool ProbeFile(string filepath);

        CoroutineTask ReadFromFile(
            ICoroutineClock clock,
            string filepath,
            string? password = null);

    }
}
