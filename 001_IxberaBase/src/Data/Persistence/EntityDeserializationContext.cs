/*
 * Rebuilds entity property values and entity lists from a byte array of serialized entity data by
 * reading it with a UTF-8 BinaryReader, in the same field order the serialization context writes.
 * Each Deserialize overload consumes a fixed number of bytes, or a length-prefixed string, and
 * assigns the result to the property. Calls must therefore follow the property order used when
 * writing. Entity references are stored as 16-byte ids and looked up first in the archive's
 * Content table, then in its Environment table; ids found in neither are registered with the
 * archive as unresolved. The context owns its stream and reader and releases them on Dispose.
 */
using System;
using System.IO;
using System.Text;
using Ixbera.Base.Binding;
using Ixbera.Base.Math;

namespace Ixbera.Base.Data.Persistence
{
    /// <summary>
    /// One instance reads one byte array from the start, and the reader position advances with
    /// every call and is never reset, so each overload's byte count decides where the next one
    /// begins.
    /// </summary>
    internal class EntityDeserializationContext : IEntityDeserializationContext, IDisposable
    {
        public IArchiveManifest Manifest => Archive.Manifest;

        /// <summary>
        /// Exposes the blob byte array passed to the constructor, kept separate from the entity
        /// bytes the reader consumes.
        /// </summary>
        public byte[] Buffer { get; }

        private ArchiveReader Archive { get; }

        private MemoryStream Stream { get; }

        private BinaryReader Reader { get; }

        /// <summary>
        /// Replaces the list's contents: reads a UInt64 count, then one 16-byte id per slot. A null
        /// placeholder is added before each id is resolved, so slot i exists for the indexed
        /// assignment, and a Nil id leaves the slot null. Example: count 3 with ids A, Nil and B,
        /// where B is in neither table, gives [A, null, null] and one unresolved record for index
        /// 2.
        /// </summary>
        public void Deserialize(IEntityList instance)
        {
            instance.Clear();

            // The count is read once when the loop starts; each iteration then consumes exactly 16
            // bytes.
            for (ulong count = Reader.ReadUInt64(), i = 0UL;
                i < count;
                i++)
            {
                ((IListViewModel<IEntity>)instance).Add(null);

                var uniqueIdentifier = new UniqueId(Reader.ReadBytes(16));

                if (uniqueIdentifier != UniqueId.Nil)
                {
                    // Content is searched before Environment, so an id present in both resolves to
                    // the Content entity.
                    if (Archive.Content.TryFind(uniqueIdentifier, out var entity))
                    {
                        ((IListViewModel<IEntity>)instance)[i] = entity;
                    }
                    else if (Archive.Environment.TryFind(uniqueIdentifier, out entity))
                    {
                        ((IListViewModel<IEntity>)instance)[i] = entity;
                    }
                    else
                    {
                        // Records the list, the slot index and the id with the archive; the slot
                        // keeps its null placeholder here.
                        Archive.AddUnresolvedListReference(instance, i, uniqueIdentifier);
                    }
                }
            }
        }

        /// <summary>
        /// Reads six doubles (48 bytes): the three minimum coordinates, then the three maximum
        /// ones, matching the writer's Min-then-Max order.
        /// </summary>
        public void Deserialize(IPropertyAlignedBox instance)
        {
            var min1 = Reader.ReadDouble();
            var min2 = Reader.ReadDouble();
            var min3 = Reader.ReadDouble();

            var max1 = Reader.ReadDouble();
            var max2 = Reader.ReadDouble();
            var max3 = Reader.ReadDouble();

            instance.Value = new AlignedBox(
                new Real3(min1, min2, min3),
                new Real3(max1, max2, max3)
                );
        }

        /// <summary>
        /// Four single bytes in R, G, B, A order.
        /// </summary>
        public void Deserialize(IPropertyColor instance)
        {
            var r = Reader.ReadByte();
            var g = Reader.ReadByte();
            var b = Reader.ReadByte();
            var a = Reader.ReadByte();

            instance.Value = new Color(r, g, b, a);
        }

        /// <summary>
        /// A Nil id sets the reference to null. Otherwise the same Content-then-Environment lookup
        /// applies, and an unknown id is registered as unresolved with Value left as it was.
        /// </summary>
        public void Deserialize(IPropertyEntity instance)
        {
            var uniqueIdentifier = new UniqueId(Reader.ReadBytes(16));

            if (uniqueIdentifier != UniqueId.Nil)
            {
                if (Archive.Content.TryFind(uniqueIdentifier, out var entity))
                {
                    instance.Value = entity;
                }
                else if (Archive.Environment.TryFind(uniqueIdentifier, out entity))
                {
                    instance.Value = entity;
                }
                else
                {
                    Archive.AddUnresolvedReference(instance, uniqueIdentifier);
                }
            }
            else
            {
                instance.Value = null;
            }
        }

        /// <summary>
        /// Enumeration values are read as a raw UInt64, the same width used for naturals.
        /// </summary>
        public void Deserialize(IPropertyEnumeration instance) => instance.Value = Reader.ReadUInt64();

        public void Deserialize(IPropertyInteger instance) => instance.Value = Reader.ReadInt64();

        public void Deserialize(IPropertyInteger2 instance)
        {
            var n1 = Reader.ReadInt64();
            var n2 = Reader.ReadInt64();

            instance.Value = new Integer2(n1, n2);
        }

        public void Deserialize(IPropertyInteger3 instance)
        {
            var n1 = Reader.ReadInt64();
            var n2 = Reader.ReadInt64();
            var n3 = Reader.ReadInt64();

            instance.Value = new Integer3(n1, n2, n3);
        }

        public void Deserialize(IPropertyInteger4 instance)
        {
            var n1 = Reader.ReadInt64();
            var n2 = Reader.ReadInt64();
            var n3 = Reader.ReadInt64();
            var n4 = Reader.ReadInt64();

            instance.Value = new Integer4(n1, n2, n3, n4);
        }

        /// <summary>
        /// Components are read in the order n11, n12, n21, n22, which the writer also uses; the 3x3
        /// and 4x4 variants extend the same ordering.
        /// </summary>
        public void Deserialize(IPropertyInteger2x2 instance)
        {
            var n11 = Reader.ReadInt64();
            var n12 = Reader.ReadInt64();
            var n21 = Reader.ReadInt64();
            var n22 = Reader.ReadInt64();

            instance.Value = new Integer2x2(n11, n12, n21, n22);
        }

        public void Deserialize(IPropertyInteger3x3 instance)
        {
            var n11 = Reader.ReadInt64();
            var n12 = Reader.ReadInt64();
            var n13 = Reader.ReadInt64();
            var n21 = Reader.ReadInt64();
            var n22 = Reader.ReadInt64();
            var n23 = Reader.ReadInt64();
            var n31 = Reader.ReadInt64();
            var n32 = Reader.ReadInt64();
            var n33 = Reader.ReadInt64();

            instance.Value = new Integer3x3(n11, n12, n13, n21, n22, n23, n31, n32, n33);
        }

        public void Deserialize(IPropertyInteger4x4 instance)
        {
            var n11 = Reader.ReadInt64();
            var n12 = Reader.ReadInt64();
            var n13 = Reader.ReadInt64();
            var n14 = Reader.ReadInt64();

            var n21 = Reader.ReadInt64();
            var n22 = Reader.ReadInt64();
            var n23 = Reader.ReadInt64();
            var n24 = Reader.ReadInt64();

            var n31 = Reader.ReadInt64();
            var n32 = Reader.ReadInt64();
            var n33 = Reader.ReadInt64();
            var n34 = Reader.ReadInt64();

            var n41 = Reader.ReadInt64();
            var n42 = Reader.ReadInt64();
            var n43 = Reader.ReadInt64();
            var n44 = Reader.ReadInt64();

            instance.Value = new Integer4x4(n11, n12, n13, n14, n21, n22, n23, n24, n31, n32, n33, n34, n41, n42, n43, n44);
        }

        /// <summary>
        /// ReadBoolean consumes a single byte, and the result goes to the Boolean member rather
        /// than to Value.
        /// </summary>
        public void Deserialize(IPropertyLogical instance) => instance.Boolean = Reader.ReadBoolean();

        public void Deserialize(IPropertyNatural instance) => instance.Value = Reader.ReadUInt64();

        public void Deserialize(IPropertyNatural2 instance)
        {
            var n1 = Reader.ReadUInt64();
            var n2 = Reader.ReadUInt64();

            instance.Value = new Natural2(n1, n2);
        }

        public void Deserialize(IPropertyNatural3 instance)
        {
            var n1 = Reader.ReadUInt64();
            var n2 = Reader.ReadUInt64();
            var n3 = Reader.ReadUInt64();

            instance.Value = new Natural3(n1, n2, n3);
        }

        public void Deserialize(IPropertyNatural4 instance)
        {
            var n1 = Reader.ReadUInt64();
            var n2 = Reader.ReadUInt64();
            var n3 = Reader.ReadUInt64();
            var n4 = Reader.ReadUInt64();

            instance.Value = new Natural4(n1, n2, n3, n4);
        }

        public void Deserialize(IPropertyNatural2x2 instance)
        {
            var n11 = Reader.ReadUInt64();
            var n12 = Reader.ReadUInt64();
            var n21 = Reader.ReadUInt64();
            var n22 = Reader.ReadUInt64();

            instance.Value = new Natural2x2(n11, n12, n21, n22);
        }

        public void Deserialize(IPropertyNatural3x3 instance)
        {
            var n11 = Reader.ReadUInt64();
            var n12 = Reader.ReadUInt64();
            var n13 = Reader.ReadUInt64();
            var n21 = Reader.ReadUInt64();
            var n22 = Reader.ReadUInt64();
            var n23 = Reader.ReadUInt64();
            var n31 = Reader.ReadUInt64();
            var n32 = Reader.ReadUInt64();
            var n33 = Reader.ReadUInt64();

            instance.Value = new Natural3x3(n11, n12, n13, n21, n22, n23, n31, n32, n33);
        }

        public void Deserialize(IPropertyNatural4x4 instance)
        {
            var n11 = Reader.ReadUInt64();
            var n12 = Reader.ReadUInt64();
            var n13 = Reader.ReadUInt64();
            var n14 = Reader.ReadUInt64();

            var n21 = Reader.ReadUInt64();
            var n22 = Reader.ReadUInt64();
            var n23 = Reader.ReadUInt64();
            var n24 = Reader.ReadUInt64();

            var n31 = Reader.ReadUInt64();
            var n32 = Reader.ReadUInt64();
            var n33 = Reader.ReadUInt64();
            var n34 = Reader.ReadUInt64();

            var n41 = Reader.ReadUInt64();
            var n42 = Reader.ReadUInt64();
            var n43 = Reader.ReadUInt64();
            var n44 = Reader.ReadUInt64();

            instance.Value = new Natural4x4(n11, n12, n13, n14, n21, n22, n23, n24, n31, n32, n33, n34, n41, n42, n43, n44);
        }

        /// <summary>
        /// ReadString expects the 7-bit encoded length prefix and UTF-8 bytes that
        /// BinaryWriter.Write(string) produces; the writer stores null as an empty string, so such
        /// values come back empty.
        /// </summary>
        public void Deserialize(IPropertyPassword instance) => instance.Value = Reader.ReadString();

        /// <summary>
        /// Components are read in x, y, z, w order.
        /// </summary>
        public void Deserialize(IPropertyQuaternion instance)
        {
            var x = Reader.ReadDouble();
            var y = Reader.ReadDouble();
            var z = Reader.ReadDouble();
            var w = Reader.ReadDouble();

            instance.Value = new Quaternion(x, y, z, w);
        }

        public void Deserialize(IPropertyReal instance) => instance.Value = Reader.ReadDouble();

        public void Deserialize(IPropertyReal2 instance)
        {
            var n1 = Reader.ReadDouble();
            var n2 = Reader.ReadDouble();

            instance.Value = new Real2(n1, n2);
        }

        public void Deserialize(IPropertyReal3 instance)
        {
            var n1 = Reader.ReadDouble();
            var n2 = Reader.ReadDouble();
            var n3 = Reader.ReadDouble();

            instance.Value = new Real3(n1, n2, n3);
        }

        public void Deserialize(IPropertyReal4 instance)
        {
            var n1 = Reader.ReadDouble();
            var n2 = Reader.ReadDouble();
            var n3 = Reader.ReadDouble();
            var n4 = Reader.ReadDouble();

            instance.Value = new Real4(n1, n2, n3, n4);
        }

        public void Deserialize(IPropertyReal2x2 instance)
        {
            var x11 = Reader.ReadDouble();
            var x12 = Reader.ReadDouble();
            var x21 = Reader.ReadDouble();
            var x22 = Reader.ReadDouble();

            instance.Value = new Real2x2(x11, x12, x21, x22);
        }

        public void Deserialize(IPropertyReal3x3 instance)
        {
            var x11 = Reader.ReadDouble();
            var x12 = Reader.ReadDouble();
            var x13 = Reader.ReadDouble();
            var x21 = Reader.ReadDouble();
            var x22 = Reader.ReadDouble();
            var x23 = Reader.ReadDouble();
            var x31 = Reader.ReadDouble();
            var x32 = Reader.ReadDouble();
            var x33 = Reader.ReadDouble();

            instance.Value = new Real3x3(x11, x12, x13, x21, x22, x23, x31, x32, x33);
        }

        public void Deserialize(IPropertyReal4x4 instance)
        {
            var x11 = Reader.ReadDouble();
            var x12 = Reader.ReadDouble();
            var x13 = Reader.ReadDouble();
            var x14 = Reader.ReadDouble();

            var x21 = Reader.ReadDouble();
            var x22 = Reader.ReadDouble();
            var x23 = Reader.ReadDouble();
            var x24 = Reader.ReadDouble();

            var x31 = Reader.ReadDouble();
            var x32 = Reader.ReadDouble();
            var x33 = Reader.ReadDouble();
            var x34 = Reader.ReadDouble();

            var x41 = Reader.ReadDouble();
            var x42 = Reader.ReadDouble();
            var x43 = Reader.ReadDouble();
            var x44 = Reader.ReadDouble();

            instance.Value = new Real4x4(x11, x12, x13, x14, x21, x22, x23, x24, x31, x32, x33, x34, x41, x42, x43, x44);
        }

        /// <summary>
        /// Short ids take exactly 2 raw bytes and unique ids take 16, with no length prefix.
        /// </summary>
        public void Deserialize(IPropertyShortId instance) => instance.Value = new ShortId(Reader.ReadBytes(2));

        public void Deserialize(IPropertyString instance) => instance.Value = Reader.ReadString();

        public void Deserialize(IPropertyUniqueId instance) => instance.Value = new UniqueId(Reader.ReadBytes(16));

        /// <summary>
        /// Reads six UInt64 fields (48 bytes): major, minor and build, then edition, stage and
        /// platform, each cast back from its numeric value.
        /// </summary>
        public void Deserialize(IPropertyVersion instance)
        {
            var major = Reader.ReadUInt64();
            var minor = Reader.ReadUInt64();
            var build = Reader.ReadUInt64();

            var edition = (ProductEdition)Reader.ReadUInt64();
            var stage = (ProductStage)Reader.ReadUInt64();
            var platform = (ProductPlatform)Reader.ReadUInt64();

            instance.Value = new ProductVersion(major, minor, build, edition, stage, platform);
        }

        /// <summary>
        /// Reads a UInt64 byte count, requests that many bytes into the start of data, and returns
        /// the count. A count of zero, or one that is not strictly below data.Length, throws.
        /// Example: with a 256-byte array, a count of 255 is read, but 256 throws.
        /// </summary>
        public ulong ExperimentalDeserializeBLOB(byte[] data)
        {
            var count = Reader.ReadUInt64();
            if (0UL < count && (int)count < data.Length)
                Reader.Read(data, 0, (int)count);
            else
                throw new Exception();
            return count;
        }

        #region Destructor

        public void Dispose()
        {
            ReleaseResources(true);
        }
        /// <summary>
        /// The reader was created with leaveOpen false, so disposing it also closes the stream. The
        /// finalizer passes false, which skips SuppressFinalize.
        /// </summary>
        private void ReleaseResources(bool disposing)
        {
            Reader.Dispose();
            Stream.Dispose();
            if (disposing)
                GC.SuppressFinalize(this);
        }

        #endregion

        #region Constructors

        /// <summary>
        /// archive must be non-null. entityBytes is wrapped in a MemoryStream positioned at 0, so
        /// reading starts at its first byte.
        /// </summary>
        public EntityDeserializationContext(ArchiveReader archive, byte[] blobBytes, byte[] entityBytes)
        {
            Archive = archive ?? throw new ArgumentNullException(nameof(archive));
            Buffer = blobBytes;
            Stream = new MemoryStream(entityBytes);
            Reader = new BinaryReader(Stream, Encoding.UTF8, false);
        }

        ~EntityDeserializationContext() => ReleaseResources(false);

        #endregion
    }
}
