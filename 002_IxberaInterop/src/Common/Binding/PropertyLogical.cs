/*
 * Wraps a native logical property as a managed property with a bool view and a toggle command.
 * Value reads and writes go directly to the native object. Native expired and changed callbacks
 * are forwarded to the managed events with this as sender. The constructor wraps the native toggle
 * command handle in a Command. The static constructor registers Create under "PropertyLogical",
 * and the finalizer detaches the native callbacks.
 */
using System;
using System.Runtime.InteropServices;
using Ixbera.Base.Binding;

namespace Ixbera.Interop.Common.Binding
{
    public class PropertyLogical : Property, Ixbera.Base.Binding.IPropertyLogical
    {
        private ValueExpiredHandler<Ixbera.Base.Logical> _ValueExpired;
        public event ValueExpiredHandler<Ixbera.Base.Logical> ValueExpired
        {
            add { _ValueExpired += value; }
            remove { _ValueExpired -= value; }
        }

        private ValueChangedHandler<Ixbera.Base.Logical> _ValueChanged;
        public event ValueChangedHandler<Ixbera.Base.Logical> ValueChanged
        {
            add { _ValueChanged += value; }
            remove { _ValueChanged -= value; }
        }

        public IntPtr NativeHandle { get; }

        public IProperty<Ixbera.Base.Logical> Source { get; set; }
        public Ixbera.Base.Logical Value { get { return Native.GetValue(NativeHandle); } set { Native.SetValue(NativeHandle, value); } }
        /// <summary>
        /// Any nonzero Value reads as true, and writes store only 1 or 0. For example, a native
        /// value of 2 reads as true, and writing true back stores 1, not 2.
        /// </summary>
        public bool Boolean { get { return (long)Value != 0; } set { Value = (Ixbera.Base.Logical)(value ? 1L : 0L); } }
        public Ixbera.Base.Binding.ICommand ToggleCommand { get; }
        /// <summary>
        /// Runs the wrapped native toggle command; if ToggleCommand were null, the call would do
        /// nothing.
        /// </summary>
        public void Toggle()
        {
            ToggleCommand?.Execute();
        }

        /// <summary>
        /// The cast needs a value of the Logical type. A null argument or a boxed bool fails here;
        /// use Boolean for bool input.
        /// </summary>
        public override void Set(object value) { Value = (Ixbera.Base.Logical)value; }
        public override object Get() { return Value; }

        /// <summary>
        /// Fields keep the marshaled callbacks reachable for as long as native code may call them,
        /// and also supply the same instances for unsubscribing.
        /// </summary>
        private Native.ValueExpiredCallback _NativeValueExpired;
        private Native.ValueChangedCallback _NativeValueChanged;

        private void SubscribeNativeEvents()
        {
            _NativeValueExpired = (Ixbera.Base.Logical c, Ixbera.Base.Logical f) => _ValueExpired?.Invoke(this, new ValueExpiredArgs<Ixbera.Base.Logical>(c, f));
            Native.SubscribeValueExpired(NativeHandle, _NativeValueExpired);
            _NativeValueChanged = (Ixbera.Base.Logical p, Ixbera.Base.Logical c) => _ValueChanged?.Invoke(this, new ValueChangedArgs<Ixbera.Base.Logical>(p, c));
            Native.SubscribeValueChanged(NativeHandle, _NativeValueChanged);
        }

        private void UnsubscribeNativeEvents()
        {
            Native.UnsubscribeValueExpired(NativeHandle, _NativeValueExpired);
            _NativeValueExpired = null;
            Native.UnsubscribeValueChanged(NativeHandle, _NativeValueChanged);
            _NativeValueChanged = null;
        }

        private static SharedObject Create(System.IntPtr nativeHandle) => new PropertyLogical(nativeHandle);

        public PropertyLogical() : this(Native.Instantiate()) { }

        /// <summary>
        /// The base receives the upcast handle, and this class keeps the original one. Native
        /// events are subscribed before the toggle command is wrapped.
        /// </summary>
        public PropertyLogical(System.IntPtr nativeHandle) : base(Native.Upcast(nativeHandle))
        {
            NativeHandle = nativeHandle;
            SubscribeNativeEvents();
            // The native command handle is fetched once here; ToggleCommand never changes
            // afterwards.
            ToggleCommand = new Command(Native.GetToggleCommand(NativeHandle));
        }

        /// <summary>
        /// Registers Create under the type name the first time the type is used.
        /// </summary>
        static PropertyLogical()
        {
            SharedTypeRegistry.RegisterFactory("PropertyLogical", Create);
        }

        /// <summary>
        /// Detaches the native callbacks when the wrapper is finalized.
        /// </summary>
        ~PropertyLogical()
        {
            UnsubscribeNativeEvents();
        }

        private static class Native
        {
            public const string TypePrefix = "Ixbera_Common_Binding_PropertyLogical_";
            [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "SubscribeValueExpired")] public static extern void SubscribeValueExpired(IntPtr handleSelf, ValueExpiredCallback handler);
            [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "UnsubscribeValueExpired")] public static extern void UnsubscribeValueExpired(IntPtr handleSelf, ValueExpiredCallback handler);
            [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "SubscribeValueChanged")] public static extern void SubscribeValueChanged(IntPtr handleSelf, ValueChangedCallback handler);
            [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "UnsubscribeValueChanged")] public static extern void UnsubscribeValueChanged(IntPtr handleSelf, ValueChangedCallback handler);
            [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "GetValue")] public static extern Ixbera.Base.Logical GetValue(IntPtr handleSelf);
            [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "SetValue")] public static extern void SetValue(IntPtr handleSelf, Ixbera.Base.Logical value);
            [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "GetToggleCommand")] public static extern IntPtr GetToggleCommand(IntPtr handleSelf);
            [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "Instantiate")] public static extern IntPtr Instantiate();
            [DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "Upcast")] public static extern IntPtr Upcast(IntPtr handleSelf);
            public delegate void ValueExpiredCallback(Ixbera.Base.Logical currentValue, Ixbera.Base.Logical futureValue);
            public delegate void ValueChangedCallback(Ixbera.Base.Logical previousValue, Ixbera.Base.Logical currentValue);
        }
    }
}
