/*
 * Wraps a native property whose value is an opaque IntPtr, passing that pointer unchanged in both
 * directions with no cache or conversion. The constructor registers native expiry and change
 * callbacks that forward the raw pointers to the managed events, and the finalizer detaches them.
 * A static constructor registers a factory so native handles of this type can be wrapped by name.
 */
using System;
using System.Runtime.InteropServices;

using Ixbera.Base.Binding;

namespace Ixbera.Interop.Common.Binding
{
    public class PropertyHandle
    :   Property,
        IPropertyHandle
    {
        #region Native C API Imports

        /// <summary>
        /// P/Invoke bindings; every entry point name is TypePrefix plus the operation, matching the
        /// exported C symbols.
        /// </summary>
        static class Native
        {
            public const String TypePrefix =
                "Ixbera_Common_Binding_PropertyHandle_";

            [DllImport(
                "Ixbera.Common.dll",
                EntryPoint = TypePrefix + "SubscribeValueExpired")]
            public static extern void
            SubscribeValueExpired(
                IntPtr handleSelf,
                ValueExpiredCallback handler);

            [DllImport(
                "Ixbera.Common.dll",
                EntryPoint = TypePrefix + "UnsubscribeValueExpired")]
            public static extern void
            UnsubscribeValueExpired(
                IntPtr handleSelf,
                ValueExpiredCallback handler);

            [DllImport(
                "Ixbera.Common.dll",
                EntryPoint = TypePrefix + "SubscribeValueChanged")]
            public static extern void
            SubscribeValueChanged(
                IntPtr handleSelf,
                ValueChangedCallback handler);

            [DllImport(
                "Ixbera.Common.dll",
                EntryPoint = TypePrefix + "UnsubscribeValueChanged")]
            public static extern void
            UnsubscribeValueChanged(
                IntPtr handleSelf,
                ValueChangedCallback handler);

            [DllImport(
                "Ixbera.Common.dll",
                EntryPoint = TypePrefix + "GetValue")]
            public static extern IntPtr
            GetValue(
                IntPtr handleSelf);

            [DllImport(
                "Ixbera.Common.dll",
                EntryPoint = TypePrefix + "SetValue")]
            public static extern void
            SetValue(
                IntPtr handleSelf,
                IntPtr value);

            [DllImport(
                "Ixbera.Common.dll",
                EntryPoint = TypePrefix + "Instantiate")]
            public static extern IntPtr
            Instantiate();

            [DllImport(
                "Ixbera.Common.dll",
                EntryPoint = TypePrefix + "Upcast")]
            public static extern IntPtr
            Upcast(
                IntPtr handleSelf);

            /// <summary>
            /// Callback values are the stored pointers themselves and are forwarded without
            /// interpretation.
            /// </summary>
            public delegate void ValueExpiredCallback(
                    IntPtr currentValue,
                    IntPtr futureValue);

            public delegate void ValueChangedCallback(
                    IntPtr previousValue,
                    IntPtr currentValue);
        }

        #endregion // Native C API Imports

        #region Events

        event ValueExpiredHandler<IntPtr> _ValueExpired;
        public event ValueExpiredHandler<IntPtr> ValueExpired
        {
            add    { _ValueExpired += value; }
            remove { _ValueExpired -= value; }
        }

        event ValueChangedHandler<IntPtr> _ValueChanged;
        public event ValueChangedHandler<IntPtr> ValueChanged
        {
            add    { _ValueChanged += value; }
            remove { _ValueChanged -= value; }
        }

        /// <summary>
        /// Kept in fields so the delegates stay reachable while native code holds their pointers,
        /// and so the same instances can be unsubscribed.
        /// </summary>
        Native.ValueExpiredCallback _NativeValueExpired;
        Native.ValueChangedCallback _NativeValueChanged;

        void SubscribeNativeEvents()
        {
            // Both lambdas only raise the managed events; no managed state is touched.
            _NativeValueExpired = (currentValue, futureValue) =>
                _ValueExpired?.Invoke(this,
                        new ValueExpiredArgs<IntPtr>(
                            currentValue, futureValue));
            Native.SubscribeValueExpired(
                NativeHandle, _NativeValueExpired);

            _NativeValueChanged = (previousValue, currentValue) =>
                _ValueChanged?.Invoke(this,
                        new ValueChangedArgs<IntPtr>(
                            previousValue, currentValue));
            Native.SubscribeValueChanged(
                NativeHandle, _NativeValueChanged);
        }

        /// <summary>
        /// Passes back the delegate instances registered earlier, then releases the references.
        /// </summary>
        void UnsubscribeNativeEvents()
        {
            Native.UnsubscribeValueExpired(
                NativeHandle, _NativeValueExpired);
            _NativeValueExpired = null;

            Native.UnsubscribeValueChanged(
                NativeHandle, _NativeValueChanged);
            _NativeValueChanged = null;
        }

        #endregion // Events

        #region Properties

        public IntPtr NativeHandle { get; }
        public IProperty<IntPtr> Source { get; set; }

        /// <summary>
        /// Each access is a native call; the pointer is neither cached nor dereferenced here.
        /// </summary>
        public IntPtr Value
        {
            get => Native.GetValue(NativeHandle);
            set => Native.SetValue(NativeHandle, value);
        }

        #endregion // Properties

        #region IProperty implementation

        /// <summary>
        /// Unboxing needs a boxed IntPtr: null throws NullReferenceException and any other boxed
        /// type throws InvalidCastException.
        /// </summary>
        public override void Set(Object value)
        {
            Value = (IntPtr)value;
        }

        public override Object Get()
        {
            return Value;
        }

        #endregion // IProperty implementation

        #region Lifecycle

        /// <summary>
        /// Creates a new native object and wraps it through the handle constructor.
        /// </summary>
        public PropertyHandle()
        :   this(Native.Instantiate())
        {}

        /// <summary>
        /// The base gets the upcast pointer, while NativeHandle keeps the derived pointer for the
        /// type-specific calls.
        /// </summary>
        public PropertyHandle(IntPtr nativeHandle)
        :   base(Native.Upcast(nativeHandle))
        {
            NativeHandle = nativeHandle;
            SubscribeNativeEvents();
        }

        /// <summary>
        /// When the wrapper is finalized, the native callbacks are detached.
        /// </summary>
        ~PropertyHandle()
        {
            UnsubscribeNativeEvents();
        }

        #endregion // Lifecycle

        #region Registration

        /// <summary>
        /// Registry factory; it wraps an existing native handle without calling Instantiate.
        /// </summary>
        static SharedObject Create(IntPtr nativeHandle)
        {
            return new PropertyHandle(nativeHandle);
        }

        /// <summary>
        /// Runs once, before the type is first used, so the factory is registered only after
        /// something touches PropertyHandle.
        /// </summary>
        static PropertyHandle()
        {
            SharedTypeRegistry.RegisterFactory(
                nameof(PropertyHandle), Create);
        }

        #endregion // Registration
    }
}
