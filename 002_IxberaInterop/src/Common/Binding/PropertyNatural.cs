/*
 * Wraps a native unsigned 64-bit property as a managed property. Value reads and writes go
 * directly to the native object on every access. The constructor stores the handle and connects
 * native expired and changed callbacks to the managed events, which are raised with this as
 * sender. The static constructor registers Create under "PropertyNatural", and the finalizer
 * detaches the callbacks.
 */
using System;
using System.Runtime.InteropServices;
using Ixbera.Base.Binding;

namespace Ixbera.Interop.Common.Binding
{
    public class PropertyNatural : PropertyScalar, Ixbera.Base.Binding.IPropertyNatural
    {
        private ValueExpiredHandler<ulong> _ValueExpired;
        public event ValueExpiredHandler<ulong> ValueExpired
        {
            add { _ValueExpired += value; }
            remove { _ValueExpired -= value; }
        }

        private ValueChangedHandler<ulong> _ValueChanged;
        public event ValueChangedHandler<ulong> ValueChanged
        {
            add { _ValueChanged += value; }
            remove { _ValueChanged -= value; }
        }

        public IntPtr NativeHandle { get; }

        public IProperty<ulong> Source { get; set; }
        /// <summary>
        /// No range check is done on the managed side; the full ulong range 0 to
        /// 18446744073709551615 is passed through to native code.
        /// </summary>
        public ulong Value { get { return Native.GetValue(NativeHandle); } set { Native.SetValue(NativeHandle, value); } }

        /// <summary>
        /// Unboxing needs a boxed ulong exactly. A boxed int such as 5 throws InvalidCastException,
        /// even though 5 fits in a ulong.
        /// </summary>
        public override void Set(object value) { Value = (ulong)value; }
        public override object Get() { return Value; }

        /// <summary>
        /// Held in fields so the GC keeps the delegates alive while native code holds their
        /// function pointers.
        /// </summary>
        private Native.ValueExpiredCallback _NativeValueExpired;
        private Native.ValueChangedCallback _NativeValueChanged;

        private void SubscribeNativeEvents()
        {
            // Argument order matches the native delegates: current then future for expired,
            // previous then current for changed.
            _NativeValueExpired = (ulong c, ulong f) => _ValueExpired?.Invoke(this, new ValueExpiredArgs<ulong>(c, f));
            Native.SubscribeValueExpired(NativeHandle, _NativeValueExpired);
            _NativeValueChanged = (ulong p, ulong c) => _ValueChanged?.Invoke(this, new ValueChangedArgs<ulong>(p, c));
            Native.SubscribeValueChanged(NativeHandle, _NativeValueChanged);
        }

        private void UnsubscribeNativeEvents()
        {
            // Unsubscribes with the same instances that were subscribed, then clears the fields.
            Native.UnsubscribeValueExpired(NativeHandle, _NativeValueExpired);
            _NativeValueExpired = null;
            Native.UnsubscribeValueChanged(NativeHandle, _NativeValueChanged);
            _NativeValueChanged = null;
        }

        private static SharedObject Create(System.IntPtr nativeHandle) => new PropertyNatural(nativeHandle);

        public PropertyNatural() : this(Native.Instantiate()) { }

        /// <summary>
        /// The upcast handle goes to PropertyScalar, and the original handle is kept for this
        /// class's calls.
        /// </summary>
        public PropertyNatural(System.IntPtr nativeHandle) : base(Native.Upcast(nativeHandle))
        {
            NativeHandle = nativeHandle;
            SubscribeNativeEvents();
        }

        /// <summary>
        /// Registration happens on first use of the type, not at program start.
        /// </summary>
        static PropertyNatural()
        {
            SharedTypeRegistry.RegisterFactory("PropertyNatural", Create);
        }

        /// <summary>
        /// Finalizer detaches both native callbacks.
        /// </summary>
        ~PropertyNatural()
        {
            UnsubscribeNativeEvents();
        }

        private static class Native
        {
            public const string TypePrefix = "Ixbera_Common_Binding_PropertyNatural_";
            [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "SubscribeValueExpired")] public static extern void SubscribeValueExpired(IntPtr handleSelf, ValueExpiredCallback handler);
            [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "UnsubscribeValueExpired")] public static extern void UnsubscribeValueExpired(IntPtr handleSelf, ValueExpiredCallback handler);
            [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "SubscribeValueChanged")] public static extern void SubscribeValueChanged(IntPtr handleSelf, ValueChangedCallback handler);
            [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "UnsubscribeValueChanged")] public static extern void UnsubscribeValueChanged(IntPtr handleSelf, ValueChangedCallback handler);
            [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "GetValue")] public static extern ulong GetValue(IntPtr handleSelf);
            [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "SetValue")] public static extern void SetValue(IntPtr handleSelf, ulong value);
            [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "Instantiate")] public static extern IntPtr Instantiate();
            [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "Upcast")] public static extern IntPtr Upcast(IntPtr handleSelf);
            public delegate void ValueExpiredCallback(ulong currentValue, ulong futureValue);
            public delegate void ValueChangedCallback(ulong previousValue, ulong currentValue);
        }
    }
}
