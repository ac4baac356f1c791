/*
 * Wraps a native integer property behind a managed class, reaching it through a handle and
 * P/Invoke calls into Ixbera.Common.dll. Reads and writes of Value go straight to native code with
 * no managed copy. The native side's expiry and change notifications are relayed into the managed
 * ValueExpired and ValueChanged events. A static constructor registers a factory so an existing
 * native handle can be wrapped by type name, and the finalizer detaches the native callbacks that
 * construction attached.
 */
using System;
using System.Runtime.InteropServices;
using Ixbera.Base.Binding;
using Ixbera.Base;

namespace Ixbera.Interop.Common.Binding
{
    public class PropertyInteger : PropertyScalar, IPropertyInteger
    {
        private static class Native
        {
            /// <summary>
            /// Each entry point is this prefix plus the function name, so GetValue binds to
            /// Ixbera_Common_Binding_PropertyInteger_GetValue.
            /// </summary>
            public const string TypePrefix = "Ixbera_Common_Binding_PropertyInteger_";

            [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "SubscribeValueExpired")]
            public static extern void SubscribeValueExpired(IntPtr handleSelf, ValueExpiredCallback handler);

            [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "UnsubscribeValueExpired")]
            public static extern void UnsubscribeValueExpired(IntPtr handleSelf, ValueExpiredCallback handler);

            [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "SubscribeValueChanged")]
            public static extern void SubscribeValueChanged(IntPtr handleSelf, ValueChangedCallback handler);

            [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "UnsubscribeValueChanged")]
            public static extern void UnsubscribeValueChanged(IntPtr handleSelf, ValueChangedCallback handler);

            [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "GetValue")]
            public static extern long GetValue(IntPtr handleSelf);

            [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "SetValue")]
            public static extern void SetValue(IntPtr handleSelf, long value);

            [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "Instantiate")]
            public static extern IntPtr Instantiate();

            [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "Upcast")]
            public static extern IntPtr Upcast(IntPtr handleSelf);

            /// <summary>
            /// Argument order is current then future for expiry and previous then current for
            /// change, and the relaying lambdas keep that order in the event args.
            /// </summary>
            public delegate void ValueExpiredCallback(long currentValue, long futureValue);
            public delegate void ValueChangedCallback(long previousValue, long currentValue);
        }

        /// <summary>
        /// Handlers go into a private delegate field, which the native relay lambdas read each time
        /// they fire, so a handler added after construction still receives notifications.
        /// </summary>
        public event ValueExpiredHandler<long> ValueExpired
        {
            add { _ValueExpired += value; }
            remove { _ValueExpired -= value; }
        }

        private ValueExpiredHandler<long> _ValueExpired;

        public event ValueChangedHandler<long> ValueChanged
        {
            add { _ValueChanged += value; }
            remove { _ValueChanged -= value; }
        }

        private ValueChangedHandler<long> _ValueChanged;

        public IntPtr NativeHandle { get; }

        public IProperty<long> Source { get; set; }

        public long Value
        {
            // Every read calls into native code, so two reads in a row can differ if the native
            // value changed between them.
            get => Native.GetValue(NativeHandle);
            set => Native.SetValue(NativeHandle, value);
        }

        /// <summary>
        /// Unboxes straight to long, so a boxed int such as (object)5 throws InvalidCastException
        /// while (object)5L succeeds.
        /// </summary>
        public override void Set(object value) => Value = (long) value;
        public override object Get() => Value;

        /// <summary>
        /// Keeping the delegates in fields keeps them reachable while native code holds them as
        /// callbacks, and lets the unsubscribe calls pass the same instances that were subscribed.
        /// </summary>
        private Native.ValueExpiredCallback _NativeValueExpired;

        private Native.ValueChangedCallback _NativeValueChanged;

        private void SubscribeNativeEvents()
        {
            // With no managed handler attached the field is null and the notification is dropped.
            _NativeValueExpired = (c, f) => { _ValueExpired?.Invoke(this, new ValueExpiredArgs<long>(c, f)); };
            Native.SubscribeValueExpired(NativeHandle, _NativeValueExpired);

            _NativeValueChanged = (p, c) => { _ValueChanged?.Invoke(this, new ValueChangedArgs<long>(p, c)); };
            Native.SubscribeValueChanged(NativeHandle, _NativeValueChanged);
        }

        private void UnsubscribeNativeEvents()
        {
            Native.UnsubscribeValueExpired(NativeHandle, _NativeValueExpired);
            _NativeValueExpired = null;

            Native.UnsubscribeValueChanged(NativeHandle, _NativeValueChanged);
            _NativeValueChanged = null;
        }

        private static SharedObject Create(IntPtr nativeHandle) => new PropertyInteger(nativeHandle);

        public PropertyInteger() : this(Native.Instantiate())
        {
        }

        /// <summary>
        /// NativeHandle is assigned before SubscribeNativeEvents because that method passes it to
        /// native code; the base class receives the upcast handle instead.
        /// </summary>
        public PropertyInteger(IntPtr nativeHandle) : base(Native.Upcast(nativeHandle))
        {
            NativeHandle = nativeHandle;
            SubscribeNativeEvents();
        }

        /// <summary>
        /// Runs once before the type is first used, registering Create under the string
        /// "PropertyInteger".
        /// </summary>
        static PropertyInteger()
        {
            SharedTypeRegistry.RegisterFactory(nameof(PropertyInteger), Create);
        }

        ~PropertyInteger()
        {
            UnsubscribeNativeEvents();
        }
    }
}
