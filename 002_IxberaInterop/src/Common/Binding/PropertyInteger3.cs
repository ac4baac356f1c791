/*
 * Wraps a native Integer3 property object from Ixbera.Common.dll as a managed property with three
 * integer components. Either constructor ends up holding the native handle, passes its upcast form
 * to the PropertyVector base, subscribes two native callbacks that re-raise ValueExpired and
 * ValueChanged on this object, and wraps each component handle in a PropertyInteger. Reads and
 * writes of Value go straight to native code, so no value is cached here. The static constructor
 * registers a factory so native handles can be wrapped by type name, and the finalizer detaches
 * the native callbacks.
 */
using Ixbera.Base;
using Ixbera.Base.Math;
using Ixbera.Base.Binding;
using System;
using System.Runtime.InteropServices;

namespace Ixbera.Interop.Common.Binding
{
    public class PropertyInteger3 : PropertyVector, IPropertyInteger3
    {
        /// <summary>
        /// Managed handler lists start null and are read by the callback lambdas each time a native
        /// event fires, so adding or removing handlers never needs a native call.
        /// </summary>
        private ValueExpiredHandler<Integer3> _ValueExpired;
        private ValueChangedHandler<Integer3> _ValueChanged;

        /// <summary>
        /// Entry points are built from TypePrefix plus the method name, so renaming any method here
        /// changes the symbol looked up in Ixbera.Common.dll.
        /// </summary>
        private static class Native
        {
            public const string TypePrefix = "Ixbera_Common_Binding_PropertyInteger3_";
            [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + nameof(SubscribeValueExpired))]
            public static extern void SubscribeValueExpired(IntPtr handleSelf, ValueExpiredCallback handler);
            [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + nameof(UnsubscribeValueExpired))]
            public static extern void UnsubscribeValueExpired(IntPtr handleSelf, ValueExpiredCallback handler);
            [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + nameof(SubscribeValueChanged))]
            public static extern void SubscribeValueChanged(IntPtr handleSelf, ValueChangedCallback handler);
            [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + nameof(UnsubscribeValueChanged))]
            public static extern void UnsubscribeValueChanged(IntPtr handleSelf, ValueChangedCallback handler);
            [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + nameof(GetValue))]
            public static extern Integer3 GetValue(IntPtr handleSelf);
            [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + nameof(SetValue))]
            public static extern void SetValue(IntPtr handleSelf, Integer3 value);
            [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + nameof(GetComponent))]
            public static extern IntPtr GetComponent(IntPtr handleSelf, ulong index);
            [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + nameof(Instantiate))]
            public static extern IntPtr Instantiate();
            [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + nameof(Upcast))]
            public static extern IntPtr Upcast(IntPtr handleSelf);

            /// <summary>
            /// Expiry passes the current value and the value about to replace it; change passes the
            /// old value and the new one.
            /// </summary>
            public delegate void ValueExpiredCallback(Integer3 currentValue, Integer3 futureValue);
            public delegate void ValueChangedCallback(Integer3 previousValue, Integer3 currentValue);
        }

        /// <summary>
        /// Hold the delegates handed to native code; a native copy of a callback is no reference to
        /// the garbage collector, so these fields keep the delegates reachable while this object
        /// lives.
        /// </summary>
        private Native.ValueExpiredCallback _NativeValueExpired;
        private Native.ValueChangedCallback _NativeValueChanged;

        public event ValueExpiredHandler<Integer3> ValueExpired
        {
            add { _ValueExpired = (ValueExpiredHandler<Integer3>)Delegate.Combine(_ValueExpired, value); }
            // Delegate.Remove returns the list unchanged when the handler is absent, and null once
            // the last handler is removed.
            remove { _ValueExpired = (ValueExpiredHandler<Integer3>)Delegate.Remove(_ValueExpired, value); }
        }

        public event ValueChangedHandler<Integer3> ValueChanged
        {
            add { _ValueChanged = (ValueChangedHandler<Integer3>)Delegate.Combine(_ValueChanged, value); }
            remove { _ValueChanged = (ValueChangedHandler<Integer3>)Delegate.Remove(_ValueChanged, value); }
        }

        public IntPtr NativeHandle { get; }

        public IProperty<Integer3> Source { get; set; }

        public Integer3 Value
        {
            // Every get and set crosses into native code, so two reads in a row can differ if
            // native state changes between them.
            get => Native.GetValue(NativeHandle);
            set => Native.SetValue(NativeHandle, value);
        }

        public IPropertyInteger Component1 { get; }

        public IPropertyInteger Component2 { get; }

        public IPropertyInteger Component3 { get; }

        public override IProperty[] Components { get; }

        /// <summary>
        /// An object that is not an Integer3 makes the cast throw InvalidCastException before
        /// native code is reached.
        /// </summary>
        public override void Set(object value) => Value = (Integer3)value;

        public override object Get() => Value;

        private void SubscribeNativeEvents()
        {
            // With no managed handlers the ?. turns a native notification into a no-op; the lambda
            // captures this so handlers receive the wrapper as sender.
            _NativeValueExpired = (c, f) => _ValueExpired?.Invoke(this, new ValueExpiredArgs<Integer3>(c, f));
            Native.SubscribeValueExpired(NativeHandle, _NativeValueExpired);
            _NativeValueChanged = (p, c) => _ValueChanged?.Invoke(this, new ValueChangedArgs<Integer3>(p, c));
            Native.SubscribeValueChanged(NativeHandle, _NativeValueChanged);
        }

        private void UnsubscribeNativeEvents()
        {
            // Passes the same delegate instances that were given at subscribe time, then clears
            // the fields.
            Native.UnsubscribeValueExpired(NativeHandle, _NativeValueExpired);
            _NativeValueExpired = null;
            Native.UnsubscribeValueChanged(NativeHandle, _NativeValueChanged);
            _NativeValueChanged = null;
        }

        private static SharedObject Create(IntPtr nativeHandle)
            => new PropertyInteger3(nativeHandle);

        /// <summary>
        /// Creates a fresh native object and wraps it through the IntPtr constructor.
        /// </summary>
        public PropertyInteger3()
            : this(Native.Instantiate())
        { }

        /// <summary>
        /// Also used by Create to wrap a handle that already exists; the base receives the upcast
        /// handle while NativeHandle keeps the original.
        /// </summary>
        public PropertyInteger3(IntPtr nativeHandle)
            : base(Native.Upcast(nativeHandle))
        {
            // Must be assigned first, since the subscription and component lookups below all pass
            // NativeHandle to native code.
            NativeHandle = nativeHandle;
            SubscribeNativeEvents();
            // Indices 0, 1 and 2 map to Component1, Component2 and Component3, and Components
            // lists them in that order.
            Component1 = new PropertyInteger(Native.GetComponent(NativeHandle, 0));
            Component2 = new PropertyInteger(Native.GetComponent(NativeHandle, 1));
            Component3 = new PropertyInteger(Native.GetComponent(NativeHandle, 2));
            Components = new IProperty[] { Component1, Component2, Component3 };
        }

        static PropertyInteger3()
        {
            // A static constructor runs once, before the first instance or static member use, so
            // the factory is only registered after the type has been touched.
            SharedTypeRegistry.RegisterFactory(nameof(PropertyInteger3), Create);
        }

        ~PropertyInteger3()
        {
            UnsubscribeNativeEvents();
        }
    }
}
