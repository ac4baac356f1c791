/*
 * Wraps a native 4x4 integer matrix property as a managed property with sixteen integer component
 * properties. Every read or write of Value goes straight to the native object, and nothing is
 * cached on the managed side. The constructor stores the handle and hooks native value callbacks
 * to the managed ValueExpired and ValueChanged events. It then wraps each native component handle
 * in a PropertyInteger, in row-major order. The static constructor registers Create with
 * SharedTypeRegistry under "PropertyInteger4x4", and the finalizer detaches the native callbacks.
 */
using System;
using System.Runtime.InteropServices;
using Ixbera.Base.Binding;

namespace Ixbera.Interop.Common.Binding
{
    public class PropertyInteger4x4 : PropertyMatrix, Ixbera.Base.Binding.IPropertyInteger4x4
    {
        /// <summary>
        /// Backing delegate for ValueExpired, combined and removed by the custom accessors and
        /// invoked only from the native callback.
        /// </summary>
        private ValueExpiredHandler<Ixbera.Base.Math.Integer4x4> _ValueExpired;
        public event ValueExpiredHandler<Ixbera.Base.Math.Integer4x4> ValueExpired
        {
            add { _ValueExpired += value; }
            remove { _ValueExpired -= value; }
        }

        private ValueChangedHandler<Ixbera.Base.Math.Integer4x4> _ValueChanged;
        public event ValueChangedHandler<Ixbera.Base.Math.Integer4x4> ValueChanged
        {
            add { _ValueChanged += value; }
            remove { _ValueChanged -= value; }
        }

        /// <summary>
        /// This is the handle for this exact type, not the upcast one passed to the base. It hides
        /// PropertyMatrix.NativeHandle, so code holding a PropertyMatrix reference sees the
        /// base-level handle instead.
        /// </summary>
        public IntPtr NativeHandle { get; }

        public IProperty<Ixbera.Base.Math.Integer4x4> Source { get; set; }
        /// <summary>
        /// Each get and set is a separate native call that marshals the whole matrix by value, so
        /// two reads may differ if the native side changed in between.
        /// </summary>
        public Ixbera.Base.Math.Integer4x4 Value { get { return Native.GetValue(NativeHandle); } set { Native.SetValue(NativeHandle, value); } }
        public Ixbera.Base.Binding.IPropertyInteger Component11 { get; }
        public Ixbera.Base.Binding.IPropertyInteger Component12 { get; }
        public Ixbera.Base.Binding.IPropertyInteger Component13 { get; }
        public Ixbera.Base.Binding.IPropertyInteger Component14 { get; }
        public Ixbera.Base.Binding.IPropertyInteger Component21 { get; }
        public Ixbera.Base.Binding.IPropertyInteger Component22 { get; }
        public Ixbera.Base.Binding.IPropertyInteger Component23 { get; }
        public Ixbera.Base.Binding.IPropertyInteger Component24 { get; }
        public Ixbera.Base.Binding.IPropertyInteger Component31 { get; }
        public Ixbera.Base.Binding.IPropertyInteger Component32 { get; }
        public Ixbera.Base.Binding.IPropertyInteger Component33 { get; }
        public Ixbera.Base.Binding.IPropertyInteger Component34 { get; }
        public Ixbera.Base.Binding.IPropertyInteger Component41 { get; }
        public Ixbera.Base.Binding.IPropertyInteger Component42 { get; }
        public Ixbera.Base.Binding.IPropertyInteger Component43 { get; }
        public Ixbera.Base.Binding.IPropertyInteger Component44 { get; }
        /// <summary>
        /// Same sixteen wrappers as the ComponentNN properties, in row-major order, so
        /// Components[i] wraps native component index i.
        /// </summary>
        public override Ixbera.Base.Binding.IProperty[] Components { get; }

        /// <summary>
        /// The unboxing cast needs a boxed Integer4x4 exactly. A null argument throws
        /// NullReferenceException, and any other boxed type throws InvalidCastException.
        /// </summary>
        public override void Set(object value) { Value = (Ixbera.Base.Math.Integer4x4)value; }
        public override object Get() { return Value; }

        /// <summary>
        /// Fields keep the marshaled delegates reachable while native code holds their pointers; a
        /// delegate only referenced by native code could be collected by the GC.
        /// </summary>
        private Native.ValueExpiredCallback _NativeValueExpired;
        private Native.ValueChangedCallback _NativeValueChanged;

        private void SubscribeNativeEvents()
        {
            // The native currentValue and futureValue arguments are forwarded in order, with this
            // as sender; nothing happens if no handler is attached.
            _NativeValueExpired = (Ixbera.Base.Math.Integer4x4 c, Ixbera.Base.Math.Integer4x4 f) => _ValueExpired?.Invoke(this, new ValueExpiredArgs<Ixbera.Base.Math.Integer4x4>(c, f));
            Native.SubscribeValueExpired(NativeHandle, _NativeValueExpired);
            _NativeValueChanged = (Ixbera.Base.Math.Integer4x4 p, Ixbera.Base.Math.Integer4x4 c) => _ValueChanged?.Invoke(this, new ValueChangedArgs<Ixbera.Base.Math.Integer4x4>(p, c));
            Native.SubscribeValueChanged(NativeHandle, _NativeValueChanged);
        }

        private void UnsubscribeNativeEvents()
        {
            // Passes the same delegate instances that were subscribed, so the native side receives
            // the same callback pointers; the fields are cleared only afterwards.
            Native.UnsubscribeValueExpired(NativeHandle, _NativeValueExpired);
            _NativeValueExpired = null;
            Native.UnsubscribeValueChanged(NativeHandle, _NativeValueChanged);
            _NativeValueChanged = null;
        }

        /// <summary>
        /// Factory registered in the static constructor; it wraps an existing native handle rather
        /// than instantiating a new native object.
        /// </summary>
        private static SharedObject Create(System.IntPtr nativeHandle) => new PropertyInteger4x4(nativeHandle);

        /// <summary>
        /// Creates a new native object and then runs the handle constructor on it.
        /// </summary>
        public PropertyInteger4x4() : this(Native.Instantiate()) { }

        /// <summary>
        /// The base receives the upcast handle, while this class keeps the original handle for its
        /// own native calls.
        /// </summary>
        public PropertyInteger4x4(System.IntPtr nativeHandle) : base(Native.Upcast(nativeHandle))
        {
            NativeHandle = nativeHandle;
            // Subscribes before the component wrappers are built, so native changes raised during
            // the rest of construction already reach the managed events.
            SubscribeNativeEvents();
            // Component index is (row - 1) * 4 + (column - 1), for example Component34 is (3 - 1)
            // * 4 + (4 - 1) = 11.
            Component11 = new PropertyInteger(Native.GetComponent(NativeHandle, (ulong)0));
            Component12 = new PropertyInteger(Native.GetComponent(NativeHandle, (ulong)1));
            Component13 = new PropertyInteger(Native.GetComponent(NativeHandle, (ulong)2));
            Component14 = new PropertyInteger(Native.GetComponent(NativeHandle, (ulong)3));
            Component21 = new PropertyInteger(Native.GetComponent(NativeHandle, (ulong)4));
            Component22 = new PropertyInteger(Native.GetComponent(NativeHandle, (ulong)5));
            Component23 = new PropertyInteger(Native.GetComponent(NativeHandle, (ulong)6));
            Component24 = new PropertyInteger(Native.GetComponent(NativeHandle, (ulong)7));
            Component31 = new PropertyInteger(Native.GetComponent(NativeHandle, (ulong)8));
            Component32 = new PropertyInteger(Native.GetComponent(NativeHandle, (ulong)9));
            Component33 = new PropertyInteger(Native.GetComponent(NativeHandle, (ulong)10));
            Component34 = new PropertyInteger(Native.GetComponent(NativeHandle, (ulong)11));
            Component41 = new PropertyInteger(Native.GetComponent(NativeHandle, (ulong)12));
            Component42 = new PropertyInteger(Native.GetComponent(NativeHandle, (ulong)13));
            Component43 = new PropertyInteger(Native.GetComponent(NativeHandle, (ulong)14));
            Component44 = new PropertyInteger(Native.GetComponent(NativeHandle, (ulong)15));
            Components = new IProperty[]
            {
                   Component11,  Component12,  Component13,  Component14
               ,   Component21,  Component22,  Component23,  Component24
               ,   Component31,  Component32,  Component33,  Component34
               ,   Component41,  Component42,  Component43,  Component44
           };
        }

        /// <summary>
        /// Runs before the first instance is created or a static member is used, so this type name
        /// is not registered until the type is first touched.
        /// </summary>
        static PropertyInteger4x4()
        {
            SharedTypeRegistry.RegisterFactory("PropertyInteger4x4", Create);
        }

        /// <summary>
        /// Finalizer detaches both native callbacks; it runs on the finalizer thread.
        /// </summary>
        ~PropertyInteger4x4()
        {
            UnsubscribeNativeEvents();
        }

        /// <summary>
        /// P/Invoke entry points, each resolved as TypePrefix plus the method name in
        /// Ixbera.Common.dll.
        /// </summary>
        private static class Native
        {
            public const string TypePrefix = "Ixbera_Common_Binding_PropertyInteger4x4_";
            [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "SubscribeValueExpired")] public static extern void SubscribeValueExpired(IntPtr handleSelf, ValueExpiredCallback handler);
            [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "UnsubscribeValueExpired")] public static extern void UnsubscribeValueExpired(IntPtr handleSelf, ValueExpiredCallback handler);
            [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "SubscribeValueChanged")] public static extern void SubscribeValueChanged(IntPtr handleSelf, ValueChangedCallback handler);
            [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "UnsubscribeValueChanged")] public static extern void UnsubscribeValueChanged(IntPtr handleSelf, ValueChangedCallback handler);
            [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "GetValue")] public static extern Ixbera.Base.Math.Integer4x4 GetValue(IntPtr handleSelf);
            [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "SetValue")] public static extern void SetValue(IntPtr handleSelf, Ixbera.Base.Math.Integer4x4 value);
            [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "GetComponent")] public static extern System.IntPtr GetComponent(IntPtr handleSelf, ulong index);
            [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "Instantiate")] public static extern IntPtr Instantiate();
            [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "Upcast")] public static extern IntPtr Upcast(IntPtr handleSelf);
            public delegate void ValueExpiredCallback(Ixbera.Base.Math.Integer4x4 currentValue, Ixbera.Base.Math.Integer4x4 futureValue);
            public delegate void ValueChangedCallback(Ixbera.Base.Math.Integer4x4 previousValue, Ixbera.Base.Math.Integer4x4 currentValue);
        }
    }
}
