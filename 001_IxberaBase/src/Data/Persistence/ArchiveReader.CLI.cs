/*
 * Opens a project archive written by ArchiveWriter. TryReadManifest validates the length-prefixed,
 * MD5-checked manifest at the start of the file and records where the payload begins. Entity reads
 * later use the manifest's build number to pick the record layout and to remap renamed type ids.
 * Each record is a header (type id and instance id), then common fields, then a length-prefixed
 * data block handed to the deserializer registered for the type. Unresolved references reported
 * during reading are collected in two containers. A successful TryReadManifest must come before
 * any entity read, because those methods dereference the stored manifest.
 */
using System;
using System.Collections.Generic;
using Ixbera;
using Ixbera.Base.Async;
using Ixbera.Base.Crypto;
using Ixbera.Base.Binding;

namespace Ixbera.Base.Data.Persistence
{

    internal partial class ArchiveReader : IArchiveReader, IDisposable
    {
        #region Properties

        public IEntityTable Content
        {
            get { return _Content; }
        }

        public IEntityTable Environment
        {
            get { return _Environment; }
        }

        public IArchiveManifest Manifest
        {
            get { return _Manifest; }
        }


        /// <summary>
        /// 512 MiB scratch buffer, allocated once per reader and handed to every
        /// EntityDeserializationContext.
        /// </summary>
        private byte[] BlobBuffer { get; }

        private EntityTable _Content { get; }

        private EntityTable _Environment { get; }

        /// <summary>
        /// Null until TryReadManifest succeeds; it is reset to null when that method fails or when
        /// the reader is released.
        /// </summary>
        private ArchiveManifest _Manifest { get; set; }

        /// <summary>
        /// Byte offset of the first payload byte: the 4-byte length prefix plus the 16-byte hash
        /// plus the manifest bytes. For example, a 300-byte manifest gives 320.
        /// </summary>
        private int _HeaderLength { get; set; }

        private string _Filepath { get; set; }

        private string _Password { get; set; }

        /// <summary>
        /// Keyed by the referencing property; AddUnresolvedReference keeps the first id recorded
        /// for a property and ignores later ones.
        /// </summary>
        private Dictionary<IPropertyEntity, UniqueId> UnresolvedReferences { get; }

        /// <summary>
        /// Each entry stores a list slot as (list, index, target id); duplicate entries are kept.
        /// </summary>
        private List<Tuple<IEntityList, ulong, UniqueId>> UnresolvedListReferences { get; }

        #endregion

        #region Methods

        /// <summary>
        /// Only validates the manifest, but it also replaces the stored manifest and header length,
        /// so a failed probe clears a manifest read earlier.
        /// </summary>
        public bool ProbeFile(string filepath)
        {
            return TryReadManifest(filepath);
        }

        /// <summary>
        /// Nothing is read here; the path and password are stored on the reader, and the returned
        /// task runs Read on the given clock.
        /// </summary>
        public CoroutineTask ReadFromFile(ICoroutineClock clock, string filepath, string password = null)
        {
            _Filepath = filepath;
            _Password = password;
            return new CoroutineTask(this.Read, nameof(Read), clock);
        }

        /// <summary>
        /// Reads the part of a record that follows the header read by TryReadEntityHeader,
        /// mirroring ArchiveWriter.SerializeEntity. The fields are the name, the persistent and
        /// restricted flags, then a ulong length and that many bytes of type-specific data. Those
        /// bytes and BlobBuffer are passed to the deserializer registered for the instance's
        /// runtime type. Requires _Manifest to be set.
        /// </summary>
        private void DeserializeEntity(System.IO.BinaryReader reader, Ixbera.Base.Binding.IEntity instance)
        {
            // Read common data
            instance.Name = reader.ReadString();
            instance.Persistent = reader.ReadBoolean();
            // Archives from builds below 2197 carry no restricted flag, so reading one there would
            // consume the first byte of the next field.
            if (_Manifest.Version.Build >= 2197)
            {
                instance.Restricted = reader.ReadBoolean();
            }
            // Skip over non-persistent entity
            if (false == instance.Persistent)
            {
                // Non-persistent records end after the common fields; the writer emits no length
                // or data block for them.
                return;
            }

            // Read data specific to the entity.
            var length = reader.ReadUInt64();
            // ReadBytes takes an int count, so lengths above int.MaxValue are rejected before the
            // cast.
            if (length > int.MaxValue)
            {
                throw new System.IO.InvalidDataException("Entity data length is out of range.");
            }
            var stream = reader.BaseStream;
            // On seekable streams the length is checked against the bytes left. With Length 5000
            // and Position 4500, 500 bytes remain, so a length of 1000 throws. Math.Max keeps a
            // position past the end from giving a negative remainder.
            if (stream.CanSeek && length > (ulong)System.Math.Max(0L, stream.Length - stream.Position))
            {
                throw new System.IO.InvalidDataException("Entity data length exceeds the remaining archive data.");
            }
            var bytes = reader.ReadBytes((int)length);
            // ReadBytes returns fewer bytes at end of stream instead of throwing, so a short array
            // means the record was cut off; this check also covers non-seekable streams.
            if ((ulong)bytes.Length != length)
            {
                throw new System.IO.EndOfStreamException("Entity data is truncated.");
            }

            // Deserialize type specific data
            EntityDeserializationMethod deserialize;
            // The lookup uses the instance's runtime type, which must have a registered
            // deserialization method.
            if (false == TypeDatabase.TryGetMethod(instance.GetType(), out deserialize))
            {
                throw new Exception();
            }
            // The context is disposed as soon as the deserializer returns, even if it throws.
            using (var context = new EntityDeserializationContext(this, BlobBuffer, bytes))
            {
                deserialize(context, instance);
            }
        }

        /// <summary>
        /// Reads the 16-byte type id, remaps legacy ids by manifest build, and reads the 16-byte
        /// instance id only if the type is known. On failure the outputs are null and UniqueId.Nil,
        /// and the stream stands just after the type id.
        /// </summary>
        private bool TryReadEntityHeader(System.IO.BinaryReader reader, out Type type, out UniqueId id)
        {
            // Read type information (UUID)
            UniqueId typeId = new UniqueId(reader.ReadBytes(16));
            // Catch legacy types.
            typeId = LEGACY_FixTypeId(typeId);
            // Identify CLI type
            if (false == TypeDatabase.TryGetType(typeId, out type))
            {
                type = null;
                id = UniqueId.Nil;
                return false;
            }

            // Read instance information (UUID)
            id = new UniqueId(reader.ReadBytes(16));
            return true;
        }

        /// <summary>
        /// Reads and validates the file header: an Int32 manifest length, a 16-byte MD5 hash, then
        /// the manifest bytes. The length, hash and keyword checks return false. Any exception,
        /// such as a missing file, a truncated header or an unparsable manifest, lands in the
        /// catch, which clears the state and also returns false.
        /// </summary>
        private bool TryReadManifest(string filepath)
        {
            try
            {
                // Create result instance.
                _Manifest = null;

                // Read manifest
                using (System.IO.FileStream fileStream = System.IO.File.OpenRead(filepath))
                using (System.IO.BinaryReader fileReader = new System.IO.BinaryReader(fileStream))
                {
                    // Read the manifest length: Int32 (4 bytes)
                    var manifestLength = fileReader.ReadInt32();
                    // Rejects zero, negative lengths and lengths above 5 MiB (5,242,880 bytes),
                    // the same limit ArchiveWriter enforces.
                    if (manifestLength <= 0 || manifestLength > 5 * 1024 * 1024)
                    {
                        Log.Failure("Archive '" + filepath + "' has an invalid manifest length.");
                        return false;
                    }

                    // Read the manifest hash:  UInt128 (16 bytes)
                    var manifestHash = fileReader.ReadBytes(16);

                    // Read the manifest array:  Byte[manifest-length]
                    var manifestData = fileReader.ReadBytes(manifestLength);
                    // The manifest is parsed before the hash check, so malformed data can throw
                    // here and be reported as unreadable rather than as a hash mismatch.
                    ArchiveManifest manifest;
                    DeserializeManifest(manifestData, out manifest);

                    // Compare the manifest hash with the manifest data
                    var computedHash = System.Security.Cryptography.MD5.Create().ComputeHash(manifestData);
                    // The hash covers the bytes actually read, so a file shorter than the declared
                    // length gives a shorter array that fails here unless parsing has already
                    // thrown.
                    if (false == System.Linq.Enumerable.SequenceEqual(manifestHash, computedHash))
                    {
                        Log.Failure("Archive '" + filepath + "' has an invalid manifest hash.");
                        return false;
                    }

                    // Check manifest keyword:  ASCII-String "ArchiveManifest"
                    if (manifest.Keyword != "ArchiveManifest")
                    {
                        Log.Failure("Archive '" + filepath + "' has an invalid manifest keyword.");
                        return false;
                    }

                    // Store the manifest
                    _Manifest = manifest;
                    // The position is now just past the manifest, at the start of the payload.
                    _HeaderLength = (int)fileStream.Position;

                    // Successful
                    return true;
                }
            }
            catch
            {
                // Clears any partial state, so a failure never leaves an earlier manifest in
                // place.
                _Manifest = null;
                _HeaderLength = 0;
                Log.Failure("Archive '" + filepath + "' has an unreadable manifest.");
                return false;
            }
        }

        private void DeserializeManifest(byte[] manifestData, out ArchiveManifest manifest)
        {
            using (var memoryStream = new System.IO.MemoryStream(manifestData))
            using (var memoryReader = new System.IO.BinaryReader(memoryStream))
            {
                ArchiveManifest.Deserialize(memoryReader, out manifest);
            }
        }

        /// <summary>
        /// Repeated calls for the same property keep the first id.
        /// </summary>
        public void AddUnresolvedReference(IPropertyEntity reference, UniqueId id)
        {
            if (false == this.UnresolvedReferences.ContainsKey(reference))
            {
                this.UnresolvedReferences.Add(reference, id);
            }
        }

        /// <summary>
        /// There is no duplicate check; each call adds one entry.
        /// </summary>
        public void AddUnresolvedListReference(Ixbera.Base.Binding.IEntityList reference, ulong index, UniqueId id)
        {
            this.UnresolvedListReferences.Add(new Tuple<IEntityList, ulong, UniqueId>(reference, index, id));
        }

        #endregion

        #region IDisposable

        public void Dispose()
        {
            ReleaseResources(true);
        }

        /// <summary>
        /// Maps type ids from older archives to their current ids. Builds below 2068 map the Origin
        /// id to LegacyInstance, and builds below 2222 map ten design types to the same name under
        /// Patterns. The checks run in order and the first match returns. Any other id, or any id
        /// from a newer build, passes through unchanged.
        /// </summary>
        private UniqueId LEGACY_FixTypeId(UniqueId importedId)
        {
            if (_Manifest.Version.Build < 2068
                && importedId == UniqueId.CreateFromText("Ixbera.Main.Design.Origin"))
            {
                return UniqueId.CreateFromText("Ixbera.Main.Design.LegacyInstance");
            }
            if (_Manifest.Version.Build < 2222
                && importedId == UniqueId.CreateFromText("Ixbera.Main.Design.Curve"))
            {
                return UniqueId.CreateFromText("Ixbera.Main.Design.Patterns.Curve");
            }
            if (_Manifest.Version.Build < 2222
                && importedId == UniqueId.CreateFromText("Ixbera.Main.Design.Downsprue"))
            {
                return UniqueId.CreateFromText("Ixbera.Main.Design.Patterns.Downsprue");
            }
            if (_Manifest.Version.Build < 2222
                && importedId == UniqueId.CreateFromText("Ixbera.Main.Design.End"))
            {
                return UniqueId.CreateFromText("Ixbera.Main.Design.Patterns.End");
            }
            if (_Manifest.Version.Build < 2222
                && importedId == UniqueId.CreateFromText("Ixbera.Main.Design.FeederCone"))
            {
                return UniqueId.CreateFromText("Ixbera.Main.Design.Patterns.FeederCone");
            }
            if (_Manifest.Version.Build < 2222
                && importedId == UniqueId.CreateFromText("Ixbera.Main.Design.FeederVertical"))
            {
                return UniqueId.CreateFromText("Ixbera.Main.Design.Patterns.FeederVertical");
            }
            if (_Manifest.Version.Build < 2222
                && importedId == UniqueId.CreateFromText("Ixbera.Main.Design.Filter"))
            {
                return UniqueId.CreateFromText("Ixbera.Main.Design.Patterns.Filter");
            }
            if (_Manifest.Version.Build < 2222
                && importedId == UniqueId.CreateFromText("Ixbera.Main.Design.Funnel"))
            {
                return UniqueId.CreateFromText("Ixbera.Main.Design.Patterns.Funnel");
            }
            if (_Manifest.Version.Build < 2222
                && importedId == UniqueId.CreateFromText("Ixbera.Main.Design.Joint"))
            {
                return UniqueId.CreateFromText("Ixbera.Main.Design.Patterns.Joint");
            }
            if (_Manifest.Version.Build < 2222
                && importedId == UniqueId.CreateFromText("Ixbera.Main.Design.Slope"))
            {
                return UniqueId.CreateFromText("Ixbera.Main.Design.Patterns.Slope");
            }
            if (_Manifest.Version.Build < 2222
                && importedId == UniqueId.CreateFromText("Ixbera.Main.Design.Straight"))
            {
                return UniqueId.CreateFromText("Ixbera.Main.Design.Patterns.Straight");
            }

            return importedId;
        }

        /// <summary>
        /// Empties both entity tables and drops the manifest; finalization is suppressed only on
        /// the Dispose path.
        /// </summary>
        private void ReleaseResources(bool disposing)
        {
            // Clear containers
            _Content.Clear();
            _Environment.Clear();
            _Manifest = null;

            if (disposing)
            {
                GC.SuppressFinalize(this);
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Environment entities go into a table separate from the content read from the file.
        /// </summary>
        public static IArchiveReader Create(IEnumerable<Ixbera.Base.Binding.IEntity> environment)
        {
            return new ArchiveReader(environment);
        }

        private ArchiveReader() : this(System.Linq.Enumerable.Empty<Ixbera.Base.Binding.IEntity>())
        {
            // Hide explicit constructor
        }

        private ArchiveReader(IEnumerable<Ixbera.Base.Binding.IEntity> environment)
        {
            _Content = new EntityTable();
            _Environment = new EntityTable(environment);
            // 512 MiB (536,870,912 bytes) allocated up front for every reader, whether or not an
            // archive is ever read.
            BlobBuffer = new byte[512 * 1024 * 1024];
            UnresolvedReferences = new Dictionary<IPropertyEntity, UniqueId>();
            UnresolvedListReferences = new List<Tuple<Ixbera.Base.Binding.IEntityList, ulong, UniqueId>>();
        }

        ~ArchiveReader()
        {
            ReleaseResources(false);
        }

        #endregion
    }

}
