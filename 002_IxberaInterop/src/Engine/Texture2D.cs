/*
 * Wraps a native 2D texture created by RenderSystem.CreateTexture2D. Its one operation, Update,
 * passes the handle of an ITexture2d to the native side together with this texture's handle.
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

    public class Texture2D : SharedObject
    {
        #region Data

        private const string NativeLibrary = "Ixbera.Engine.dll";
        private const string NativeType = "Ixbera_Engine_Texture2D_";

        private readonly IntPtr _nativeHandle;

        #endregion

        #region Properties

        public IntPtr NativeHandle => _nativeHandle;

        #endregion

        /// <summary>
        /// The argument must also be an ISharedObject; otherwise the cast throws
        /// InvalidCastException before native code is reached.
        /// </summary>
        public void Update(ITexture2d texture)
        {
            Native
                .Update(NativeHandle, ((ISharedObject)texture).NativeHandle);
        }

        /// <summary>
        /// Internal, so outside this assembly these objects are obtained from
        /// RenderSystem.CreateTexture3D's sibling CreateTexture2D rather than constructed directly.
        /// </summary>
        internal Texture2D(IntPtr nativeHandle)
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
                IntPtr texture2DHandle);

            [DllImport(
                NativeLibrary,
                EntryPoint = NativeType + "Upcast")]
            public static extern IntPtr Upcast(IntPtr instance);

            #endregion
        }
    }
}
