namespace Ixbera.Interop.Common.Binding
{
    using System;
    using System.Runtime.InteropServices;
    using Ixbera.Base.Binding;

    /// <summary>
    /// Managed wrapper of a native vector property.
    /// </summary>
    public abstract class PropertyVector : PropertyComposite, IPropertyVector
    {
        /// <summary>
        /// Handle of the native <see cref="PropertyVector"/> instance.
        /// </summary>
        public IntPtr NativeHandle { get; }

        /// <summary>
        /// Alignment of the vector components.
        /// </summary>
        public VectorAlignment Alignment
        {
            // The native UInt64 is cast straight to the enum, so a number with no named member
            // comes back as an unnamed enum value.
            get { return (VectorAlignment)Native.GetAlignment(NativeHandle); }
            // The enum's underlying number is passed to native unchanged.
            set { Native.SetAlignment(NativeHandle, (UInt64)value); }
        }

        /// <summary>
        /// Wraps an existing native instance.
        /// </summary>
        /// <param name="nativeHandle">Handle of the native <see cref="PropertyVector"/> instance.</param>
        public PropertyVector(IntPtr nativeHandle) : base(Native.Upcast(nativeHandle))
        {
            // NativeHandle keeps the handle of the vector type, while the composite base receives
            // the upcast handle. This type has no parameterless constructor, so subclasses must
            // supply an existing handle.
            NativeHandle = nativeHandle;
        }

        /// <summary>
        /// Native functions of <see cref="PropertyVector"/>.
        /// </summary>
        private static class Native
        {
            /// <summary>
            /// The prefix for all native functions exported by this type.
            /// </summary>
            public const string TypePrefix = "Ixbera_Common_Binding_PropertyVector_";

            /// <summary>
            /// Fetches <see cref="IPropertyVector.Alignment"/> of allocated <see cref="PropertyVector"/> instance.
            /// </summary>
            /// <param name="handleSelf">Handle of the target <see cref="PropertyVector"/> instance.</param>
            [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "GetAlignment")]
            public static extern UInt64 GetAlignment(
                    IntPtr /*>>>*/ handleSelf);

            /// <summary>
            /// Assigns a new <see cref="IPropertyVector.Alignment"/> to allocated
            /// <see cref="PropertyVector"/> instance.
            /// </summary>
            /// <param name="handleSelf">Handle of the target <see cref="PropertyVector"/> instance.</param>
            /// <param name="value">The value object to assign.</param>
            [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "SetAlignment")]
            public static extern void SetAlignment(
                    IntPtr /*>>>*/ handleSelf,
                    UInt64 value);

            /// <summary>
            /// Upacasts an instance of <see cref="PropertyVector"/> to
            /// <see cref="PropertyComposite"/>.
            /// </summary>
            /// <param name="handleSelf">Handle of the target <see cref="PropertyVector"/> instance.</param>
            /// <returns>Handle of the resulting upcast instance.</returns>
            [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "Upcast")]
            public static extern IntPtr /*Ixbera::Common::Binding::PropertyVector* >>>*/ Upcast(
                    IntPtr /*>>>*/ handleSelf);
        }
    }
}
