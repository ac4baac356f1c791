/*
 * Read-only archive metadata, covering format, author, title, description, compression and
 * encryption flags, entity count, size, creation and modification timestamps, product version, a
 * Color-array thumbnail and a UniqueId checksum.
 */
namespace Ixbera.Base.Data.Persistence
{
    public interface IArchiveManifest
    {

        string Format { get; }

        string Author { get; }

        string Title { get; }

        string Description { get; }

        bool Compression { get; }

        bool Encryption { get; }

        ulong Entities { get; }

        ulong Size { get; }

        Timestamp Creation { get; }

        Timestamp Modification { get; }

        ProductVersion Version { get; }

        Color[] Thumbnail { get; }

        UniqueId Checksum { get; }

    }
}
