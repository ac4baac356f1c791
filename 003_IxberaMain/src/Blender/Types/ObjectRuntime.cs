/*
 * Holds an object's runtime state as a fixed binary record: a mesh-mask structure followed by
 * small flags, a three-float origin, a double and ten 64-bit addresses, with explicit padding
 * bytes keeping fields aligned. Write and Read must visit the fields in identical order. The
 * parameterless constructor allocates the two reference members that Write dereferences.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace Ixbera.Main.Blender.Types
{
    public sealed class ObjectRuntime : FileBlockType
    {
        //Optional. Prebuilt in Blender.
        public override string Code { get { return "DATA"; } }
        //Optional. Prebuilt in Blender.
        public override uint SdnaIndex { get { return 0x00; } }
        // Object data masks.
        public CustomDataMeshMasks LastDataMask { get; set; }
        // Object data need to be in non-edit mode to support delayed data mask evaluation.
        public byte LastNeedMapping { get; set; }
        // Unaffected center of object, for example, for drawing when parenting.
        public float[] ParentDisplayOrigin { get; set; } // Size 3.
        public int SelectId { get; set; }
        // This is an owned and writeable copy (it is also reset to reference the original data when unneeded or being re-evaluated).
        public byte IsDataEvalOwned { get; set; }
        public double OverlayModeTransferStartTime { get; set; }
        public ulong Bounds { get; set; }
        public ulong DataOriginal { get; set; }
        public ulong DataEvaluation { get; set; }
        public ulong GeometrySetEval { get; set; }
        public ulong MeshDeformEvaluation { get; set; }
        public ulong GreasePencilDataOrigin { get; set; }
        public ulong GreasePencilDataEvaluation { get; set; }
        public ulong ObjectAsTempMesh { get; set; }
        public ulong ObjectAsTempCurve { get; set; }
        public ulong CurveCache { get; set; }
        public short LocalCollectionsBits { get; set; }

        /// <summary>
        /// Counted from the end of LastDataMask, the record is 120 bytes. LastNeedMapping and its
        /// padding take 4, the origin 12 and SelectId 4. Three padding bytes plus IsDataEvalOwned
        /// take another 4, so the double sits at offset 24. The ten addresses take 80,
        /// LocalCollectionsBits takes 2, and 6 bytes of padding end the record.
        /// </summary>
        public override void Write(BinaryWriter writer)
        {
            LastDataMask.Write(writer);
            writer.Write(LastNeedMapping);
            writer.Write(new byte[3]); // Padding.
            // Writes as many floats as the array holds, so only a three-element array keeps the
            // record length equal to what Read consumes.
            foreach (float item in ParentDisplayOrigin)
                writer.Write(item);
            writer.Write(SelectId);
            // These three bytes plus IsDataEvalOwned bring the offset to 24, so the double that
            // follows starts on an 8-byte boundary.
            writer.Write(new byte[3]); // Padding.
            writer.Write(IsDataEvalOwned);
            writer.Write(OverlayModeTransferStartTime);
            writer.Write(Bounds);
            writer.Write(DataOriginal);
            writer.Write(DataEvaluation);
            writer.Write(GeometrySetEval);
            writer.Write(MeshDeformEvaluation);
            writer.Write(GreasePencilDataOrigin);
            writer.Write(GreasePencilDataEvaluation);
            writer.Write(ObjectAsTempMesh);
            writer.Write(ObjectAsTempCurve);
            writer.Write(CurveCache);
            writer.Write(LocalCollectionsBits);
            // Trailing padding rounds 114 bytes up to 120, a multiple of 8.
            writer.Write(new byte[6]); // Padding.
        }

        public override void Read(BinaryReader reader)
        {
            LastDataMask = new Types.CustomDataMeshMasks(reader);
            LastNeedMapping = reader.ReadByte();
            reader.ReadBytes(3); // Padding.
            // Read always allocates a fresh three-element array, replacing whatever the property
            // held.
            ParentDisplayOrigin = new float[3];
            for (int i = 0; i < 3; i++)
                ParentDisplayOrigin[i] = reader.ReadSingle();
            SelectId = reader.ReadInt32();
            reader.ReadBytes(3); // Padding.
            IsDataEvalOwned = reader.ReadByte();
            OverlayModeTransferStartTime = reader.ReadDouble();
            Bounds = reader.ReadUInt64();
            DataOriginal = reader.ReadUInt64();
            DataEvaluation = reader.ReadUInt64();
            GeometrySetEval = reader.ReadUInt64();
            MeshDeformEvaluation = reader.ReadUInt64();
            GreasePencilDataOrigin = reader.ReadUInt64();
            GreasePencilDataEvaluation = reader.ReadUInt64();
            ObjectAsTempMesh = reader.ReadUInt64();
            ObjectAsTempCurve = reader.ReadUInt64();
            CurveCache = reader.ReadUInt64();
            LocalCollectionsBits = reader.ReadInt16();
            reader.ReadBytes(6); // Padding.
        }

        /// <summary>
        /// Both members are created here because Write calls into LastDataMask and iterates
        /// ParentDisplayOrigin, and either left null would make Write throw a
        /// NullReferenceException.
        /// </summary>
        public ObjectRuntime()
        {
            LastDataMask = new Types.CustomDataMeshMasks { };
            ParentDisplayOrigin = new float[3];
        }

        public ObjectRuntime(BinaryReader reader) : base(reader) { }

        public ObjectRuntime(byte[] body) : base(body) { }
    }
}
