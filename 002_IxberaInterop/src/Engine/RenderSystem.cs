/*
 * Entry point to the native rendering engine. It either creates a new engine render system or
 * wraps an existing handle, and it acts as the factory for meshes, textures, entity renderers and
 * viewports. Each Create method calls the native export with this system's handle and wraps the
 * returned pointer in the matching managed class, so every object returned belongs to the engine
 * instance behind this one. Meshes passed in are identified by their derived-type NativeHandle,
 * not by the upcast handle held by their base class.
 */
namespace Ixbera.Interop.Engine
{
    using System;
    using System.Runtime.InteropServices;

    using Ixbera.Base;
    using Ixbera.Base.Binding;
    using Ixbera.Base.Data;
    using Ixbera.Base.Math;
    using Ixbera.Interop.Common;

    public class RenderSystem : SharedObject
    {
        #region Data

        private const string NativeLibrary = "Ixbera.Engine.dll";
        /// <summary>
        /// Prefix for the exported symbols; CreateViewport, for example, resolves to
        /// Ixbera_Engine_RenderSystem_CreateViewport.
        /// </summary>
        private const string NativeType = "Ixbera_Engine_RenderSystem_";

        private readonly IntPtr _nativeHandle;

        #endregion

        #region Properties

        public IntPtr NativeHandle => _nativeHandle;

        #endregion

        public SingularMesh CreateSingularMesh()
        {
            return
                new SingularMesh(
                    Native
                        .CreateSingularMesh(NativeHandle));
        }

        /// <summary>
        /// blockCount is passed straight through with no managed check, so zero or any large value
        /// reaches the native code unchanged.
        /// </summary>
        public CompositeMesh CreateCompositeMesh(ulong blockCount)
        {
            return
                new CompositeMesh(
                    Native
                        .CreateCompositeMesh(NativeHandle, blockCount));
        }

        /// <summary>
        /// The size is sent unchanged, and the result is wrapped through the internal Texture2D
        /// constructor, which upcasts the new handle.
        /// </summary>
        public Texture2D CreateTexture2D(Natural2 size)
        {
            return
                new Texture2D(
                    Native.CreateTexture2D(NativeHandle, size));
        }

        public Texture3D CreateTexture3D(Natural3 size)
        {
            return
                new Texture3D(
                    Native.CreateTexture3D(NativeHandle, size));
        }

        /// <summary>
        /// Uses the mesh's own NativeHandle, so a null mesh throws NullReferenceException before
        /// the native call; the result wraps the newly created entity.
        /// </summary>
        public ModelEntityRenderer CreateRenderer(SingularMesh mesh)
        {
            return
                new ModelEntityRenderer(
                    Native
                        .CreateEntity(
                            NativeHandle,
                            mesh.NativeHandle));
        }

        /// <summary>
        /// Same flow as CreateRenderer but for a composite mesh, wrapping the returned pointer as a
        /// CompositeEntityRenderer.
        /// </summary>
        public CompositeEntityRenderer CreateCompositeRenderer(
            CompositeMesh mesh)
        {
            return
                new CompositeEntityRenderer(
                    Native
                        .CreateCompositeEntity(
                            NativeHandle,
                            mesh.NativeHandle));
        }

        public Viewport CreateViewport()
        {
            return
                new Viewport(
                    Native.CreateViewport(_nativeHandle));
        }

        /// <summary>
        /// Returns the engine's Logical result directly, without converting it to bool or throwing
        /// on failure.
        /// </summary>
        public Logical Initialize()
        {
            return Native.Initialize(_nativeHandle);
        }

        /// <summary>
        /// Creates a fresh native render system, then continues in the handle-wrapping constructor
        /// below.
        /// </summary>
        public RenderSystem()
            : this(Native.Instantiate())
        {
        }

        /// <summary>
        /// Wraps an existing handle; Upcast is evaluated for the base class before the field is
        /// set.
        /// </summary>
        public RenderSystem(IntPtr nativeHandle)
            : base(Native.Upcast(nativeHandle))
        {
            _nativeHandle = nativeHandle;
        }

        private static class Native
        {
            #region Methods

            [DllImport(
                NativeLibrary,
                EntryPoint = NativeType + "CreateSingularMesh")]
            public static extern IntPtr CreateSingularMesh(
                IntPtr instanceHandle);

            [DllImport(
                NativeLibrary,
                EntryPoint = NativeType + "CreateCompositeMesh")]
            public static extern IntPtr CreateCompositeMesh(
                IntPtr instanceHandle,
                ulong blockCount);

            [DllImport(
                NativeLibrary,
                EntryPoint = NativeType + "CreateTexture2D")]
            public static extern IntPtr CreateTexture2D(
                IntPtr instanceHandle,
                Natural2 size);

            [DllImport(
                NativeLibrary,
                EntryPoint = NativeType + "CreateTexture3D")]
            public static extern IntPtr CreateTexture3D(
                IntPtr instanceHandle,
                Natural3 size);

            [DllImport(
                NativeLibrary,
                EntryPoint = NativeType + "CreateEntity")]
            public static extern IntPtr CreateEntity(
                IntPtr instanceHandle,
                IntPtr meshHandle);

            [DllImport(
                NativeLibrary,
                EntryPoint = NativeType + "CreateCompositeEntity")]
            public static extern IntPtr CreateCompositeEntity(
                IntPtr instanceHandle,
                IntPtr meshHandle);

            [DllImport(
                NativeLibrary,
                EntryPoint = NativeType + "CreateViewport")]
            public static extern IntPtr CreateViewport(IntPtr instance);

            [DllImport(
                NativeLibrary,
                EntryPoint = NativeType + "Initialize")]
            public static extern Logical Initialize(IntPtr instance);

            [DllImport(
                NativeLibrary,
                EntryPoint = NativeType + "Instantiate")]
            public static extern IntPtr Instantiate();

            [DllImport(
                NativeLibrary,
                EntryPoint = NativeType + "Upcast")]
            public static extern IntPtr Upcast(IntPtr instance);

            #endregion
        }
    }
}
