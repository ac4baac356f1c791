/*
 * Wraps a native 2x2 integer matrix property through a handle and P/Invoke calls. Native expiry
 * and change notifications are relayed into managed events, as in the scalar and vector wrappers.
 * The constructor fetches a handle for each of the four entries by index and wraps each one as a
 * PropertyInteger, exposed by name and in the Components array in the same order. A static
 * constructor registers a factory under the class name so existing handles can be wrapped, and the
 * finalizer detaches the native callbacks added at construction.
 */
using System;
using System.Runtime.InteropServices;
using Ixbera.Base.Binding;
using Ixbera.Base;
using Ixbera.Base.Math;

namespace Ixbera.Interop.Common.Binding
{
    public class PropertyInteger2x2 : PropertyMatrix, IPropertyInteger2x2
    {
        private static class Native
        {
            /// <summary>
            /// Entry points are this prefix plus the function name, so SetValue binds to
            /// Ixbera_Common_Binding_PropertyInteger2x2_SetValue.
            /// </summary>
            public const string TypePrefix = "Ixbera_Common_Binding_PropertyInteger2x2_";

            [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "SubscribeValueExpired")]
            public static extern void SubscribeValueExpired(IntPtr handleSelf, ValueExpiredCallback handler);

            [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "UnsubscribeValueExpired")]
            public static extern void UnsubscribeValueExpired(IntPtr handleSelf, ValueExpiredCallback handler);

            [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "SubscribeValueChanged")]
            public static extern void SubscribeValueChanged(IntPtr handleSelf, ValueChangedCallback handler);

            [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "UnsubscribeValueChanged")]
            public static extern void UnsubscribeValueChanged(IntPtr handleSelf, ValueChangedCallback handler);

            /// <summary>
            /// Integer2x2 is passed by value in both directions, so its managed layout has to match
            /// the one the native functions use.
            /// </summary>
            [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "GetValue")]
            public static extern Integer2x2 GetValue(IntPtr handleSelf);

            [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "SetValue")]
            public static extern void SetValue(IntPtr handleSelf, Integer2x2 value);

            /// <summary>
            /// Returns the handle of one entry's own native property; the constructor asks for
            /// indices 0 through 3.
            /// </summary>
            [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "GetComponent")]
            public static extern IntPtr GetComponent(IntPtr handleSelf, UInt64 index);

            [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "Instantiate")]
            public static extern IntPtr Instantiate();

            [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "Upcast")]
            public static extern IntPtr Upcast(IntPtr handleSelf);
            
            /// <summary>
            /// Expiry passes current then future, change passes previous then current, and the
            /// relaying lambdas forward them in that order.
            /// </summary>
            public delegate void ValueExpiredCallback(Integer2x2 currentValue, Integer2x2 futureValue);
            public delegate void ValueChangedCallback(Integer2x2 previousValue, Integer2x2 currentValue);
        }

        /// <summary>
        /// The private field behind this event is read by the relay lambda each time native code
        /// fires, so handlers added later are still called.
        /// </summary>
        public event ValueExpiredHandler<Integer2x2> ValueExpired
        {
            add { _ValueExpired += value; }
            remove { _ValueExpired -= value; }
        }

        private ValueExpiredHandler<Integer2x2> _ValueExpired;

        public event ValueChangedHandler<Integer2x2> ValueChanged
        {
            add { _ValueChanged += value; }
            remove { _ValueChanged -= value; }
        }

        private ValueChangedHandler<Integer2x2> _ValueChanged;

        public IntPtr NativeHandle { get; }

        public IProperty<Integer2x2> Source { get; set; }

        /// <summary>
        /// Every get and set is a native call moving the whole matrix by value; editing the
        /// returned copy changes nothing until it is assigned back.
        /// </summary>
        public Integer2x2 Value
        {
            get => Native.GetValue(NativeHandle);
            set => Native.SetValue(NativeHandle, value);
        }

        /// <summary>
        /// Each entry is a separate PropertyInteger wrapper with its own events, distinct from this
        /// matrix's ValueExpired and ValueChanged.
        /// </summary>
        public IPropertyInteger Component11 { get; }

        public IPropertyInteger Component12 { get; }

        public IPropertyInteger Component21 { get; }

        public IPropertyInteger Component22 { get; }

        public override IProperty[] Components { get; }

        /// <summary>
        /// Unboxes to Integer2x2, so only a boxed Integer2x2 is accepted; any other type throws
        /// InvalidCastException.
        /// </summary>
        public override void Set(object value) => Value = (Integer2x2) value;
        public override object Get() => Value;

        /// <summary>
        /// Stored so the delegates stay reachable while native code holds them, and so
        /// unsubscribing passes the same instances.
        /// </summary>
        private Native.ValueExpiredCallback _NativeValueExpired;

        private Native.ValueChangedCallback _NativeValueChanged;

        private void SubscribeNativeEvents()
        {
            _NativeValueExpired = (c, f) => { _ValueExpired?.Invoke(this, new ValueExpiredArgs<Integer2x2>(c, f)); };
            Native.SubscribeValueExpired(NativeHandle, _NativeValueExpired);

            _NativeValueChanged = (p, c) => { _ValueChanged?.Invoke(this, new ValueChangedArgs<Integer2x2>(p, c)); };
            Native.SubscribeValueChanged(NativeHandle, _NativeValueChanged);
        }

        private void UnsubscribeNativeEvents()
        {
            Native.UnsubscribeValueExpired(NativeHandle, _NativeValueExpired);
            _NativeValueExpired = null;

            Native.UnsubscribeValueChanged(NativeHandle, _NativeValueChanged);
            _NativeValueChanged = null;
        }

        private static SharedObject Create(IntPtr nativeHandle) => new PropertyInteger2x2(nativeHandle);

        public PropertyInteger2x2() : this(Native.Instantiate())
        {
        }

        /// <summary>
        /// NativeHandle is assigned first because subscription and every GetComponent call use it;
        /// the base constructor receives the upcast handle.
        /// </summary>
        public PropertyInteger2x2(IntPtr nativeHandle) : base(Native.Upcast(nativeHandle))
        {
            NativeHandle = nativeHandle;
            SubscribeNativeEvents();
            // Indices 0, 1, 2 and 3 are wrapped as Component11, Component12, Component21 and
            // Component22, and Components lists them in that order, so Components[2] is
            // Component21.
            Component11 = new PropertyInteger(Native.GetComponent(NativeHandle, 0));
            Component12 = new PropertyInteger(Native.GetComponent(NativeHandle, 1));
            Component21 = new PropertyInteger(Native.GetComponent(NativeHandle, 2));
            Component22 = new PropertyInteger(Native.GetComponent(NativeHandle, 3));
            Components = new IProperty[] {Component11, Component12, Component21, Component22};
        }

        static PropertyInteger2x2()
        {
            // Runs once before the type is first used, registering Create under the string
            // "PropertyInteger2x2".
            SharedTypeRegistry.RegisterFactory(nameof(PropertyInteger2x2), Create);
        }

        /// <summary>
        /// Unsubscribes with the stored delegates and then clears them.
        /// </summary>
        ~PropertyInteger2x2()
        {
            UnsubscribeNativeEvents();
        }
    }
}
