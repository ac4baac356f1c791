using System.Collections.Generic;
using System.Linq;
using Ixbera.Base.Binding;

namespace Ixbera.Base.Data.Persistence
{
    /// <summary>
    /// Opens archive readers and writers. Environment entities are known to both sides but never
    /// stored: references to them resolve against the reader's environment.
    /// </summary>
    public static class Archive
    {
        public static IArchiveReader Read(IEnumerable<IEntity> environment = null)
        {
            return ArchiveReader.Create(environment ?? Enumerable.Empty<IEntity>());
        }

        public static IArchiveWriter Write(string format, string author, string title, string description, Timestamp creation, Color[] thumbnail, IEnumerable<IEntity> content, IEnumerable<IEntity> environment = null)
        {
            return ArchiveWriter.Create(format, author, title, description, creation, thumbnail, content, environment ?? Enumerable.Empty<IEntity>());
        }
    }
}
