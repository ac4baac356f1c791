/*
 * Wraps a native two-component integer vector property through a handle and P/Invoke calls. Expiry
 * and change notifications are relayed into managed events the same way as in the scalar wrapper.
 * Besides whole-value access through Value, the constructor asks native code for each component's
 * handle and wraps each one as a PropertyInteger, exposed by name and through the Components
 * array. A static constructor registers a factory under the class name for wrapping existing
 * handles, and the finalizer detaches the callbacks set up during construction.
 */
using System;
using System.Runtime.InteropServices;
using Ixbera.Base.Binding;
using Ixbera.Base;
using Ixbera.Base.Math;

namespace Ixbera.Interop.Common.Binding
{
    public class PropertyInteger2 : PropertyVector, IPropertyInteger2
    {
        private static class Native
        {
            public const string TypePrefix = "Ixbera_Common_Binding_PropertyInteger2_";

            [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "SubscribeValueExpired")]
            public static extern void SubscribeValueExpired(IntPtr handleSelf, ValueExpiredCallback handler);

            [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "UnsubscribeValueExpired")]
            public static extern void UnsubscribeValueExpired(IntPtr handleSelf, ValueExpiredCallback handler);

            [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "SubscribeValueChanged")]
            public static extern void SubscribeValueChanged(IntPtr handleSelf, ValueChangedCallback handler);

            [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "UnsubscribeValueChanged")]
            public static extern void UnsubscribeValueChanged(IntPtr handleSelf, ValueChangedCallback handler);

            /// <summary>
            /// Integer2 crosses the native boundary by value in both directions, so its managed
            /// layout has to match what the native functions expect.
            /// </summary>
            [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "GetValue")]
            public static extern Integer2 GetValue(IntPtr handleSelf);

            [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "SetValue")]
            public static extern void SetValue(IntPtr handleSelf, Integer2 value);

            /// <summary>
            /// Returns the handle of one component's own native property; the constructor calls it
            /// with indices 0 and 1.
            /// </summary>
            [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "GetComponent")]
            public static extern IntPtr GetComponent(IntPtr handleSelf, UInt64 index);

            [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "Instantiate")]
            public static extern IntPtr Instantiate();

            [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "Upcast")]
            public static extern IntPtr Upcast(IntPtr handleSelf);
            
            /// <summary>
            /// Current then future for expiry, previous then current for change; the relaying
            /// lambdas pass them to the event args in that order.
            /// </summary>
            public delegate void ValueExpiredCallback(Integer2 currentValue, Integer2 futureValue);
            public delegate void ValueChangedCallback(Integer2 previousValue, Integer2 currentValue);
        }

        /// <summary>
        /// Handlers are stored in a private field that the relay lambdas read at fire time, so
        /// handlers added after construction are still called.
        /// </summary>
        public event ValueExpiredHandler<Integer2> ValueExpired
        {
            add { _ValueExpired += value; }
            remove { _ValueExpired -= value; }
        }

        private ValueExpiredHandler<Integer2> _ValueExpired;

        public event ValueChangedHandler<Integer2> ValueChanged
        {
            add { _ValueChanged += value; }
            remove { _ValueChanged -= value; }
        }

        private ValueChangedHandler<Integer2> _ValueChanged;

        public IntPtr NativeHandle { get; }

        public IProperty<Integer2> Source { get; set; }

        /// <summary>
        /// Each access makes a native call and moves the whole vector by value; changing a copy
        /// obtained from the getter does not reach native code until it is assigned back.
        /// </summary>
        public Integer2 Value
        {
            get => Native.GetValue(NativeHandle);
            set => Native.SetValue(NativeHandle, value);
        }

        /// <summary>
        /// Each component is its own PropertyInteger wrapper with its own ValueExpired and
        /// ValueChanged events, separate from this vector's events.
        /// </summary>
        public IPropertyInteger Component1 { get; }

        public IPropertyInteger Component2 { get; }

        public override IProperty[] Components { get; }

        /// <summary>
        /// Unboxes to Integer2, so the boxed object has to be exactly an Integer2; any other type
        /// throws InvalidCastException.
        /// </summary>
        public override void Set(object value) => Value = (Integer2) value;
        public override object Get() => Value;

        /// <summary>
        /// Fields keep the callback delegates reachable while native code holds them, and give the
        /// unsubscribe calls the same instances that were subscribed.
        /// </summary>
        private Native.ValueExpiredCallback _NativeValueExpired;

        private Native.ValueChangedCallback _NativeValueChanged;

        private void SubscribeNativeEvents()
        {
            _NativeValueExpired = (c, f) => { _ValueExpired?.Invoke(this, new ValueExpiredArgs<Integer2>(c, f)); };
            Native.SubscribeValueExpired(NativeHandle, _NativeValueExpired);

            _NativeValueChanged = (p, c) => { _ValueChanged?.Invoke(this, new ValueChangedArgs<Integer2>(p, c)); };
            Native.SubscribeValueChanged(NativeHandle, _NativeValueChanged);
        }

        private void UnsubscribeNativeEvents()
        {
            Native.UnsubscribeValueExpired(NativeHandle, _NativeValueExpired);
            _NativeValueExpired = null;

            Native.UnsubscribeValueChanged(NativeHandle, _NativeValueChanged);
            _NativeValueChanged = null;
        }

        private static SharedObject Create(IntPtr nativeHandle) => new PropertyInteger2(nativeHandle);

        public PropertyInteger2() : this(Native.Instantiate())
        {
        }

        /// <summary>
        /// NativeHandle is set first because both SubscribeNativeEvents and GetComponent use it;
        /// the base class gets the upcast handle.
        /// </summary>
        public PropertyInteger2(IntPtr nativeHandle) : base(Native.Upcast(nativeHandle))
        {
            NativeHandle = nativeHandle;
            SubscribeNativeEvents();
            // Index 0 becomes Component1 and index 1 Component2, and Components keeps that order,
            // so Components[1] is Component2.
            Component1 = new PropertyInteger(Native.GetComponent(NativeHandle, 0));
            Component2 = new PropertyInteger(Native.GetComponent(NativeHandle, 1));
            Components = new IProperty[] {Component1, Component2};
        }

        static PropertyInteger2()
        {
            // Runs once before first use of the type, registering Create under the string
            // "PropertyInteger2".
            SharedTypeRegistry.RegisterFactory(nameof(PropertyInteger2), Create);
        }

        ~PropertyInteger2()
        {
            UnsubscribeNativeEvents();
        }
    }
}
