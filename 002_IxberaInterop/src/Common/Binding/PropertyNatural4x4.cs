/*
 * Wraps a native 4x4 natural-number matrix property from Ixbera.Common.dll for managed binding
 * code. Value is read and written through P/Invoke on every access. Native value-expired and
 * value-changed notifications become the managed ValueExpired and ValueChanged events.
 * Construction subscribes those callbacks, then wraps all sixteen native element properties as
 * PropertyNatural objects, reachable both by name and through Components. A static constructor
 * registers a factory so code holding only a native handle can obtain this wrapper.
 */
using System;
using System.Runtime.InteropServices;
using Ixbera;
using Ixbera.Base;
using Ixbera.Base.Binding;
using Ixbera.Base.Math;

namespace Ixbera.Interop.Common.Binding
{
    public class PropertyNatural4x4 : PropertyMatrix, IPropertyNatural4x4
    {
        #pragma warning disable 1591

        /// <summary>
        /// These are the backing delegates for the public events. A null field means nobody is
        /// listening, which the callbacks check before raising.
        /// </summary>
        private ValueExpiredHandler<Natural4x4> _ValueExpired;
        private ValueChangedHandler<Natural4x4> _ValueChanged;
        public event ValueExpiredHandler<Natural4x4> ValueExpired { add { _ValueExpired += value; } remove { _ValueExpired -= value; } }
        public event ValueChangedHandler<Natural4x4> ValueChanged { add { _ValueChanged += value; } remove { _ValueChanged -= value; } }
        public IntPtr NativeHandle { get; }
        public IProperty<Natural4x4> Source { get; set; }
        /// <summary>
        /// Every access crosses into the native library and returns the whole matrix from there;
        /// nothing is cached here.
        /// </summary>
        public Natural4x4 Value { get { return Native.GetValue(NativeHandle); } set { Native.SetValue(NativeHandle, value); } }
        public IPropertyNatural Component11 { get; }
        public IPropertyNatural Component12 { get; }
        public IPropertyNatural Component13 { get; }
        public IPropertyNatural Component14 { get; }
        public IPropertyNatural Component21 { get; }
        public IPropertyNatural Component22 { get; }
        public IPropertyNatural Component23 { get; }
        public IPropertyNatural Component24 { get; }
        public IPropertyNatural Component31 { get; }
        public IPropertyNatural Component32 { get; }
        public IPropertyNatural Component33 { get; }
        public IPropertyNatural Component34 { get; }
        public IPropertyNatural Component41 { get; }
        public IPropertyNatural Component42 { get; }
        public IPropertyNatural Component43 { get; }
        public IPropertyNatural Component44 { get; }

        public override IProperty[] Components { get; }

        /// <summary>
        /// A value that is not a Natural4x4 fails the cast with InvalidCastException, so the native
        /// setter is never reached.
        /// </summary>
        public override void Set(object value) { Value = (Natural4x4)value; }
        public override object Get() { return Value; }

        /// <summary>
        /// These fields keep the marshaled callbacks reachable for as long as this object lives.
        /// Native code calls through them, and the unsubscribe calls need the same instances.
        /// </summary>
        private Native.ValueExpiredCallback _NativeValueExpired;
        private Native.ValueChangedCallback _NativeValueChanged;
        private void SubscribeNativeEvents()
        {
            // Arguments pass through in native order, current then future for expiry and previous
            // then current for change, with this as the event sender.
            _NativeValueExpired = (c, f) => { _ValueExpired?.Invoke(this, new ValueExpiredArgs<Natural4x4>(c, f)); };
            Native.SubscribeValueExpired(NativeHandle, _NativeValueExpired);
            _NativeValueChanged = (p, c) => { _ValueChanged?.Invoke(this, new ValueChangedArgs<Natural4x4>(p, c)); };
            Native.SubscribeValueChanged(NativeHandle, _NativeValueChanged);
        }
        /// <summary>
        /// Clearing the fields after unsubscribing drops this object's references to both
        /// callbacks.
        /// </summary>
        private void UnsubscribeNativeEvents()
        {
            Native.UnsubscribeValueExpired(NativeHandle, _NativeValueExpired);
            _NativeValueExpired = null;
            Native.UnsubscribeValueChanged(NativeHandle, _NativeValueChanged);
            _NativeValueChanged = null;
        }

        /// <summary>
        /// This is handed to the registry in the static constructor. It wraps an existing native
        /// handle, unlike the parameterless constructor, which creates a new native object.
        /// </summary>
        private static SharedObject Create(IntPtr nativeHandle)
        {
            return new PropertyNatural4x4(nativeHandle);
        }

        public PropertyNatural4x4() : this(Native.Instantiate()) { }

        /// <summary>
        /// The base class is built from the Upcast handle, while NativeHandle keeps the handle
        /// given here for all calls made by this class.
        /// </summary>
        public PropertyNatural4x4(IntPtr nativeHandle) : base(Native.Upcast(nativeHandle))
        {
            NativeHandle = nativeHandle;
            // This must come after the NativeHandle assignment, because both subscribe calls use
            // it.
            SubscribeNativeEvents();
            // Element indices are row-major: ComponentRC is (R-1)*4 + (C-1), so Component34 is 2*4
            // + 3 = 11 and Component44 is 15.
            Component11 = new PropertyNatural(Native.GetComponent(NativeHandle, 0));
            Component12 = new PropertyNatural(Native.GetComponent(NativeHandle, 1));
            Component13 = new PropertyNatural(Native.GetComponent(NativeHandle, 2));
            Component14 = new PropertyNatural(Native.GetComponent(NativeHandle, 3));
            Component21 = new PropertyNatural(Native.GetComponent(NativeHandle, 4));
            Component22 = new PropertyNatural(Native.GetComponent(NativeHandle, 5));
            Component23 = new PropertyNatural(Native.GetComponent(NativeHandle, 6));
            Component24 = new PropertyNatural(Native.GetComponent(NativeHandle, 7));
            Component31 = new PropertyNatural(Native.GetComponent(NativeHandle, 8));
            Component32 = new PropertyNatural(Native.GetComponent(NativeHandle, 9));
            Component33 = new PropertyNatural(Native.GetComponent(NativeHandle, 10));
            Component34 = new PropertyNatural(Native.GetComponent(NativeHandle, 11));
            Component41 = new PropertyNatural(Native.GetComponent(NativeHandle, 12));
            Component42 = new PropertyNatural(Native.GetComponent(NativeHandle, 13));
            Component43 = new PropertyNatural(Native.GetComponent(NativeHandle, 14));
            Component44 = new PropertyNatural(Native.GetComponent(NativeHandle, 15));
            // Components repeats the same index order 0 to 15, so Components[4] is Component21.
            Components = new IProperty[] { Component11, Component12, Component13, Component14, Component21, Component22, Component23, Component24, Component31, Component32, Component33, Component34, Component41, Component42, Component43, Component44 };
        }

        /// <summary>
        /// The static constructor runs once, before the first use of the type, so the factory is
        /// not registered until then.
        /// </summary>
        static PropertyNatural4x4()
        {
            SharedTypeRegistry.RegisterFactory("PropertyNatural4x4", Create);
        }

        /// <summary>
        /// The finalizer detaches both native callbacks when the wrapper is collected.
        /// </summary>
        ~PropertyNatural4x4()
        {
            UnsubscribeNativeEvents();
        }

        private static class Native
        {
            public const string LibraryName = "Ixbera.Common.dll";
            /// <summary>
            /// Entry points are this prefix plus the member name, for example
            /// Ixbera_Common_Binding_PropertyNatural4x4_GetComponent.
            /// </summary>
            public const string TypePrefix = "Ixbera_Common_Binding_PropertyNatural4x4_";
            public delegate void ValueChangedCallback(Natural4x4 previousValue, Natural4x4 currentValue);
            public delegate void ValueExpiredCallback(Natural4x4 currentValue, Natural4x4 futureValue);
            [DllImport(LibraryName, EntryPoint = TypePrefix + "SubscribeValueExpired")]
            public static extern void SubscribeValueExpired(IntPtr handleSelf, ValueExpiredCallback handler);
            [DllImport(LibraryName, EntryPoint = TypePrefix + "UnsubscribeValueExpired")]
            public static extern void UnsubscribeValueExpired(IntPtr handleSelf, ValueExpiredCallback handler);

            [DllImport(LibraryName, EntryPoint = TypePrefix + "SubscribeValueChanged")]
            public static extern void SubscribeValueChanged(IntPtr handleSelf, ValueChangedCallback handler);
            [DllImport(LibraryName, EntryPoint = TypePrefix + "UnsubscribeValueChanged")]
            public static extern void UnsubscribeValueChanged(IntPtr handleSelf, ValueChangedCallback handler);

            [DllImport(LibraryName, EntryPoint = TypePrefix + "GetValue")]
            public static extern Natural4x4 GetValue(IntPtr handleSelf);
            [DllImport(LibraryName, EntryPoint = TypePrefix + "SetValue")]
            public static extern void SetValue(IntPtr handleSelf, Natural4x4 value);

            /// <summary>
            /// The ulong index is the row-major element position used in the constructor.
            /// </summary>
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
