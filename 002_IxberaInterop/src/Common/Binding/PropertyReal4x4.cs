/*
 * Wraps a native 4x4 real matrix property so managed code can read, write and observe it. Every
 * access to Value goes to the native object through the handle. The constructor stores the handle,
 * then hooks native expired and changed callbacks that re-raise the typed events. It also wraps
 * all sixteen matrix entries as PropertyReal objects, in both named properties and the Components
 * array. A static factory registered under "PropertyReal4x4" lets SharedTypeRegistry create a
 * wrapper for an existing native handle. The finalizer detaches the callbacks.
 */
using System;
using System.Runtime.InteropServices;
using Ixbera.Base;
using Ixbera.Base.Binding;
using Ixbera.Base.Math;

namespace Ixbera.Interop.Common.Binding
{
    public class PropertyReal4x4 : PropertyMatrix, IPropertyReal4x4
    {
        #region Events
        /// <summary>
        /// Backing delegate for the typed event. Delegate.Combine appends a handler, and
        /// Delegate.Remove drops its last matching occurrence or leaves the list unchanged if the
        /// handler is absent.
        /// </summary>
        private ValueExpiredHandler<Real4x4> _ValueExpired;
        public new event ValueExpiredHandler<Real4x4> ValueExpired
        {
            add { _ValueExpired = (ValueExpiredHandler<Real4x4>)Delegate.Combine(_ValueExpired, value); }
            remove { _ValueExpired = (ValueExpiredHandler<Real4x4>)Delegate.Remove(_ValueExpired, value); }
        }

        private ValueChangedHandler<Real4x4> _ValueChanged;
        public new event ValueChangedHandler<Real4x4> ValueChanged
        {
            add { _ValueChanged = (ValueChangedHandler<Real4x4>)Delegate.Combine(_ValueChanged, value); }
            remove { _ValueChanged = (ValueChangedHandler<Real4x4>)Delegate.Remove(_ValueChanged, value); }
        }
        #endregion Events

        #region Properties
        new public nint NativeHandle { get; }

        /// <summary>
        /// The typed Source hides the base member and has separate storage, so assigning it does
        /// not change what the base class sees.
        /// </summary>
        new public IProperty<Real4x4> Source { get; set; }

        /// <summary>
        /// Read and written by value through the native getter and setter, with no managed copy.
        /// </summary>
        public Real4x4 Value
        {
            get => Native.GetValue(NativeHandle);
            set => Native.SetValue(NativeHandle, value);
        }
        #endregion Properties

        #region IPropertyReal4x4
        public IPropertyReal Component11 { get; }
        
        public IPropertyReal Component12 { get; }
        
        public IPropertyReal Component13 { get; }
        
        public IPropertyReal Component14 { get; }
        
        public IPropertyReal Component21 { get; }
        
        public IPropertyReal Component22 { get; }
        
        public IPropertyReal Component23 { get; }
        
        public IPropertyReal Component24 { get; }
        
        public IPropertyReal Component31 { get; }
        
        public IPropertyReal Component32 { get; }
        
        public IPropertyReal Component33 { get; }

        public IPropertyReal Component34 { get; }

        public IPropertyReal Component41 { get; }

        public IPropertyReal Component42 { get; }

        public IPropertyReal Component43 { get; }

        public IPropertyReal Component44 { get; }

        public override IProperty[] Components { get; }
        #endregion IPropertyReal4x4

        #region Methods
        /// <summary>
        /// Only a boxed Real4x4 is accepted; any other object makes the cast throw.
        /// </summary>
        public override void Set(object value)
        {
            Value = (Real4x4)value;
        }

        public override object Get()
        {
            return Value;
        }
        #endregion Methods

        #region Native

        #region Fields
        /// <summary>
        /// Kept as fields so the delegates stay reachable while native code holds pointers to them.
        /// If they were collected, a later native callback would have nothing valid to call.
        /// UnsubscribeNativeEvents also needs these exact instances.
        /// </summary>
        private Native.ValueExpiredCallback _NativeValueExpired;
        private Native.ValueChangedCallback _NativeValueChanged;
        #endregion Fields

        #region Methods
        /// <summary>
        /// Each lambda captures this, so events are raised with this wrapper as sender.
        /// </summary>
        private void SubscribeNativeEvents()
        {
            _NativeValueExpired = (Real4x4 c, Real4x4 f) =>
            {
                _ValueExpired?.Invoke(this, new ValueExpiredArgs<Base.Math.Real4x4>(c, f));
            };
            Native.SubscribeValueExpired(NativeHandle, _NativeValueExpired);

            _NativeValueChanged = (Real4x4 p, Real4x4 c) =>
            {
                _ValueChanged?.Invoke(this, new ValueChangedArgs<Base.Math.Real4x4>(p, c));
            };
            Native.SubscribeValueChanged(NativeHandle, _NativeValueChanged);
        }

        /// <summary>
        /// The same delegate instances given to Subscribe are passed back, and then the fields are
        /// cleared.
        /// </summary>
        private void UnsubscribeNativeEvents()
        {
            Native.UnsubscribeValueExpired(NativeHandle, _NativeValueExpired);
            _NativeValueExpired = null;
            Native.UnsubscribeValueChanged(NativeHandle, _NativeValueChanged);
            _NativeValueChanged = null;
        }
        static SharedObject Create(nint nativeHandle) => new PropertyReal4x4(nativeHandle);

        static PropertyReal4x4()
        {
            // Registration happens when the type is first touched, not at program start.
            SharedTypeRegistry.RegisterFactory("PropertyReal4x4", Create);
        }

        /// <summary>
        /// Each entry point name is TypePrefix followed by the member name, so the prefix must
        /// match the symbols the library exports.
        /// </summary>
        static class Native
        {
            public const string TypePrefix = "Ixbera_Common_Binding_PropertyReal4x4_";

            [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "SubscribeValueExpired")]
            public static extern void SubscribeValueExpired(nint handleSelf, ValueExpiredCallback handler);

            [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "UnsubscribeValueExpired")]
            public static extern void UnsubscribeValueExpired(nint handleSelf, ValueExpiredCallback handler);

            public delegate void ValueExpiredCallback(Real4x4 currentValue, Real4x4 futureValue);

            [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "SubscribeValueChanged")]
            public static extern void SubscribeValueChanged(nint handleSelf, ValueChangedCallback handler);

            [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "UnsubscribeValueChanged")]
            public static extern void UnsubscribeValueChanged(nint handleSelf, ValueChangedCallback handler);

            public delegate void ValueChangedCallback(Real4x4 previousValue, Real4x4 currentValue);

            [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "GetValue")]
            public static extern Real4x4 GetValue(nint handleSelf);

            [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "SetValue")]
            public static extern void SetValue(nint handleSelf, Real4x4 value);

            [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "GetComponent")]
            public static extern nint GetComponent(nint handleSelf, ulong index);

            [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "Instantiate")]
            public static extern nint Instantiate();

            [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "Upcast")]
            public static extern nint Upcast(nint handleSelf);
        }
        #endregion Methods

        public PropertyReal4x4() : this(Native.Instantiate())
        {

        }

        /// <summary>
        /// The base gets the handle upcast to the matrix base type. This class stores the original
        /// handle before subscribing and reading components, because both steps use NativeHandle.
        /// </summary>
        public PropertyReal4x4(nint nativeHandle) : base(Native.Upcast(nativeHandle))
        {
            NativeHandle = nativeHandle;
            SubscribeNativeEvents();

            // Entries are numbered row by row: ComponentRC uses index (R-1)*4+(C-1). For example,
            // Component23 gives 1*4+2 = 6, and Component44 gives 15.
            Component11 = new PropertyReal(Native.GetComponent(NativeHandle, 0));
            Component12 = new PropertyReal(Native.GetComponent(NativeHandle, 1));
            Component13 = new PropertyReal(Native.GetComponent(NativeHandle, 2));
            Component14 = new PropertyReal(Native.GetComponent(NativeHandle, 3));
            Component21 = new PropertyReal(Native.GetComponent(NativeHandle, 4));
            Component22 = new PropertyReal(Native.GetComponent(NativeHandle, 5));
            Component23 = new PropertyReal(Native.GetComponent(NativeHandle, 6));
            Component24 = new PropertyReal(Native.GetComponent(NativeHandle, 7));
            Component31 = new PropertyReal(Native.GetComponent(NativeHandle, 8));
            Component32 = new PropertyReal(Native.GetComponent(NativeHandle, 9));
            Component33 = new PropertyReal(Native.GetComponent(NativeHandle, 10));
            Component34 = new PropertyReal(Native.GetComponent(NativeHandle, 11));
            Component41 = new PropertyReal(Native.GetComponent(NativeHandle, 12));
            Component42 = new PropertyReal(Native.GetComponent(NativeHandle, 13));
            Component43 = new PropertyReal(Native.GetComponent(NativeHandle, 14));
            Component44 = new PropertyReal(Native.GetComponent(NativeHandle, 15));
            // Components lists the same sixteen wrappers in native index order, 0 through 15.
            Components = new IProperty[]
            {
                Component11,
                Component12,
                Component13,
                Component14,
                Component21,
                Component22,
                Component23,
                Component24,
                Component31,
                Component32,
                Component33,
                Component34,
                Component41,
                Component42,
                Component43,
                Component44,
            };
        }

        /// <summary>
        /// Detaches the native callbacks when this wrapper is finalized.
        /// </summary>
        ~PropertyReal4x4()
        {
            UnsubscribeNativeEvents();
        }
        #endregion Native
    }
}
