/*
 * Wraps a native 3x3 natural-number matrix property from Ixbera.Common.dll so managed code can
 * read, write and observe it. Value reads and writes go straight through P/Invoke on NativeHandle.
 * Native value-expired and value-changed notifications are passed on as the managed ValueExpired
 * and ValueChanged events. The constructor also wraps each of the nine native element properties
 * as a PropertyNatural. The static constructor registers a factory that builds this wrapper around
 * an existing native handle.
 */
using System;
using System.Runtime.InteropServices;
using Ixbera;
using Ixbera.Base;
using Ixbera.Base.Binding;
using Ixbera.Base.Math;

namespace Ixbera.Interop.Common.Binding
{
    public class PropertyNatural3x3 : PropertyMatrix, IPropertyNatural3x3
    {
        #pragma warning disable 1591

        private ValueExpiredHandler<Natural3x3> _ValueExpired;
        private ValueChangedHandler<Natural3x3> _ValueChanged;
        public event ValueExpiredHandler<Natural3x3> ValueExpired { add { _ValueExpired += value; } remove { _ValueExpired -= value; } }
        public event ValueChangedHandler<Natural3x3> ValueChanged { add { _ValueChanged += value; } remove { _ValueChanged -= value; } }
        public IntPtr NativeHandle { get; }
        public IProperty<Natural3x3> Source { get; set; }
        /// <summary>
        /// Nothing is cached: each get and set is a native call, so two reads can differ if the
        /// native side changes in between.
        /// </summary>
        public Natural3x3 Value { get { return Native.GetValue(NativeHandle); } set { Native.SetValue(NativeHandle, value); } }
        public IPropertyNatural Component11 { get; }
        public IPropertyNatural Component12 { get; }
        public IPropertyNatural Component13 { get; }
        public IPropertyNatural Component21 { get; }
        public IPropertyNatural Component22 { get; }
        public IPropertyNatural Component23 { get; }
        public IPropertyNatural Component31 { get; }
        public IPropertyNatural Component32 { get; }
        public IPropertyNatural Component33 { get; }

        public override IProperty[] Components { get; }

        /// <summary>
        /// This is the untyped entry point from the base class. An argument that is not a
        /// Natural3x3 makes the cast throw InvalidCastException before any native call is made.
        /// </summary>
        public override void Set(object value) { Value = (Natural3x3)value; }
        public override object Get() { return Value; }

        /// <summary>
        /// The delegates given to native code are kept in fields because a marshaled function
        /// pointer stays valid only while its delegate is reachable. The unsubscribe calls must
        /// also pass back these same instances.
        /// </summary>
        private Native.ValueExpiredCallback _NativeValueExpired;
        private Native.ValueChangedCallback _NativeValueChanged;
        private void SubscribeNativeEvents()
        {
            // The native (current, future) and (previous, current) pairs are forwarded in that
            // order to the event args, with this as the sender.
            _NativeValueExpired = (c, f) => { _ValueExpired?.Invoke(this, new ValueExpiredArgs<Natural3x3>(c, f)); };
            Native.SubscribeValueExpired(NativeHandle, _NativeValueExpired);
            _NativeValueChanged = (p, c) => { _ValueChanged?.Invoke(this, new ValueChangedArgs<Natural3x3>(p, c)); };
            Native.SubscribeValueChanged(NativeHandle, _NativeValueChanged);
        }
        private void UnsubscribeNativeEvents()
        {
            Native.UnsubscribeValueExpired(NativeHandle, _NativeValueExpired);
            _NativeValueExpired = null;
            Native.UnsubscribeValueChanged(NativeHandle, _NativeValueChanged);
            _NativeValueChanged = null;
        }

        private static SharedObject Create(IntPtr nativeHandle)
        {
            return new PropertyNatural3x3(nativeHandle);
        }

        public PropertyNatural3x3() : this(Native.Instantiate()) { }

        /// <summary>
        /// The base class receives the handle converted by Native.Upcast, while NativeHandle keeps
        /// the original handle that all of this class's native calls use.
        /// </summary>
        public PropertyNatural3x3(IntPtr nativeHandle) : base(Native.Upcast(nativeHandle))
        {
            NativeHandle = nativeHandle;
            // This must follow the NativeHandle assignment, since subscribing passes that handle
            // to native code.
            SubscribeNativeEvents();
            // Element indices are row-major: ComponentRC uses (R-1)*3 + (C-1), so Component23 is
            // 1*3 + 2 = 5 and Component33 is 8.
            Component11 = new PropertyNatural(Native.GetComponent(NativeHandle, 0));
            Component12 = new PropertyNatural(Native.GetComponent(NativeHandle, 1));
            Component13 = new PropertyNatural(Native.GetComponent(NativeHandle, 2));
            Component21 = new PropertyNatural(Native.GetComponent(NativeHandle, 3));
            Component22 = new PropertyNatural(Native.GetComponent(NativeHandle, 4));
            Component23 = new PropertyNatural(Native.GetComponent(NativeHandle, 5));
            Component31 = new PropertyNatural(Native.GetComponent(NativeHandle, 6));
            Component32 = new PropertyNatural(Native.GetComponent(NativeHandle, 7));
            Component33 = new PropertyNatural(Native.GetComponent(NativeHandle, 8));
            // Components lists the elements in the same index order 0 to 8, so Components[i]
            // matches GetComponent index i.
            Components = new IProperty[] { Component11, Component12, Component13, Component21, Component22, Component23, Component31, Component32, Component33 };
        }

        /// <summary>
        /// The static constructor runs before the type is first used, so the factory is registered
        /// only once this class has been touched.
        /// </summary>
        static PropertyNatural3x3()
        {
            SharedTypeRegistry.RegisterFactory("PropertyNatural3x3", Create);
        }

        ~PropertyNatural3x3()
        {
            UnsubscribeNativeEvents();
        }

        private static class Native
        {
            public const string LibraryName = "Ixbera.Common.dll";
            /// <summary>
            /// Each entry point name is this prefix plus the method name, for example
            /// Ixbera_Common_Binding_PropertyNatural3x3_GetValue.
            /// </summary>
            public const string TypePrefix = "Ixbera_Common_Binding_PropertyNatural3x3_";
            public delegate void ValueChangedCallback(Natural3x3 previousValue, Natural3x3 currentValue);
            public delegate void ValueExpiredCallback(Natural3x3 currentValue, Natural3x3 futureValue);
            [DllImport(LibraryName, EntryPoint = TypePrefix + "SubscribeValueExpired")]
            public static extern void SubscribeValueExpired(IntPtr handleSelf, ValueExpiredCallback handler);
            [DllImport(LibraryName, EntryPoint = TypePrefix + "UnsubscribeValueExpired")]
            public static extern void UnsubscribeValueExpired(IntPtr handleSelf, ValueExpiredCallback handler);

            [DllImport(LibraryName, EntryPoint = TypePrefix + "SubscribeValueChanged")]
            public static extern void SubscribeValueChanged(IntPtr handleSelf, ValueChangedCallback handler);
            [DllImport(LibraryName, EntryPoint = TypePrefix + "UnsubscribeValueChanged")]
            public static extern void UnsubscribeValueChanged(IntPtr handleSelf, ValueChangedCallback handler);

            [DllImport(LibraryName, EntryPoint = TypePrefix + "GetValue")]
            public static extern Natural3x3 GetValue(IntPtr handleSelf);
            [DllImport(LibraryName, EntryPoint = TypePrefix + "SetValue")]
            public static extern void SetValue(IntPtr handleSelf, Natural3x3 value);

            [DllImport(LibraryName, EntryPoint = TypePrefix + "GetComponent")]
            public static extern IntPtr GetComponent(IntPtr handleSelf, ulong index);

            // statics
            [DllImport(LibraryName, EntryPoint = TypePrefix + "Instantiate")]
            public static extern IntPtr Instantiate();
            [DllImport(LibraryName, EntryPoint = TypePrefix + "Upcast")]
            public static extern IntPtr Upcast(IntPtr handleSelf);
        }
    }
}
