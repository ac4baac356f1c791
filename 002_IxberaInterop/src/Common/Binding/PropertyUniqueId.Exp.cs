namespace Ixbera.Interop.Common.Binding
{
    using System;
    using System.ComponentModel;
    using System.Runtime.InteropServices;
    using Ixbera.Base;
    using Ixbera.Base.Binding;

    /// <summary>
    /// Managed wrapper of a native unique id property.
    /// </summary>
    public class PropertyUniqueId : Property, IPropertyUniqueId
    {
        /// <summary>
        /// Managed listeners are kept here and raised from the native callbacks below, so adding or
        /// removing one never calls into the native library.
        /// </summary>
        private ValueExpiredHandler<UniqueId> _ValueExpired;
        private ValueChangedHandler<UniqueId> _ValueChanged;
        /// <summary>
        /// The native callbacks are held in fields so the delegates stay reachable while native
        /// holds their function pointers.
        /// </summary>
        private Native.ValueExpiredCallback _NativeValueExpired;
        private Native.ValueChangedCallback _NativeValueChanged;

        /// <summary>
        /// Raised before the value changes.
        /// </summary>
        public event ValueExpiredHandler<UniqueId> ValueExpired
        {
            add { _ValueExpired += value; }
            remove { _ValueExpired -= value; }
        }

        /// <summary>
        /// Raised after the value has changed.
        /// </summary>
        public event ValueChangedHandler<UniqueId> ValueChanged
        {
            add { _ValueChanged += value; }
            remove { _ValueChanged -= value; }
        }

        /// <summary>
        /// Handle of the native <see cref="PropertyUniqueId"/> instance.
        /// </summary>
        public IntPtr NativeHandle { get; }

        /// <summary>
        /// Source property of this property.
        /// </summary>
        public IProperty<UniqueId> Source { get; set; }

        /// <summary>
        /// The unique id value.
        /// </summary>
        public UniqueId Value
        {
            // The UniqueId is marshalled by value across the boundary.
            get { return Native.GetValue(NativeHandle); }
            set { Native.SetValue(NativeHandle, value); }
        }

        /// <summary>
        /// Command that opens an input dialog for editing the id.
        /// </summary>
        public ICommand EditCommand { get; }

        /// <summary>
        /// Command that copies the id to the system clipboard.
        /// </summary>
        public ICommand CopyToClipboardCommand { get; }

        /// <inheritdoc/>
        public override void Set(object value)
        {
            // A value of another type throws InvalidCastException here.
            Value = (UniqueId)value;
        }

        /// <inheritdoc/>
        public override object Get()
        {
            return Value;
        }

        /// <summary>
        /// Copies the canonical form of the value to the system clipboard.
        /// </summary>
        public void CopyToClipboard()
        {
            // The id is read from native at the time of the call, so the clipboard gets the
            // current value in canonical text form.
            Application.Instance.Platform.CopyToClipboard(Value.ToCanonicalFormat());
        }

        /// <summary>
        /// This must only run after NativeHandle is assigned, because both subscribe calls pass it
        /// to native.
        /// </summary>
        private void SubscribeNativeEvents()
        {
            _NativeValueExpired = (c, f) => _ValueExpired?.Invoke(this, new ValueExpiredArgs<UniqueId>(c, f));
            // The field is assigned before this call so the same delegate instance can be passed
            // again when unsubscribing.
            Native.SubscribeValueExpired(NativeHandle, _NativeValueExpired);
            _NativeValueChanged = (p, c) => _ValueChanged?.Invoke(this, new ValueChangedArgs<UniqueId>(p, c));
            Native.SubscribeValueChanged(NativeHandle, _NativeValueChanged);
        }

        /// <summary>
        /// The same delegate instances that were subscribed are passed back; the fields are cleared
        /// only after that.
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
            return new PropertyUniqueId(nativeHandle);
        }

        /// <summary>
        /// This keeps the edit command's visibility in step with Editable after construction, where
        /// it was set only once.
        /// </summary>
        private void HandlePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Changes to other members are ignored here.
            if (e.PropertyName == nameof(Editable))
            {
                ((IFeature)EditCommand).Visible = Editable;
            }
        }

        /// <summary>
        /// Allocates a new native instance and wraps it.
        /// </summary>
        public PropertyUniqueId() : this(Native.Instantiate())
        {
        }

        /// <summary>
        /// Wraps an existing native instance.
        /// </summary>
        /// <param name="nativeHandle">Handle of the native <see cref="PropertyUniqueId"/> instance.</param>
        public PropertyUniqueId(IntPtr nativeHandle) : base(Native.Upcast(nativeHandle))
        {
            // NativeHandle is assigned before anything else so that subscribing and Editable can
            // use the native instance.
            NativeHandle = nativeHandle;
            SubscribeNativeEvents();
            // Visible takes the state of Editable at construction; later changes reach it through
            // HandlePropertyChanged.
            EditCommand = new Command
            {
                Caption = "Edit",
                Description = "Opens an input dialog for editing this id.",
                Glyph = GlyphType.ItemEdit,
                Visible = Editable,
            };
            // The copy command runs CopyToClipboard, so it always copies the value current at the
            // time it runs.
            CopyToClipboardCommand = new Command
            {
                Caption = "Copy To Clipboard",
                Description = "Copies the value of this id to the system clipboard.",
                Glyph = GlyphType.ItemDuplicate,
                Action = CopyToClipboard,
            };
            // The handler is attached only after both commands exist, because it casts
            // EditCommand.
            PropertyChanged += HandlePropertyChanged;
        }

        static PropertyUniqueId()
        {
            // Registration runs once, when the type is first used, under the key
            // "PropertyUniqueId".
            SharedTypeRegistry.RegisterFactory(nameof(PropertyUniqueId), Create);
        }

        ~PropertyUniqueId()
        {
            // The finalizer detaches the native callbacks so native code does not call delegates
            // owned by a collected wrapper.
            UnsubscribeNativeEvents();
        }

        /// <summary>
        /// Native functions of <see cref="PropertyUniqueId"/>.
        /// </summary>
        private static class Native
        {
            /// <summary>
            /// The prefix for all native functions exported by this type.
            /// </summary>
            public const string TypePrefix = "Ixbera_Common_Binding_PropertyUniqueId_";

            /// <summary>
            /// Subscribes native event <see cref="IPropertyUniqueId.ValueExpired"/>
            /// to allocated <see cref="PropertyUniqueId"/> instance.
            /// </summary>
            /// <param name="handleSelf">Handle of the target <see cref="PropertyUniqueId"/> instance.</param>
            /// <param name="handler">Handler to subscribe.</param>
            [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "SubscribeValueExpired")]
            public static extern void SubscribeValueExpired(
                    IntPtr /*>>>*/ handleSelf, ValueExpiredCallback handler);

            /// <summary>
            /// Unsubscribes native event <see cref="IPropertyUniqueId.ValueExpired"/>
            /// to allocated <see cref="PropertyUniqueId"/> instance.
            /// </summary>
            /// <param name="handleSelf">Handle of the target <see cref="PropertyUniqueId"/> instance.</param>
            /// <param name="handler">Handler to unsubscribe.</param>
            [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "UnsubscribeValueExpired")]
            public static extern void UnsubscribeValueExpired(
                    IntPtr /*>>>*/ handleSelf, ValueExpiredCallback handler);

            /// <summary>
            /// Subscribes native event <see cref="IPropertyUniqueId.ValueChanged"/>
            /// to allocated <see cref="PropertyUniqueId"/> instance.
            /// </summary>
            /// <param name="handleSelf">Handle of the target <see cref="PropertyUniqueId"/> instance.</param>
            /// <param name="handler">Handler to subscribe.</param>
            [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "SubscribeValueChanged")]
            public static extern void SubscribeValueChanged(
                    IntPtr /*>>>*/ handleSelf, ValueChangedCallback handler);

            /// <summary>
            /// Unsubscribes native event <see cref="IPropertyUniqueId.ValueChanged"/>
            /// to allocated <see cref="PropertyUniqueId"/> instance.
            /// </summary>
            /// <param name="handleSelf">Handle of the target <see cref="PropertyUniqueId"/> instance.</param>
            /// <param name="handler">Handler to unsubscribe.</param>
            [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "UnsubscribeValueChanged")]
            public static extern void UnsubscribeValueChanged(
                    IntPtr /*>>>*/ handleSelf, ValueChangedCallback handler);

            /// <summary>
            /// Fetches <see cref="IPropertyUniqueId.Value"/> of allocated <see cref="PropertyUniqueId"/> instance.
            /// </summary>
            /// <param name="handleSelf">Handle of the target <see cref="PropertyUniqueId"/> instance.</param>
            [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "GetValue")]
            public static extern UniqueId GetValue(
                    IntPtr /*>>>*/ handleSelf);

            /// <summary>
            /// Assigns a new <see cref="IPropertyUniqueId.Value"/> to allocated <see cref="PropertyUniqueId"/>
            /// instance.
            /// </summary>
            /// <param name="handleSelf">Handle of the target <see cref="PropertyUniqueId"/> instance.</param>
            /// <param name="value">The value object to assign.</param>
            [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "SetValue")]
            public static extern void SetValue(
                    IntPtr /*>>>*/ handleSelf,
                    UniqueId value);

            /// <summary>
            /// Allocates a new instance of <see cref="PropertyUniqueId"/>.
            /// </summary>
            /// <returns>Handle of the allocated native instance.</returns>
            [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "Instantiate")]
            public static extern IntPtr /*Ixbera::Common::Binding::PropertyUniqueId* >>>*/ Instantiate();

            /// <summary>
            /// Upacasts an instance of <see cref="PropertyUniqueId"/> to <see cref="Property"/>.
            /// </summary>
            /// <param name="handleSelf">Handle of the target <see cref="PropertyUniqueId"/> instance.</param>
            /// <returns>Handle of the resulting upcast instance.</returns>
            [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "Upcast")]
            public static extern IntPtr /*Ixbera::Common::Binding::PropertyUniqueId* >>>*/ Upcast(
                    IntPtr /*>>>*/ handleSelf);

            /// <summary>
            /// Delegate type for native event hook <see cref="SubscribeValueExpired(
            /// IntPtr, ValueExpiredCallback)"/>.
            /// </summary>
            /// <param name="currentValue"><see cref="UniqueId"/> object.</param>
            /// <param name="futureValue"><see cref="UniqueId"/> object.</param>
            public delegate void ValueExpiredCallback(UniqueId currentValue, UniqueId futureValue);

            /// <summary>
            /// Delegate type for native event hook <see cref="SubscribeValueChanged(
            /// IntPtr, ValueChangedCallback)"/>.
            /// </summary>
            /// <param name="previousValue"><see cref="UniqueId"/> object.</param>
            /// <param name="currentValue"><see cref="UniqueId"/> object.</param>
            public delegate void ValueChangedCallback(UniqueId previousValue, UniqueId currentValue);
        }
    }
}
