/*
 * Wraps a native 3D texture fed from dense scalar fields of doubles. The two Update overloads map
 * to separate exports: Update_A sends only the field, while Update_B also sends minimum and
 * maximum source corners and a destination position. Both identify the field by its shared-object
 * handle, so the field must implement ISharedObject.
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
    using Ixbera.Main;
    using Ixbera.Main.Data;

    public class Texture3D : SharedObject
    {
        #region Data

        private const string NativeLibrary = "Ixbera.Engine.dll";
        private const string NativeType = "Ixbera_Engine_Texture3D_";

        private readonly IntPtr _nativeHandle;

        #endregion

        #region Properties

        public IntPtr NativeHandle => _nativeHandle;

        #endregion

        public void Update(IDenseScalarField<double> field)
        {
            Native
                .Update_A(NativeHandle, ((ISharedObject)field).NativeHandle);
        }

        /// <summary>
        /// No bounds are checked here: minSrc, maxSrc and dst are forwarded as given, so an
        /// out-of-range box is left to the native code.
        /// </summary>
        public void Update(
            IDenseScalarField<double> field,
            Natural3 minSrc,
            Natural3 maxSrc,
            Natural3 dst)
        {
            Native
                .Update_B(
                    NativeHandle,
                    ((ISharedObject)field).NativeHandle,
                    minSrc,
                    maxSrc,
                    dst);
        }

        /// <summary>
        /// Internal constructor, reached through RenderSystem.CreateTexture3D.
        /// </summary>
        internal Texture3D(IntPtr nativeHandle)
            : base(Native.Upcast(nativeHandle))
        {
            _nativeHandle = nativeHandle;
        }

        private static class Native
        {
            #region Methods

            /// <summary>
            /// The _A and _B suffixes tell the two overloads apart, because exported symbols need
            /// distinct names.
            /// </summary>
            [DllImport(
                NativeLibrary,
                EntryPoint = NativeType + "Update_A")]
            public static extern void Update_A(
                IntPtr instanceHandle,
                IntPtr scalarFieldRealHandle);

            [DllImport(
                NativeLibrary,
                EntryPoint = NativeType + "Update_B")]
            public static extern void Update_B(
                IntPtr instanceHandle,
                IntPtr scalarFieldRealHandle,
                Natural3 minSrc,
                Natural3 maxSrc,
                Natural3 dst);

            [DllImport(
                NativeLibrary,
                EntryPoint = NativeType + "Upcast")]
            public static extern IntPtr Upcast(IntPtr instance);

            #endregion
        }
    }
}
