/*
 * Binds a native two-component real vector property to managed code: Value reads and writes the
 * native object, and native expiry and change notifications are forwarded to the managed
 * ValueExpired and ValueChanged events. The handle constructor stores the handle, subscribes the
 * native callbacks, then wraps the two native component properties as PropertyReal instances
 * listed in Components. A static constructor registers a factory under the name PropertyReal2 with
 * SharedTypeRegistry, and the finalizer removes the native subscriptions.
 */
using System;
using System.Runtime.InteropServices;

using Ixbera.Base;
using Ixbera.Base.Binding;
using Ixbera.Base.Math;

namespace Ixbera.Interop.Common.Binding
{
    public class PropertyReal2 : PropertyVector, IPropertyReal2
    {
        #region Native

        private static class Native
        {
            public const String TypePrefix = "Ixbera_Common_Binding_PropertyReal2_";

            public delegate void ValueExpiredCallback(Real2 currentValue, Real2 futureValue);
            public delegate void ValueChangedCallback(Real2 previousValue, Real2 currentValue);

            [DllImport("Ixbera.Common.dll", EntryPoint = "Ixbera_Common_Binding_PropertyReal2_SubscribeValueExpired")]
            public static extern void SubscribeValueExpired(IntPtr handleSelf,
                ValueExpiredCallback handler);
            [DllImport("Ixbera.Common.dll", EntryPoint = "Ixbera_Common_Binding_PropertyReal2_UnsubscribeValueExpired")]
            public static extern void UnsubscribeValueExpired(IntPtr handleSelf,
                ValueExpiredCallback handler);
            [DllImport("Ixbera.Common.dll", EntryPoint = "Ixbera_Common_Binding_PropertyReal2_SubscribeValueChanged")]
            public static extern void SubscribeValueChanged(IntPtr handleSelf,
                ValueChangedCallback handler);
            [DllImport("Ixbera.Common.dll", EntryPoint = "Ixbera_Common_Binding_PropertyReal2_UnsubscribeValueChanged")]
            public static extern void UnsubscribeValueChanged(IntPtr handleSelf,
                ValueChangedCallback handler);
            [DllImport("Ixbera.Common.dll", EntryPoint = "Ixbera_Common_Binding_PropertyReal2_GetValue")]
            public static extern Real2 GetValue(IntPtr handleSelf);
            [DllImport("Ixbera.Common.dll", EntryPoint = "Ixbera_Common_Binding_PropertyReal2_SetValue")]
            public static extern void SetValue(IntPtr handleSelf,
                Real2 value);
            [DllImport("Ixbera.Common.dll", EntryPoint = "Ixbera_Common_Binding_PropertyReal2_GetComponent")]
            public static extern IntPtr GetComponent(IntPtr handleSelf,
                UInt64 index);
            [DllImport("Ixbera.Common.dll", EntryPoint = "Ixbera_Common_Binding_PropertyReal2_Instantiate")]
            public static extern IntPtr Instantiate();
            [DllImport("Ixbera.Common.dll", EntryPoint = "Ixbera_Common_Binding_PropertyReal2_Upcast")]
            public static extern IntPtr Upcast(IntPtr handleSelf);
        }

        #endregion
        #region Events

        /// <summary>
        /// Hold the managed subscribers; the native callbacks look these up at call time, so they
        /// may be empty when a notification arrives.
        /// </summary>
        private ValueExpiredHandler<Real2> _ValueExpired;
        private ValueChangedHandler<Real2> _ValueChanged;
        public event ValueExpiredHandler<Real2> ValueExpired
        {
            add { _ValueExpired += value; }
            remove { _ValueExpired -= value; }
        }
        public event ValueChangedHandler<Real2> ValueChanged
        {
            add { _ValueChanged += value; }
            remove { _ValueChanged -= value; }
        }

        #endregion
        #region Native Events

        /// <summary>
        /// Fields keep the delegates passed to native code reachable for as long as this object
        /// lives, and give unsubscribing the same instances to remove.
        /// </summary>
        private Native.ValueExpiredCallback _NativeValueExpired;
        private Native.ValueChangedCallback _NativeValueChanged;

        private void SubscribeNativeEvents()
        {
            _NativeValueExpired = ((currentValue, futureValue) =>
            {
                // The callback wraps the two native values in ValueExpiredArgs with this wrapper
                // as sender, or does nothing when no handler is attached.
                _ValueExpired?.Invoke(this,
                    new ValueExpiredArgs<Real2>(currentValue, futureValue));
            });
            Native.SubscribeValueExpired(NativeHandle, _NativeValueExpired);
            _NativeValueChanged = ((previousValue, currentValue) =>
            {
                _ValueChanged?.Invoke(this,
                    new ValueChangedArgs<Real2>(previousValue, currentValue));
            });
            Native.SubscribeValueChanged(NativeHandle, _NativeValueChanged);
        }
        /// <summary>
        /// Order mirrors SubscribeNativeEvents: each native handler is detached with its stored
        /// delegate and then cleared.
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
            return new PropertyReal2(nativeHandle);
        }
        /// <summary>
        /// Runs once, before the first instance or static member access, and adds the PropertyReal2
        /// factory to the registry.
        /// </summary>
        static PropertyReal2()
        {
            SharedTypeRegistry.RegisterFactory("PropertyReal2", Create);
        }
        /// <summary>
        /// Builds a new native Real2 property and continues through the handle constructor.
        /// </summary>
        public PropertyReal2()
            : this(Native.Instantiate())
        {
        }
        public PropertyReal2(IntPtr nativeHandle)
            : base(Native.Upcast(nativeHandle))
        {
            // Assigned before anything else, since the event subscriptions and GetComponent calls
            // all read NativeHandle.
            NativeHandle = nativeHandle;
            SubscribeNativeEvents();
            // Component indices start at 0: GetComponent(NativeHandle, 0) becomes Component1 and
            // Components[0], index 1 becomes Component2 and Components[1]. Each PropertyReal
            // subscribes its own native events in its constructor.
            Component1 = new PropertyReal(Native.GetComponent(NativeHandle, 0));
            Component2 = new PropertyReal(Native.GetComponent(NativeHandle, 1));
            Components = new IProperty[]
            {
                Component1,
                Component2,
            };
        }
        /// <summary>
        /// Detaches the native callbacks once the wrapper is collected; nothing else in this class
        /// does so.
        /// </summary>
        ~PropertyReal2()
        {
            UnsubscribeNativeEvents();
        }
        #endregion
        #region Property Accessors
        public IntPtr NativeHandle { get; private set; }
        public IProperty<Real2> Source
        {
            get;
            set;
        }
        public Real2 Value
        {
            get
            {
                // Fetched from the native object on every read.
                return Native.GetValue(NativeHandle);
            }
            set
            {
                Native.SetValue(NativeHandle, value);
            }
        }
        public IPropertyReal Component1
        {
            get;
            private set;
        }
        public IPropertyReal Component2
        {
            get;
            private set;
        }

        public override IProperty[] Components
        {
            get;
        }
        #endregion
        #region Overriden Methods
        /// <summary>
        /// Only a Real2 passes this cast; any other type throws InvalidCastException.
        /// </summary>
        public override void Set(Object value)
        {
            Value = (Real2)value;
        }
        public override Object Get()
        {
            // Boxes the Real2 value read from native at the time of the call.
            return Value;
        }
        #endregion
    }
}
