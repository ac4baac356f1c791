/*
 * Wraps one native engine entity that draws a mesh, passing mesh updates, surface and wireframe
 * render settings and a model matrix to the engine library through P/Invoke. Instances are built
 * only by code in this assembly, such as RenderSystem.CreateRenderer, from a handle the engine has
 * already created. Every public method sends the entity's own handle as the first native argument.
 * The two configuration methods flatten a settings object into a long positional argument list
 * whose order must match the native signature exactly.
 */
namespace Ixbera.Interop.Engine
{
    using System;
    using System.Runtime.InteropServices;

    using Ixbera.Base;
    using Ixbera.Base.Binding;
    using Ixbera.Base.Math;
    using Ixbera.Interop.Common;
    using Ixbera.Main;
    using Ixbera.Main.Data;
    using Ixbera.Main.Engine;

    public class ModelEntityRenderer : SharedObject
    {
        #region Data

        private const string NativeLibrary = "Ixbera.Engine.dll";
        /// <summary>
        /// Joined with each method name to form the exported symbol, so "Update" becomes
        /// Ixbera_Engine_Entity_Update; changing this prefix retargets every import below.
        /// </summary>
        private const string NativeType = "Ixbera_Engine_Entity_";

        /// <summary>
        /// Handle of the entity type itself; the base class is given the upcast handle instead, so
        /// the two values can differ.
        /// </summary>
        private readonly IntPtr _nativeHandle;

        #endregion

        #region Properties

        public IntPtr NativeHandle => _nativeHandle;

        #endregion

        /// <summary>
        /// Sends the mesh's handle to the entity. The mesh must also be an ISharedObject or the
        /// cast throws InvalidCastException before any native call; a null mesh throws
        /// NullReferenceException on the handle read.
        /// </summary>
        public void Update(IRenderMesh mesh)
        {
            Native
                .Update(NativeHandle, ((ISharedObject)mesh).NativeHandle);
        }

        /// <summary>
        /// Arguments follow the exact order of the native SetRenderConfigSurface declaration, and
        /// enumerations are widened to ulong to match its 64-bit integer parameters, so reordering
        /// or adding a field has to be mirrored in both places.
        /// </summary>
        public void SetSurfaceConfig(SurfaceConfig cfg, bool visible)
        {
            // The visible flag sent is True only when the config and the caller both allow it:
            // cfg.Visible True with visible false gives False, and cfg.Visible False hides the
            // surface whatever the caller passes.
            Native
                .SetRenderConfigSurface(
                    NativeHandle,
                    cfg.Tint,
                    cfg.Graticule,
                    cfg.Pointer,
                    cfg.Clipped,
                    cfg.Visible == Logical.True && visible
                        ? Logical.True
                        : Logical.False,
                    cfg.DirectionVector,
                    cfg.PlaneNormal,
                    cfg.PlaneSupport,
                    (ulong)cfg.Mapping,
                    cfg.Rescaling,
                    cfg.Billboard,
                    cfg.PlaneProjection,
                    (ulong)cfg.Filling,
                    (ulong)cfg.Culling,
                    (ulong)cfg.Blending,
                    (ulong)cfg.Lighting,
                    (ulong)cfg.Bounding,
                    cfg.Bounds,
                    cfg.RenderLayer,
                    cfg.Outlined,
                    cfg.Hatched,
                    cfg.HatchSpacing,
                    cfg.HatchThickness,
                    cfg.RenderIndex);
        }

        /// <summary>
        /// Follows the same pattern as the surface call and combines visibility the same way. The
        /// argument set differs: it adds thickness, dash length and a dashed flag, and has no
        /// culling, filling, lighting, rescaling, plane projection or hatch arguments.
        /// </summary>
        public void SetWireframeConfig(WireframeConfig cfg, bool visible)
        {
            Native
                .SetRenderConfigWireframe(
                    NativeHandle,
                    cfg.Tint,
                    cfg.Thickness,
                    cfg.DashLength,
                    cfg.Clipped,
                    cfg.Dashed,
                    cfg.Visible == Logical.True && visible
                        ? Logical.True
                        : Logical.False,
                    cfg.DirectionVector,
                    cfg.PlaneNormal,
                    cfg.PlaneSupport,
                    (ulong)cfg.Mapping,
                    cfg.Billboard,
                    (ulong)cfg.Blending,
                    (ulong)cfg.Bounding,
                    cfg.Bounds,
                    cfg.RenderLayer,
                    cfg.Outlined,
                    cfg.RenderIndex);
        }

        /// <summary>
        /// Passes the 4x4 model transform by value; its layout has to match what the native export
        /// expects.
        /// </summary>
        public void SetModelMatrix(Real4x4 m)
        {
            Native.SetModelMatrix(NativeHandle, m);
        }

        /// <summary>
        /// Upcast runs first, inside the base constructor call, so the shared-object base holds the
        /// base-type handle while this class keeps the original for its entity calls.
        /// </summary>
        internal ModelEntityRenderer(IntPtr nativeHandle)
            : base(Native.Upcast(nativeHandle))
        {
            _nativeHandle = nativeHandle;
        }

        private static class Native
        {
            #region Methods

            [DllImport(
                NativeLibrary,
                EntryPoint = NativeType + "SetWireframe")]
            public static extern void SetWireframe(
                IntPtr instanceHandle,
                Logical value);

            [DllImport(
                NativeLibrary,
                EntryPoint = NativeType + "Update")]
            public static extern void Update(
                IntPtr instanceHandle,
                IntPtr meshHandle);

            [DllImport(
                NativeLibrary,
                EntryPoint = NativeType + "SetRenderConfigSurface")]
            public static extern void SetRenderConfigSurface(
                IntPtr instanceHandle,
                Color tint,
                Logical graticule,
                Logical pointer,
                Logical clipped,
                Logical visible,
                Real3 directionVector,
                Real3 planeNormal,
                Real3 planeSupport,
                ulong mapping,
                Logical rescaling,
                Logical billboard,
                Logical planeProjection,
                ulong filling,
                ulong culling,
                ulong blending,
                ulong lighting,
                ulong bounding,
                AlignedBox bounds,
                ulong layer,
                Logical outlined,
                Logical hatched,
                double hatchSpacing,
                double hatchThickness,
                ulong renderIndex);

            [DllImport(
                NativeLibrary,
                EntryPoint = NativeType + "SetRenderConfigWireframe")]
            public static extern void SetRenderConfigWireframe(
                IntPtr instanceHandle,
                Color tint,
                double thickness,
                double dashLength,
                Logical clipped,
                Logical dashed,
                Logical visible,
                Real3 directionVector,
                Real3 planeNormal,
                Real3 planeSupport,
                ulong mapping,
                Logical billboard,
                ulong blending,
                ulong bounding,
                AlignedBox bounds,
                ulong layer,
                Logical outlined,
                ulong renderIndex);

            [DllImport(
                NativeLibrary,
                EntryPoint = NativeType + "SetModelMatrix")]
            public static extern void SetModelMatrix(
                IntPtr instanceHandle,
                Real4x4 m);

            /// <summary>
            /// Converts the entity handle into the handle of its base shared-object type.
            /// </summary>
            [DllImport(
                NativeLibrary,
                EntryPoint = NativeType + "Upcast")]
            public static extern IntPtr Upcast(IntPtr instance);

            #endregion
        }
    }
}
