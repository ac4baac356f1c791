/*
 * Describes the header record at the start of an archive and converts it to and from bytes.
 * Deserialize and Serialize walk the same fourteen fields in the same fixed order. Strings are
 * length-prefixed by BinaryReader and BinaryWriter, and nested values go through the Timestamp,
 * ProductVersion, ColorArray and UniqueId helpers. A change to the order in one method must be
 * made in the other, or bytes written by one can no longer be read by the other. ArchiveWriter
 * fills an instance and writes it ahead of the payload, and ArchiveReader reads it back before
 * anything else.
 */
using System;
using Ixbera;

namespace Ixbera.Base.Data.Persistence
{

    /// <summary>
    /// The metadata stored at the beginning of a user project file.
    /// </summary>
    internal sealed class ArchiveManifest : IArchiveManifest
    {
        #region Properties

        public string Keyword // "ArchiveManifest"
        {
            get; set;
        }

        public string Format
        {
            get; set;
        }

        public string Author
        {
            get; set;
        }

        public string Title
        {
            get; set;
        }

        public string Description
        {
            get; set;
        }

        /// <summary>
        /// True when ArchiveWriter passed the payload through Deflate.Compress before storing it.
        /// </summary>
        public bool Compression
        {
            get; set;
        }

        /// <summary>
        /// True when ArchiveWriter encrypted the payload with a non-empty password; encryption is
        /// applied after compression.
        /// </summary>
        public bool Encryption
        {
            get; set;
        }

        /// <summary>
        /// Number of entities the binary writer serialized during the last write; environment
        /// entities are skipped and not counted.
        /// </summary>
        public ulong Entities
        {
            get; set;
        }

        /// <summary>
        /// Byte length of the stored payload after compression and encryption, that is, the bytes
        /// that follow the manifest in the file.
        /// </summary>
        public ulong Size
        {
            get; set;
        }

        public Timestamp Creation
        {
            get; set;
        }

        public Timestamp Modification
        {
            get; set;
        }

        /// <summary>
        /// Version of the assembly that wrote the archive; ArchiveReader compares its Build number
        /// to choose the entity layout and to remap renamed type ids.
        /// </summary>
        public ProductVersion Version
        {
            get; set;
        }

        public Color[] Thumbnail
        {
            get; set;
        }

        /// <summary>
        /// MD5 hash of the stored payload, wrapped as a UniqueId.
        /// </summary>
        public UniqueId Checksum
        {
            get; set;
        }

        /// <summary>
        /// Produces fourteen "Name: value" lines, one per field, in serialization order.
        /// </summary>
        public override string ToString()
        {
            return "Keyword: " + this.Keyword + "\n"
                + "Format: " + this.Format + "\n"
                + "Author: " + this.Author + "\n"
                + "Title: " + this.Title + "\n"
                + "Description: " + this.Description + "\n"
                + string.Format("{0}: {1}\n", nameof(Compression), this.Compression)
                + string.Format("{0}: {1}\n", nameof(Encryption), this.Encryption)
                + string.Format("{0}: {1}\n", nameof(Entities), this.Entities)
                + string.Format("{0}: {1}\n", nameof(Size), this.Size)
                + string.Format("{0}: {1}\n", nameof(Creation), this.Creation)
                + string.Format("{0}: {1}\n", nameof(Modification), this.Modification)
                + string.Format("{0}: {1}\n", nameof(Version), this.Version)
                + string.Format("{0}: {1}\n", nameof(Thumbnail), this.Thumbnail)
                + string.Format("{0}: {1}\n", nameof(Checksum), this.Checksum);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Reads the fields in exactly the order Serialize writes them. The values go into locals
        /// first and are copied onto a new instance only after every read has succeeded. A short
        /// stream makes the BinaryReader throw, so no partly filled manifest is ever produced.
        /// </summary>
        public static void Deserialize(System.IO.BinaryReader reader, out ArchiveManifest instance)
        {
            var Keyword = reader.ReadString();
            var Format = reader.ReadString();
            var Author = reader.ReadString();
            var Title = reader.ReadString();
            var Description = reader.ReadString();
            var Compression = reader.ReadBoolean();
            var Encryption = reader.ReadBoolean();
            var Entities = reader.ReadUInt64();
            var Size = reader.ReadUInt64();
            Timestamp Creation; Timestamp.Deserialize(reader, out Creation);
            Timestamp Modification; Timestamp.Deserialize(reader, out Modification);
            ProductVersion Version; ProductVersion.Deserialize(reader, out Version);
            Color[] Thumbnail; ColorArray.Deserialize(reader, out Thumbnail);
            UniqueId Checksum; UniqueId.Deserialize(reader, out Checksum);

            instance = new ArchiveManifest();
            instance.Keyword = Keyword;
            instance.Format = Format;
            instance.Author = Author;
            instance.Title = Title;
            instance.Description = Description;
            instance.Compression = Compression;
            instance.Encryption = Encryption;
            instance.Entities = Entities;
            instance.Size = Size;
            instance.Creation = Creation;
            instance.Modification = Modification;
            instance.Version = Version;
            instance.Thumbnail = Thumbnail;
            instance.Checksum = Checksum;
        }

        /// <summary>
        /// Writes the fields in the order Deserialize expects. A null instance writes nothing,
        /// which leaves the manifest bytes empty. BinaryWriter.Write(string) throws on null, so the
        /// five string fields must be set.
        /// </summary>
        public static void Serialize(System.IO.BinaryWriter writer, ArchiveManifest instance)
        {
            if (instance != null)
            {
                writer.Write(instance.Keyword);
                writer.Write(instance.Format);
                writer.Write(instance.Author);
                writer.Write(instance.Title);
                writer.Write(instance.Description);
                writer.Write(instance.Compression);
                writer.Write(instance.Encryption);
                writer.Write(instance.Entities);
                writer.Write(instance.Size);
                Timestamp.Serialize(writer, instance.Creation);
                Timestamp.Serialize(writer, instance.Modification);
                ProductVersion.Serialize(writer, instance.Version);
                ColorArray.Serialize(writer, instance.Thumbnail);
                UniqueId.Serialize(writer, instance.Checksum);
            }
        }

        #endregion
    }

}
