/*
 * Turns entity property values and entity lists into bytes by writing them through a UTF-8
 * BinaryWriter over a growable MemoryStream, in the field order the deserialization context reads
 * them back. Each Serialize overload appends a fixed-width value or a length-prefixed string.
 * Referenced entities are written as 16-byte ids and also passed to the archive writer. Callers
 * write all properties, call GetBytes to take a copy of everything written, then call Dispose to
 * release the writer and stream.
 */
using System;
using System.IO;
using System.Text;
using Ixbera.Base.Binding;

namespace Ixbera.Base.Data.Persistence
{
    internal class EntitySerializationContext : IEntitySerializationContext, IDisposable
    {
        /// <summary>
        /// Shares the archive writer's SerializationBuffer array rather than allocating its own.
        /// </summary>
        public byte[] Buffer { get; }

        /// <summary>
        /// Always reports binary output for this context.
        /// </summary>
        public bool Binary => true;

        private ArchiveWriter Archive { get; }

        private MemoryStream Stream { get; set; }

        private BinaryWriter Writer { get; set; }

        /// <summary>
        /// Writes the element count, then each element's id bytes, and passes every element to the
        /// archive writer. Elements are referenced by id and never written inline here. The reader
        /// reads the count as a UInt64 followed by 16-byte ids, so the count width and the id
        /// encoding must stay in step with it.
        /// </summary>
        public void Serialize(IEntityList instance)
        {
            Writer.Write(instance.Count);

            for (var i = 0UL; i < instance.Count; i++)
            {
                Writer.Write(instance[i].Id.ToBytes());
                Archive.EnqueueContent(instance[i]);
            }
        }

        public void Serialize(IPropertyAlignedBox instance)
        {
            Writer.Write(instance.Value.Min.X1);
            Writer.Write(instance.Value.Min.X2);
            Writer.Write(instance.Value.Min.X3);

            Writer.Write(instance.Value.Max.X1);
            Writer.Write(instance.Value.Max.X2);
            Writer.Write(instance.Value.Max.X3);
        }

        public void Serialize(IPropertyColor instance)
        {
            Writer.Write(instance.Value.R);
            Writer.Write(instance.Value.G);
            Writer.Write(instance.Value.B);
            Writer.Write(instance.Value.A);
        }

        /// <summary>
        /// A null reference is written as the Nil id, which the reader turns back into null; only
        /// non-null entities are enqueued.
        /// </summary>
        public void Serialize(IPropertyEntity instance)
        {
            if (instance.Value != null)
            {
                Writer.Write(instance.Value.Id.ToBytes());
                Archive.EnqueueContent(instance.Value);
            }
            else
            {
                Writer.Write(UniqueId.Nil.ToBytes());
            }
        }

        /// <summary>
        /// The reader consumes a UInt64 here, so Value's type must produce an 8-byte unsigned write
        /// for the two sides to agree.
        /// </summary>
        public void Serialize(IPropertyEnumeration instance) => Writer.Write(instance.Value);

        public void Serialize(IPropertyInteger instance) => Writer.Write(instance.Value);

        public void Serialize(IPropertyInteger2 instance)
        {
            Writer.Write(instance.Value.N1);
            Writer.Write(instance.Value.N2);
        }

        public void Serialize(IPropertyInteger3 instance)
        {
            Writer.Write(instance.Value.N1);
            Writer.Write(instance.Value.N2);
            Writer.Write(instance.Value.N3);
        }

        public void Serialize(IPropertyInteger4 instance)
        {
            Writer.Write(instance.Value.N1);
            Writer.Write(instance.Value.N2);
            Writer.Write(instance.Value.N3);
            Writer.Write(instance.Value.N4);
        }

        /// <summary>
        /// Components are written in the order n11, n12, n21, n22, which the reader expects; the
        /// larger matrices extend the same ordering.
        /// </summary>
        public void Serialize(IPropertyInteger2x2 instance)
        {
            Writer.Write(instance.Value.N11);
            Writer.Write(instance.Value.N12);
            Writer.Write(instance.Value.N21);
            Writer.Write(instance.Value.N22);
        }

        public void Serialize(IPropertyInteger3x3 instance)
        {
            Writer.Write(instance.Value.N11);
            Writer.Write(instance.Value.N12);
            Writer.Write(instance.Value.N13);

            Writer.Write(instance.Value.N21);
            Writer.Write(instance.Value.N22);
            Writer.Write(instance.Value.N23);

            Writer.Write(instance.Value.N31);
            Writer.Write(instance.Value.N32);
            Writer.Write(instance.Value.N33);
        }

        public void Serialize(IPropertyInteger4x4 instance)
        {
            Writer.Write(instance.Value.N11);
            Writer.Write(instance.Value.N12);
            Writer.Write(instance.Value.N13);
            Writer.Write(instance.Value.N14);

            Writer.Write(instance.Value.N21);
            Writer.Write(instance.Value.N22);
            Writer.Write(instance.Value.N23);
            Writer.Write(instance.Value.N24);

            Writer.Write(instance.Value.N31);
            Writer.Write(instance.Value.N32);
            Writer.Write(instance.Value.N33);
            Writer.Write(instance.Value.N34);

            Writer.Write(instance.Value.N41);
            Writer.Write(instance.Value.N42);
            Writer.Write(instance.Value.N43);
            Writer.Write(instance.Value.N44);
        }

        /// <summary>
        /// Written as a single byte, which ReadBoolean reads back.
        /// </summary>
        public void Serialize(IPropertyLogical instance) => Writer.Write(instance.Boolean);

        public void Serialize(IPropertyNatural instance) => Writer.Write(instance.Value);

        public void Serialize(IPropertyNatural2 instance)
        {
            Writer.Write(instance.Value.N1);
            Writer.Write(instance.Value.N2);
        }

        public void Serialize(IPropertyNatural3 instance)
        {
            Writer.Write(instance.Value.N1);
            Writer.Write(instance.Value.N2);
            Writer.Write(instance.Value.N3);
        }

        public void Serialize(IPropertyNatural4 instance)
        {
            Writer.Write(instance.Value.N1);
            Writer.Write(instance.Value.N2);
            Writer.Write(instance.Value.N3);
            Writer.Write(instance.Value.N4);
        }

        public void Serialize(IPropertyNatural2x2 instance)
        {
            Writer.Write(instance.Value.N11);
            Writer.Write(instance.Value.N12);
            Writer.Write(instance.Value.N21);
            Writer.Write(instance.Value.N22);
        }

        public void Serialize(IPropertyNatural3x3 instance)
        {
            Writer.Write(instance.Value.N11);
            Writer.Write(instance.Value.N12);
            Writer.Write(instance.Value.N13);

            Writer.Write(instance.Value.N21);
            Writer.Write(instance.Value.N22);
            Writer.Write(instance.Value.N23);

            Writer.Write(instance.Value.N31);
            Writer.Write(instance.Value.N32);
            Writer.Write(instance.Value.N33);
        }

        public void Serialize(IPropertyNatural4x4 instance)
        {
            Writer.Write(instance.Value.N11);
            Writer.Write(instance.Value.N12);
            Writer.Write(instance.Value.N13);
            Writer.Write(instance.Value.N14);

            Writer.Write(instance.Value.N21);
            Writer.Write(instance.Value.N22);
            Writer.Write(instance.Value.N23);
            Writer.Write(instance.Value.N24);

            Writer.Write(instance.Value.N31);
            Writer.Write(instance.Value.N32);
            Writer.Write(instance.Value.N33);
            Writer.Write(instance.Value.N34);

            Writer.Write(instance.Value.N41);
            Writer.Write(instance.Value.N42);
            Writer.Write(instance.Value.N43);
            Writer.Write(instance.Value.N44);
        }

        /// <summary>
        /// A null password is stored as an empty string, so it deserializes as empty, not null; the
        /// value is written as a length prefix followed by UTF-8 bytes.
        /// </summary>
        public void Serialize(IPropertyPassword instance) => Writer.Write(instance.Value ?? string.Empty);

        public void Serialize(IPropertyQuaternion instance)
        {
            Writer.Write(instance.Value.X);
            Writer.Write(instance.Value.Y);
            Writer.Write(instance.Value.Z);
            Writer.Write(instance.Value.W);
        }

        public void Serialize(IPropertyReal instance) => Writer.Write(instance.Value);

        public void Serialize(IPropertyReal2 instance)
        {
            Writer.Write(instance.Value.X1);
            Writer.Write(instance.Value.X2);
        }

        public void Serialize(IPropertyReal3 instance)
        {
            Writer.Write(instance.Value.X1);
            Writer.Write(instance.Value.X2);
            Writer.Write(instance.Value.X3);
        }

        public void Serialize(IPropertyReal4 instance)
        {
            Writer.Write(instance.Value.X1);
            Writer.Write(instance.Value.X2);
            Writer.Write(instance.Value.X3);
            Writer.Write(instance.Value.X4);
        }

        public void Serialize(IPropertyReal2x2 instance)
        {
            Writer.Write(instance.Value.X11);
            Writer.Write(instance.Value.X12);
            Writer.Write(instance.Value.X21);
            Writer.Write(instance.Value.X22);
        }

        public void Serialize(IPropertyReal3x3 instance)
        {
            Writer.Write(instance.Value.X11);
            Writer.Write(instance.Value.X12);
            Writer.Write(instance.Value.X13);

            Writer.Write(instance.Value.X21);
            Writer.Write(instance.Value.X22);
            Writer.Write(instance.Value.X23);

            Writer.Write(instance.Value.X31);
            Writer.Write(instance.Value.X32);
            Writer.Write(instance.Value.X33);
        }

        public void Serialize(IPropertyReal4x4 instance)
        {
            Writer.Write(instance.Value.X11);
            Writer.Write(instance.Value.X12);
            Writer.Write(instance.Value.X13);
            Writer.Write(instance.Value.X14);

            Writer.Write(instance.Value.X21);
            Writer.Write(instance.Value.X22);
            Writer.Write(instance.Value.X23);
            Writer.Write(instance.Value.X24);

            Writer.Write(instance.Value.X31);
            Writer.Write(instance.Value.X32);
            Writer.Write(instance.Value.X33);
            Writer.Write(instance.Value.X34);

            Writer.Write(instance.Value.X41);
            Writer.Write(instance.Value.X42);
            Writer.Write(instance.Value.X43);
            Writer.Write(instance.Value.X44);
        }

        /// <summary>
        /// ToBytes output is written raw with no length, and the reader takes back exactly 2 bytes,
        /// so ToBytes must yield exactly 2; unique ids likewise need exactly 16.
        /// </summary>
        public void Serialize(IPropertyShortId instance) => Writer.Write(instance.Value.ToBytes());

        public void Serialize(IPropertyString instance) => Writer.Write(instance.Value ?? string.Empty);

        public void Serialize(IPropertyUniqueId instance) => Writer.Write(instance.Value.ToBytes());

        /// <summary>
        /// Edition, stage and platform are widened to UInt64 so each occupies 8 bytes, matching the
        /// reader's casts back to the enum types.
        /// </summary>
        public void Serialize(IPropertyVersion instance)
        {
            Writer.Write(instance.Value.Major);
            Writer.Write(instance.Value.Minor);
            Writer.Write(instance.Value.Build);

            Writer.Write((UInt64)instance.Value.Edition);
            Writer.Write((UInt64)instance.Value.Stage);
            Writer.Write((UInt64)instance.Value.Platform);
        }

        /// <summary>
        /// Writes a UInt64 count followed by the first count bytes of data. count must be strictly
        /// below data.Length, otherwise the method throws. Example: a 256-byte array accepts 255
        /// but not 256.
        /// </summary>
        public void ExperimentalSerializeBLOB(byte[] data, int count)
        {
            if (count >= data.Length)
            {
                throw new Exception("Number of requested bytes to read exceeds buffer size limitations.");
            }

            Writer.Write((UInt64)count);
            Writer.Write(data, 0, count);
        }

        /// <summary>
        /// Flush pushes any bytes still held by the writer into the stream. ToArray then copies the
        /// whole stream content regardless of position, so a later call also includes anything
        /// written since.
        /// </summary>
        public byte[] GetBytes()
        {
            Writer.Flush();

            return Stream.ToArray();
        }

        #region Destructor

        public void Dispose()
        {
            ReleaseResources(true);
        }
        /// <summary>
        /// The writer was created with leaveOpen false, so disposing it closes the stream as well.
        /// The finalizer path passes false and skips SuppressFinalize.
        /// </summary>
        private void ReleaseResources(bool disposing)
        {
            Writer.Dispose();
            Stream.Dispose();
            if (disposing)
                GC.SuppressFinalize(this);
        }

        #endregion

        #region Constructors

        /// <summary>
        /// archive must be non-null; the stream starts empty and grows as values are written.
        /// </summary>
        public EntitySerializationContext(ArchiveWriter archive)
        {
            Archive = archive ?? throw new ArgumentNullException(nameof(archive));
            Buffer = archive.SerializationBuffer;
            Stream = new MemoryStream();
            Writer = new BinaryWriter(Stream, Encoding.UTF8, false);
        }

        ~EntitySerializationContext() => ReleaseResources(false);

        #endregion
    }
}
