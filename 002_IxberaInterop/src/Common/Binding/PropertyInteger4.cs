/*
 * Wraps a native Integer4 property object from Ixbera.Common.dll as a managed vector property with
 * four integer components. The constructors store the native handle, pass its upcast form to the
 * PropertyVector base, subscribe native callbacks that turn expiry and change notifications into
 * this wrapper's events, and wrap the four component handles in PropertyInteger. Value always goes
 * through native calls, with nothing held locally. A type-name factory is registered statically so
 * native handles can be wrapped on demand, and the finalizer removes the native callbacks.
 */
using Ixbera.Base;
using Ixbera.Base.Math;
using Ixbera.Base.Binding;
using System;
using System.Runtime.InteropServices;

namespace Ixbera.Interop.Common.Binding
{
    public class PropertyInteger4 : PropertyVector, IPropertyInteger4
    {
        /// <summary>
        /// Handler lists kept on the managed side only; native code calls a single forwarding
        /// lambda that invokes whatever these hold when it fires.
        /// </summary>
        private ValueExpiredHandler<Integer4> _ValueExpired;
        private ValueChangedHandler<Integer4> _ValueChanged;

        private static class Native
        {
            public const string TypePrefix = "Ixbera_Common_Binding_PropertyInteger4_";
            [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + nameof(SubscribeValueExpired))]
            public static extern void SubscribeValueExpired(IntPtr handleSelf, ValueExpiredCallback handler);
            [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + nameof(UnsubscribeValueExpired))]
            public static extern void UnsubscribeValueExpired(IntPtr handleSelf, ValueExpiredCallback handler);
            [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + nameof(SubscribeValueChanged))]
            public static extern void SubscribeValueChanged(IntPtr handleSelf, ValueChangedCallback handler);
            [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + nameof(UnsubscribeValueChanged))]
            public static extern void UnsubscribeValueChanged(IntPtr handleSelf, ValueChangedCallback handler);
            [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + nameof(GetValue))]
            public static extern Integer4 GetValue(IntPtr handleSelf);
            [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + nameof(SetValue))]
            public static extern void SetValue(IntPtr handleSelf, Integer4 value);
            [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + nameof(GetComponent))]
            public static extern IntPtr GetComponent(IntPtr handleSelf, ulong index);
            [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + nameof(Instantiate))]
            public static extern IntPtr Instantiate();
            [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + nameof(Upcast))]
            public static extern IntPtr Upcast(IntPtr handleSelf);

            /// <summary>
            /// Expired carries the current value and the future one; changed carries the previous
            /// value and the current one.
            /// </summary>
            public delegate void ValueExpiredCallback(Integer4 currentValue, Integer4 futureValue);
            public delegate void ValueChangedCallback(Integer4 previousValue, Integer4 currentValue);
        }

        /// <summary>
        /// Keeping these delegates in fields stops the garbage collector from reclaiming callbacks
        /// that native code still holds, for as long as this wrapper is alive.
        /// </summary>
        private Native.ValueExpiredCallback _NativeValueExpired;
        private Native.ValueChangedCallback _NativeValueChanged;

        public event ValueExpiredHandler<Integer4> ValueExpired
        {
            add { _ValueExpired = (ValueExpiredHandler<Integer4>)Delegate.Combine(_ValueExpired, value); }
            // Removing a handler that was never added leaves the list as it was; removing the last
            // one sets it back to null.
            remove { _ValueExpired = (ValueExpiredHandler<Integer4>)Delegate.Remove(_ValueExpired, value); }
        }

        public event ValueChangedHandler<Integer4> ValueChanged
        {
            add { _ValueChanged = (ValueChangedHandler<Integer4>)Delegate.Combine(_ValueChanged, value); }
            remove { _ValueChanged = (ValueChangedHandler<Integer4>)Delegate.Remove(_ValueChanged, value); }
        }

        public IntPtr NativeHandle { get; }

        public IProperty<Integer4> Source { get; set; }

        public Integer4 Value
        {
            // Each access calls into native code, so the value seen is whatever native state holds
            // at that moment.
            get => Native.GetValue(NativeHandle);
            set => Native.SetValue(NativeHandle, value);
        }

        public IPropertyInteger Component1 { get; }

        public IPropertyInteger Component2 { get; }

        public IPropertyInteger Component3 { get; }

        public IPropertyInteger Component4 { get; }

        public override IProperty[] Components { get; }

        /// <summary>
        /// Needs a boxed Integer4; any other object type throws InvalidCastException from the cast.
        /// </summary>
        public override void Set(object value) => Value = (Integer4)value;

        public override object Get() => Value;

        private void SubscribeNativeEvents()
        {
            // Native notifications raised while no handler is attached are dropped by the ?.; the
            // wrapper itself is passed as sender.
            _NativeValueExpired = (c, f) => _ValueExpired?.Invoke(this, new ValueExpiredArgs<Integer4>(c, f));
            Native.SubscribeValueExpired(NativeHandle, _NativeValueExpired);
            _NativeValueChanged = (p, c) => _ValueChanged?.Invoke(this, new ValueChangedArgs<Integer4>(p, c));
            Native.SubscribeValueChanged(NativeHandle, _NativeValueChanged);
        }

        private void UnsubscribeNativeEvents()
        {
            // The stored delegate instances are the ones passed here, and the fields are cleared
            // once each is unsubscribed.
            Native.UnsubscribeValueExpired(NativeHandle, _NativeValueExpired);
            _NativeValueExpired = null;
            Native.UnsubscribeValueChanged(NativeHandle, _NativeValueChanged);
            _NativeValueChanged = null;
        }

        private static SharedObject Create(IntPtr nativeHandle)
            => new PropertyInteger4(nativeHandle);

        /// <summary>
        /// Creates a new native object, then takes the same path as wrapping an existing handle.
        /// </summary>
        public PropertyInteger4()
            : this(Native.Instantiate())
        { }

        /// <summary>
        /// Used directly and by Create; the base stores the upcast handle while NativeHandle keeps
        /// the one given here.
        /// </summary>
        public PropertyInteger4(IntPtr nativeHandle)
            : base(Native.Upcast(nativeHandle))
        {
            // Assigned before the subscription and GetComponent calls, which all pass NativeHandle
            // to native code.
            NativeHandle = nativeHandle;
            SubscribeNativeEvents();
            // Native indices 0 to 3 map to Component1 to Component4, and Components keeps the same
            // order so Components[k] wraps index k.
            Component1 = new PropertyInteger(Native.GetComponent(NativeHandle, 0));
            Component2 = new PropertyInteger(Native.GetComponent(NativeHandle, 1));
            Component3 = new PropertyInteger(Native.GetComponent(NativeHandle, 2));
            Component4 = new PropertyInteger(Native.GetComponent(NativeHandle, 3));
            Components = new IProperty[] { Component1, Component2, Component3, Component4 };
        }

        static PropertyInteger4()
        {
            // Runs once per type, before the first instance or static member use, making Create
            // reachable through the registry by the name PropertyInteger4.
            SharedTypeRegistry.RegisterFactory(nameof(PropertyInteger4), Create);
        }

        ~PropertyInteger4()
        {
            // Detaches both native callbacks when the wrapper is collected.
            UnsubscribeNativeEvents();
        }
    }
}
