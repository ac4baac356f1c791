/*
 * Wraps a native four-component real vector property so managed code can read, write and observe
 * it. Value is not cached: each get or set goes straight to the native object through the handle.
 * The constructor keeps the handle, then registers two native callbacks that re-raise the typed
 * ValueExpired and ValueChanged events. It also wraps each of the four component properties in its
 * own PropertyReal. A static factory lets SharedTypeRegistry build a wrapper from a bare native
 * handle under the name "PropertyReal4". The finalizer removes the native callbacks.
 */
using System;
using System.Runtime.InteropServices;
using Ixbera.Base;
using Ixbera.Base.Binding;
using Ixbera.Base.Math;

namespace Ixbera.Interop.Common.Binding
{
    public class PropertyReal4 : PropertyVector, IPropertyReal4
    {
        #region Events
        /// <summary>
        /// Backing delegate for the typed event that hides the base one. The native callback reads
        /// it at raise time, so handlers added after construction are still reached.
        /// </summary>
        private ValueExpiredHandler<Real4> _ValueExpired;
        public new event ValueExpiredHandler<Real4> ValueExpired
        {
            add { _ValueExpired = (ValueExpiredHandler<Real4>)Delegate.Combine(_ValueExpired, value); }
            remove { _ValueExpired = (ValueExpiredHandler<Real4>)Delegate.Remove(_ValueExpired, value); }
        }

        private ValueChangedHandler<Real4> _ValueChanged;
        public new event ValueChangedHandler<Real4> ValueChanged
        {
            add { _ValueChanged = (ValueChangedHandler<Real4>)Delegate.Combine(_ValueChanged, value); }
            remove { _ValueChanged = (ValueChangedHandler<Real4>)Delegate.Remove(_ValueChanged, value); }
        }
        #endregion Events

        #region Properties
        new public nint NativeHandle { get; }

        /// <summary>
        /// Hides the base Source with a typed auto-property that has its own storage. Code holding
        /// a base-class reference still sees the base member, not this one.
        /// </summary>
        new public IProperty<Real4> Source { get; set; }

        /// <summary>
        /// No managed copy is kept, so two reads can differ if the native side changes the value
        /// between them.
        /// </summary>
        public Real4 Value
        {
            get => Native.GetValue(NativeHandle);
            set => Native.SetValue(NativeHandle, value);
        }
        #endregion Properties

        #region IPropertyReal4
        public IPropertyReal Component1 { get; }
        
        public IPropertyReal Component2 { get; }
        
        public IPropertyReal Component3 { get; }
        
        public IPropertyReal Component4 { get; }

        public override IProperty[] Components { get; }
        #endregion IPropertyReal4

        #region Methods
        /// <summary>
        /// The object must be a Real4; any other type makes the cast throw before the native setter
        /// is reached.
        /// </summary>
        public override void Set(object value)
        {
            Value = (Real4)value;
        }

        public override object Get()
        {
            return Value;
        }
        #endregion Methods

        #region Native

        #region Fields
        /// <summary>
        /// The native side holds these delegates, not the managed runtime. Keeping them in fields
        /// keeps them reachable, so the garbage collector cannot reclaim a callback that native
        /// code may still invoke. The same instances are needed later to unsubscribe.
        /// </summary>
        private Native.ValueExpiredCallback _NativeValueExpired;
        private Native.ValueChangedCallback _NativeValueChanged;
        #endregion Fields

        #region Methods
        private void SubscribeNativeEvents()
        {
            // The native call passes the current and the future value; with no managed subscribers
            // the null-conditional call does nothing.
            _NativeValueExpired = (Real4 c, Real4 f) =>
            {
                _ValueExpired?.Invoke(this, new ValueExpiredArgs<Base.Math.Real4>(c, f));
            };
            Native.SubscribeValueExpired(NativeHandle, _NativeValueExpired);

            _NativeValueChanged = (Real4 p, Real4 c) =>
            {
                _ValueChanged?.Invoke(this, new ValueChangedArgs<Base.Math.Real4>(p, c));
            };
            Native.SubscribeValueChanged(NativeHandle, _NativeValueChanged);
        }

        private void UnsubscribeNativeEvents()
        {
            Native.UnsubscribeValueExpired(NativeHandle, _NativeValueExpired);
            _NativeValueExpired = null;
            Native.UnsubscribeValueChanged(NativeHandle, _NativeValueChanged);
            _NativeValueChanged = null;
        }
        static SharedObject Create(nint nativeHandle) => new PropertyReal4(nativeHandle);

        /// <summary>
        /// A static constructor runs only when the type is first used. Until then, the registry has
        /// no factory for this name.
        /// </summary>
        static PropertyReal4()
        {
            SharedTypeRegistry.RegisterFactory("PropertyReal4", Create);
        }

        static class Native
        {
            public const string TypePrefix = "Ixbera_Common_Binding_PropertyReal4_";

            [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "SubscribeValueExpired")]
            public static extern void SubscribeValueExpired(nint handleSelf, ValueExpiredCallback handler);

            [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "UnsubscribeValueExpired")]
            public static extern void UnsubscribeValueExpired(nint handleSelf, ValueExpiredCallback handler);

            public delegate void ValueExpiredCallback(Real4 currentValue, Real4 futureValue);

            [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "SubscribeValueChanged")]
            public static extern void SubscribeValueChanged(nint handleSelf, ValueChangedCallback handler);

            [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "UnsubscribeValueChanged")]
            public static extern void UnsubscribeValueChanged(nint handleSelf, ValueChangedCallback handler);

            public delegate void ValueChangedCallback(Real4 previousValue, Real4 currentValue);

            [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "GetValue")]
            public static extern Real4 GetValue(nint handleSelf);

            [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "SetValue")]
            public static extern void SetValue(nint handleSelf, Real4 value);

            [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "GetComponent")]
            public static extern nint GetComponent(nint handleSelf, ulong index);

            [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "Instantiate")]
            public static extern nint Instantiate();

            [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "Upcast")]
            public static extern nint Upcast(nint handleSelf);
        }
        #endregion Methods

        public PropertyReal4() : this(Native.Instantiate())
        {

        }

        /// <summary>
        /// The base receives the handle upcast to its own native type, while this class keeps the
        /// original in its hiding NativeHandle. That field is assigned first because
        /// SubscribeNativeEvents and GetComponent both read it.
        /// </summary>
        public PropertyReal4(nint nativeHandle) : base(Native.Upcast(nativeHandle))
        {
            NativeHandle = nativeHandle;
            SubscribeNativeEvents();

            // Indices 0 to 3 map to Component1 through Component4, and Components repeats the same
            // four instances in that order.
            Component1 = new PropertyReal(Native.GetComponent(NativeHandle, 0));
            Component2 = new PropertyReal(Native.GetComponent(NativeHandle, 1));
            Component3 = new PropertyReal(Native.GetComponent(NativeHandle, 2));
            Component4 = new PropertyReal(Native.GetComponent(NativeHandle, 3));
            Components = new IProperty[]
            {
                Component1,
                Component2,
                Component3,
                Component4,
            };
        }

        /// <summary>
        /// Runs on the finalizer thread and uses the same delegate instances passed at
        /// subscription.
        /// </summary>
        ~PropertyReal4()
        {
            UnsubscribeNativeEvents();
        }
        #endregion Native
    }
}
