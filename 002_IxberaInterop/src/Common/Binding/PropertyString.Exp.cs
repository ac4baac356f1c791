namespace Ixbera.Interop.Common.Binding
{
    using System;
    using System.Runtime.InteropServices;
    using Ixbera.Base;
    using Ixbera.Base.Binding;

    /// <summary>
    /// Managed wrapper of a native string property.
    /// </summary>
    public class PropertyString : Property, IPropertyString
    {
        /// <summary>
        /// Managed listeners are kept here and raised from the native callbacks below, so adding or
        /// removing one never calls into the native library.
        /// </summary>
        private ValueExpiredHandler<string> _ValueExpired;
        private ValueChangedHandler<string> _ValueChanged;
        /// <summary>
        /// The native callbacks are held in fields so the delegates stay reachable while the native
        /// side keeps their function pointers; a delegate that only lived in a local could be
        /// collected and the next native notification would call into freed memory.
        /// </summary>
        private Native.ValueExpiredCallback _NativeValueExpired;
        private Native.ValueChangedCallback _NativeValueChanged;

        /// <summary>
        /// Raised before the value changes.
        /// </summary>
        public event ValueExpiredHandler<string> ValueExpired
        {
            add { _ValueExpired += value; }
            remove { _ValueExpired -= value; }
        }

        /// <summary>
        /// Raised after the value has changed.
        /// </summary>
        public event ValueChangedHandler<string> ValueChanged
        {
            add { _ValueChanged += value; }
            remove { _ValueChanged -= value; }
        }

        /// <summary>
        /// Handle of the native <see cref="PropertyString"/> instance.
        /// </summary>
        public IntPtr NativeHandle { get; }

        /// <summary>
        /// Source property of this property.
        /// </summary>
        public IProperty<string> Source { get; set; }

        /// <summary>
        /// The string value.
        /// </summary>
        public string Value
        {
            // The string is read as UTF-8 from a native pointer on every access and nothing is
            // cached here, so each get makes a fresh managed copy.
            get { return StringHelper.GetNativeUTF8(Native.GetValue, NativeHandle); }
            // The managed string is passed to native as a UTF-8 null-terminated buffer, which is
            // the form the SetValue import documents.
            set { StringHelper.SetNativeUTF8(Native.SetValue, NativeHandle, value); }
        }

        /// <summary>
        /// The pattern of the value.
        /// </summary>
        public string Pattern
        {
            // The pattern goes through the same UTF-8 conversion as the value.
            get { return StringHelper.GetNativeUTF8(Native.GetPattern, NativeHandle); }
            set { StringHelper.SetNativeUTF8(Native.SetPattern, NativeHandle, value); }
        }

        /// <summary>
        /// Whether the value matches the pattern.
        /// </summary>
        public bool Match
        {
            // Native booleans arrive as Logical and are converted here, so the bool never crosses
            // the boundary directly.
            get { return Conversion.ToBoolean(Native.GetMatch(NativeHandle)); }
            set { Native.SetMatch(NativeHandle, Conversion.ToLogical(value)); }
        }

        /// <summary>
        /// Whether the value may span multiple lines.
        /// </summary>
        public bool Multiline
        {
            get { return Conversion.ToBoolean(Native.GetMultiline(NativeHandle)); }
            set { Native.SetMultiline(NativeHandle, Conversion.ToLogical(value)); }
        }

        /// <inheritdoc/>
        public override void Set(object value)
        {
            // A value of another type throws InvalidCastException here; a null reference casts to
            // a null string without error.
            Value = (string)value;
        }

        /// <inheritdoc/>
        public override object Get()
        {
            return Value;
        }

        /// <summary>
        /// This must only run after NativeHandle is assigned, because both subscribe calls pass it
        /// to native.
        /// </summary>
        private void SubscribeNativeEvents()
        {
            // Both native string pointers are turned into managed strings before the args are
            // built, so handlers never see a raw pointer. The conversion happens even when no
            // managed listener is attached.
            _NativeValueExpired = (c, f) => _ValueExpired?.Invoke(this,
                new ValueExpiredArgs<string>(StringHelper.FromNativeUTF8(c), StringHelper.FromNativeUTF8(f)));
            // The field is assigned before this call so the native side receives the same delegate
            // instance that unsubscribing will later pass back.
            Native.SubscribeValueExpired(NativeHandle, _NativeValueExpired);
            _NativeValueChanged = (p, c) => _ValueChanged?.Invoke(this,
                new ValueChangedArgs<string>(StringHelper.FromNativeUTF8(p), StringHelper.FromNativeUTF8(c)));
            Native.SubscribeValueChanged(NativeHandle, _NativeValueChanged);
        }

        /// <summary>
        /// The same delegate instances that were subscribed are passed back here, which lets native
        /// match each handler; the fields are cleared only after that.
        /// </summary>
        private void UnsubscribeNativeEvents()
        {
            Native.UnsubscribeValueExpired(NativeHandle, _NativeValueExpired);
            _NativeValueExpired = null;
            Native.UnsubscribeValueChanged(NativeHandle, _NativeValueChanged);
            _NativeValueChanged = null;
        }

        /// <summary>
        /// This factory is registered under the type name below, so a native instance can be
        /// wrapped by name without a compile-time reference to this class.
        /// </summary>
        private static SharedObject Create(IntPtr nativeHandle)
        {
            return new PropertyString(nativeHandle);
        }

        /// <summary>
        /// Allocates a new native instance and wraps it.
        /// </summary>
        public PropertyString() : this(Native.Instantiate())
        {
        }

        /// <summary>
        /// Wraps an existing native instance.
        /// </summary>
        /// <param name="nativeHandle">Handle of the native <see cref="PropertyString"/> instance.</param>
        public PropertyString(IntPtr nativeHandle) : base(Native.Upcast(nativeHandle))
        {
            // NativeHandle keeps the handle of the derived type; the base class receives the
            // upcast handle instead.
            NativeHandle = nativeHandle;
            // Native notifications are wired for the whole life of the wrapper, starting at
            // construction.
            SubscribeNativeEvents();
        }

        static PropertyString()
        {
            // Registration runs once, when the type is first used, under the key "PropertyString";
            // renaming the class changes that key.
            SharedTypeRegistry.RegisterFactory(nameof(PropertyString), Create);
        }

        ~PropertyString()
        {
            // The finalizer detaches the native callbacks so native code does not keep calling
            // delegates owned by a collected wrapper.
            UnsubscribeNativeEvents();
        }

        /// <summary>
        /// Native functions of <see cref="PropertyString"/>.
        /// </summary>
        private static class Native
        {
            /// <summary>
            /// The prefix for all native functions exported by this type. 
            /// </summary>
            public const string TypePrefix = "Ixbera_Common_Binding_PropertyString_";

            /// <summary>
            /// Subscribes native event <see cref="IPropertyString.ValueExpired"/>
            /// to allocated <see cref="PropertyString"/> instance.
            /// </summary>
            /// <param name="handleSelf">Handle of the target <see cref="PropertyString"/> instance.</param>
            /// <param name="handler">Handler to subscribe.</param>
            [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "SubscribeValueExpired")]
            public static extern void SubscribeValueExpired(
                    IntPtr /*>>>*/ handleSelf, ValueExpiredCallback handler);

            /// <summary>
            /// Unsubscribes native event <see cref="IPropertyString.ValueExpired"/>
            /// to allocated <see cref="PropertyString"/> instance.
            /// </summary>
            /// <param name="handleSelf">Handle of the target <see cref="PropertyString"/> instance.</param>
            /// <param name="handler">Handler to unsubscribe.</param>
            [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "UnsubscribeValueExpired")]
            public static extern void UnsubscribeValueExpired(
                    IntPtr /*>>>*/ handleSelf, ValueExpiredCallback handler);

            /// <summary>
            /// Subscribes native event <see cref="IPropertyString.ValueChanged"/>
            /// to allocated <see cref="PropertyString"/> instance.
            /// </summary>
            /// <param name="handleSelf">Handle of the target <see cref="PropertyString"/> instance.</param>
            /// <param name="handler">Handler to subscribe.</param>
            [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "SubscribeValueChanged")]
            public static extern void SubscribeValueChanged(
                    IntPtr /*>>>*/ handleSelf, ValueChangedCallback handler);

            /// <summary>
            /// Unsubscribes native event <see cref="IPropertyString.ValueChanged"/>
            /// to allocated <see cref="PropertyString"/> instance.
            /// </summary>
            /// <param name="handleSelf">Handle of the target <see cref="PropertyString"/> instance.</param>
            /// <param name="handler">Handler to unsubscribe.</param>
            [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "UnsubscribeValueChanged")]
            public static extern void UnsubscribeValueChanged(
                    IntPtr /*>>>*/ handleSelf, ValueChangedCallback handler);

            /// <summary>
            /// Fetches <see cref="IPropertyString.Length"/> of allocated <see cref="PropertyString"/> instance.
            /// </summary>
            /// <param name="handleSelf">Handle of the target <see cref="PropertyString"/> instance.</param>
            [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "GetLength")]
            public static extern UInt64 GetLength(
                    IntPtr /*>>>*/ handleSelf);

            /// <summary>
            /// Fetches <see cref="IPropertyString.Value"/> of allocated <see cref="PropertyString"/> instance.
            /// </summary>
            /// <param name="handleSelf">Handle of the target <see cref="PropertyString"/> instance.</param>
            [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "GetValue")]
            public static extern IntPtr /*string*/ GetValue(
                    IntPtr /*>>>*/ handleSelf);

            /// <summary>
            /// Assigns a new <see cref="IPropertyString.Value"/> to allocated <see cref="PropertyString"/> instance.
            /// </summary>
            /// <param name="handleSelf">Handle of the target <see cref="PropertyString"/> instance.</param>
            /// <param name="stringPointer">Pointer to a UTF-8 null-terminated string.</param>
            [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "SetValue")]
            public static extern void SetValue(
                    IntPtr /*>>>*/ handleSelf,
                    IntPtr /*string*/ stringPointer);

            /// <summary>
            /// Fetches <see cref="IPropertyString.Pattern"/> of allocated <see cref="PropertyString"/> instance.
            /// </summary>
            /// <param name="handleSelf">Handle of the target <see cref="PropertyString"/> instance.</param>
            [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "GetPattern")]
            public static extern IntPtr /*string*/ GetPattern(
                    IntPtr /*>>>*/ handleSelf);

            /// <summary>
            /// Assigns a new <see cref="IPropertyString.Pattern"/> to allocated <see cref="PropertyString"/> instance.
            /// </summary>
            /// <param name="handleSelf">Handle of the target <see cref="PropertyString"/> instance.</param>
            /// <param name="stringPointer">Pointer to a UTF-8 null-terminated string.</param>
            [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "SetPattern")]
            public static extern void SetPattern(
                    IntPtr /*>>>*/ handleSelf,
                    IntPtr /*string*/ stringPointer);

            /// <summary>
            /// Fetches <see cref="IPropertyString.Match"/> of allocated <see cref="PropertyString"/> instance.
            /// </summary>
            /// <param name="handleSelf">Handle of the target <see cref="PropertyString"/> instance.</param>
            [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "GetMatch")]
            public static extern Logical GetMatch(
                    IntPtr /*>>>*/ handleSelf);

            /// <summary>
            /// Assigns a new <see cref="IPropertyString.Match"/> to allocated <see cref="PropertyString"/> instance.
            /// </summary>
            /// <param name="handleSelf">Handle of the target <see cref="PropertyString"/> instance.</param>
            /// <param name="value">The value object to assign.</param>
            [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "SetMatch")]
            public static extern void SetMatch(
                    IntPtr /*>>>*/ handleSelf,
                    Logical value);

            /// <summary>
            /// Fetches <see cref="IPropertyString.Multiline"/> of allocated <see cref="PropertyString"/> instance.
            /// </summary>
            /// <param name="handleSelf">Handle of the target <see cref="PropertyString"/> instance.</param>
            [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "GetMultiline")]
            public static extern Logical GetMultiline(
                    IntPtr /*>>>*/ handleSelf);

            /// <summary>
            /// Assigns a new <see cref="IPropertyString.Multiline"/> to allocated <see cref="PropertyString"/> instance.
            /// </summary>
            /// <param name="handleSelf">Handle of the target <see cref="PropertyString"/> instance.</param>
            /// <param name="value">The value object to assign.</param>
            [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "SetMultiline")]
            public static extern void SetMultiline(
                    IntPtr /*>>>*/ handleSelf,
                    Logical value);

            /// <summary>
            /// Allocates a new instance of <see cref="PropertyString"/>.
            /// </summary>
            /// <returns>Handle of the allocated native instance.</returns>
            [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "Instantiate")]
            public static extern IntPtr /*Ixbera::Common::Binding::PropertyString* >>>*/ Instantiate();

            /// <summary>
            /// Upacasts an instance of <see cref="PropertyString"/> to <see cref="Property"/>.
            /// </summary>
            /// <param name="handleSelf">Handle of the target <see cref="PropertyString"/> instance.</param>
            /// <returns>Handle of the resulting upcast instance.</returns>
            [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "Upcast")]
            public static extern IntPtr /*Ixbera::Common::Binding::PropertyString* >>>*/ Upcast(
                    IntPtr /*>>>*/ handleSelf);

            /// <summary>
            /// Delegate type for native event hook <see cref="SubscribeValueExpired(
            /// IntPtr, ValueExpiredCallback)"/>.
            /// </summary>
            /// <param name="currentValue">Pointer to a UTF-8 null-terminated <see cref="IPropertyString.Value"/>.</param>
            /// <param name="futureValue">Pointer to a UTF-8 null-terminated <see cref="IPropertyString.Value"/>.</param>
            public delegate void ValueExpiredCallback(
                    IntPtr /*string*/ currentValue,
                    IntPtr /*string*/ futureValue);

            /// <summary>
            /// Delegate type for native event hook <see cref="SubscribeValueChanged(
            /// IntPtr, ValueChangedCallback)"/>.
            /// </summary>
            /// <param name="previousValue">Pointer to a UTF-8 null-terminated <see cref="IPropertyString.Value"/>.</param>
            /// <param name="currentValue">Pointer to a UTF-8 null-terminated <see cref="IPropertyString.Value"/>.</param>
            public delegate void ValueChangedCallback(
                    IntPtr /*string*/ previousValue,
                    IntPtr /*string*/ currentValue);
        }
    }
}
