namespace Ixbera.Interop.Common.Algorithm
{
    using System;
    using System.Runtime.InteropServices;
    using Ixbera.Base;
    using Ixbera.Interop.Common.Binding;

    /// <summary>
    /// Encodes and decodes Base64 strings.
    /// </summary>
    public class Base64Converter : Entity
    {
        #region internal

        /// <summary>
        /// Extern.
        /// </summary>
        private static class Native
        {
            /// <summary>
            /// Must match the exported symbol prefix in the native library; a mismatch only shows
            /// when the first call fails to find its entry point.
            /// </summary>
            public const string TypePrefix = "Ixbera_Common_Algorithm_Base64Converter_";

            [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "Instantiate")]
            public static extern IntPtr Instantiate();

            [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "Upcast")]
            public static extern IntPtr Upcast(IntPtr handleSelf);
        }

        #endregion

        #region contruction

        /// <summary>
        /// Default constructor.
        /// </summary>
        public Base64Converter()
          : this(Native.Instantiate()) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="Base64Converter" /> class.
        /// </summary>
        /// <param name="nativeHandle">The native handle.</param>
        public Base64Converter(IntPtr nativeHandle)
          : base(Native.Upcast(nativeHandle))
        {
            // Stores the handle as passed in, while the base receives the upcast one.
            this.NativeHandle = nativeHandle;

            // Input and Output are plain string properties on the native object; Encode and Decode
            // read one and write the other there.
            this._InputProperty = this.FindFeature<PropertyString>("Input");
            this._OutputProperty = this.FindFeature<PropertyString>("Output");

            // Commands are fetched by name, so renaming them on the native side breaks these
            // lookups.
            this._EncodeCommand = this.FindFeature<Command>("Encode");
            this._DecodeCommand = this.FindFeature<Command>("Decode");
        }

        /// <summary>
        /// Creates the specified native handle.
        /// </summary>
        /// <param name="nativeHandle">The native handle.</param>
        private static SharedObject Create(IntPtr nativeHandle)
            => new Base64Converter(nativeHandle);

        /// <summary>
        /// Registers the type.
        /// </summary>
        static Base64Converter()
            => SharedTypeRegistry.RegisterFactory("Base64Converter", Create);

        #endregion

        #region public

        /// <summary>
        /// Gets the native handle.
        /// </summary>
        public IntPtr NativeHandle { get; }

        /// <summary>
        /// Set this before calling Encode or Decode, since the commands work on the stored value.
        /// </summary>
        public String Input
        {
            get { return this._InputProperty.Value; }
            set { this._InputProperty.Value = value; }
        }

        /// <summary>
        /// Holds the result after a command has run; it is read back from the native property, not
        /// cached here.
        /// </summary>
        public String Output
        {
            get { return this._OutputProperty.Value; }
            set { this._OutputProperty.Value = value; }
        }

        /// <summary>
        /// Runs synchronously on the calling thread through the native command.
        /// </summary>
        public void Encode()
            => this._EncodeCommand.Execute();

        public void Decode()
            => this._DecodeCommand.Execute();

        #endregion
        #region internal

        /// <summary>
        /// Backing store for Input.
        /// </summary>
        public PropertyString _InputProperty;

        /// <summary>
        /// Backing store for Output.
        /// </summary>
        public PropertyString _OutputProperty;

        public Command _EncodeCommand;

        public Command _DecodeCommand;

        #endregion
    }
}
