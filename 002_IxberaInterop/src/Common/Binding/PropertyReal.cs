/*
 * Binds a native double-valued property to managed code: Value forwards reads and writes to the
 * native object, and native change and expiry notifications are raised again as the managed
 * ValueChanged and ValueExpired events. The handle constructor stores the handle and subscribes
 * the native callbacks, and the finalizer removes them. A static constructor registers a factory
 * under the name PropertyReal with SharedTypeRegistry; the vector and quaternion properties also
 * build their components from this class.
 */
using System;
using System.Runtime.InteropServices;

using Ixbera.Base;
using Ixbera.Base.Binding;

namespace Ixbera.Interop.Common.Binding
{
    public class PropertyReal : PropertyScalar, IPropertyReal
    {
        #region Native

        private static class Native
        {
            public const String TypePrefix = "Ixbera_Common_Binding_PropertyReal_";

            public delegate void ValueExpiredCallback(double currentValue, double futureValue);
            public delegate void ValueChangedCallback(double previousValue, double currentValue);

            [DllImport("Ixbera.Common.dll", EntryPoint = "Ixbera_Common_Binding_PropertyReal_SubscribeValueExpired")]
            public static extern void SubscribeValueExpired(IntPtr handleSelf,
                ValueExpiredCallback handler);
            [DllImport("Ixbera.Common.dll", EntryPoint = "Ixbera_Common_Binding_PropertyReal_UnsubscribeValueExpired")]
            public static extern void UnsubscribeValueExpired(IntPtr handleSelf,
                ValueExpiredCallback handler);
            [DllImport("Ixbera.Common.dll", EntryPoint = "Ixbera_Common_Binding_PropertyReal_SubscribeValueChanged")]
            public static extern void SubscribeValueChanged(IntPtr handleSelf,
                ValueChangedCallback handler);
            [DllImport("Ixbera.Common.dll", EntryPoint = "Ixbera_Common_Binding_PropertyReal_UnsubscribeValueChanged")]
            public static extern void UnsubscribeValueChanged(IntPtr handleSelf,
                ValueChangedCallback handler);
            [DllImport("Ixbera.Common.dll", EntryPoint = "Ixbera_Common_Binding_PropertyReal_GetValue")]
            public static extern double GetValue(IntPtr handleSelf);
            [DllImport("Ixbera.Common.dll", EntryPoint = "Ixbera_Common_Binding_PropertyReal_SetValue")]
            public static extern void SetValue(IntPtr handleSelf, double value);
            [DllImport("Ixbera.Common.dll", EntryPoint = "Ixbera_Common_Binding_PropertyReal_Instantiate")]
            public static extern IntPtr Instantiate();
            [DllImport("Ixbera.Common.dll", EntryPoint = "Ixbera_Common_Binding_PropertyReal_Upcast")]
            public static extern IntPtr Upcast(IntPtr handleSelf);
        }

        #endregion
        #region Events

        /// <summary>
        /// Private multicast delegates behind the public events; the custom add and remove only
        /// combine and detach handlers here, with no native call.
        /// </summary>
        private ValueExpiredHandler<double> _ValueExpired;
        private ValueChangedHandler<double> _ValueChanged;
        public event ValueExpiredHandler<double> ValueExpired
        {
            add { _ValueExpired += value; }
            remove { _ValueExpired -= value; }
        }
        public event ValueChangedHandler<double> ValueChanged
        {
            add { _ValueChanged += value; }
            remove { _ValueChanged -= value; }
        }

        #endregion
        #region Native Events

        /// <summary>
        /// Stored so the delegates given to native code remain reachable while this wrapper is
        /// alive, and so unsubscribing can pass the same instances back.
        /// </summary>
        private Native.ValueExpiredCallback _NativeValueExpired;
        private Native.ValueChangedCallback _NativeValueChanged;

        private void SubscribeNativeEvents()
        {
            _NativeValueExpired = ((currentValue, futureValue) =>
            {
                // Reads the managed delegate when the native side calls in; when nothing is
                // attached the notification is dropped.
                _ValueExpired?.Invoke(this,
                    new ValueExpiredArgs<double>(currentValue, futureValue));
            });
            Native.SubscribeValueExpired(NativeHandle, _NativeValueExpired);
            _NativeValueChanged = ((previousValue, currentValue) =>
            {
                _ValueChanged?.Invoke(this,
                    new ValueChangedArgs<double>(previousValue, currentValue));
            });
            Native.SubscribeValueChanged(NativeHandle, _NativeValueChanged);
        }
        /// <summary>
        /// Each native unsubscribe receives the delegate that was subscribed, after which the field
        /// is cleared.
        /// </summary>
        private void UnsubscribeNativeEvents()
        {
            Native.UnsubscribeValueExpired(NativeHandle, _NativeValueExpired);
            _NativeValueExpired = null;
            Native.UnsubscribeValueChanged(NativeHandle, _NativeValueChanged);
            _NativeValueChanged = null;
        }
        #endregion
        #region Construction/Destruction
        private static SharedObject Create(IntPtr nativeHandle)
        {
            return new PropertyReal(nativeHandle);
        }
        /// <summary>
        /// Registration happens the first time this type is used, not at program start.
        /// </summary>
        static PropertyReal()
        {
            SharedTypeRegistry.RegisterFactory("PropertyReal", Create);
        }
        /// <summary>
        /// Allocates a new native real property, then takes the handle constructor path.
        /// </summary>
        public PropertyReal()
            : this(Native.Instantiate())
        {
        }
        public PropertyReal(IntPtr nativeHandle)
            : base(Native.Upcast(nativeHandle))
        {
            // Set first, because SubscribeNativeEvents passes NativeHandle to the native subscribe
            // calls.
            NativeHandle = nativeHandle;
            SubscribeNativeEvents();
        }
        /// <summary>
        /// The only place the native callbacks are detached.
        /// </summary>
        ~PropertyReal()
        {
            UnsubscribeNativeEvents();
        }
        #endregion
        #region Property Accessors
        public IntPtr NativeHandle { get; private set; }
        public IProperty<double> Source
        {
            get;
            set;
        }
        public double Value
        {
            get
            {
                // No local copy is kept; the value always comes from the native object.
                return Native.GetValue(NativeHandle);
            }
            set
            {
                Native.SetValue(NativeHandle, value);
            }
        }
        #endregion
        #region Overriden Methods
        public override void Set(Object value)
        {
            // An unboxing cast: a boxed int or float fails with InvalidCastException even though
            // it is numeric, and null throws NullReferenceException.
            Value = (double)value;
        }
        public override Object Get()
        {
            // The double is boxed on every call.
            return Value;
        }
        #endregion
    }
}
