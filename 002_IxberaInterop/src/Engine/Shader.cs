/*
 * Managed handle on a native shader, compiled either from source text or from a resource path,
 * with macros that can be added or cleared. Compiled, Type, Data and DataSize are not cached: each
 * read calls the native side and returns what it reports at that moment. Every call targets this
 * shader's own NativeHandle, which is the shader-typed handle rather than the upcast one given to
 * the base class.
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
    using Ixbera.Main.Engine;

    public class Shader : SharedObject
    {
        #region Data

        private const string NativeLibrary = "Ixbera.Engine.dll";
        private const string NativeType = "Ixbera_Engine_Shader_";

        private readonly IntPtr _nativeHandle;

        #endregion

        #region Properties

        public IntPtr NativeHandle => _nativeHandle;

        /// <summary>
        /// Raw pointer taken straight from the native shader. Nothing here copies the bytes, so
        /// anyone reading it pairs it with DataSize for the length.
        /// </summary>
        public IntPtr Data
        {
            get
            {
                return Native
                    .GetData(NativeHandle);
            }
        }

        public ulong DataSize
        {
            get
            {
                return Native
                    .GetDataSize(NativeHandle);
            }
        }

        public Logical Compiled
        {
            get
            {
                return Native
                    .IsCompiled(NativeHandle);
            }
        }

        /// <summary>
        /// The native value is a ulong cast to ShaderType with no range check, so an unknown number
        /// becomes an unnamed enum value.
        /// </summary>
        public ShaderType Type
        {
            get
            {
                return (ShaderType)
                    Native
                    .GetType(NativeHandle);
            }
        }

        #endregion

        /// <summary>
        /// No CharSet is given on the import, so both strings are marshalled with the DllImport
        /// default character set.
        /// </summary>
        public void AddMacro(string name, string definition)
        {
            Native
                .AddMacro(NativeHandle, name, definition);
        }

        public void ClearMacros()
        {
            Native
                .ClearMacros(NativeHandle);
        }

        /// <summary>
        /// Converts the enum to ulong for the native call and returns its Logical success flag
        /// unchanged.
        /// </summary>
        public Logical CompileFromString(
            ShaderType type,
            string shaderName,
            string entryPoint,
            string sourceCode)
        {
            return
                Native
                    .CompileFromString(
                        NativeHandle,
                        (ulong)type,
                        shaderName,
                        entryPoint,
                        sourceCode);
        }

        /// <summary>
        /// Unlike CompileFromString, the type arrives as a raw ulong and is forwarded without
        /// conversion; the resource path is passed on as a string.
        /// </summary>
        public Logical CompileFromResource(
            IntPtr instanceHandle,
            ulong type,
            string shaderName,
            string entryPoint,
            string resourcePath)
        {
            return
                Native
                    .CompileFromResource(
                        NativeHandle,
                        type,
                        shaderName,
                        entryPoint,
                        resourcePath);
        }

        /// <summary>
        /// Allocates a new native shader and wraps it.
        /// </summary>
        public Shader()
            : this(Native.Instantiate())
        {
        }

        /// <summary>
        /// The base class receives the upcast handle, while _nativeHandle keeps the shader-typed
        /// one used by all calls in this class.
        /// </summary>
        public Shader(IntPtr nativeHandle)
            : base(Native.Upcast(nativeHandle))
        {
            _nativeHandle = nativeHandle;
        }

        private static class Native
        {
            #region Methods

            [DllImport(
                NativeLibrary,
                EntryPoint = NativeType + "GetData")]
            public static extern IntPtr GetData(
                IntPtr instanceHandle);

            [DllImport(
                NativeLibrary,
                EntryPoint = NativeType + "GetDataSize")]
            public static extern ulong GetDataSize(
                IntPtr instanceHandle);

            [DllImport(
                NativeLibrary,
                EntryPoint = NativeType + "AddMacro")]
            public static extern void AddMacro(
                IntPtr instanceHandle,
                string name,
                string definition);

            [DllImport(
                NativeLibrary,
                EntryPoint = NativeType + "ClearMacros")]
            public static extern void ClearMacros(IntPtr instanceHandle);

            [DllImport(
                NativeLibrary,
                EntryPoint = NativeType + "CompileFromString")]
            public static extern Logical CompileFromString(
                IntPtr instanceHandle,
                ulong type,
                string shaderName,
                string entryPoint,
                string sourceCode);

            [DllImport(
                NativeLibrary,
                EntryPoint = NativeType + "CompileFromResource")]
            public static extern Logical CompileFromResource(
                IntPtr instanceHandle,
                ulong type,
                string shaderName,
                string entryPoint,
                string resourcePath);

            /// <summary>
            /// Returns the shader kind as a number, which the Type property casts to ShaderType.
            /// </summary>
            [DllImport(
                NativeLibrary,
                EntryPoint = NativeType + "GetType")]
            public static extern ulong GetType(
                IntPtr instanceHandle);

            [DllImport(
                NativeLibrary,
                EntryPoint = NativeType + "IsCompiled")]
            public static extern Logical IsCompiled(
                IntPtr instanceHandle);

            [DllImport(
                NativeLibrary,
                EntryPoint = NativeType + "Instantiate")]
            public static extern IntPtr Instantiate();

            [DllImport(
                NativeLibrary,
                EntryPoint = NativeType + "Upcast")]
            public static extern IntPtr Upcast(IntPtr instanceHandle);

            #endregion
        }
    }
}
