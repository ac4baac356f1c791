/*
 * Binds a native quaternion property to managed code: Value reads and writes the native object
 * directly, and native change and expiry notifications are relayed to the managed ValueChanged and
 * ValueExpired events. Construction stores the handle, subscribes the native callbacks, then wraps
 * each of the four native component properties as a PropertyReal and collects them in Components;
 * the finalizer undoes the subscriptions. A static constructor registers a factory under the name
 * PropertyQuaternion with SharedTypeRegistry so wrappers can be built from native handles.
 */
using System;
using System.Runtime.InteropServices;

using Ixbera.Base;
using Ixbera.Base.Binding;
using Ixbera.Base.Math;

namespace Ixbera.Interop.Common.Binding
{
    public class PropertyQuaternion : PropertyVector, IPropertyQuaternion
    {
        #region Native

        private static class Native
        {
            public const String TypePrefix = "Ixbera_Common_Binding_PropertyQuaternion_";

            public delegate void ValueExpiredCallback(Quaternion currentValue, Quaternion futureValue);
            public delegate void ValueChangedCallback(Quaternion previousValue, Quaternion currentValue);

            [DllImport("Ixbera.Common.dll", EntryPoint = "Ixbera_Common_Binding_PropertyQuaternion_SubscribeValueExpired")]
            public static extern void SubscribeValueExpired(IntPtr handleSelf,
                ValueExpiredCallback handler);
            [DllImport("Ixbera.Common.dll", EntryPoint = "Ixbera_Common_Binding_PropertyQuaternion_UnsubscribeValueExpired")]
            public static extern void UnsubscribeValueExpired(IntPtr handleSelf,
                ValueExpiredCallback handler);
            [DllImport("Ixbera.Common.dll", EntryPoint = "Ixbera_Common_Binding_PropertyQuaternion_SubscribeValueChanged")]
            public static extern void SubscribeValueChanged(IntPtr handleSelf,
                ValueChangedCallback handler);
            [DllImport("Ixbera.Common.dll", EntryPoint = "Ixbera_Common_Binding_PropertyQuaternion_UnsubscribeValueChanged")]
            public static extern void UnsubscribeValueChanged(IntPtr handleSelf,
                ValueChangedCallback handler);
            [DllImport("Ixbera.Common.dll", EntryPoint = "Ixbera_Common_Binding_PropertyQuaternion_GetValue")]
            public static extern Quaternion GetValue(IntPtr handleSelf);
            [DllImport("Ixbera.Common.dll", EntryPoint = "Ixbera_Common_Binding_PropertyQuaternion_SetValue")]
            public static extern void SetValue(IntPtr handleSelf,
                Quaternion value);
            [DllImport("Ixbera.Common.dll", EntryPoint = "Ixbera_Common_Binding_PropertyQuaternion_GetComponent")]
            public static extern IntPtr GetComponent(IntPtr handleSelf,
                UInt64 index);
            [DllImport("Ixbera.Common.dll", EntryPoint = "Ixbera_Common_Binding_PropertyQuaternion_Instantiate")]
            public static extern IntPtr Instantiate();
            [DllImport("Ixbera.Common.dll", EntryPoint = "Ixbera_Common_Binding_PropertyQuaternion_Upcast")]
            public static extern IntPtr Upcast(IntPtr handleSelf);
        }

        #endregion
        #region Events

        /// <summary>
        /// Backing delegates for the public events; the native callbacks read these only when a
        /// notification arrives, so handlers added after construction are still reached.
        /// </summary>
        private ValueExpiredHandler<Quaternion> _ValueExpired;
        private ValueChangedHandler<Quaternion> _ValueChanged;
        public event ValueExpiredHandler<Quaternion> ValueExpired
        {
            add { _ValueExpired += value; }
            remove { _ValueExpired -= value; }
        }
        public event ValueChangedHandler<Quaternion> ValueChanged
        {
            add { _ValueChanged += value; }
            remove { _ValueChanged -= value; }
        }

        #endregion
        #region Native Events

        /// <summary>
        /// Kept in fields so the delegates handed to native code stay reachable by the garbage
        /// collector while this wrapper lives, and so the same instances can be passed back when
        /// unsubscribing.
        /// </summary>
        private Native.ValueExpiredCallback _NativeValueExpired;
        private Native.ValueChangedCallback _NativeValueChanged;

        private void SubscribeNativeEvents()
        {
            _NativeValueExpired = ((currentValue, futureValue) =>
            {
                // With no managed handler attached, ?. turns the callback into a no-op; the field
                // is read once, so a handler removed in between cannot cause a null dereference.
                _ValueExpired?.Invoke(this,
                    new ValueExpiredArgs<Quaternion>(currentValue, futureValue));
            });
            Native.SubscribeValueExpired(NativeHandle, _NativeValueExpired);
            _NativeValueChanged = ((previousValue, currentValue) =>
            {
                _ValueChanged?.Invoke(this,
                    new ValueChangedArgs<Quaternion>(previousValue, currentValue));
            });
            Native.SubscribeValueChanged(NativeHandle, _NativeValueChanged);
        }
        /// <summary>
        /// Passes back the exact delegate instances that were subscribed, then clears the fields.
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
            return new PropertyQuaternion(nativeHandle);
        }
        /// <summary>
        /// Runs before the first instance is created or a static member is used, so the factory
        /// exists in the registry only once this type has been touched.
        /// </summary>
        static PropertyQuaternion()
        {
            SharedTypeRegistry.RegisterFactory("PropertyQuaternion", Create);
        }
        /// <summary>
        /// Creates a fresh native quaternion property and wraps it through the handle constructor.
        /// </summary>
        public PropertyQuaternion()
            : this(Native.Instantiate())
        {
        }
        public PropertyQuaternion(IntPtr nativeHandle)
            : base(Native.Upcast(nativeHandle))
        {
            // Must be assigned before SubscribeNativeEvents and GetComponent, which both read
            // NativeHandle.
            NativeHandle = nativeHandle;
            SubscribeNativeEvents();
            ShowEditorCommand = new Command() 
            {
                Caption = "Show Editor",
                Glyph = GlyphType.ItemEdit
            };
            // Native component indices are zero-based and map one-up to the names: index 0 becomes
            // Component1 and index 3 becomes Component4, and Components keeps that order, so
            // Components[2] is the PropertyReal built from GetComponent(NativeHandle, 2). Each one
            // subscribes its own native events.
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
        /// Releases the native subscriptions when the wrapper is collected; no other path in this
        /// class calls UnsubscribeNativeEvents.
        /// </summary>
        ~PropertyQuaternion()
        {
            UnsubscribeNativeEvents();
        }
        #endregion
        #region Property Accessors
        public IntPtr NativeHandle { get; private set; }
        public IProperty<Quaternion> Source
        {
            get;
            set;
        }
        public Quaternion Value
        {
            get
            {
                // Each read asks the native object, so two reads can differ if the native value
                // changed in between.
                return Native.GetValue(NativeHandle);
            }
            set
            {
                Native.SetValue(NativeHandle, value);
            }
        }
        public ICommand ShowEditorCommand
        {
            get;
            private set;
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
        public IPropertyReal Component3
        {
            get;
            private set;
        }
        public IPropertyReal Component4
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
        /// Anything that is not a Quaternion fails the cast with InvalidCastException.
        /// </summary>
        public override void Set(Object value)
        {
            Value = (Quaternion)value;
        }
        /// <summary>
        /// Returns a boxed copy of the value read from native at this moment.
        /// </summary>
        public override Object Get()
        {
            return Value;
        }
        #endregion
    }
}
