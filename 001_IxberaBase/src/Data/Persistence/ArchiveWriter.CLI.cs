/*
 * Writes a set of content entities to a file, either as a binary archive or as JSON. Both paths
 * seed a queue with the content and drain it, skipping entities whose ids are in the environment
 * table. Each remaining entity is recorded as written and passed to the serialization method
 * registered for its type, and anything enqueued meanwhile is drained by the same loop. The binary
 * path then optionally compresses and encrypts the payload and fills the manifest with its size,
 * MD5 checksum and flags. It writes the length prefix, manifest hash, manifest and payload, the
 * layout ArchiveReader.TryReadManifest expects. The manifest is created once with the writer and
 * updated on each binary write.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using Ixbera;
using Ixbera.Base.Crypto;
using Ixbera.Base.Binding;
using Ixbera.Base.Text;

namespace Ixbera.Base.Data.Persistence
{

    internal class ArchiveWriter : IArchiveWriter, IDisposable
    {
        #region Properties

        /// <summary>
        /// 512 MiB (536,870,912 bytes) allocated once when the writer is created.
        /// </summary>
        public byte[] SerializationBuffer { get; }

        /// <summary>
        /// A dictionary of instances that should be serialized.
        /// </summary>
        private EntityTable Content { get; }

        /// <summary>
        /// A dictionary of instances that are not serialized. 
        /// </summary>
        private EntityTable Environment { get; }

        /// <summary>
        /// This instance is serialized at the beginning of the file.
        /// </summary>
        private ArchiveManifest Manifest { get; }

        /// <summary>
        /// Contains references of serialized instances which have not been serialized yet.
        /// </summary>
        private Queue<Ixbera.Base.Binding.IEntity> UnwrittenContent { get; }

        /// <summary>
        /// Contains references of serialized instances which have already been serialized.
        /// </summary>
        private EntityTable WrittenContent { get; }

        #endregion

        #region Methods
        /// <summary>
        /// Produces the binary archive. The steps must run in this order: reset the queue, the
        /// written table and the entity count; serialize all content into memory; compress;
        /// encrypt; then compute size and checksum over the final bytes. Only then is the manifest
        /// serialized, because it records those values. A second call rewrites the whole file from
        /// the current Content.
        /// </summary>
        public void WriteToFile(string filepath, string password = null, bool compression = true)
        {
            // Clear own lists
            UnwrittenContent.Clear();
            WrittenContent.Clear();
            Manifest.Entities = 0uL;

            // Initialize with exported types
            EnqueueContent(Content);

            // Serialize content data
            using (var rawStream = new System.IO.MemoryStream())
            using (var rawWriter = new System.IO.BinaryWriter(rawStream))
            {
                // Write all types and instances to memory stream
                SerializeContent(rawWriter);
                // The flush is needed so that ToArray sees every byte the BinaryWriter has
                // buffered.
                rawWriter.Flush();

                // Get array of serialized content
                var rawArray = rawStream.ToArray();

                // Compress data if requested
                var zipArray = rawArray;
                // Compression runs before encryption, so a reader must decrypt first and
                // decompress second.
                if (compression)
                {
                    zipArray = Deflate.Compress(rawArray);
                }

                // Encrypt data if requested
                var binArray = zipArray;
                if (!string.IsNullOrEmpty(password))
                {
                    // The password bytes are UTF-16 little-endian (Encoding.Unicode), two bytes
                    // per character; a null or empty password skips encryption.
                    var pwdArray = System.Text.Encoding.Unicode.GetBytes(password);
                    binArray = StandardCipher.Encrypt(zipArray, pwdArray);
                }

                // Compute the manifest data array
                var dataHash = System.Security.Cryptography.MD5.Create().ComputeHash(binArray);
                // Size and checksum describe the final stored bytes. For example, a 10,000-byte
                // serialization compressed to 3,000 bytes records Size 3000.
                Manifest.Size = (ulong)binArray.Length;
                Manifest.Checksum = new UniqueId(dataHash);
                Manifest.Compression = compression;
                // Encryption is flagged only for a non-empty password, matching the check above.
                Manifest.Encryption = (false == string.IsNullOrEmpty(password));
                var manifestData = CreateManifestData();

                // Compute the 4 byte prefix
                var manifestSize = System.BitConverter.GetBytes(manifestData.Length);

                // Compute the 128 bit manifest hash
                var manifestHash = System.Security.Cryptography.MD5.Create().ComputeHash(manifestData);

                // This is the same 5 MiB bound that TryReadManifest enforces. It is checked before
                // the file is created, so a failure leaves any existing file untouched.
                if (manifestData.Length > 5242880)
                {
                    throw new Exception("Manifest length exceeds the limit.");
                }
                // BitConverter.GetBytes(int) always returns 4 bytes and MD5 always gives 16, so
                // these checks only pin down the written layout.
                if (manifestSize.Length != 4)
                {
                    throw new Exception("Manifest prefix length does not match the specification.");
                }
                if (manifestHash.Length != 16)
                {
                    throw new Exception("Manifest hash length does not match the specification.");
                }

                // Write the serialized data to file
                using (System.IO.FileStream fileStream = System.IO.File.Create(filepath))
                {
                    // File layout: 4-byte manifest length, 16-byte manifest hash, manifest,
                    // payload. File.Create truncates an existing file.
                    fileStream.Write(manifestSize, 0, 4);
                    fileStream.Write(manifestHash, 0, 16);
                    fileStream.Write(manifestData, 0, manifestData.Length);
                    fileStream.Write(binArray, 0, binArray.Length);
                }
            }
            // Forces a full, blocking, non-compacting collection and waits for pending finalizers
            // before returning.
            System.GC.Collect(System.GC.MaxGeneration, GCCollectionMode.Forced, blocking: true, compacting: false);
            System.GC.WaitForPendingFinalizers();
        }

        /// <summary>
        /// Writes one JSON object whose members are the serialized entities, buffered entirely in
        /// memory before the file is created. This path writes no manifest and applies no
        /// compression or encryption.
        /// </summary>
        public void WriteToFileJson(string filepath)
        {
            // Clear own lists
            UnwrittenContent.Clear();
            WrittenContent.Clear();

            // Initialize unwritten entity list with exported types
            EnqueueContent(Content);

            // Serialize content data
            using (var memoryStream = new System.IO.MemoryStream())
            using (JsonWriter jsonWriter = new JsonWriter(memoryStream))
            {
                // Write the begin of the json object
                jsonWriter.WriteStartObject();

                // Write global entity data and recursively dependent instances.
                this.SerializeContentJson(jsonWriter);

                // Write the end of the json object
                jsonWriter.WriteEndObject();
                jsonWriter.Flush();

                // Write the serialized data to file
                using (System.IO.FileStream fileStream = System.IO.File.Create(filepath))
                {
                    // Rewinds the buffer; after writing, its position is at the end, where CopyTo
                    // would copy nothing.
                    memoryStream.Position = 0;
                    memoryStream.CopyTo(fileStream);
                }

            }
        }

        /// <summary>
        /// Skips entities already queued or already written, so shared references are serialized
        /// once per write. Queue.Contains scans the whole queue, so each call costs time
        /// proportional to the queue length.
        /// </summary>
        public void EnqueueContent(Ixbera.Base.Binding.IEntity entity)
        {
            if (false == UnwrittenContent.Contains(entity) && false == WrittenContent.Contains(entity))
            {
                UnwrittenContent.Enqueue(entity);
            }
        }

        /// <summary>
        /// Adds each entity in order through the single-entity overload, with the same duplicate
        /// filtering.
        /// </summary>
        public void EnqueueContent(IEnumerable<Ixbera.Base.Binding.IEntity> entities)
        {
            foreach (var instance in entities)
            {
                EnqueueContent(instance);
            }
        }

        #endregion

        #region IDisposable

        public void Dispose()
        {
            ReleaseResources(true);
        }

        /// <summary>
        /// Drains the queue in arrival order. The count is rechecked after every entity, so
        /// anything enqueued while an entity is being serialized is written in the same pass.
        /// Environment entities are dropped without being recorded as written.
        /// </summary>
        private void SerializeContent(System.IO.BinaryWriter writer)
        {
            // Serialize all entities which are enqueued.
            while (UnwrittenContent.Count > 0)
            {
                var instance = UnwrittenContent.Dequeue();

                // Environment instances are not serialized
                Ixbera.Base.Binding.IEntity notUsed;
                // Matching is by id, so a content object whose id equals an environment entity's
                // id is also skipped.
                if (false == Environment.TryFind(instance.Id, out notUsed))
                {
                    // The entity is recorded before it is serialized, so if it is enqueued again,
                    // directly or through a cycle, EnqueueContent filters it out.
                    WrittenContent.Add(instance);
                    SerializeEntity(writer, instance);
                    // Entities is reset at the start of each binary write.
                    Manifest.Entities++;
                }
            }
        }

        private void SerializeContentJson(JsonWriter writer)
        {
            // Serialize all entities which are enqueued.
            while (UnwrittenContent.Count > 0)
            {
                var instance = UnwrittenContent.Dequeue();

                // Environment instances are not serialized
                Ixbera.Base.Binding.IEntity notUsed;
                if (false == Environment.TryFind(instance.Id, out notUsed))
                {
                    WrittenContent.Add(instance);
                    SerializeEntityJson(writer, instance);
                    Manifest.Entities++;
                }
            }
        }

        /// <summary>
        /// Writes one record in the layout ArchiveReader reads: 16-byte type id, 16-byte instance
        /// id, name, the persistent and restricted flags, and for persistent entities a ulong
        /// length plus the data block. Throws if the runtime type has no registered id or
        /// serialization method.
        /// </summary>
        private void SerializeEntity(BinaryWriter writer, Ixbera.Base.Binding.IEntity instance)
        {
            var entityType = instance.GetType();
            UniqueId entityTypeId;
            if (false == TypeDatabase.TryGetId(entityType, out entityTypeId))
            {
                throw new Exception();
            }

            // Write common entity data 
            writer.Write(entityTypeId.ToBytes());
            writer.Write(instance.Id.ToBytes());
            // A null name becomes empty, because BinaryWriter.Write(string) rejects null.
            writer.Write(instance.Name ?? string.Empty);
            writer.Write(instance.Persistent);
            writer.Write(instance.Restricted);
            // Skip over non-persistent entity
            if (false == instance.Persistent)
            {
                // Non-persistent entities stop after the common fields; the reader returns at the
                // same point.
                return;
            }

            EntitySerializationMethod serialize;
            if (false == TypeDatabase.TryGetMethod(entityType, out serialize))
            {
                throw new Exception();
            }

            using (var context = new EntitySerializationContext(this))
            {
                serialize(context, instance);

                // Write data block
                var bytes = context.GetBytes();
                // The length prefix lets the reader take the block as a single array; the reader
                // rejects lengths above int.MaxValue.
                writer.Write((ulong)bytes.Length);
                writer.Write(bytes);
            };
        }

        /// <summary>
        /// Emits a JSON object per entity holding its type name, canonical id and the members
        /// written by the registered serialization method through a JSON context. Non-persistent
        /// and restricted entities are left out entirely, whereas the binary format still writes
        /// their common fields.
        /// </summary>
        private void SerializeEntityJson(JsonWriter writer, Ixbera.Base.Binding.IEntity instance)
        {
            // Skip over non-persistent entities or entities marked as restricted for serialization.
            if (false == instance.Persistent || instance.Restricted)
            {
                return;
            }

            // Get type information.
            var entityType = instance.GetType();
            UniqueId entityTypeId;
            // The type id is not written to JSON; the lookup only requires that the type is
            // registered, as in the binary path.
            if (false == TypeDatabase.TryGetId(entityType, out entityTypeId))
            {
                throw new Exception();
            }

            // Write common entity data 
            writer.WriteStartObject(instance.Name ?? string.Empty);
            writer.WriteString("TypeName", entityType.FullName);
            writer.WriteString("InstanceId", instance.Id.ToCanonicalFormat());

            EntitySerializationMethod serialize;
            if (false == TypeDatabase.TryGetMethod(entityType, out serialize))
            {
                throw new Exception();
            }

            using (var jsonContext = new EntitySerializationContextJson(this, writer))
            {
                serialize(jsonContext, instance);
            };
            writer.WriteEndObject();
        }

        /// <summary>
        /// Serializes the current Manifest to bytes. It is called after size, checksum and flags
        /// are set, so the manifest hash covers their final values.
        /// </summary>
        private byte[] CreateManifestData()
        {
            using (var binaryStream = new MemoryStream())
            using (var binaryWriter = new BinaryWriter(binaryStream))
            {
                // Serialize non-chunked data
                ArchiveManifest.Serialize(binaryWriter, Manifest);
                binaryWriter.Flush();

                // Get non-chunked as byte array
                return binaryStream.ToArray();
            }
        }

        /// <summary>
        /// Empties the content and environment tables, the unwritten queue and the written table,
        /// so a disposed writer has nothing left to write.
        /// </summary>
        private void ReleaseResources(bool disposing)
        {
            // Clear containers
            Content.Clear();
            Environment.Clear();
            UnwrittenContent.Clear();
            WrittenContent.Clear();

            if (disposing)
            {
                GC.SuppressFinalize(this);
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Content entities are the ones written; environment entities are recognised by id and
        /// left out of the output.
        /// </summary>
        public static IArchiveWriter Create(string format, string author, string title, string description, Timestamp creation, Color[] thumbnail, IEnumerable<Ixbera.Base.Binding.IEntity> content, IEnumerable<Ixbera.Base.Binding.IEntity> environment)
        {
            return new ArchiveWriter(format, author, title, description, creation, thumbnail, content, environment);
        }

        private ArchiveWriter(string format, string author, string title, string description, Timestamp creation, Color[] thumbnail, IEnumerable<Ixbera.Base.Binding.IEntity> content, IEnumerable<Ixbera.Base.Binding.IEntity> environment)
        {
            Content = new EntityTable(content);
            Environment = new EntityTable(environment);

            // Compression, Encryption, Size, Checksum and Entities start cleared and are
            // overwritten by WriteToFile. Modification is taken when the writer is constructed,
            // not when the file is written. Version is the running assembly's version, whose build
            // the reader compares against its thresholds.
            Manifest = new ArchiveManifest
            {
                Keyword = "ArchiveManifest",
                Format = format,
                Author = author,
                Title = title,
                Description = description,
                Compression = false,
                Encryption = false,
                Entities = 0uL,
                Size = 0uL,
                Creation = creation,
                Modification = Timestamp.Now,
                Version = AssemblyMetadata.Version,
                Thumbnail = thumbnail,
                Checksum = UniqueId.Nil,
            };

            SerializationBuffer = new byte[512 * 1024 * 1024];
            UnwrittenContent = new Queue<Ixbera.Base.Binding.IEntity>();
            WrittenContent = new EntityTable();
        }

        ~ArchiveWriter()
        {
            ReleaseResources(false);
        }
        #endregion
    }

}
