namespace Ixbera.Interop.Common.Binding
{
    using System;
    using System.Runtime.InteropServices;
    using Ixbera.Base;
    using Ixbera.Base.Binding;

    /// <summary>
    /// Managed wrapper of a native timestamp property.
    /// </summary>
    public class PropertyTimestamp : Property, IPropertyTimestamp
    {
        /// <summary>
        /// Managed listeners are kept here and raised from the native callbacks below, so adding or
        /// removing one never calls into the native library.
        /// </summary>
        private ValueExpiredHandler<Timestamp> _ValueExpired;
        private ValueChangedHandler<Timestamp> _ValueChanged;
        /// <summary>
        /// The native callbacks are held in fields so the delegates stay reachable while the native
        /// side keeps their function pointers; a delegate that was collected would leave native
        /// calling freed memory.
        /// </summary>
        private Native.ValueExpiredCallback _NativeValueExpired;
        private Native.ValueChangedCallback _NativeValueChanged;

        /// <summary>
        /// Raised before the value changes.
        /// </summary>
        public event ValueExpiredHandler<Timestamp> ValueExpired
        {
            add { _ValueExpired += value; }
            remove { _ValueExpired -= value; }
        }

        /// <summary>
        /// Raised after the value has changed.
        /// </summary>
        public event ValueChangedHandler<Timestamp> ValueChanged
        {
            add { _ValueChanged += value; }
            remove { _ValueChanged -= value; }
        }

        /// <summary>
        /// Handle of the native <see cref="PropertyTimestamp"/> instance.
        /// </summary>
        public IntPtr NativeHandle { get; }

        /// <summary>
        /// Source property of this property.
        /// </summary>
        public IProperty<Timestamp> Source { get; set; }

        /// <summary>
        /// The timestamp value.
        /// </summary>
        public Timestamp Value
        {
            // The Timestamp is marshalled by value across the boundary, with no string conversion
            // involved.
            get { return Native.GetValue(NativeHandle); }
            set { Native.SetValue(NativeHandle, value); }
        }

        /// <summary>
        /// The textual form of the value.
        /// </summary>
        public string Text
        {
            // The text form is read as UTF-8 from native on every access and is not cached here.
            get { return StringHelper.GetNativeUTF8(Native.GetText, NativeHandle); }
            // Setting the text hands native a UTF-8 string, leaving native to interpret it.
            set { StringHelper.SetNativeUTF8(Native.SetText, NativeHandle, value); }
        }

        /// <inheritdoc/>
        public override void Set(object value)
        {
            // A value of another type throws InvalidCastException here.
            Value = (Timestamp)value;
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
            // The callback values are already Timestamp, so they go into the args without
            // conversion.
            _NativeValueExpired = (c, f) => _ValueExpired?.Invoke(this, new ValueExpiredArgs<Timestamp>(c, f));
            // The field is assigned before this call so the same delegate instance can be passed
            // again when unsubscribing.
            Native.SubscribeValueExpired(NativeHandle, _NativeValueExpired);
            _NativeValueChanged = (p, c) => _ValueChanged?.Invoke(this, new ValueChangedArgs<Timestamp>(p, c));
            Native.SubscribeValueChanged(NativeHandle, _NativeValueChanged);
        }

        /// <summary>
        /// The same delegate instances that were subscribed are passed back so native can match
        /// them; the fields are cleared only after that.
        /// </summary>
        private void UnsubscribeNativeEvents()
        {
            Native.UnsubscribeValueExpired(NativeHandle, _NativeValueExpired);
            _NativeValueExpired = null;
            Native.UnsubscribeValueChanged(NativeHandle, _NativeValueChanged);
            _NativeValueChanged = null;
        }

        /// <summary>
        /// This factory is registered under the type name, so a native instance can be wrapped by
        /// name.
        /// </summary>
        private static SharedObject Create(IntPtr nativeHandle)
        {
            return new PropertyTimestamp(nativeHandle);
        }

        /// <summary>
        /// Allocates a new native instance and wraps it.
        /// </summary>
        public PropertyTimestamp() : this(Native.Instantiate())
        {
        }

        /// <summary>
        /// Wraps an existing native instance.
        /// </summary>
        /// <param name="nativeHandle">Handle of the native <see cref="PropertyTimestamp"/> instance.</param>
        public PropertyTimestamp(IntPtr nativeHandle) : base(Native.Upcast(nativeHandle))
        {
            // NativeHandle keeps the handle of the derived type; the base class receives the
            // upcast handle.
            NativeHandle = nativeHandle;
            SubscribeNativeEvents();
        }

        static PropertyTimestamp()
        {
            // Registration runs once, when the type is first used, under the key
            // "PropertyTimestamp".
            SharedTypeRegistry.RegisterFactory(nameof(PropertyTimestamp), Create);
        }

        ~PropertyTimestamp()
        {
            // The finalizer detaches the native callbacks so native code does not call delegates
            // owned by a collected wrapper.
            UnsubscribeNativeEvents();
        }

        /// <summary>
        /// Native functions of <see cref="PropertyTimestamp"/>.
        /// </summary>
        private static class Native
        {
            /// <summary>
            /// The prefix for all native functions exported by this type. 
            /// </summary>
            public const string TypePrefix = "Ixbera_Common_Binding_PropertyTimestamp_";

            /// <summary>
            /// Subscribes native event <see cref="IPropertyTimestamp.ValueExpired"/>
            /// to allocated <see cref="PropertyTimestamp"/> instance.
            /// </summary>
            /// <param name="handleSelf">Handle of the target <see cref="PropertyTimestamp"/> instance.</param>
            /// <param name="handler">Handler to subscribe.</param>
            [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "SubscribeValueExpired")]
            public static extern void SubscribeValueExpired(
                    IntPtr /*>>>*/ handleSelf, ValueExpiredCallback handler);

            /// <summary>
            /// Unsubscribes native event <see cref="IPropertyTimestamp.ValueExpired"/>
            /// to allocated <see cref="PropertyTimestamp"/> instance.
            /// </summary>
            /// <param name="handleSelf">Handle of the target <see cref="PropertyTimestamp"/> instance.</param>
            /// <param name="handler">Handler to unsubscribe.</param>
            [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "UnsubscribeValueExpired")]
            public static extern void UnsubscribeValueExpired(
                    IntPtr /*>>>*/ handleSelf, ValueExpiredCallback handler);

            /// <summary>
            /// Subscribes native event <see cref="IPropertyTimestamp.ValueChanged"/>
            /// to allocated <see cref="PropertyTimestamp"/> instance.
            /// </summary>
            /// <param name="handleSelf">Handle of the target <see cref="PropertyTimestamp"/> instance.</param>
            /// <param name="handler">Handler to subscribe.</param>
            [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "SubscribeValueChanged")]
            public static extern void SubscribeValueChanged(
                    IntPtr /*>>>*/ handleSelf, ValueChangedCallback handler);

            /// <summary>
            /// Unsubscribes native event <see cref="IPropertyTimestamp.ValueChanged"/>
            /// to allocated <see cref="PropertyTimestamp"/> instance.
            /// </summary>
            /// <param name="handleSelf">Handle of the target <see cref="PropertyTimestamp"/> instance.</param>
            /// <param name="handler">Handler to unsubscribe.</param>
            [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "UnsubscribeValueChanged")]
            public static extern void UnsubscribeValueChanged(
                    IntPtr /*>>>*/ handleSelf, ValueChangedCallback handler);

            /// <summary>
            /// Fetches <see cref="IPropertyTimestamp.Value"/> of allocated <see cref="PropertyTimestamp"/> instance.
            /// </summary>
            /// <param name="handleSelf">Handle of the target <see cref="PropertyTimestamp"/> instance.</param>
            [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "GetValue")]
            public static extern Timestamp GetValue(
                    IntPtr /*>>>*/ handleSelf);

            /// <summary>
            /// Assigns a new <see cref="IPropertyTimestamp.Value"/> to allocated <see cref="PropertyTimestamp"/>
            /// instance.
            /// </summary>
            /// <param name="handleSelf">Handle of the target <see cref="PropertyTimestamp"/> instance.</param>
            /// <param name="value">The value object to assign.</param>
            [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "SetValue")]
            public static extern void SetValue(
                    IntPtr /*>>>*/ handleSelf,
                    Timestamp value);

            /// <summary>
            /// Fetches <see cref="IPropertyTimestamp.Text"/> of allocated <see cref="PropertyTimestamp"/> instance.
            /// </summary>
            /// <param name="handleSelf">Handle of the target <see cref="PropertyTimestamp"/> instance.</param>
            [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "GetText")]
            public static extern IntPtr /*string*/ GetText(
                    IntPtr /*>>>*/ handleSelf);

            /// <summary>
            /// Assigns a new <see cref="IPropertyTimestamp.Text"/> to allocated <see cref="PropertyTimestamp"/>
            /// instance.
            /// </summary>
            /// <param name="handleSelf">Handle of the target <see cref="PropertyTimestamp"/> instance.</param>
            /// <param name="stringPointer">Pointer to a UTF-8 null-terminated string.</param>
            [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "SetText")]
            public static extern void SetText(
                    IntPtr /*>>>*/ handleSelf,
                    IntPtr /*string*/ stringPointer);

            /// <summary>
            /// Allocates a new instance of <see cref="PropertyTimestamp"/>.
            /// </summary>
            /// <returns>Handle of the allocated native instance.</returns>
            [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "Instantiate")]
            public static extern IntPtr /*Ixbera::Common::Binding::PropertyTimestamp* >>>*/ Instantiate();

            /// <summary>
            /// Upacasts an instance of <see cref="PropertyTimestamp"/> to <see cref="Property"/>.
            /// </summary>
            /// <param name="handleSelf">Handle of the target <see cref="PropertyTimestamp"/> instance.</param>
            /// <returns>Handle of the resulting upcast instance.</returns>
            [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "Upcast")]
            public static extern IntPtr /*Ixbera::Common::Binding::PropertyTimestamp* >>>*/ Upcast(
                    IntPtr /*>>>*/ handleSelf);

            /// <summary>
            /// Delegate type for native event hook
            /// <see cref="SubscribeValueExpired(IntPtr, ValueExpiredCallback)"/>.
            /// </summary>
            /// <param name="currentValue"><see cref="Timestamp"/> object.</param>
            /// <param name="futureValue"><see cref="Timestamp"/> object.</param>
            public delegate void ValueExpiredCallback(Timestamp currentValue, Timestamp futureValue);

            /// <summary>
            /// Delegate type for native event hook
            /// <see cref="SubscribeValueChanged(IntPtr, ValueChangedCallback)"/>.
            /// </summary>
            /// <param name="previousValue"><see cref="Timestamp"/> object.</param>
            /// <param name="currentValue"><see cref="Timestamp"/> object.</param>
            public delegate void ValueChangedCallback(Timestamp previousValue, Timestamp currentValue);
        }
    }
}
