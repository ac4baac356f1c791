/*
 * Wraps a native enumeration property whose value is a ulong, and reads and writes that value
 * straight through to native code with no managed cache. Native expiry and change callbacks are
 * forwarded unchanged to the managed events. The legend string is marshalled through StringHelper
 * using the native getter and setter. The increment and decrement commands wrap command handles
 * fetched once from the native property, and a static constructor registers a factory under the
 * class name.
 */
using System;
using System.Runtime.InteropServices;

using Ixbera.Base.Binding;

namespace Ixbera.Interop.Common.Binding
{
    public class PropertyEnumeration
    :   Property,
        IPropertyEnumeration
    {
        #region Native C API Imports

        /// <summary>
        /// P/Invoke bindings; entry point names are TypePrefix plus the operation, so the prefix
        /// must match the exported symbols.
        /// </summary>
        static class Native
        {
            public const String TypePrefix =
                "Ixbera_Common_Binding_PropertyEnumeration_";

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
            public static extern ulong
            GetValue(
                IntPtr handleSelf);

            [DllImport(
                "Ixbera.Common.dll",
                EntryPoint = TypePrefix + "SetValue")]
            public static extern void
            SetValue(
                IntPtr handleSelf,
                ulong value);

            /// <summary>
            /// The legend is exchanged as a string pointer; StringHelper receives these two
            /// functions and performs the UTF-8 conversion around them.
            /// </summary>
            [DllImport(
                "Ixbera.Common.dll",
                EntryPoint = TypePrefix + "GetLegend")]
            public static extern IntPtr
            GetLegend(
                IntPtr handleSelf);

            [DllImport(
                "Ixbera.Common.dll",
                EntryPoint = TypePrefix + "SetLegend")]
            public static extern void
            SetLegend(
                IntPtr handleSelf,
                IntPtr stringPointer);

            /// <summary>
            /// These return native command handles that the constructor wraps in managed Command
            /// objects.
            /// </summary>
            [DllImport(
                "Ixbera.Common.dll",
                EntryPoint = TypePrefix + "GetIncrementCommand")]
            public static extern IntPtr
            GetIncrementCommand(
                IntPtr handleSelf);

            [DllImport(
                "Ixbera.Common.dll",
                EntryPoint = TypePrefix + "GetDecrementCommand")]
            public static extern IntPtr
            GetDecrementCommand(
                IntPtr handleSelf);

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
            /// Values arrive as plain ulong numbers, so the callbacks need no conversion helper.
            /// </summary>
            public delegate void ValueExpiredCallback(
                    ulong currentValue,
                    ulong futureValue);

            public delegate void ValueChangedCallback(
                    ulong previousValue,
                    ulong currentValue);
        }

        #endregion // Native C API Imports

        #region Events

        event ValueExpiredHandler<ulong> _ValueExpired;
        public event ValueExpiredHandler<ulong> ValueExpired
        {
            add    { _ValueExpired += value; }
            remove { _ValueExpired -= value; }
        }

        event ValueChangedHandler<ulong> _ValueChanged;
        public event ValueChangedHandler<ulong> ValueChanged
        {
            add    { _ValueChanged += value; }
            remove { _ValueChanged -= value; }
        }

        /// <summary>
        /// Held in fields to keep the delegates reachable while native code holds pointers to them,
        /// and so the same instances can be unsubscribed.
        /// </summary>
        Native.ValueExpiredCallback _NativeValueExpired;
        Native.ValueChangedCallback _NativeValueChanged;

        void SubscribeNativeEvents()
        {
            // The numbers are forwarded exactly as native supplied them; no managed state is
            // updated here.
            _NativeValueExpired = (currentValue, futureValue) =>
                _ValueExpired?.Invoke(this,
                        new ValueExpiredArgs<ulong>(
                            currentValue, futureValue));
            Native.SubscribeValueExpired(
                NativeHandle, _NativeValueExpired);

            _NativeValueChanged = (previousValue, currentValue) =>
                _ValueChanged?.Invoke(this,
                        new ValueChangedArgs<ulong>(
                            previousValue, currentValue));
            Native.SubscribeValueChanged(
                NativeHandle, _NativeValueChanged);
        }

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
        public IProperty<ulong> Source { get; set; }

        /// <summary>
        /// An ordinary managed auto-property with no native call; it reports whatever type was last
        /// assigned.
        /// </summary>
        public Type Type { get; set; }

        /// <summary>
        /// No cache: each read and write is a native call, so two reads in a row query native
        /// twice.
        /// </summary>
        public ulong Value
        {
            get => Native.GetValue(NativeHandle);
            set => Native.SetValue(NativeHandle, value);
        }

        public String Legend
        {
            // StringHelper is handed the native getter or setter plus the handle and does the
            // string marshalling itself.
            get => StringHelper.GetNativeUTF8(Native.GetLegend, NativeHandle);
            set => StringHelper.SetNativeUTF8(Native.SetLegend, NativeHandle, value);
        }

        /// <summary>
        /// Read-only; set once in the constructor and never replaced.
        /// </summary>
        public ICommand IncrementCommand { get; }
        public ICommand DecrementCommand { get; }

        #endregion // Properties

        #region IProperty implementation

        /// <summary>
        /// Unboxing needs a boxed ulong exactly: a boxed int 3 throws InvalidCastException and null
        /// throws NullReferenceException.
        /// </summary>
        public override void Set(Object value)
        {
            Value = (ulong)value;
        }

        public override Object Get()
        {
            return Value;
        }

        #endregion // IProperty implementation

        #region Lifecycle

        /// <summary>
        /// Creates a new native enumeration property and wraps it through the handle constructor.
        /// </summary>
        public PropertyEnumeration()
        :   this(Native.Instantiate())
        {}

        /// <summary>
        /// The base receives the upcast pointer, while NativeHandle keeps the derived pointer used
        /// by the entry points above.
        /// </summary>
        public PropertyEnumeration(IntPtr nativeHandle)
        :   base(Native.Upcast(nativeHandle))
        {
            NativeHandle = nativeHandle;
            // Callbacks are registered before the command handles are fetched; neither step
            // depends on the other.
            SubscribeNativeEvents();

            // Each managed Command wraps a handle owned by the native property, fetched once here.
            IncrementCommand =
                new Command(Native.GetIncrementCommand(NativeHandle));
            DecrementCommand =
                new Command(Native.GetDecrementCommand(NativeHandle));
        }

        /// <summary>
        /// When the wrapper is finalized, the native callbacks are detached.
        /// </summary>
        ~PropertyEnumeration()
        {
            UnsubscribeNativeEvents();
        }

        #endregion // Lifecycle

        #region Registration

        /// <summary>
        /// Factory for the registry; it wraps an existing native handle instead of instantiating a
        /// new one.
        /// </summary>
        static SharedObject Create(IntPtr nativeHandle)
        {
            return new PropertyEnumeration(nativeHandle);
        }

        /// <summary>
        /// Runs once, before the type is first used, so registration happens only after something
        /// touches PropertyEnumeration.
        /// </summary>
        static PropertyEnumeration()
        {
            SharedTypeRegistry.RegisterFactory(
                nameof(PropertyEnumeration), Create);
        }

        #endregion // Registration
    }
}
