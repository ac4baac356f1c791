/*
 * Builds a Blender .blend file by loading an embedded empty template, adding converted meshes,
 * cameras and scripts as extra file blocks, and then writing the template blocks and the added
 * blocks in a fixed order. The constructor reads the template, and Initialize records where the
 * TreeStore, TreeStoreElem, ViewLayer, Collection and World blocks sit and the highest address in
 * use. Each add call has a converter build blocks from MaxAddr + 1, creates linking blocks, grows
 * the tree store, and moves MaxAddr past everything it used. Write then chains the linking blocks
 * into the view layer and collection and streams everything out inside a coroutine.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Ixbera.Base;
using Ixbera.Base.Math;
using Ixbera.Base.Async;
using Ixbera.Main;
using Ixbera.Main.Blender.Types;
using Ixbera.Main.Blender.Utility;

namespace Ixbera.Main.Blender
{
    /// <summary>
    /// Every list and block index refers to the FileData loaded by this instance's constructor. The
    /// stored indices are only valid for that template's block layout.
    /// </summary>
    public sealed class File
    {
        /// <summary>
        /// Yields lazily from MeshData, so adding a mesh while a caller is still enumerating makes
        /// the List enumerator throw on its next step.
        /// </summary>
        public IEnumerable<IMesh> Meshes
        {
            get
            {
                foreach (var mesh in MeshData)
                {
                    yield return mesh;
                }
            }
        }

        public IEnumerable<ICamera> Cameras
        {
            get
            {
                foreach (var camera in CameraData)
                {
                    yield return camera;
                }
            }
        }

        public IEnumerable<IScript> Scripts
        {
            get
            {
                foreach (var script in ScriptData)
                {
                    yield return script;
                }
            }
        }

        /// <summary>
        /// Set by Write and read only when the coroutine runs, so a second Write before the first
        /// task runs changes the target of both.
        /// </summary>
        private string OutputFile { get; set; }

        private string InputFile { get; set; }

        private List<IMesh> MeshData { get; }

        private List<ICamera> CameraData { get; }

        private List<IScript> ScriptData { get; }

        /// <summary>
        /// Holds one Base block per mesh or camera, in add order. ResolveBaseBlocks links them and
        /// hangs the chain on the view layer.
        /// </summary>
        private List<FileData.FileBlock> BaseBlocks { get; }

        /// <summary>
        /// Holds one CollectionObject block per mesh or camera, in the same order as BaseBlocks.
        /// ResolveCollectionObjectBlocks chains them into the collection block.
        /// </summary>
        private List<FileData.FileBlock> CollectionObjectBlocks { get; }

        private FileData BlendData { get; }

        /// <summary>
        /// Found by Initialize. An index stays at its default of 0 if the template has no block of
        /// that type.
        /// </summary>
        private int TreeStoreBlockIndex { get; set; }

        private int TreeStoreElemBlockIndex { get; set; }

        private int ViewLayerBlockIndex { get; set; }

        private int CollectionBlockIndex { get; set; }

        private int WorldBlockIndex { get; set; }

        private uint SurfaceCount { get; set; }

        private uint WireframeCount { get; set; }

        /// <summary>
        /// Highest memory address already given to a block. Each new block takes an address above
        /// it, so block pointers never collide.
        /// </summary>
        private ulong MaxAddr { get; set; }

        public IMesh AddSurfaceMesh(
            Data.IRenderMesh mesh,
            Real4x4 transform)
        {
            // The converter numbers its blocks from MaxAddr + 1 and reports the last one it used
            // as MaxAddress. For example, with MaxAddr 100 the converter uses 101..110, Base gets
            // 111, CollectionObject gets 112, and MaxAddr becomes 113.
            var convert = new MeshSurfaceConverter(MaxAddr + 1, mesh, transform, "Surface " + SurfaceCount++);

            MeshData.Add(convert.Data);

            BaseBlocks.Add(CreateBaseBlock(convert.MaxAddress + 1, BitConverter.ToUInt64(convert.Data.ObjectBlock.MemAddr, 0)));
            CollectionObjectBlocks.Add(CreateCollectionObjectBlock(convert.MaxAddress + 2, BitConverter.ToUInt64(convert.Data.ObjectBlock.MemAddr, 0)));

            // Count and capacity grow by two to match the two elements that UpdateTreeStoreElement
            // appends next, so these two calls must stay paired.
            UpdateTreeStore(BlendData.FileBlocks[TreeStoreBlockIndex]);

            var objAddr = BitConverter.ToUInt64(convert.Data.ObjectBlock.MemAddr, 0);
            var meshAddr = BitConverter.ToUInt64(convert.Data.MeshBlock.MemAddr, 0);

            UpdateTreeStoreElement(objAddr, meshAddr);

            MaxAddr = convert.MaxAddress + 3;

            return convert.Data;
        }

        public IMesh AddWireframeMesh(
            Data.IRenderMesh mesh,
            Real4x4 transform)
        {
            // Uses the same address layout as AddSurfaceMesh, with its own name counter, which
            // Initialize resets to zero.
            var convert = new MeshWireframeConverter(MaxAddr + 1, mesh, transform, "Wireframe " + WireframeCount++);

            MeshData.Add(convert.Data);

            BaseBlocks.Add(CreateBaseBlock(convert.MaxAddress + 1, BitConverter.ToUInt64(convert.Data.ObjectBlock.MemAddr, 0)));
            CollectionObjectBlocks.Add(CreateCollectionObjectBlock(convert.MaxAddress + 2, BitConverter.ToUInt64(convert.Data.ObjectBlock.MemAddr, 0)));

            UpdateTreeStore(BlendData.FileBlocks[TreeStoreBlockIndex]);

            var objAddr = BitConverter.ToUInt64(convert.Data.ObjectBlock.MemAddr, 0);
            var meshAddr = BitConverter.ToUInt64(convert.Data.MeshBlock.MemAddr, 0);

            UpdateTreeStoreElement(objAddr, meshAddr);

            MaxAddr = convert.MaxAddress + 3;

            return convert.Data;
        }

        public ICamera AddCamera(CameraEntity camera)
        {
            // The name uses the list count before the add, so the first camera is "Camera 0", and
            // numbering restarts after Clear empties CameraData.
            var convert = new CameraConverter(MaxAddr + 1, camera, "Camera " + CameraData.Count);

            CameraData.Add(convert.Data);

            BaseBlocks.Add(CreateBaseBlock(convert.MaxAddress + 1, BitConverter.ToUInt64(convert.Data.ObjectBlock.MemAddr, 0)));
            CollectionObjectBlocks.Add(CreateCollectionObjectBlock(convert.MaxAddress + 2, BitConverter.ToUInt64(convert.Data.ObjectBlock.MemAddr, 0)));

            UpdateTreeStore(BlendData.FileBlocks[TreeStoreBlockIndex]);
            
            var objAddr = BitConverter.ToUInt64(convert.Data.ObjectBlock.MemAddr, 0);
            // Despite its name, this holds the camera data block address, which becomes the second
            // new tree-store element.
            var meshAddr = BitConverter.ToUInt64(convert.Data.CameraBlock.MemAddr, 0);

            UpdateTreeStoreElement(objAddr, meshAddr);

            MaxAddr = convert.MaxAddress + 3;

            return convert.Data;
        }

        public IScript AddScript(string label, string script)
        {
            // Scripts get no Base, CollectionObject or tree-store entry. They are only written as
            // text and data blocks next to the World block.
            var convert = new ScriptConverter(MaxAddr + 1, label, script);

            // No extra addresses are reserved here, because no linking blocks are made for
            // scripts.
            MaxAddr = convert.MaxAddress;

            ScriptData.Add(convert.Data);

            return convert.Data;
        }

        /// <summary>
        /// ScriptData is not emptied here. BaseBlocks and CollectionObjectBlocks are emptied, the
        /// template blocks patched by earlier adds are reloaded from the template, and MaxAddr
        /// keeps its value so addresses held by kept scripts are not handed out again.
        /// </summary>
        public void Clear()
        {
            MeshData.Clear();
            CameraData.Clear();
            BaseBlocks.Clear();
            CollectionObjectBlocks.Clear();

            // The indices from the first Initialize are used to pick template blocks. This works
            // because the same resource is parsed again and so has the same block order.
            using (var stream = AssemblyResources.GetFileStream(@"Ixbera.Main.Resources\Empty.blend"))
            {
                var template = new FileData(new FileReader(stream), null, null);

                BlendData.FileBlocks[TreeStoreBlockIndex] = template.FileBlocks[TreeStoreBlockIndex];
                BlendData.FileBlocks[TreeStoreElemBlockIndex] = template.FileBlocks[TreeStoreElemBlockIndex];
                BlendData.FileBlocks[ViewLayerBlockIndex] = template.FileBlocks[ViewLayerBlockIndex];
                BlendData.FileBlocks[CollectionBlockIndex] = template.FileBlocks[CollectionBlockIndex];
            }

            // Initialize resets MaxAddr to the template's highest address, so the value is saved
            // around the call.
            var maxAddr = MaxAddr;

            // reset writing data
            Initialize();

            MaxAddr = maxAddr;
        }

        /// <summary>
        /// Only records the path and returns a task. Nothing is resolved or written until the
        /// coroutine runs.
        /// </summary>
        public CoroutineTask Write(string file)
        {
            OutputFile = file;

            return new CoroutineTask(WriteCoroutine, "WriteCoroutine");
        }

        private System.Collections.IEnumerator WriteCoroutine(ICoroutineExecution execution)
        {
            // Progress units count template blocks plus meshes, but only meshes advance it. For
            // example, with 40 blocks and 2 meshes, progress reaches 2/42 and then jumps to 1.0 at
            // the end.
            var step = 1.0 / (BlendData.FileBlocks.Count + MeshData.Count);

            // Rewrites the link fields from the current list order on every write, so writing
            // again after more adds relinks the whole chains.
            ResolveBaseBlocks();
            ResolveCollectionObjectBlocks();

            // FileMode.Create replaces any existing file at the path.
            using (var writer = new BinaryWriter(new FileStream(OutputFile, FileMode.Create)))
            {
                WriteBlendHeader(writer);

                for (int i = 0; i < BlendData.FileBlocks.Count; i++)
                {
                    // The check runs before block i is written, so i == index + 1 puts the Base
                    // blocks directly after the view layer block.
                    if (i == ViewLayerBlockIndex + 1)
                    {
                        foreach (var baseBlock in BaseBlocks)
                        {
                            WriteFileBlock(baseBlock, writer);
                        }
                    }

                    if (i == CollectionBlockIndex + 1)
                    {
                        foreach (var collectionObjectBlock in CollectionObjectBlocks)
                        {
                            WriteFileBlock(collectionObjectBlock, writer);
                        }
                    }

                    // All added blocks go just before the World block: first every object block,
                    // then each mesh's data, then camera data, then scripts.
                    if (i == WorldBlockIndex)
                    {
                        foreach (var mesh in Meshes)
                        {
                            WriteFileBlock(mesh.ObjectBlock, writer);
                        }

                        foreach (var camera in CameraData)
                        {
                            WriteFileBlock(camera.ObjectBlock, writer);
                        }

                        foreach (var mesh in Meshes)
                        {
                            WriteFileBlock(mesh.MeshBlock, writer);
                            WriteFileBlock(mesh.VertexLayerBlock, writer);
                            WriteFileBlock(mesh.VertexBlock, writer);
                            WriteFileBlock(mesh.EdgeLayerBlock, writer);
                            WriteFileBlock(mesh.EdgeBlock, writer);
                            WriteFileBlock(mesh.LoopLayerBlock, writer);

                            // Loop UV, loop, normal and poly blocks may be null and are skipped.
                            // The other mesh blocks must be set, or WriteFileBlock fails on the
                            // null block.
                            if (mesh.LoopUVBlock != null)
                                WriteFileBlock(mesh.LoopUVBlock, writer);

                            if (mesh.LoopBlock != null)
                                WriteFileBlock(mesh.LoopBlock, writer);

                            if (mesh.NormalBlock != null)
                                WriteFileBlock(mesh.NormalBlock, writer);

                            WriteFileBlock(mesh.PolyLayerBlock, writer);

                            if (mesh.PolyBlock != null)
                                WriteFileBlock(mesh.PolyBlock, writer);

                            // Only meshes advance progress; cameras and scripts do not.
                            execution.Progress += step;
                        }

                        foreach (var camera in CameraData)
                        {
                            WriteFileBlock(camera.CameraBlock, writer);
                        }

                        foreach (var script in ScriptData)
                        {
                            WriteFileBlock(script.TextBlock, writer);

                            foreach (var textLineBlock in script.TextLineBlocks)
                            {
                                WriteFileBlock(textLineBlock, writer);
                            }

                            foreach (var dataBlock in script.DataBlocks)
                            {
                                WriteFileBlock(dataBlock, writer);
                            }
                        }
                    }

                    // The template block is written after any blocks inserted in front of it.
                    WriteFileBlock(BlendData.FileBlocks[i], writer);
                }
            }

            execution.Progress = 1.0;

            yield return null;
        }

        private FileData.FileBlock CreateBaseBlock(UInt64 address, UInt64 objectAddress)
        {
            // Only the object pointer is set here. The next and previous links are filled in by
            // ResolveBaseBlocks at write time.
            var body = new Types.Base();
            body.Object = objectAddress;

            return FileData.FileBlock.FromData(address, new FileBlockType[] { body });
        }

        private FileData.FileBlock CreateCollectionObjectBlock(UInt64 address, UInt64 objectAddress)
        {
            var body = new CollectionObject();
            body.AttachedObject = objectAddress;

            return FileData.FileBlock.FromData(address, new FileBlockType[] { body });
        }

        private void UpdateTreeStore(FileData.FileBlock treeStoreBlock)
        {
            // The tree store is parsed, its counts are changed, and it is serialised back into a
            // buffer of the original length, so the block size stays the same.
            var treeStoreData = treeStoreBlock.Body as byte[];

            var treeStore = new TreeStore(treeStoreData);
            treeStore.ElementCount += 2;
            treeStore.Capacity += 2;

            var data = new byte[treeStoreData.Length];
            var writer = new BinaryWriter(new MemoryStream(data, true));
            treeStore.Write(writer);

            treeStoreBlock.Body = data;
        }

        private void UpdateTreeStoreElement(UInt64 objAddr, UInt64 meshAddr)
        {
            var treeStoreElemBlock = BlendData.FileBlocks[TreeStoreElemBlockIndex];

            var reader = new BinaryReader(new MemoryStream(treeStoreElemBlock.Body as byte[]));

            // Sized for the existing elements plus two. The existing elements are read in order,
            // and the last two slots are filled below.
            var treeStoreElems = new TreeStoreElement[treeStoreElemBlock.Count + 2];

            for (int i = 0; i < treeStoreElemBlock.Count; i++)
            {
                treeStoreElems[i] = new TreeStoreElement(reader);
            }

            var treeStoreElem = new TreeStoreElement();
            // The object entry and its data entry use different flag values. Both are marked used
            // and point at their block addresses.
            treeStoreElem.Flag = 513;
            treeStoreElem.Used = 1;
            treeStoreElem.Id = objAddr;

            treeStoreElems[treeStoreElems.Length - 2] = treeStoreElem;

            var treeStoreElem2 = new TreeStoreElement();
            treeStoreElem2.Flag = 1;
            treeStoreElem2.Used = 1;
            treeStoreElem2.Id = meshAddr;

            treeStoreElems[treeStoreElems.Length - 1] = treeStoreElem2;

            // The block is rebuilt at its original address with two more elements.
            BlendData.FileBlocks[TreeStoreElemBlockIndex] = FileData.FileBlock.FromData(BitConverter.ToUInt64(treeStoreElemBlock.MemAddr, 0), treeStoreElems);
        }

        private void ResolveBaseBlocks()
        {
            var viewLayerBlock = BlendData.FileBlocks[ViewLayerBlockIndex];
            // The view layer holds the address of the first Base at this offset and the address of
            // the last one 8 bytes later.
            var baseAddressOffset = 88;

            if (BaseBlocks.Count > 0)
            {
                var baseAddressValue = BaseBlocks[0].MemAddr;

                viewLayerBlock.ReplaceAddress(baseAddressOffset, baseAddressValue);

                var nextOffset = 0;    // must be zero for Base (cannot be changed)
                var prevOffset = 8;    // cannot be changed

                // For blocks A, B and C this sets A.next = B, B.prev = A, B.next = C and C.prev =
                // B. A.prev and C.next keep their initial values.
                for (int i = 1; i < BaseBlocks.Count; i++)
                {
                    var prevBaseBlock = BaseBlocks[i - 1];
                    var baseBlock = BaseBlocks[i];

                    prevBaseBlock.ReplaceAddress(nextOffset, baseBlock.MemAddr);
                    baseBlock.ReplaceAddress(prevOffset, prevBaseBlock.MemAddr);
                }

                var endBaseAddressValue = BaseBlocks[BaseBlocks.Count - 1].MemAddr;

                viewLayerBlock.ReplaceAddress(baseAddressOffset + 8, endBaseAddressValue);
            }
        }

        private void ResolveCollectionObjectBlocks()
        {
            var collectionBlock = BlendData.FileBlocks[CollectionBlockIndex];
            // The collection holds the address of the first CollectionObject at this offset and
            // the address of the last one 8 bytes later.
            var collectionObjectAddressOffset = 176;

            if (CollectionObjectBlocks.Count > 0)
            {
                var firstCollectionObjectAddressValue = CollectionObjectBlocks[0].MemAddr;

                collectionBlock.ReplaceAddress(collectionObjectAddressOffset, firstCollectionObjectAddressValue);

                var nextOffset = 0;    // cannot be changed
                var prevOffset = 8;    // cannot be changed

                // Links neighbours both ways, just like the Base chain, with next at offset 0 and
                // prev at offset 8.
                for (int i = 1; i < CollectionObjectBlocks.Count; i++)
                {
                    var prevCollectionObjectBlock = CollectionObjectBlocks[i - 1];
                    var collectionObjectBlock = CollectionObjectBlocks[i];

                    prevCollectionObjectBlock.ReplaceAddress(nextOffset, collectionObjectBlock.MemAddr);
                    collectionObjectBlock.ReplaceAddress(prevOffset, prevCollectionObjectBlock.MemAddr);
                }

                var lastCollectionObjectAddressValue = CollectionObjectBlocks[CollectionObjectBlocks.Count - 1].MemAddr;

                collectionBlock.ReplaceAddress(collectionObjectAddressOffset + 8, lastCollectionObjectAddressValue);
            }
        }

        private void WriteBlendHeader(BinaryWriter w)
        {
            // Written as 12 ASCII bytes with no terminator. The block headers that follow must
            // match the pointer width and byte order it announces.
            var format = "BLENDER-v300";
            var headerBytes = System.Text.Encoding.ASCII.GetBytes(format);
            w.Write(headerBytes);
        }

        private void WriteFileBlock(FileData.FileBlock b, BinaryWriter w)
        {
            WriteFileBlockHeader(b, w);

            // The DNA1 block's Body is a parsed object, so its raw bytes are written instead.
            // Every other body must already be a byte array, or writing throws.
            if (b.Body is FileData.Dna1Body)
            {
                w.Write(b.RawBody);
            }
            else if (b.Body is byte[] body)
            {
                w.Write(body);
            }
            else
            {
                throw new Exception("Block is not DNA1 or its body is not byte[]");
            }
        }

        private void WriteFileBlockHeader(FileData.FileBlock b, BinaryWriter w)
        {
            // Fields are written in this order: code, size, address, SDNA index, count.
            // BinaryWriter writes numbers little-endian.
            w.Write(System.Text.Encoding.ASCII.GetBytes(b.Code));
            w.Write(b.Size);
            w.Write(b.MemAddr);
            w.Write(b.SdnaIndex);
            w.Write(b.Count);
        }

        private void Initialize()
        {
            // resolve specific blocks
            for (int i = 0; i < BlendData.FileBlocks.Count; i++)
            {
                var fb = BlendData.FileBlocks[i];

                if (fb.SdnaStruct != null)
                {
                    if (fb.SdnaStruct.Type == "TreeStore")
                    {
                        TreeStoreBlockIndex = i;
                    }
                    else if (fb.SdnaStruct.Type == "TreeStoreElem")
                    {
                        TreeStoreElemBlockIndex = i;
                    }
                    else if (fb.SdnaStruct.Type == "ViewLayer")
                    {
                        ViewLayerBlockIndex = i;
                    }
                    else if (fb.SdnaStruct.Type == "Collection")
                    {
                        CollectionBlockIndex = i;
                    }
                    else if (fb.SdnaStruct.Type == "World")
                    {
                        WorldBlockIndex = i;
                    }
                }
            }

            // Added blocks are numbered upward from the template's highest address.
            MaxAddr = BlendData.GetMaxAddress();

            SurfaceCount = 0;
            WireframeCount = 0;
        }

        public File()
        {
            // The template is parsed from an embedded resource before any lists or indices exist,
            // because Initialize reads BlendData.
            using (var stream = AssemblyResources.GetFileStream(@"Ixbera.Main.Resources\Empty.blend"))
            {
                BlendData = new FileData(new FileReader(stream), null, null);
            }

            BaseBlocks = new List<FileData.FileBlock>();
            CollectionObjectBlocks = new List<FileData.FileBlock>();

            MeshData = new List<IMesh>();
            CameraData = new List<ICamera>();
            ScriptData = new List<IScript>();

            Initialize();
        }
    }
}
