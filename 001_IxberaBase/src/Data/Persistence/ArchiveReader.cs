using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Ixbera.Base.Async;
using Ixbera.Base.Binding;
using Ixbera.Base.Crypto;

namespace Ixbera.Base.Data.Persistence
{
    internal partial class ArchiveReader
    {
        /// <summary>
        /// The mirror image of ArchiveWriter.WriteToFile: checks the manifest and the payload
        /// checksum, decrypts, then decompresses, then creates and reads each entity in file order.
        /// References to entities read later are filled in at the end, and then each entity's
        /// initialization method runs. A step yields once about every 20 ms.
        /// </summary>
        private IEnumerator Read(ICoroutineExecution execution)
        {
            var rawArray = TryReadManifest(_Filepath) ? ReadPayload() : null;
            if (rawArray == null)
            {
                execution.Result = TaskResult.Failure;
                yield break;
            }

            var watch = Stopwatch.StartNew();
            using (var rawStream = new MemoryStream(rawArray))
            using (var rawReader = new BinaryReader(rawStream))
            {
                for (var index = 0UL; index < _Manifest.Entities; index++)
                {
                    Type type;
                    UniqueId id;
                    IEntity instance = null;
                    EntityConstructionMethod construct;
                    if (TryReadEntityHeader(rawReader, out type, out id) && TypeDatabase.TryGetMethod(type, out construct))
                    {
                        using (var context = new EntityConstructionContext(this, type, id))
                        {
                            construct(context, out instance);
                        }
                    }
                    if (instance == null)
                    {
                        Log.Failure("Archive '" + _Filepath + "' holds an entity that cannot be constructed.");
                        execution.Result = TaskResult.Failure;
                        yield break;
                    }

                    _Content.Add(instance);
                    DeserializeEntity(rawReader, instance);

                    execution.Progress = (index + 1UL) / (double)_Manifest.Entities;
                    if (watch.ElapsedMilliseconds > 20)
                    {
                        yield return null;
                        watch.Restart();
                    }
                }
            }

            ResolveReferences();

            var initializationContext = new EntityInitializationContext(this);
            foreach (var entity in _Content.ToList())
            {
                EntityInitializationMethod initialize;
                if (TypeDatabase.TryGetMethod(entity.GetType(), out initialize))
                {
                    initialize(initializationContext, entity);
                }
            }

            execution.Progress = 1.0;
            execution.Result = TaskResult.Success;
        }

        /// <summary>
        /// Returns the payload after the header, decrypted and decompressed as the manifest says,
        /// or null when its size or checksum does not match the manifest or it cannot be decrypted.
        /// </summary>
        private byte[] ReadPayload()
        {
            var fileArray = File.ReadAllBytes(_Filepath);
            var binArray = new byte[fileArray.Length - _HeaderLength];
            Array.Copy(fileArray, _HeaderLength, binArray, 0, binArray.Length);
            var dataHash = System.Security.Cryptography.MD5.Create().ComputeHash(binArray);
            if ((ulong)binArray.Length != _Manifest.Size || new UniqueId(dataHash) != _Manifest.Checksum)
            {
                Log.Failure("Archive '" + _Filepath + "' has an invalid checksum.");
                return null;
            }

            var zipArray = binArray;
            if (_Manifest.Encryption)
            {
                try
                {
                    // The password must be encoded as UTF-16 LE, as the writer does.
                    zipArray = StandardCipher.Decrypt(binArray, System.Text.Encoding.Unicode.GetBytes(_Password ?? string.Empty));
                }
                catch (System.Security.Cryptography.CryptographicException)
                {
                    Log.Failure("Archive '" + _Filepath + "' cannot be decrypted with the given password.");
                    return null;
                }
            }

            return _Manifest.Compression ? Deflate.Decompress(zipArray) : zipArray;
        }

        /// <summary>
        /// Fills in the references to entities that were read after the entity holding them.
        /// Ids found in neither table leave the value untouched.
        /// </summary>
        private void ResolveReferences()
        {
            IEntity entity;
            foreach (var reference in UnresolvedReferences)
            {
                if (_Content.TryFind(reference.Value, out entity) || _Environment.TryFind(reference.Value, out entity))
                {
                    reference.Key.Value = entity;
                }
            }
            foreach (var reference in UnresolvedListReferences)
            {
                if (_Content.TryFind(reference.Item3, out entity) || _Environment.TryFind(reference.Item3, out entity))
                {
                    ((IListViewModel<IEntity>)reference.Item1)[reference.Item2] = entity;
                }
            }
            UnresolvedReferences.Clear();
            UnresolvedListReferences.Clear();
        }
    }
}
