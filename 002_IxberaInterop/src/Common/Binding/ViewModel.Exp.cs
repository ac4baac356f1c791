namespace Ixbera.Interop.Common.Binding
{
    using System;
    using System.ComponentModel;
    using System.Runtime.InteropServices;
    using Ixbera.Base;
    using Ixbera.Base.Binding;

    /// <summary>
    /// Managed wrapper of a native view model.
    /// </summary>
    public class ViewModel : SharedObject, IViewModel
    {
        /// <summary>
        /// Managed listeners are raised both from Set and RaisePropertyChanged and from the native
        /// member-changed callback.
        /// </summary>
        private PropertyChangedEventHandler _propertyChanged;
        /// <summary>
        /// The native callback is held in a field so the delegate stays reachable while native
        /// holds its function pointer.
        /// </summary>
        private Native.MemberChangedCallback _nativeMemberChanged;

        /// <summary>
        /// Raised when a member of the view model has changed.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _propertyChanged += value; }
            remove { _propertyChanged -= value; }
        }

        /// <summary>
        /// Handle of the native <see cref="ViewModel"/> instance.
        /// </summary>
        public IntPtr NativeHandle { get; }

        /// <summary>
        /// Unique id of the view model.
        /// </summary>
        public UniqueId Id
        {
            // Id is read-only here, and each read fetches the value from native.
            get { return Native.GetId(NativeHandle); }
        }

        /// <summary>
        /// Name of the view model.
        /// </summary>
        public string Name
        {
            // The name is converted from and to UTF-8 on every access.
            get { return StringHelper.GetNativeUTF8(Native.GetName, NativeHandle); }
            set { StringHelper.SetNativeUTF8(Native.SetName, NativeHandle, value); }
        }

        internal static string FindDerivedTypename(IntPtr nativeHandle)
        {
            // The handle is upcast first because the SharedObject lookups expect the base handle,
            // not the view-model handle.
            return SharedObject.FindDerivedTypename(Native.Upcast(nativeHandle));
        }

        internal static IntPtr FindDerivedHandle(IntPtr nativeHandle)
        {
            return SharedObject.FindDerivedHandle(Native.Upcast(nativeHandle));
        }

        /// <summary>
        /// Assigns a value to a field and raises <see cref="PropertyChanged"/> if it differs.
        /// </summary>
        protected void Set<PropertyType>(ref PropertyType field, PropertyType value, [System.Runtime.CompilerServices.CallerMemberName] string name = "")
        {
            // object.Equals handles null on either side, and an unchanged value raises no event.
            // For example, setting "a" over "a" does nothing.
            if (!object.Equals(field, value))
            {
                field = value;
                RaisePropertyChanged(name);
            }
        }

        /// <summary>
        /// Raises <see cref="PropertyChanged"/> for the given member.
        /// </summary>
        protected void RaisePropertyChanged(string name)
        {
            // The name is passed through unchecked, and nothing is raised when no listener is
            // attached.
            _propertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        private void SubscribeNativeEvents()
        {
            // The native sender pointer is ignored; the event always reports this wrapper as the
            // sender, with the member name marshalled as a managed string.
            _nativeMemberChanged = (s, n) => _propertyChanged?.Invoke(this, new PropertyChangedEventArgs(n));
            // The field is assigned before this call so the same delegate instance can be passed
            // again when unsubscribing.
            Native.SubscribeMemberChanged(NativeHandle, _nativeMemberChanged);
        }

        private void UnsubscribeNativeEvents()
        {
            // The same delegate instance that was subscribed is passed back; the field is cleared
            // only after that.
            Native.UnsubscribeMemberChanged(NativeHandle, _nativeMemberChanged);
            _nativeMemberChanged = null;
        }

        /// <summary>
        /// Wraps an existing native instance.
        /// </summary>
        /// <param name="nativeHandle">Handle of the native <see cref="ViewModel"/> instance.</param>
        public ViewModel(IntPtr nativeHandle) : base(Native.Upcast(nativeHandle))
        {
            // NativeHandle must be set before subscribing, which passes it to native.
            NativeHandle = nativeHandle;
            SubscribeNativeEvents();
        }

        /// <inheritdoc/>
        protected override void OnReleaseHandle()
        {
            // The native callback is detached when the handle is released rather than in a
            // finalizer.
            base.OnReleaseHandle();
            UnsubscribeNativeEvents();
        }

        /// <summary>
        /// Native functions of <see cref="ViewModel"/>.
        /// </summary>
        private static class Native
        {
            /// <summary>
            /// The prefix for all native functions exported by this type. 
            /// </summary>
            public const string TypePrefix = "Ixbera_Common_Binding_ViewModel_";

            /// <summary>
            /// Subscribes native event <see cref="IViewModel.MemberChanged"/>
            /// to allocated <see cref="ViewModel"/> instance.
            /// </summary>
            /// <param name="handleSelf">Handle of the allocated <see cref="ViewModel"/> instance.</param>
            /// <param name="handler">Handler to subscribe.</param>
            [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "SubscribeMemberChanged")]
            public static extern IntPtr /*Ixbera::Common::Binding::IViewModel* >>>*/
                SubscribeMemberChanged(
                IntPtr /*>>>*/ handleSelf, MemberChangedCallback handler);

            /// <summary>
            /// Unsubscribes native event <see cref="IViewModel.MemberChanged"/>
            /// to allocated <see cref="ViewModel"/> instance.
            /// </summary>
            /// <param name="handleSelf">Handle of the allocated <see cref="ViewModel"/> instance.</param>
            /// <param name="handler">Handler to unsubscribe.</param>
            [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "UnsubscribeMemberChanged")]
            public static extern IntPtr /*Ixbera::Common::Binding::IViewModel* >>>*/
                UnsubscribeMemberChanged(
                IntPtr /*>>>*/ handleSelf, MemberChangedCallback handler);

            /// <summary>
            /// Fetches <see cref="IUniqueObject.Id"/> of allocated <see cref="ViewModel"/> instance.
            /// </summary>
            /// <param name="handleSelf">Handle of the allocated <see cref="ViewModel"/> instance.</param>
            [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "GetId")]
            public static extern UniqueId GetId(
                    IntPtr /*>>>*/ handleSelf);

            /// <summary>
            /// Fetches <see cref="INamedObject.Name"/> of allocated <see cref="ViewModel"/> instance.
            /// </summary>
            /// <param name="handleSelf">Handle of the allocated <see cref="ViewModel"/> instance.</param>
            [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "GetName")]
            public static extern IntPtr /*string*/ GetName(
                    IntPtr /*>>>*/ handleSelf);

            /// <summary>
            /// Assigns a new <see cref="INamedObject.Name"/> to allocated <see cref="ViewModel"/> instance.
            /// </summary>
            /// <param name="handleSelf">Handle of the allocated <see cref="ViewModel"/> instance.</param>
            /// <param name="stringPointer">Pointer to a UTF-8 null-terminated string.</param>
            [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "SetName")]
            public static extern void SetName(
                    IntPtr /*>>>*/ handleSelf,
                    IntPtr /*string*/ stringPointer);

            /// <summary>
            /// Upcasts a handle to the associated <see cref="ViewModel"/> instance to an instance of
            /// <see cref="SharedObject"/>.
            /// </summary>
            /// <param name="handleSelf">Target <see cref="ViewModel"/> instance.</param>
            [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "Upcast")]
            public static extern IntPtr /*Ixbera::Common::Binding::ViewModel* >>>*/ Upcast(
                    IntPtr /*>>>*/ handleSelf);

            // Native-to-Managed Bindings:

            /// <summary>
            /// Delegate type for native event hook <see cref="SubscribeMemberChanged(
            /// IntPtr, MemberChangedCallback)"/> and <see cref="UnsubscribeMemberChanged(
            /// IntPtr, MemberChangedCallback)"/>.
            /// </summary>
            /// <param name="sender">Calling <see cref="IViewModel"/> object.</param>
            /// <param name="memberName">Member name.</param>
            public delegate void MemberChangedCallback(
                    IntPtr /*>>>Ixbera::Common::Binding::IViewModel* >>>*/ sender,
                    string memberName);
        }
    }
}
