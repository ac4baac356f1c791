using System;
using System.IO;
using System.Linq;
using System.Text;

namespace Ixbera.Main.Blender.Types
{
    /// <summary>
    /// Binary layout of an object block; Write and Read must visit every field in the same order
    /// and with the same padding, or every later field shifts.
    /// </summary>
    public sealed class Object : FileBlockType
    {
        // Code to identify a type of block.
        public override string Code { get { return "OB  "; } }
        // SDNA index - identifies the type of a block.
        public override uint SdnaIndex { get { return 0xAA; } }
        // Object is derived from ID, so ID must be listed as the first element.
        public Id Id { get; set; }
        // Animation data - from Adt.
        public ulong AnimationData { get; set; }
        // Cache how to draw the object (ED_view3d_cache.c)
        public DrawDataList DrawData { get; set; }
        // Sculpt session data.
        public ulong Sculpt { get; set; }
        // Copied to Mesh/Curve/etc
        public short Type { get; set; }
        public short ParType { get; set; }
        // Parent relationship (object is parented to ob->parent vertex/bones/face...).
        public int Par1 { get; set; }
        public int Par2 { get; set; }
        public int Par3 { get; set; }
        // Parent data path (array of MAX_VGROUP_NAME characters) - pchan name or pose component name, or path to sub-element array item ("pose.bones["ObName"].stuff")
        public byte[] ParSubStr { get; set; }
        // Parent object.
        public ulong Parent { get; set; }
        // Track object.
        public ulong Track { get; set; }
        // Proxy pointer - only set if this object is a proxy local copy.
        public ulong Proxy { get; set; }
        // Proxy group pointer.
        public ulong ProxyGroup { get; set; }
        // Temporal proxy group-instance representative.
        public ulong ProxyFrom { get; set; }
        // Deprecated animation system.
        public ulong Ipo { get; set; }
        // Purely evaluated action.
        public ulong Action { get; set; }
        // Not used.
        public ulong PoseLib { get; set; }
        // Current pose - when ob->type is an armature.
        // This gets set by armature modifiers, or a user using the pose-tools.
        public ulong Pose { get; set; }
        // Object data, in the form of a Mesh, Curve, Metaball, Armature, Lamp, Speaker, Lattice or Camera.
        public ulong Data { get; set; }
        // Grease pencil data.
        public ulong GreasePencilData { get; set; }
        // Settings for visualization (especially for animation-paths).
        public AnimationVisualizationSettings Avs { get; set; }
        // Motion Path cache for Objects.
        public ulong MotionPath { get; set; }
        // Rigid Body constraint.
        public ulong RigidBodyConstraint { get; set; }
        // Object-level constraints.
        public ListBase ConstraintChannels { get; set; }
        // Object-level particle-fields (could be moved out...).
        public ListBase Effect { get; set; }
        // Deprecated, not used anymore, use vertex-parents instead.
        public ListBase DefBase { get; set; }
        // Object's modifiers (regular modifiers only).
        public ListBase Modifiers { get; set; }
        // Object's modifiers (grease pencil effects only).
        public ListBase GreasePencilModifiers { get; set; }
        // Stores FaceMap names from the base Mesh, convenient to have the names in the Object for UI.
        public ListBase FaceMaps { get; set; }
        // Object's visual effects.
        public ListBase ShaderFx { get; set; }
        // Dynamic data settings.
        public int Mode { get; set; }
        // Temporarily store settings, not saved.
        public int RestoreMode { get; set; }
        // Array of material slots in the object's data-block (via the object).
        public ulong Materials { get; set; }
        public ulong MaterialBits { get; set; }
        // Number of user-added colors in the color stack.
        public int ColorCount { get; set; }
        // Index of the active user-added color.
        public int ActiveColor { get; set; }
        // Loc/rot transform; saved to/from file.
        public float[] Location { get; set; }
        public float[] DLocation { get; set; }
        // The scale factor of the object, 1,1,1 = unit size.
        public float[] Size { get; set; }
        public float[] DSize { get; set; }
        public float[] DScale { get; set; }
        public float[] Rotation { get; set; }
        public float[] DRotation { get; set; }
        // Rotation in quaternions.
        public float[] Quaternion { get; set; }
        public float[] DQuaternion { get; set; }
        // Rotation in axis-angle form - axis is normalized, angle is in degrees.
        public float[] RotationAxis { get; set; }
        public float[] DRotationAxis { get; set; }
        public float RotationAngle { get; set; }
        public float DRotationAngle { get; set; }
        // A matrix which is the relative transformation of this object (and its children). This is the final matrix of evaluation, and is written to by animation-system, constraint stack, and also inverse kinematics solver.
        public float[,] ObjectMatrix { get; set; } // Size 4x4.
        // Used for preserving the world-transformation of the object, when the parent of the object is changed.
        public float[,] ParentInverse { get; set; } // Size 4x4. 
        // Inverse result of constraints. Doesn't include solid-body dynamics, or parent, which are calculated afterwards (in where_is_object).
        public float[,] ConstraintInverse { get; set; } // Size 4x4. 
        // (read-only) inverse of obmat for the current frame (used to avoid too many recalc-object calls.
        public float[,] InverseObjectMatrix { get; set; } // Size 4x4.
        // Layers visible.
        public int Layer { get; set; }
        // Various flags.
        public short Flag { get; set; }
        // "Unused", is used as a bitfield storing enable/disable and default-active/deactive colorbits for Layer Drawing system (active state flags not applicable since these are sync-copied to flag for active). Leave unused for now though.
        public short ColorBits { get; set; }
        // Those are used to disable transformations on either a complete component (like ob->trans or ob->rot), or on a single component, like ob->loc[0].
        public short TransformationFlag { get; set; }
        public short ProtectionFlag { get; set; }
        // Used by DupliVertFrames.
        public short TrackFlag { get; set; }
        // Used by DupliVertFrames.
        public short UpFlag { get; set; }
        // Flags for nla-stuff.
        public short NlaFlag { get; set; }
        // Mask used for duplicator visibility (#OB_DUPLI bits).
        public byte DuplicatorVisibilityFlag { get; set; }
        // Copy of (renamed) base->flag.
        public short BaseFlag { get; set; }
        // Local view bit for objects in local view (#BA_LOCAL_VIEW_MASK).
        public short BaseLocalViewBits { get; set; }
        // Rigid body collision groups.
        public short CollisionGroup { get; set; }
        // Rigid body collision groups.
        public short CollisionMask { get; set; }
        // Rotation mode - eEulerRotationMode/eQuaternionRotationMode.
        public short RotationMode { get; set; }
        // Rigid body shape - eObjectBoundaryShape.
        public byte BoundType { get; set; }
        // Rigid body collision shape - eObjectBoundaryShape.
        public byte CollisionBoundType { get; set; }
        // Additional draw settings. For now, mostly instancing stuff like particles (for optimized drawing of dupliobjects) and collection instances. See eObjectDrawTypeExtra.
        public short DrawTypeExtra { get; set; }
        // Optimize for drawing. See eObjectDrawType.
        public byte DrawType { get; set; }
        public byte EmptyDrawtype { get; set; }
        public float EmptyDrawSize { get; set; }
        // For dupliverts.
        public float DuplicateFaceScale { get; set; }
        // Custom render pass for this object.
        public short CustomRenderpassIndex { get; set; }
        // Current deformation group (single selection, weightpaint has the same, 1 != multiple).
        public short ActiveDeformationGroup { get; set; }
        public short ActiveFaceMap { get; set; }
        // Object color.
        public float[] Color { get; set; }
        // Soft-body settings for #OB_SOFTBODY.
        public short SoftFlag { get; set; }
        // Restricted drawing in the viewport.
        public short RestrictFlag { get; set; }
        public short Shape { get; set; }
        public byte ShapeFlag { get; set; }
        // Object constraints.
        public ListBase Constraints { get; set; }
        public ListBase NLAStrips { get; set; }
        // Data needed for hook modifier.
        public ListBase Hooks { get; set; }
        // The particle-systems linked to this object.
        public ListBase ParticleSystem { get; set; }
        public ulong ParticleDeflector { get; set; }
        // Soft body data.
        public ulong SoftBody { get; set; }
        // Collection instance for linked groups.
        public ulong InstanceCollection { get; set; }
        // FLUID_SIM settings.
        public ulong FluidsimSettings { get; set; }
        // Precalculated particle cache linked for this object but possibly used by another (e.g. dupliobject).
        public ListBase PcIds { get; set; }
        // Rigid Body object.
        public ulong RigidBodyObject { get; set; }
        // Image-based empty drawing offset on viewport.
        public float[] ImageOffset { get; set; }
        public ulong ImageUser { get; set; }
        // Empty image visibility settings.
        public byte EmptyImageVisibilityFlag { get; set; }
        // Image based empty depth.
        public byte EmptyImageDepth { get; set; }
        // Empty image flag.
        public byte EmptyImageFlag { get; set; }
        public ulong Preview { get; set; }
        // Object lineart feature settings.
        public ObjectLineArt Lineart { get; set; }
        // Runtime data.
        public ObjectRuntime Runtime { get; set; }

        /// <summary>
        /// Writes fields in file order; arrays and matrices are written element by element, so
        /// their lengths must match the counts Read expects (3, 4, 2 and 4x4).
        /// </summary>
        public override void Write(BinaryWriter writer)
        {
            this.Id.Write(writer);
            writer.Write(AnimationData);
            DrawData.Write(writer);
            writer.Write(Sculpt);
            writer.Write(Type);
            writer.Write(ParType);
            writer.Write(Par1);
            writer.Write(Par2);
            writer.Write(Par3);
            // ParSubStr must hold exactly 64 bytes, because Read always takes 64.
            writer.Write(ParSubStr);
            writer.Write(Parent);
            writer.Write(Track);
            writer.Write(Proxy);
            writer.Write(ProxyGroup);
            writer.Write(ProxyFrom);
            writer.Write(Ipo);
            writer.Write(Action);
            writer.Write(PoseLib);
            writer.Write(Pose);
            writer.Write(Data);
            writer.Write(GreasePencilData);
            Avs.Write(writer);
            writer.Write(MotionPath);
            // Eight zero bytes after MotionPath; Read skips the same eight, so removing either one
            // misaligns the list bases that follow.
            writer.Write(new byte[8]); // Padding
            ConstraintChannels.Write(writer);
            Effect.Write(writer);
            DefBase.Write(writer);
            Modifiers.Write(writer);
            GreasePencilModifiers.Write(writer);
            FaceMaps.Write(writer);
            ShaderFx.Write(writer);
            writer.Write(Mode);
            writer.Write(RestoreMode);
            writer.Write(Materials);
            writer.Write(MaterialBits);
            writer.Write(ColorCount);
            writer.Write(ActiveColor);
            // Location, DLocation and DSize stay null until the constructor's late assignments
            // run, so Write needs the name/type/address constructor or a filled Read.
            foreach (float item in Location)
                writer.Write(item);
            foreach (float item in DLocation)
                writer.Write(item);
            foreach (float item in Size)
                writer.Write(item);
            foreach (float item in DSize)
                writer.Write(item);
            foreach (float item in DScale)
                writer.Write(item);
            foreach (float item in Rotation)
                writer.Write(item);
            foreach (float item in DRotation)
                writer.Write(item);
            foreach (float item in Quaternion)
                writer.Write(item);
            foreach (float item in DQuaternion)
                writer.Write(item);
            foreach (float item in RotationAxis)
                writer.Write(item);
            foreach (float item in DRotationAxis)
                writer.Write(item);
            writer.Write(RotationAngle);
            writer.Write(DRotationAngle);
            // Writes row by row (row-major), which matches the [i, j] order Read uses; swapping
            // the loops would transpose the stored matrix.
            for (int i = ObjectMatrix.GetLowerBound(0), j, n = ObjectMatrix.GetUpperBound(1); i <= ObjectMatrix.GetUpperBound(0); i++)
                for (j = ObjectMatrix.GetLowerBound(1); j <= n; j++)
                    writer.Write(ObjectMatrix[i, j]);
            for (int i = ParentInverse.GetLowerBound(0), j, n = ParentInverse.GetUpperBound(1); i <= ParentInverse.GetUpperBound(0); i++)
                for (j = ParentInverse.GetLowerBound(1); j <= n; j++)
                    writer.Write(ParentInverse[i, j]);
            for (int i = ConstraintInverse.GetLowerBound(0), j, n = ConstraintInverse.GetUpperBound(1); i <= ConstraintInverse.GetUpperBound(0); i++)
                for (j = ConstraintInverse.GetLowerBound(1); j <= n; j++)
                    writer.Write(ConstraintInverse[i, j]);
            for (int i = InverseObjectMatrix.GetLowerBound(0), j, n = InverseObjectMatrix.GetUpperBound(1); i <= InverseObjectMatrix.GetUpperBound(0); i++)
                for (j = InverseObjectMatrix.GetLowerBound(1); j <= n; j++)
                    writer.Write(InverseObjectMatrix[i, j]);
            writer.Write(Layer);
            writer.Write(Flag);
            writer.Write(ColorBits);
            writer.Write(TransformationFlag);
            writer.Write(ProtectionFlag);
            writer.Write(TrackFlag);
            writer.Write(UpFlag);
            writer.Write(NlaFlag);
            // One pad byte after NlaFlag so the following shorts start on an even offset.
            writer.Write(new byte[1]); // Padding.
            writer.Write(DuplicatorVisibilityFlag);
            writer.Write(BaseFlag);
            writer.Write(BaseLocalViewBits);
            writer.Write(CollisionGroup);
            writer.Write(CollisionMask);
            writer.Write(RotationMode);
            writer.Write(BoundType);
            writer.Write(CollisionBoundType);
            writer.Write(DrawTypeExtra);
            writer.Write(DrawType);
            writer.Write(EmptyDrawtype);
            writer.Write(EmptyDrawSize);
            writer.Write(DuplicateFaceScale);
            writer.Write(CustomRenderpassIndex);
            writer.Write(ActiveDeformationGroup);
            writer.Write(ActiveFaceMap);
            // Two pad bytes after three shorts (6 bytes) bring Color to a 4-byte boundary.
            writer.Write(new byte[2]); // Padding.
            foreach (float item in Color)
                writer.Write(item);
            writer.Write(SoftFlag);
            writer.Write(RestrictFlag);
            writer.Write(Shape);
            writer.Write(ShapeFlag);
            // One pad byte after ShapeFlag; with SoftFlag, RestrictFlag and Shape this makes 8
            // bytes, so the list bases that follow start aligned.
            writer.Write(new byte[1]); // Padding.
            Constraints.Write(writer);
            NLAStrips.Write(writer);
            Hooks.Write(writer);
            ParticleSystem.Write(writer);
            writer.Write(ParticleDeflector);
            writer.Write(SoftBody);
            writer.Write(InstanceCollection);
            writer.Write(FluidsimSettings);
            PcIds.Write(writer);
            writer.Write(RigidBodyObject);
            // RigidBodyConstraint is declared near the top but written here; Read takes it at this
            // same spot.
            writer.Write(RigidBodyConstraint);
            foreach (float item in ImageOffset)
                writer.Write(item);
            writer.Write(ImageUser);
            writer.Write(EmptyImageVisibilityFlag);
            writer.Write(EmptyImageDepth);
            writer.Write(EmptyImageFlag);
            // Three flag bytes plus five pad bytes make 8, so Preview lands on an 8-byte boundary.
            writer.Write(new byte[5]); // Padding.
            writer.Write(Preview);
            Lineart.Write(writer);
            // Eight pad bytes between the 8-byte line-art block and the runtime block, mirrored in
            // Read.
            writer.Write(new byte[8]); // Padding.
            Runtime.Write(writer);
        }

        /// <summary>
        /// Allocates Location, Size, the matrices and the other arrays with the right lengths,
        /// then fills them.
        /// </summary>
        public override void Read(BinaryReader reader)
        {            
            Id = new Types.Id(reader);
            AnimationData = reader.ReadUInt64();
            DrawData = new DrawDataList(reader);
            Sculpt = reader.ReadUInt64();
            Type = reader.ReadInt16();
            ParType = reader.ReadInt16();
            Par1 = reader.ReadInt32();
            Par2 = reader.ReadInt32();
            Par3 = reader.ReadInt32();
            // 64 bytes, the same fixed length the constructor gives ParSubStr.
            ParSubStr = reader.ReadBytes(64);
            Parent = reader.ReadUInt64();
            Track = reader.ReadUInt64();
            Proxy = reader.ReadUInt64();
            ProxyGroup = reader.ReadUInt64();
            ProxyFrom = reader.ReadUInt64();
            Ipo = reader.ReadUInt64();
            Action = reader.ReadUInt64();
            PoseLib = reader.ReadUInt64();
            Pose = reader.ReadUInt64();
            Data = reader.ReadUInt64();
            GreasePencilData = reader.ReadUInt64();
            Avs = new AnimationVisualizationSettings(reader);
            MotionPath = reader.ReadUInt64();
            reader.ReadUInt64(); // Padding.
            ConstraintChannels = new ListBase(reader);
            Effect = new ListBase(reader);
            DefBase = new ListBase(reader);
            Modifiers = new ListBase(reader);
            GreasePencilModifiers = new ListBase(reader);
            FaceMaps = new ListBase(reader);
            ShaderFx = new ListBase(reader);
            Mode = reader.ReadInt32();
            RestoreMode = reader.ReadInt32();
            Materials = reader.ReadUInt64();
            MaterialBits = reader.ReadUInt64();
            ColorCount = reader.ReadInt32();
            ActiveColor = reader.ReadInt32();
            Location = new float[3];
            DLocation = new float[3];
            Size = new float[3];
            DSize = new float[3];
            DScale = new float[3];
            Rotation = new float[3];
            DRotation = new float[3];
            Quaternion = new float[4];
            DQuaternion = new float[4];
            RotationAxis = new float[3];
            DRotationAxis = new float[3];
            ObjectMatrix = new float[4, 4];
            ParentInverse = new float[4, 4];
            ConstraintInverse = new float[4, 4];
            InverseObjectMatrix = new float[4, 4];
            Color = new float[4];
            ImageOffset = new float[2];
            for (int i = 0; i < 3; i++)
                Location[i] = reader.ReadSingle();
            for (int i = 0; i < 3; i++)
                DLocation[i] = reader.ReadSingle();
            for (int i = 0; i < 3; i++)
                Size[i] = reader.ReadSingle();
            for (int i = 0; i < 3; i++)
                DSize[i] = reader.ReadSingle();
            for (int i = 0; i < 3; i++)
                DScale[i] = reader.ReadSingle();
            for (int i = 0; i < 3; i++)
                Rotation[i] = reader.ReadSingle();
            for (int i = 0; i < 3; i++)
                DRotation[i] = reader.ReadSingle();
            for (int i = 0; i < 4; i++)
                Quaternion[i] = reader.ReadSingle();
            for (int i = 0; i < 4; i++)
                DQuaternion[i] = reader.ReadSingle();
            for (int i = 0; i < 3; i++)
                RotationAxis[i] = reader.ReadSingle();
            for (int i = 0; i < 3; i++)
                DRotationAxis[i] = reader.ReadSingle();
            RotationAngle = reader.ReadSingle();
            DRotationAngle = reader.ReadSingle();
            for (int i = 0; i < 4; i++)
                for (int j = 0; j < 4; j++)
                    ObjectMatrix[i, j] = reader.ReadSingle();
            for (int i = 0; i < 4; i++)
                for (int j = 0; j < 4; j++)
                    ParentInverse[i, j] = reader.ReadSingle();
            for (int i = 0; i < 4; i++)
                for (int j = 0; j < 4; j++)
                    ConstraintInverse[i, j] = reader.ReadSingle();
            for (int i = 0; i < 4; i++)
                for (int j = 0; j < 4; j++)
                    InverseObjectMatrix[i, j] = reader.ReadSingle();
            Layer = reader.ReadInt32();
            Flag = reader.ReadInt16();
            ColorBits = reader.ReadInt16();
            TransformationFlag = reader.ReadInt16();
            ProtectionFlag = reader.ReadInt16();
            TrackFlag = reader.ReadInt16();
            UpFlag = reader.ReadInt16();
            NlaFlag = reader.ReadInt16();
            reader.ReadByte(); //  Padding.
            DuplicatorVisibilityFlag = reader.ReadByte();
            BaseFlag = reader.ReadInt16();
            BaseLocalViewBits = reader.ReadInt16();
            CollisionGroup = reader.ReadInt16();
            CollisionMask = reader.ReadInt16();
            RotationMode = reader.ReadInt16();
            BoundType = reader.ReadByte();
            CollisionBoundType = reader.ReadByte();
            DrawTypeExtra = reader.ReadInt16();
            DrawType = reader.ReadByte();
            EmptyDrawtype = reader.ReadByte();
            EmptyDrawSize = reader.ReadSingle();
            DuplicateFaceScale = reader.ReadSingle();
            CustomRenderpassIndex = reader.ReadInt16();
            ActiveDeformationGroup = reader.ReadInt16();
            ActiveFaceMap = reader.ReadInt16();
            reader.ReadBytes(2); // Padding.
            for (int i = 0; i < 4; i++)
                Color[i] = reader.ReadSingle();
            SoftFlag = reader.ReadInt16();
            RestrictFlag = reader.ReadInt16();
            Shape = reader.ReadInt16();
            ShapeFlag = reader.ReadByte();
            reader.ReadBytes(1); // Padding.
            Constraints = new ListBase(reader);
            NLAStrips = new ListBase(reader);
            Hooks = new ListBase(reader);
            ParticleSystem = new ListBase(reader);
            ParticleDeflector = reader.ReadUInt64();
            SoftBody = reader.ReadUInt64();
            InstanceCollection = reader.ReadUInt64();
            FluidsimSettings = reader.ReadUInt64();
            PcIds = new ListBase(reader);
            RigidBodyObject = reader.ReadUInt64();
            RigidBodyConstraint = reader.ReadUInt64();
            for (int i = 0; i < 2; i++)
                ImageOffset[i] = reader.ReadSingle();
            ImageUser = reader.ReadUInt64();
            EmptyImageVisibilityFlag = reader.ReadByte();
            EmptyImageDepth = reader.ReadByte();
            EmptyImageFlag = reader.ReadByte();
            reader.ReadBytes(5); // Padding.
            Preview = reader.ReadUInt64();
            Lineart = new Types.ObjectLineArt(reader);
            reader.ReadUInt64(); // Padding.
            Runtime = new Types.ObjectRuntime(reader);
        }

        /// <summary>
        /// Builds a new object with default settings; name is cut to 64 characters and written
        /// after an "OB" prefix into Id.Name as ASCII, so non-ASCII characters become '?'.
        /// </summary>
        public Object(string name, short type, ulong dataAddress)
        {
            Id = new Id { };

            // Truncation keeps "OB" plus the name at or below 66 bytes; Id.Name must be at least
            // that long or the copy below throws.
            if (name.Length > 64)
                name = name.Substring(0, 64);
            byte[] nameBytes = Encoding.ASCII.GetBytes("OB" + name);
            int i;
            for (i = 0; i < nameBytes.Length; i++)
                Id.Name[i] = nameBytes[i];

            DrawData = new DrawDataList { };

            Type = type;
            Data = dataAddress;

            Avs = new AnimationVisualizationSettings { };
            // Motion-path defaults: frame range 1 to 250, with 10 frames before and after the
            // current frame.
            Avs.PathStep = 1;
            Avs.PathViewFlag = 6;
            Avs.PathBakeFlag = 2;
            Avs.PathSf = 1;
            Avs.PathEf = 250;
            Avs.PathBc = 10;
            Avs.PathAc = 10;
            
            // Initialize ListBase objects with some defaults.
            ConstraintChannels = new ListBase { };
            Effect = new ListBase { };
            DefBase = new ListBase { };
            Modifiers = new ListBase { };
            GreasePencilModifiers = new ListBase { };
            FaceMaps = new ListBase { };
            ShaderFx = new ListBase { };
            Constraints = new ListBase { };
            NLAStrips = new ListBase { };
            Hooks = new ListBase { };
            ParticleSystem = new ListBase { };
            PcIds = new ListBase { };

            // Later assignments win: Size and DScale end up sharing one array, so writing an
            // element of one changes the other.
            ActiveColor = 1;
            Size = new float[3] { 1f, 1f, 1f };
            float[] ones = new float[3] { 1f, 1f, 1f };
            Size = DScale = ones;
            Rotation = new float[3];
            DRotation = new float[3];
            Quaternion = new float[4] { 1f, 0f, 0f, 0f };
            DQuaternion = new float[4] { 1f, 0f, 0f, 0f };
            RotationAxis = new float[3] { 0f, 1f, 0f };
            DRotationAxis = new float[3] { 0f, 1f, 0f };
            ObjectMatrix = new float[,] { 
                { 1f, 0f, 0f, 0f }, 
                { 0f, 1f, 0f, 0f }, 
                { 0f, 0f, 1f, 0f }, 
                { 0f, 0f, 0f, 1f }
            };
            ParentInverse = new float[,] { 
                { 1f, 0f, 0f, 0f }, 
                { 0f, 1f, 0f, 0f }, 
                { 0f, 0f, 1f, 0f }, 
                { 0f, 0f, 0f, 1f }
            };
            ConstraintInverse = new float[,] { 
                { 1f, 0f, 0f, 0f }, 
                { 0f, 1f, 0f, 0f }, 
                { 0f, 0f, 1f, 0f }, 
                { 0f, 0f, 0f, 1f }
            };
            InverseObjectMatrix = new float[,] { 
                { 1f, 0f, 0f, 0f }, 
                { 0f, 1f, 0f, 0f }, 
                { 0f, 0f, 1f, 0f }, 
                { 0f, 0f, 0f, 1f }
            };
            // Default flag values are stored as raw numbers; their bit meanings are not defined in
            // this code.
            ProtectionFlag = 1024;
            TrackFlag = 1;
            UpFlag = 2;
            DuplicatorVisibilityFlag = 3;
            BaseFlag = 214;
            CollisionGroup = 1;
            // -1 sets every bit, so the object collides with all groups.
            CollisionMask = -1;
            RotationMode = 1;
            DrawType = 5;
            EmptyDrawtype = 2;
            EmptyDrawSize = 1f;
            DuplicateFaceScale = 1f;
            Color = new float[4] { 1f, 1f, 1f, 1f };            
            Lineart = new ObjectLineArt { };
            // 2.443461 radians is about 140 degrees.
            Lineart.CreaseThreshold = 2.443461f;
            Runtime = new ObjectRuntime { };

            ParSubStr = new byte[64];
            Location = new float[3];
            DLocation = new float[3];
            DSize = new float[3];
            // Replaces the all-ones Color set above, so a new object's color is written as zeros.
            Color = new float[4];
            ImageOffset = new float[2];
        }

        public Object(BinaryReader reader) : base(reader) { }

        public Object(byte[] body) : base(body) { }
    }
}
