/*
 * Wraps a native Integer3x3 property object from Ixbera.Common.dll as a managed matrix property
 * whose nine entries are exposed as separate integer properties. Construction stores the native
 * handle, gives its upcast form to the PropertyMatrix base, hooks two native callbacks that raise
 * ValueExpired and ValueChanged on this wrapper, and wraps the nine component handles in
 * PropertyInteger objects. Value is read and written through native calls each time. A static
 * constructor registers a factory under the type name so existing native handles can be wrapped,
 * and the finalizer unsubscribes the callbacks.
 */
using Ixbera.Base;
using Ixbera.Base.Math;
using Ixbera.Base.Binding;
using System;
using System.Runtime.InteropServices;

namespace Ixbera.Interop.Common.Binding
{
    public class PropertyInteger3x3 : PropertyMatrix, IPropertyInteger3x3
    {
        /// <summary>
        /// Managed subscribers; the native callbacks look these up at the moment they fire, so a
        /// null list simply means nothing is raised.
        /// </summary>
        private ValueExpiredHandler<Integer3x3> _ValueExpired;
        private ValueChangedHandler<Integer3x3> _ValueChanged;

        private static class Native
        {
            public const string TypePrefix = "Ixbera_Common_Binding_PropertyInteger3x3_";
            [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + nameof(SubscribeValueExpired))]
            public static extern void SubscribeValueExpired(IntPtr handleSelf, ValueExpiredCallback handler);
            [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + nameof(UnsubscribeValueExpired))]
            public static extern void UnsubscribeValueExpired(IntPtr handleSelf, ValueExpiredCallback handler);
            [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + nameof(SubscribeValueChanged))]
            public static extern void SubscribeValueChanged(IntPtr handleSelf, ValueChangedCallback handler);
            [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + nameof(UnsubscribeValueChanged))]
            public static extern void UnsubscribeValueChanged(IntPtr handleSelf, ValueChangedCallback handler);
            [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + nameof(GetValue))]
            public static extern Integer3x3 GetValue(IntPtr handleSelf);
            [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + nameof(SetValue))]
            public static extern void SetValue(IntPtr handleSelf, Integer3x3 value);
            [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + nameof(GetComponent))]
            public static extern IntPtr GetComponent(IntPtr handleSelf, ulong index);
            [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + nameof(Instantiate))]
            public static extern IntPtr Instantiate();
            [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + nameof(Upcast))]
            public static extern IntPtr Upcast(IntPtr handleSelf);

            /// <summary>
            /// Expiry reports the current matrix and the one that will replace it; change reports
            /// the previous matrix and the new current one.
            /// </summary>
            public delegate void ValueExpiredCallback(Integer3x3 currentValue, Integer3x3 futureValue);
            public delegate void ValueChangedCallback(Integer3x3 previousValue, Integer3x3 currentValue);
        }

        /// <summary>
        /// Stored so the delegates passed to native code stay reachable by the garbage collector
        /// for the lifetime of this wrapper, and so the same instances can be passed back when
        /// unsubscribing.
        /// </summary>
        private Native.ValueExpiredCallback _NativeValueExpired;
        private Native.ValueChangedCallback _NativeValueChanged;

        public event ValueExpiredHandler<Integer3x3> ValueExpired
        {
            // Combine with a null list yields just the new handler, so the first subscription
            // needs no special case.
            add { _ValueExpired = (ValueExpiredHandler<Integer3x3>)Delegate.Combine(_ValueExpired, value); }
            remove { _ValueExpired = (ValueExpiredHandler<Integer3x3>)Delegate.Remove(_ValueExpired, value); }
        }

        public event ValueChangedHandler<Integer3x3> ValueChanged
        {
            add { _ValueChanged = (ValueChangedHandler<Integer3x3>)Delegate.Combine(_ValueChanged, value); }
            remove { _ValueChanged = (ValueChangedHandler<Integer3x3>)Delegate.Remove(_ValueChanged, value); }
        }

        public IntPtr NativeHandle { get; }

        public IProperty<Integer3x3> Source { get; set; }

        public Integer3x3 Value
        {
            // No caching: each access is a native call, and the setter hands the whole matrix to
            // native code in one call.
            get => Native.GetValue(NativeHandle);
            set => Native.SetValue(NativeHandle, value);
        }

        public IPropertyInteger Component11 { get; }

        public IPropertyInteger Component12 { get; }

        public IPropertyInteger Component13 { get; }

        public IPropertyInteger Component21 { get; }

        public IPropertyInteger Component22 { get; }

        public IPropertyInteger Component23 { get; }

        public IPropertyInteger Component31 { get; }

        public IPropertyInteger Component32 { get; }

        public IPropertyInteger Component33 { get; }

        public override IProperty[] Components { get; }

        /// <summary>
        /// Throws InvalidCastException for any object that is not an Integer3x3, leaving the native
        /// value untouched.
        /// </summary>
        public override void Set(object value) => Value = (Integer3x3)value;

        /// <summary>
        /// Returns a fresh read of the native value each call.
        /// </summary>
        public override object Get() => Value;

        private void SubscribeNativeEvents()
        {
            // The captured this becomes the sender seen by handlers; c and f map to the current
            // and future values in that order.
            _NativeValueExpired = (c, f) => _ValueExpired?.Invoke(this, new ValueExpiredArgs<Integer3x3>(c, f));
            Native.SubscribeValueExpired(NativeHandle, _NativeValueExpired);
            _NativeValueChanged = (p, c) => _ValueChanged?.Invoke(this, new ValueChangedArgs<Integer3x3>(p, c));
            Native.SubscribeValueChanged(NativeHandle, _NativeValueChanged);
        }

        private void UnsubscribeNativeEvents()
        {
            // Reuses the exact delegates stored at subscribe time and nulls the fields afterwards.
            Native.UnsubscribeValueExpired(NativeHandle, _NativeValueExpired);
            _NativeValueExpired = null;
            Native.UnsubscribeValueChanged(NativeHandle, _NativeValueChanged);
            _NativeValueChanged = null;
        }

        private static SharedObject Create(IntPtr nativeHandle)
            => new PropertyInteger3x3(nativeHandle);

        /// <summary>
        /// Allocates a new native matrix property and continues through the handle constructor.
        /// </summary>
        public PropertyInteger3x3()
            : this(Native.Instantiate())
        { }

        /// <summary>
        /// The base gets the upcast handle; NativeHandle keeps the handle as passed in, which
        /// native calls in this class use.
        /// </summary>
        public PropertyInteger3x3(IntPtr nativeHandle)
            : base(Native.Upcast(nativeHandle))
        {
            // Set before anything else in the body, because subscribing and component lookup both
            // read NativeHandle.
            NativeHandle = nativeHandle;
            SubscribeNativeEvents();
            // Component indices follow row-major order, index = (row − 1) × 3 + (column − 1); for
            // example Component23 is (2 − 1) × 3 + (3 − 1) = 5, and Component31 is 6.
            Component11 = new PropertyInteger(Native.GetComponent(NativeHandle, 0));
            Component12 = new PropertyInteger(Native.GetComponent(NativeHandle, 1));
            Component13 = new PropertyInteger(Native.GetComponent(NativeHandle, 2));
            Component21 = new PropertyInteger(Native.GetComponent(NativeHandle, 3));
            Component22 = new PropertyInteger(Native.GetComponent(NativeHandle, 4));
            Component23 = new PropertyInteger(Native.GetComponent(NativeHandle, 5));
            Component31 = new PropertyInteger(Native.GetComponent(NativeHandle, 6));
            Component32 = new PropertyInteger(Native.GetComponent(NativeHandle, 7));
            Component33 = new PropertyInteger(Native.GetComponent(NativeHandle, 8));
            // Components repeats the row-major order used for the indices, so Components[k] is the
            // wrapper for native index k.
            Components = new IProperty[] { Component11, Component12, Component13, Component21, Component22, Component23, Component31, Component32, Component33 };
        }

        static PropertyInteger3x3()
        {
            // Registers the factory once per type, before the first instance is created or a
            // static member is used.
            SharedTypeRegistry.RegisterFactory(nameof(PropertyInteger3x3), Create);
        }

        ~PropertyInteger3x3()
        {
            // Detaches both native callbacks when the wrapper is finalized.
            UnsubscribeNativeEvents();
        }
    }
}
