/*
 * Wraps a native mesh that the engine draws as a single unit. Update hands the handle of a render
 * mesh to the native side along with this mesh's handle. Instances come from
 * RenderSystem.CreateSingularMesh or from any caller through the public constructor.
 */
namespace Ixbera.Interop.Engine
{
    using System;
    using System.Runtime.InteropServices;

    using Ixbera.Base;
    using Ixbera.Base.Binding;
    using Ixbera.Base.Data;
    using Ixbera.Interop.Common;
    using Ixbera.Main;
    using Ixbera.Main.Data;

    public class SingularMesh : SharedObject
    {
        #region Data

        private const string NativeLibrary = "Ixbera.Engine.dll";
        private const string NativeType = "Ixbera_Engine_SingularMesh_";

        private readonly IntPtr _nativeHandle;

        #endregion

        #region Properties

        public IntPtr NativeHandle => _nativeHandle;

        #endregion

        /// <summary>
        /// The mesh must implement ISharedObject or the cast throws InvalidCastException; a null
        /// mesh fails with NullReferenceException.
        /// </summary>
        public void Update(IRenderMesh mesh)
        {
            Native
                .Update(NativeHandle, ((ISharedObject)mesh).NativeHandle);
        }

        /// <summary>
        /// Public, unlike the texture wrappers, so any caller holding a handle can wrap it; Upcast
        /// runs first for the base class.
        /// </summary>
        public SingularMesh(IntPtr nativeHandle)
            : base(Native.Upcast(nativeHandle))
        {
            _nativeHandle = nativeHandle;
        }

        private static class Native
        {
            #region Methods

            [DllImport(
                NativeLibrary,
                EntryPoint = NativeType + "Update")]
            public static extern void Update(
                IntPtr instanceHandle,
                IntPtr renderMeshHandle);

            [DllImport(
                NativeLibrary,
                EntryPoint = NativeType + "Upcast")]
            public static extern IntPtr Upcast(IntPtr instanceHandle);

            #endregion
        }
    }
}
