using System;
using System.Runtime.InteropServices;
using Ixbera.Base;
using Ixbera.Base.Binding;
using Ixbera.Base.Data.Persistence;
using Ixbera.Base.Math;
using Ixbera.Interop.Common.Binding;
using Ixbera.Main;
using Ixbera.Main.Data;
using Command = Ixbera.Interop.Common.Binding.Command;

namespace Ixbera.Interop.Common.Data {
    /// <summary>
    /// Representation of a static mesh that can be rendered on the GPU or printed with a 3D printer.
    /// </summary>
    /// 
    /// <remarks>
    /// <para>
    /// Internally, a render mesh consists of the actual vertex data (i.e., position, normal and texture coordinates),
    /// wireframe data (i.e., collections of line segments) and surface data (i.e., triangles).
    /// Textures are not handled by the current class.
    /// The vertex data is the "master data"; the wireframe and surface data are computed from the vertex data.
    /// Because of this, rendering either the wireframe or the surface works without any issues.
    /// </para>
    /// 
    /// <para>
    /// Whether a given vertex is used to form a wireframe or a surface is determined by its
    /// wireframe edge or surface triangle participation, respectively.
    /// For example, a vertex can only appear in a triangle on the mesh surface of its containing
    /// wireframe edge is completely on the surface.
    /// As a consequence, the wireframe edge serves as some kind of "constraint" or "hint" for rendering the surface.
    /// This is important for rendering because it ensures that the wireframe and surface rendering are consistent.
    /// </para>
    /// 
    /// <para>
    /// Render meshes can be used as 3D printer input for additive manufacturing (AM) applications.
    /// It is important to know that AM typically only uses the surface data.
    /// The wireframe data is never printed, because it has no meaning.
    /// </para>
    /// </remarks>
    public sealed class RenderMesh : Entity, IRenderMesh {
        #region events

        /// <summary>
        /// Occurs whenever the managed data was changed.
        /// </summary>
        public event Action<object> OnDataChanged {

            // Handlers are only added to the managed multicast delegate; the single native
            // subscription made in the constructor forwards every change to it, so adding handlers
            // never touches native code.
            add {
                _onDataChanged += value;
            }

            remove {
                _onDataChanged -= value;
            }
        }

        #endregion events

        #region properties

        /// <summary>
        /// Gets the managed native handle.
        /// </summary>
        public IntPtr NativeHandle { get; }

        /// <summary>
        /// Gets the number of bytes which are required if this instance is serialized into a binary byte array.
        /// </summary>
        public UInt64 DataSize => Native.GetDataSize(NativeHandle);

        /// <summary>
        /// Indicates whether this render mesh has wireframe information.
        /// </summary>
        public Boolean HasWireframe => Native.HasWireframe(NativeHandle) == Logical.True;

        /// <summary>
        /// Indicates whether this render mesh has surface information.
        /// </summary>
        public Boolean HasSurface => Native.HasSurface(NativeHandle) == Logical.True;

        /// <summary>
        /// Gets the number of vertices of this render mesh.
        /// </summary>
        public UInt64 VertexCount => VertexCountProperty.Value;

        /// <summary>
        /// Gets the number of wireframe edges of this render mesh.
        /// </summary>
        public UInt64 WireframeEdgeCount => WireframeEdgeCountProperty.Value;

        /// <summary>
        /// Gets the number of surface triangles of this render mesh.
        /// </summary>
        public UInt64 SurfaceTriangleCount => SurfaceTriangleCountProperty.Value;

        /// <summary>
        /// Determines whether the mesh has any vertices or not.
        /// </summary>
        public Boolean Empty => EmptyProperty.Boolean;

        /// <summary>
        /// Gets the aligned bounding box that contains this mesh.
        /// </summary>
        public AlignedBox Bounds => BoundsProperty.Value;

        /// <summary>
        /// Gets the total volume of the body described by this mesh.
        /// It is assumed that the mesh describes the surface of a body
        /// which is closed, simply connected and locally orientable.
        /// </summary>
        public Double SolidVolume => SolidVolumeProperty.Value;

        /// <summary>
        /// Gets the total surface area of this mesh.
        /// </summary>
        public Double SurfaceArea => SurfaceAreaProperty.Value;

        /// <summary>
        /// Gets the modulus (i.e. the contribution of the three Eigen-values) for the mesh.
        /// </summary>
        public Double Modulus => ModulusProperty.Value;

        /// <summary>
        /// Gets the sphericity of the object, which represents the volume-to-surface-area ratio,
        /// compared to that of a solid sphere with the same surface area.
        /// </summary>
        public Double Sphericity => SphericityProperty.Value;

        /// <summary>
        /// Gets the convexity of this triangle mesh.
        /// The convexity represents the ratio of the volume of the object
        /// to the volume of the convex hull of that object.
        /// </summary>
        public Double Convexity => ConvexityProperty.Value;

        /// <summary>
        /// Gets the anisotropy of the triangle mesh.
        /// </summary>
        public Double Anisotropy => AnisotropyProperty.Value;

        /// <summary>
        /// Gets the elongation of the triangle mesh.
        /// </summary>
        public Double Elongation => ElongationProperty.Value;

        /// <summary>
        /// Gets the data string.
        /// </summary>
        public String DataString {
            get { return DataStringProperty.Value; }
            set { DataStringProperty.Value = value; }
        }

        /// <summary>
        /// Gets the vertex count property.
        /// </summary>
        public IPropertyNatural VertexCountProperty { get; }

        /// <summary>
        /// Gets the wireframe edge count property.
        /// </summary>
        public IPropertyNatural WireframeEdgeCountProperty { get; }

        /// <summary>
        /// Gets the surface triangle count property.
        /// </summary>
        public IPropertyNatural SurfaceTriangleCountProperty { get; }

        /// <summary>
        /// Gets the empty property.
        /// </summary>
        public IPropertyLogical EmptyProperty { get; }

        /// <summary>
        /// Gets the bounds property.
        /// </summary>
        public IPropertyAlignedBox BoundsProperty { get; }

        /// <summary>
        /// Gets the solid volume property.
        /// </summary>
        public IPropertyReal SolidVolumeProperty { get; }

        /// <summary>
        /// Gets the surface area property.
        /// </summary>
        public IPropertyReal SurfaceAreaProperty { get; }

        /// <summary>
        /// Gets the modulus property.
        /// </summary>
        public IPropertyReal ModulusProperty { get; }

        /// <summary>
        /// Gets the sphericity property.
        /// </summary>
        public IPropertyReal SphericityProperty { get; }

        /// <summary>
        /// Gets the convexity property.
        /// </summary>
        public IPropertyReal ConvexityProperty { get; }

        /// <summary>
        /// Gets the anisotropy property.
        /// </summary>
        public IPropertyReal AnisotropyProperty { get; }

        /// <summary>
        /// Gets the elongation property.
        /// </summary>
        public IPropertyReal ElongationProperty { get; }

        /// <summary>
        /// Gets the data string property.
        /// </summary>
        public IPropertyString DataStringProperty { get; }

        /// <summary>
        /// Gets the read from <see cref="String"/> command.
        /// </summary>
        public ICommand ReadFromStringCommand { get; }

        /// <summary>
        /// Gets the write to <see cref="String"/> command.
        /// </summary>
        public ICommand WriteToStringCommand { get; }

        #endregion properties

        #region methods

        /// <summary>
        /// Serializes this <see cref="IRenderMesh"/> to the given byte array.
        /// </summary>
        /// <param name="data">The data into which it should be serialized.</param>
        public void Serialize(Byte[] data) {
            // The array must be at least DataSize bytes long, because native code writes into it
            // directly.
            Native.Serialize(NativeHandle, data);
        }

        /// <summary>
        /// Deserializes this <see cref="IRenderMesh"/> from the given byte array.
        /// </summary>
        /// <param name="data">The data from which it should be deserialized.</param>
        public void Deserialize(Byte[] data) {
            // The array must hold data in the layout written by Serialize.
            Native.Deserialize(NativeHandle, data);
        }

        /// <summary>
        /// Copies the content of the given <see cref="IRenderMesh"/> instance to this <see cref="IRenderMesh"/>.
        /// </summary>
        /// <param name="source">The source <see cref="IRenderMesh"/>.</param>
        public void CopyFrom(IRenderMesh source) {
            // Only native handles are passed, so source must be backed by a native render mesh of
            // a compatible type.
            Native.CopyFrom(NativeHandle, source.NativeHandle);
        }

        /// <summary>
        /// Copies the conent of this <see cref="IRenderMesh"/> to the given <see cref="IRenderMesh"/>.
        /// </summary>
        /// <param name="target">The target <see cref="IRenderMesh"/>.</param>
        public void CopyTo(IRenderMesh target) {
            Native.CopyTo(NativeHandle, target.NativeHandle);
        }

        /// <summary>
        /// Applies the given transformation to this momentary mesh.
        /// </summary>
        /// <param name="transform">The transform.</param>
        public void ApplyTransform(WorkspaceTransform transform) {
            // Uses the global, not the local, scale, rotation and position of the workspace
            // transform.
            ApplyTransform(transform.GlobalScale, transform.GlobalRotation, transform.GlobalPosition);
        }

        /// <summary>
        /// Applies the given transformation to this momentary mesh.
        /// </summary>
        /// <param name="scale">The scale.</param>
        /// <param name="rotation">The rotation.</param>
        /// <param name="translation">The translation.</param>
        public void ApplyTransform(Real3 scale, Quaternion rotation, Real3 translation) {
            Native.ApplyTransform(NativeHandle, scale, rotation, translation);
        }

        /// <summary>
        /// Gets the position of a vertex.
        /// </summary>
        /// <param name="vertexIndex">The index of the vertex.</param>
        /// <returns>The position of the given vertex.</returns>
        public Real3 GetVertexPosition(UInt64 vertexIndex) {
            return Native.GetVertexPosition(NativeHandle, vertexIndex);
        }

        /// <summary>
        /// Gets the normal vector of a vertex.
        /// </summary>
        /// <param name="vertexIndex">The index of the vertex.</param>
        /// <returns>The normal of the given vertex.</returns>
        public Real3 GetVertexNormal(UInt64 vertexIndex) {
            return Native.GetVertexNormal(NativeHandle, vertexIndex);
        }

        /// <summary>
        /// Gets the wireframe edge definition.
        /// </summary>
        /// <remarks>
        /// The returned value is a <see cref="Natural2"/> which holds the
        /// indices into the vertex data, where this wireframe edge receives its data.
        /// </remarks>
        /// <param name="edgeIndex">The index of the wireframe edge.</param>
        /// <returns>The wireframe edge</returns>
        public Natural2 GetWireframeEdge(UInt64 edgeIndex) {
            return Native.GetWireframeEdge(NativeHandle, edgeIndex);
        }

        /// <summary>
        /// Gets the surface triangle definition.
        /// </summary>
        /// <remarks>
        /// The returned value is a <see cref="Natural3"/> which holds the
        /// indices into the vertex data, where this surface triangle receives its data.
        /// </remarks>
        /// <param name="triangleIndex">The index of the surface triangle.</param>
        /// <returns>The surface triangle.</returns>
        public Natural3 GetSurfaceTriangle(UInt64 triangleIndex) {
            return Native.GetSurfaceTriangle(NativeHandle, triangleIndex);
        }

        /// <summary>
        /// Sets only the wireframe data of this render mesh.
        /// </summary>
        /// <remarks>
        /// This tool can be very risky, because setting the pure wireframe data can result in
        /// vertices that are unused because they do not appear in any wireframe edge.
        /// Also wireframe edges and surface triangles might use exactly the same vertices.
        /// Therefore, the internal state of this component might be erroneous, no matter what
        /// we do.
        /// </remarks>
        /// <param name="vertexCount">The number of vertices.</param>
        /// <param name="wireframeEdgeCount">The number of edges.</param>
        /// <param name="vertexPositions">The vertex positions, which will be copied into internally managed memory.</param>
        /// <param name="vertexNormals">The vertex normals, which will be copied into internally managed memory.</param>
        /// <param name="wireframeEdges">The wireframe edges, which will be copied into internally managed memory.</param>
        public void SetWireframeData(UInt64 vertexCount, UInt64 wireframeEdgeCount,
                                     Real3[] vertexPositions, Real3[] vertexNormals, Natural2[] wireframeEdges) {

            // The counts are passed separately from the arrays, so each array must hold at least
            // as many elements as its count states.
            Native.SetWireframeData(NativeHandle, vertexCount, wireframeEdgeCount,
                                    vertexPositions, vertexNormals, wireframeEdges);
        }

        /// <summary>
        /// Sets only the surface data of this render mesh.
        /// </summary>
        /// <remarks>
        /// This tool can be very risky, because setting the pure surface data can result in
        /// vertices that are unused because they do not appear in any surface triangle.
        /// Also wireframe edges and surface triangles might use exactly the same vertices.
        /// Therefore, the internal state of this component might be erroneous, no matter what
        /// we do.
        /// </remarks>
        /// <param name="vertexCount">The number of vertices.</param>
        /// <param name="surfaceTriangleCount">The number of surface triangles.</param>
        /// <param name="vertexPositions">The vertex positions, which will be copied into internally managed memory.</param>
        /// <param name="vertexNormals">The vertex normals, which will be copied into internally managed memory.</param>
        /// <param name="surfaceTriangles">The surface triangles, which will be copied into internally managed memory.</param>
        public void SetSurfaceData(UInt64 vertexCount, UInt64 surfaceTriangleCount,
                                   Real3[] vertexPositions, Real3[] vertexNormals, Natural3[] surfaceTriangles) {

            Native.SetSurfaceData(NativeHandle, vertexCount, surfaceTriangleCount,
                                  vertexPositions, vertexNormals, surfaceTriangles);
        }

        /// <summary>
        /// Sets both the wireframe and the surface data of this render mesh.
        /// </summary>
        /// <param name="vertexCount">The number of vertices.</param>
        /// <param name="wireframeEdgeCount">The number of edges.</param>
        /// <param name="surfaceTriangleCount">The number of surface triangles.</param>
        /// <param name="vertexPositions">The vertex positions, which will be copied into internally managed memory.</param>
        /// <param name="vertexNormals">The vertex normals, which will be copied into internally managed memory.</param>
        /// <param name="wireframeEdges">The wireframe edges, which will be copied into internally managed memory.</param>
        /// <param name="surfaceTriangles">The surface triangles, which will be copied into internally managed memory.</param>
        public void SetData(UInt64 vertexCount, UInt64 wireframeEdgeCount, UInt64 surfaceTriangleCount,
                            Real3[] vertexPositions, Real3[] vertexNormals,
                            Natural2[] wireframeEdges, Natural3[] surfaceTriangles) {

            // Every edge and triangle entry is an index into the vertex arrays and must be less
            // than vertexCount.
            Native.SetData(NativeHandle, vertexCount, wireframeEdgeCount, surfaceTriangleCount,
                           vertexPositions, vertexNormals, wireframeEdges, surfaceTriangles);
        }

        /// <summary>
        /// Clears this render mesh.
        /// </summary>
        public void Clear() {
            Native.Clear(NativeHandle);
        }

        /// <summary>
        /// Reads the data from the serialized representation.
        /// </summary>
        public void ReadFromString() {
            ReadFromStringCommand.Execute();
        }

        /// <summary>
        /// Writes the data to the serialized representation.
        /// </summary>
        public void WriteToString() {
            WriteToStringCommand.Execute();
        }

        #endregion methods

        #region event handling

        private Action<Object> _onDataChanged;
        /// <summary>
        /// The delegate instance is kept in a field so the garbage collector cannot collect it
        /// while native code still holds the callback pointer; dropping this field would let native
        /// code call into a freed delegate.
        /// </summary>
        private Native.DataChangedHandler _onDataChangedNativeCallback;

        // Invokes the OnDataChanged action.
        private void RaiseDataChanged(IntPtr handleSelf) {
            // The sender handle from native code is ignored; subscribers always receive this
            // wrapper as the sender, and nothing is raised when no managed handler is attached.
            _onDataChanged?.Invoke(this);
        }

        // Subscribes to the native representation of the OnDataChanged event.
        private void SubscribeDataChanged() {
            // A new delegate is created once per instance and stored before it is passed to native
            // code, so the same instance can be handed back on unsubscribe.
            _onDataChangedNativeCallback = new Native.DataChangedHandler(RaiseDataChanged);
            Native.OnDataChangedSubscribe(NativeHandle, _onDataChangedNativeCallback);
        }

        // Unsubscribes from the native representation of the OnDataChanged event.
        private void UnsubscribeDataChanged() {
            // Unsubscribing must pass the very delegate that was subscribed; clearing the field
            // only afterwards keeps that reference valid for the native call.
            Native.OnDataChangedUnsubscribe(NativeHandle, _onDataChangedNativeCallback);
            _onDataChangedNativeCallback = null;
        }

        #endregion event handling

        #region serialization

        /// <summary>
        /// Constructs a new instance to be deserialized.
        /// </summary>
        /// <param name="context">The deserialization context.</param>
        /// <param name="entity">The deserialized instance.</param>
        [EntityConstruction()]
        public static void Create(IEntityConstructionContext context, out IEntity entity) {
            // Returns null for any other entity type, including types derived from or related to
            // this one, so the construction context can try another factory.
            entity = (context.EntityType == typeof(RenderMesh)) ? new RenderMesh(context.EntityId) : null;
        }

        /// <summary>
        /// Deserializes the given <see cref="IEntity"/>.
        /// </summary>
        /// <param name="context">The deserialization context.</param>
        /// <param name="entity">The deserialized instance.</param>
        [EntityDeserialization()]
        public static void Deserialize(IEntityDeserializationContext context, IEntity entity) {
            if (entity is RenderMesh value) {
                // The BLOB is read into the context buffer first, and the mesh is then rebuilt
                // from that same buffer; swapping these two steps would deserialize stale buffer
                // content.
                context.ExperimentalDeserializeBLOB(context.Buffer);
                value.Deserialize(context.Buffer);
            }
        }

        /// <summary>
        /// Serializes the given <see cref="IEntity"/>.
        /// </summary>
        /// <param name="context">The serialization context.</param>
        /// <param name="entity">The serialized instance.</param>
        [EntitySerialization()]
        public static void Serialize(IEntitySerializationContext context, IEntity entity) {
            if (entity is RenderMesh value) {
                if (context.Binary) {
                    // In binary mode the mesh writes its bytes into the shared buffer first, and
                    // only then is the BLOB emitted with a length of DataSize, so the buffer must
                    // already hold at least DataSize bytes.
                    value.Serialize(context.Buffer);
                    // The cast to Int32 truncates sizes above Int32.MaxValue bytes, so very large
                    // meshes cannot be written as a single BLOB this way.
                    context.ExperimentalSerializeBLOB(context.Buffer, (Int32)value.DataSize);
                } else {
                    // Text mode writes only the derived counts and measures, not the vertex, edge
                    // or triangle data; the deserializer above only ever reads a BLOB.
                    context.Serialize(value.VertexCountProperty);
                    context.Serialize(value.WireframeEdgeCountProperty);
                    context.Serialize(value.SurfaceTriangleCountProperty);
                    context.Serialize(value.EmptyProperty);
                    context.Serialize(value.BoundsProperty);
                    context.Serialize(value.SolidVolumeProperty);
                    context.Serialize(value.SurfaceAreaProperty);
                    context.Serialize(value.ModulusProperty);
                    context.Serialize(value.SphericityProperty);
                    context.Serialize(value.ConvexityProperty);
                    context.Serialize(value.AnisotropyProperty);
                    context.Serialize(value.ElongationProperty);
                }
            }
        }

        #endregion serialization

        #region create and release

        static RenderMesh() {
            // Registering in the static constructor ties the factory to the first use of this
            // type, so native handles named "RenderMesh" can only be wrapped after the class has
            // been touched.
            SharedTypeRegistry.RegisterFactory("RenderMesh", Create);
        }

        private static SharedObject Create(IntPtr nativeHandle) {
            return new RenderMesh(nativeHandle);
        }

        /// <summary>
        /// Initializes a new instance of this type.
        /// </summary>
        public RenderMesh() : this(Native.Instantiate_A()) { }

        private RenderMesh(UniqueId id) : this(Native.Instantiate_B(id)) { }

        /// <summary>
        /// The base class receives the upcast handle, while this class keeps the original one for
        /// its own native calls; the two must not be mixed up.
        /// </summary>
        private RenderMesh(IntPtr nativeHandle) : base(Native.Upcast(nativeHandle)) {
            NativeHandle = nativeHandle;
            // The native subscription is made before the features are looked up, so change
            // notifications are wired from the moment the wrapper exists.
            SubscribeDataChanged();

            // Feature names must match the names registered by the native type exactly; a name
            // that does not match leaves the property without its feature.
            VertexCountProperty = FindFeature<PropertyNatural>("VertexCount");
            WireframeEdgeCountProperty = FindFeature<PropertyNatural>("WireframeEdgeCount");
            SurfaceTriangleCountProperty = FindFeature<PropertyNatural>("SurfaceTriangleCount");

            EmptyProperty = FindFeature<PropertyLogical>("Empty");
            BoundsProperty = FindFeature<PropertyAlignedBox>("Bounds");
            SolidVolumeProperty = FindFeature<PropertyReal>("SolidVolume");
            SurfaceAreaProperty = FindFeature<PropertyReal>("SurfaceArea");
            ModulusProperty = FindFeature<PropertyReal>("Modulus");
            SphericityProperty = FindFeature<PropertyReal>("Sphericity");
            ConvexityProperty = FindFeature<PropertyReal>("Convexity");
            AnisotropyProperty = FindFeature<PropertyReal>("Anisotropy");
            ElongationProperty = FindFeature<PropertyReal>("Elongation");

            DataStringProperty = FindFeature<PropertyString>("DataString");
            ReadFromStringCommand = FindFeature<Command>("ReadFromString");
            WriteToStringCommand = FindFeature<Command>("WriteToString");
        }

        /// <summary>
        /// Can be overridden so that it's own handle is released correctly,
        /// for example so that it unregisters event subscriptions.
        /// </summary>
        protected override void OnReleaseHandle() {
            // The base release runs before the native unsubscribe, and the unsubscribe still uses
            // NativeHandle, so the base step must not invalidate that handle.
            base.OnReleaseHandle();
            UnsubscribeDataChanged();
        }

        private static class Native {

            /// <summary>
            /// The name of this type in native code.
            /// </summary>
            public const String TypePrefix = "Ixbera_Common_Data_RenderMesh_";

            public delegate void DataChangedHandler(IntPtr sender);

            [DllImport(nameof(Ixbera) + "." + nameof(Common) + ".dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, EntryPoint = TypePrefix + nameof(OnDataChangedSubscribe))]
            public static extern void OnDataChangedSubscribe(IntPtr instanceHandle, DataChangedHandler eventHandler);

            [DllImport(nameof(Ixbera) + "." + nameof(Common) + ".dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, EntryPoint = TypePrefix + nameof(OnDataChangedUnsubscribe))]
            public static extern void OnDataChangedUnsubscribe(IntPtr instanceHandle, DataChangedHandler eventHandler);

            [DllImport(nameof(Ixbera) + "." + nameof(Common) + ".dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, EntryPoint = TypePrefix + nameof(GetDataSize))]
            public static extern UInt64 GetDataSize(IntPtr instance);

            [DllImport(nameof(Ixbera) + "." + nameof(Common) + ".dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, EntryPoint = TypePrefix + nameof(Serialize))]
            public static extern void Serialize(IntPtr instance, [Out] Byte[] data);

            [DllImport(nameof(Ixbera) + "." + nameof(Common) + ".dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, EntryPoint = TypePrefix + nameof(Deserialize))]
            public static extern void Deserialize(IntPtr instance, [In] Byte[] data);

            [DllImport(nameof(Ixbera) + "." + nameof(Common) + ".dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, EntryPoint = TypePrefix + nameof(CopyFrom))]
            public static extern void CopyFrom(IntPtr handleSelf, IntPtr handleSource);

            [DllImport(nameof(Ixbera) + "." + nameof(Common) + ".dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, EntryPoint = TypePrefix + nameof(CopyTo))]
            public static extern void CopyTo(IntPtr handleSelf, IntPtr handleTarget);

            [DllImport(nameof(Ixbera) + "." + nameof(Common) + ".dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, EntryPoint = TypePrefix + nameof(HasWireframe))]
            public static extern Logical HasWireframe(IntPtr instanceHandle);

            [DllImport(nameof(Ixbera) + "." + nameof(Common) + ".dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, EntryPoint = TypePrefix + nameof(HasSurface))]
            public static extern Logical HasSurface(IntPtr instanceHandle);

            [DllImport(nameof(Ixbera) + "." + nameof(Common) + ".dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, EntryPoint = TypePrefix + nameof(GetVertexCount))]
            public static extern UInt64 GetVertexCount(IntPtr instanceHandle);

            [DllImport(nameof(Ixbera) + "." + nameof(Common) + ".dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, EntryPoint = TypePrefix + nameof(GetWireframeEdgeCount))]
            public static extern UInt64 GetWireframeEdgeCount(IntPtr instanceHandle);

            [DllImport(nameof(Ixbera) + "." + nameof(Common) + ".dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, EntryPoint = TypePrefix + nameof(GetSurfaceTriangleCount))]
            public static extern UInt64 GetSurfaceTriangleCount(IntPtr instanceHandle);

            [DllImport(nameof(Ixbera) + "." + nameof(Common) + ".dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, EntryPoint = TypePrefix + nameof(GetVertexPosition))]
            public static extern Real3 GetVertexPosition(IntPtr instanceHandle, UInt64 vertexIndex);

            [DllImport(nameof(Ixbera) + "." + nameof(Common) + ".dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, EntryPoint = TypePrefix + nameof(GetVertexNormal))]
            public static extern Real3 GetVertexNormal(IntPtr instanceHandle, UInt64 vertexIndex);

            [DllImport(nameof(Ixbera) + "." + nameof(Common) + ".dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, EntryPoint = TypePrefix + nameof(GetWireframeEdge))]
            public static extern Natural2 GetWireframeEdge(IntPtr instanceHandle, UInt64 edgeIndex);

            [DllImport(nameof(Ixbera) + "." + nameof(Common) + ".dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, EntryPoint = TypePrefix + nameof(GetSurfaceTriangle))]
            public static extern Natural3 GetSurfaceTriangle(IntPtr instanceHandle, UInt64 triangleIndex);

            [DllImport(nameof(Ixbera) + "." + nameof(Common) + ".dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, EntryPoint = TypePrefix + nameof(SetWireframeData))]
            public static extern IntPtr SetWireframeData(IntPtr instanceHandle, UInt64 vertexCount, UInt64 wireframeEdgeCount, Real3[] vertexPositions, Real3[] vertexNormals, Natural2[] wireframeEdges);

            [DllImport(nameof(Ixbera) + "." + nameof(Common) + ".dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, EntryPoint = TypePrefix + nameof(SetSurfaceData))]
            public static extern IntPtr SetSurfaceData(IntPtr instanceHandle, UInt64 vertexCount, UInt64 triangleCount, Real3[] vertexPositions, Real3[] vertexNormals, Natural3[] surfaceTriangles);

            [DllImport(nameof(Ixbera) + "." + nameof(Common) + ".dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, EntryPoint = TypePrefix + nameof(SetData))]
            public static extern IntPtr SetData(IntPtr instanceHandle, UInt64 vertexCount, UInt64 wireframeEdgeCount, UInt64 surfaceTriangleCount, Real3[] vertexPositions, Real3[] vertexNormals, Natural2[] wireframeEdges, Natural3[] surfaceTriangles);

            [DllImport(nameof(Ixbera) + "." + nameof(Common) + ".dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, EntryPoint = TypePrefix + nameof(ApplyTransform))]
            public static extern void ApplyTransform(IntPtr instanceHandle, Real3 scale, Quaternion rotation, Real3 translation);

            [DllImport(nameof(Ixbera) + "." + nameof(Common) + ".dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, EntryPoint = TypePrefix + nameof(Clear))]
            public static extern void Clear(IntPtr instanceHandle);

            [DllImport(nameof(Ixbera) + "." + nameof(Common) + ".dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, EntryPoint = TypePrefix + nameof(Instantiate_A))]
            public static extern IntPtr Instantiate_A();

            [DllImport(nameof(Ixbera) + "." + nameof(Common) + ".dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, EntryPoint = TypePrefix + nameof(Instantiate_B))]
            public static extern IntPtr Instantiate_B(UniqueId id);

            [DllImport(nameof(Ixbera) + "." + nameof(Common) + ".dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, EntryPoint = TypePrefix + nameof(Upcast))]
            public static extern IntPtr Upcast(IntPtr instanceHandle);
        }

        #endregion create and release
    }
}
