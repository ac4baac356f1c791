/*
 * Disposable archive writer that exposes its serialization buffer. It writes either a file, with
 * an optional password and compression on by default, or JSON.
 */
namespace Ixbera.Base.Data.Persistence
{
    using System;

    public interface IArchiveWriter : IDisposable
    {

        byte[] SerializationBuffer { get; }

        void WriteToFile(
            string filepath,
            string? password = null,
            bool compression = true);

        void WriteToFileJson(string filepath);

    }
}
