/*
 * Wraps a native four-element natural-number vector property from Ixbera.Common.dll. Value reads
 * and writes go through P/Invoke on NativeHandle. Native value-expired and value-changed callbacks
 * are raised again as the managed ValueExpired and ValueChanged events. The constructor wraps each
 * of the four native element properties as a PropertyNatural, and the static constructor registers
 * a factory that builds this wrapper around an existing handle.
 */
using System;
using System.Runtime.InteropServices;
using Ixbera;
using Ixbera.Base;
using Ixbera.Base.Binding;
using Ixbera.Base.Math;

namespace Ixbera.Interop.Common.Binding
{
    public class PropertyNatural4 : PropertyVector, IPropertyNatural4
    {
        #pragma warning disable 1591

        private ValueExpiredHandler<Natural4> _ValueExpired;
        private ValueChangedHandler<Natural4> _ValueChanged;
        /// <summary>
        /// The custom accessors add and remove handlers on the private delegate fields, which the
        /// native callbacks read when they fire.
        /// </summary>
        public event ValueExpiredHandler<Natural4> ValueExpired { add { _ValueExpired += value; } remove { _ValueExpired -= value; } }
        public event ValueChangedHandler<Natural4> ValueChanged { add { _ValueChanged += value; } remove { _ValueChanged -= value; } }
        public IntPtr NativeHandle { get; }
        public IProperty<Natural4> Source { get; set; }
        public Natural4 Value { get { return Native.GetValue(NativeHandle); } set { Native.SetValue(NativeHandle, value); } }
        public IPropertyNatural Component1 { get; }
        public IPropertyNatural Component2 { get; }
        public IPropertyNatural Component3 { get; }
        public IPropertyNatural Component4 { get; }

        public override IProperty[] Components { get; }

        public override void Set(object value) { Value = (Natural4)value; }
        /// <summary>
        /// Get boxes the value just fetched from native code; nothing is stored on the managed
        /// side.
        /// </summary>
        public override object Get() { return Value; }

        /// <summary>
        /// These are kept as fields so the garbage collector cannot reclaim a delegate whose
        /// function pointer native code still holds, and so unsubscribe can pass the same instance
        /// back.
        /// </summary>
        private Native.ValueExpiredCallback _NativeValueExpired;
        private Native.ValueChangedCallback _NativeValueChanged;
        private void SubscribeNativeEvents()
        {
            // With no managed handlers attached, the null-conditional call drops the notification
            // without creating event args.
            _NativeValueExpired = (c, f) => { _ValueExpired?.Invoke(this, new ValueExpiredArgs<Natural4>(c, f)); };
            Native.SubscribeValueExpired(NativeHandle, _NativeValueExpired);
            _NativeValueChanged = (p, c) => { _ValueChanged?.Invoke(this, new ValueChangedArgs<Natural4>(p, c)); };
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
            return new PropertyNatural4(nativeHandle);
        }

        /// <summary>
        /// Native.Instantiate creates a new native object, and the chained constructor then wraps
        /// it exactly as it would a supplied handle.
        /// </summary>
        public PropertyNatural4() : this(Native.Instantiate()) { }

        public PropertyNatural4(IntPtr nativeHandle) : base(Native.Upcast(nativeHandle))
        {
            NativeHandle = nativeHandle;
            // This runs after NativeHandle is set because both subscriptions pass that handle to
            // native code.
            SubscribeNativeEvents();
            // Indices 0 to 3 map to Component1 to Component4, so the index is n - 1, and
            // Components keeps the same order.
            Component1 = new PropertyNatural(Native.GetComponent(NativeHandle, 0));
            Component2 = new PropertyNatural(Native.GetComponent(NativeHandle, 1));
            Component3 = new PropertyNatural(Native.GetComponent(NativeHandle, 2));
            Component4 = new PropertyNatural(Native.GetComponent(NativeHandle, 3));
            Components = new IProperty[] { Component1, Component2, Component3, Component4 };
        }

        static PropertyNatural4()
        {
            // Registration happens in the static constructor, so the "PropertyNatural4" factory
            // exists only after the type has first been used.
            SharedTypeRegistry.RegisterFactory("PropertyNatural4", Create);
        }

        /// <summary>
        /// The finalizer removes both native subscriptions when the wrapper is collected.
        /// </summary>
        ~PropertyNatural4()
        {
            UnsubscribeNativeEvents();
        }

        private static class Native
        {
            public const string LibraryName = "Ixbera.Common.dll";
            /// <summary>
            /// This prefix is joined with each method name to form the entry point, for example
            /// Ixbera_Common_Binding_PropertyNatural4_SetValue.
            /// </summary>
            public const string TypePrefix = "Ixbera_Common_Binding_PropertyNatural4_";
            public delegate void ValueChangedCallback(Natural4 previousValue, Natural4 currentValue);
            public delegate void ValueExpiredCallback(Natural4 currentValue, Natural4 futureValue);
            [DllImport(LibraryName, EntryPoint = TypePrefix + "SubscribeValueExpired")]
            public static extern void SubscribeValueExpired(IntPtr handleSelf, ValueExpiredCallback handler);
            [DllImport(LibraryName, EntryPoint = TypePrefix + "UnsubscribeValueExpired")]
            public static extern void UnsubscribeValueExpired(IntPtr handleSelf, ValueExpiredCallback handler);

            [DllImport(LibraryName, EntryPoint = TypePrefix + "SubscribeValueChanged")]
            public static extern void SubscribeValueChanged(IntPtr handleSelf, ValueChangedCallback handler);
            [DllImport(LibraryName, EntryPoint = TypePrefix + "UnsubscribeValueChanged")]
            public static extern void UnsubscribeValueChanged(IntPtr handleSelf, ValueChangedCallback handler);

            [DllImport(LibraryName, EntryPoint = TypePrefix + "GetValue")]
            public static extern Natural4 GetValue(IntPtr handleSelf);
            [DllImport(LibraryName, EntryPoint = TypePrefix + "SetValue")]
            public static extern void SetValue(IntPtr handleSelf, Natural4 value);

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
