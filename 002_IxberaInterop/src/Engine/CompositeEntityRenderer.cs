using System;
using System.Runtime.InteropServices;
using Ixbera.Base;
using Ixbera.Interop.Common;
using Ixbera.Main.Engine;
using Ixbera.Base.Math;
using Ixbera.Main.Data;

namespace Ixbera.Interop.Engine
{
    /// <summary>
    /// Represents the renderer for a <see cref="CompositeMeshEntity"/>.
    /// </summary>
    public class CompositeEntityRenderer : SharedObject
    {
        #region Native

        /// <summary>
        /// Defines native library interop methods.
        /// </summary>
        private static class Native
        {
            #region CompositeEntity

            /// <summary>
            /// Sets the wireframe.
            /// </summary>
            [DllImport(NativeLibrary, EntryPoint = NativeType + "SetWireframe")]
            public extern static void SetWireframe(IntPtr instanceHandle, Logical value);

            /// <summary>
            /// Updates the referenced mesh within the composite mesh.
            /// </summary>
            [DllImport(NativeLibrary, EntryPoint = NativeType + "Update")]
            public extern static void Update(IntPtr instanceHandle, UInt64 index, IntPtr meshHandle);

            /// <summary>
            /// Sets the surface render configuration
            /// </summary>
            [DllImport(NativeLibrary, EntryPoint = NativeType + "SetRenderConfigSurface")]
            public extern static void SetRenderConfigSurface(IntPtr instanceHandle,
                Color tint, Logical graticule, Logical pointer, Logical clipped, Logical visible,
                Real3 directionVector, Real3 planeNormal, Real3 planeSupport,
                UInt64 mapping, Logical rescaling, Logical billboard, Logical planeProjection,
                UInt64 filling, UInt64 culling, UInt64 blending, UInt64 lighting, UInt64 bounding,
                AlignedBox bounds, UInt64 layer, Logical outlined, Logical hatched,
                Double hatchSpacing, Double hatchThickness, UInt64 renderIndex);

            /// <summary>
            /// Sets the wireframe render configuration
            /// </summary>
            [DllImport(NativeLibrary, EntryPoint = NativeType + "SetRenderConfigWireframe")]
            public extern static void SetRenderConfigWireframe(IntPtr instanceHandle,
                Color tint, Double thickness, Double dashLength, Logical clipped, Logical dashed,
                Logical billboard, Logical visible, Real3 directionVector, Real3 planeNormal, Real3 planeSupport,
                UInt64 mapping, UInt64 blending, UInt64 bounding, AlignedBox bounds, UInt64 layer, Logical outlined,
                UInt64 renderIndex);

            /// <summary>
            /// Sets the model matrix.
            /// </summary>
            [DllImport(NativeLibrary, EntryPoint = NativeType + "SetModelMatrix")]
            public extern static void SetModelMatrix(IntPtr instanceHandle, Real4x4 m);

            // Important: This method is required by the constructors, and may not be renamed.
            [DllImport(NativeLibrary, EntryPoint = NativeType + "Upcast")]
            public extern static IntPtr Upcast(IntPtr instance);

            #endregion
        }

        #endregion

        #region Members

        /// <summary>
        /// Defines the dynamic library name.
        /// </summary>
        private const string NativeLibrary = "Ixbera.Engine.dll";

        /// <summary>
        /// Defines the native type name prefix (underscore suffixed).
        /// Note: This field is required to define the <see cref="Native"/> methods,
        /// and can't use the <see cref="MemberInfo.Name"/> property due to constant requirements.
        /// </summary>
        private const string NativeType = "Ixbera_Engine_CompositeEntity_";

        /// <summary>
        /// Backing store for the <see cref="NativeHandle"/> property.
        /// </summary>
        private readonly IntPtr _nativeHandle;

        #endregion

        #region Properties

        /// <summary>
        /// Gets the native handle for the <see cref="CompositeEntityRenderer"/> object.
        /// </summary>
        public IntPtr NativeHandle => _nativeHandle;

        #endregion

        #region Methods

        /// <summary>
        /// Updates the referenced mesh in the composite mesh at the specified index.
        /// </summary>
        public void Update(UInt64 index, IRenderMesh mesh)
        {
            // Only the mesh's native handle crosses to the engine. The index is passed unchanged,
            // so its valid range is decided on the native side.
            Native.Update(NativeHandle, index, mesh.NativeHandle);
        }

        /// <summary>
        /// Sets the surface render configuration
        /// </summary>
        public void SetSurfaceConfig(SurfaceConfig cfg)
        {
            // Enums are widened to ulong to match the UInt64 parameters of the native signature.
            // The arguments are positional, so their order must match the native
            // SetRenderConfigSurface exactly. It is not the property order used in
            // SubscribeSurfaceConfig, for example Billboard comes before Filling here.
            Native.SetRenderConfigSurface(NativeHandle, cfg.Tint, cfg.Graticule, cfg.Pointer, cfg.Clipped, cfg.Visible,
                cfg.DirectionVector, cfg.PlaneNormal, cfg.PlaneSupport,
                (ulong) cfg.Mapping, cfg.Rescaling, cfg.Billboard, cfg.PlaneProjection,
                (ulong) cfg.Filling, (ulong) cfg.Culling, (ulong) cfg.Blending, (ulong) cfg.Lighting,
                (ulong) cfg.Bounding, cfg.Bounds, cfg.RenderLayer, cfg.Outlined, cfg.Hatched,
                cfg.HatchSpacing, cfg.HatchThickness, cfg.RenderIndex);
        }

        /// <summary>
        /// Sets the wireframe render configuration
        /// </summary>
        public void SetWireframeConfig(WireframeConfig cfg)
        {
            // Arguments must follow the native SetRenderConfigWireframe order, which is not the
            // SubscribeWireframeConfig order. Billboard comes before Visible, and Bounding sits
            // between Blending and Bounds. Enums are widened to ulong for the UInt64 parameters.
            Native.SetRenderConfigWireframe(NativeHandle, cfg.Tint, cfg.Thickness, cfg.DashLength, cfg.Clipped, cfg.Dashed,
                cfg.Billboard, cfg.Visible, cfg.DirectionVector, cfg.PlaneNormal, cfg.PlaneSupport,
                (ulong) cfg.Mapping, (ulong) cfg.Blending, (ulong) cfg.Bounding, cfg.Bounds, cfg.RenderLayer,
                cfg.Outlined, cfg.RenderIndex);
        }

        /// <summary>
        /// Sets the model matrix.
        /// </summary>
        public void SetModelMatrix(Real4x4 m)
        {
            Native.SetModelMatrix(NativeHandle, m);
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance.
        /// </summary>
        internal CompositeEntityRenderer(IntPtr nativeHandle)
            : base(Native.Upcast(nativeHandle))
        {
            // The base class receives the upcast handle from Native.Upcast, while this class keeps
            // the original handle for its own entry points. The two must not be swapped, because
            // the CompositeEntity functions expect the original.
            _nativeHandle = nativeHandle;
        }

        #endregion
    }
}
