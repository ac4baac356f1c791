/*
 * Exposes a native color property to managed code in the same way PropertyAlignedBox does. Value
 * is read and written through native calls, and native expiry and change callbacks are relayed as
 * managed events. Four PropertyReal wrappers give access to the R, G, B and A channels as separate
 * properties. The constructor wires the callbacks, the finalizer removes them, and the static
 * constructor registers a factory with the registry.
 */
using System;
using System.CodeDom.Compiler;
using System.Runtime.InteropServices;
using Ixbera.Base;
using Ixbera.Base.Binding;


namespace Ixbera.Interop.Common.Binding {
	public class PropertyColor : Property, IPropertyColor {

		#region Events.

		private ValueExpiredHandler<Color> _ValueExpired;

		private ValueChangedHandler<Color> _ValueChanged;

		/// <summary>
		/// Delegates are kept in fields so they stay reachable for as long as native code may
		/// invoke them, and so they are the exact instances passed to the unsubscribe calls.
		/// </summary>
		private Native.ValueExpiredCallback _NativeValueExpired;

		private Native.ValueChangedCallback _NativeValueChanged;

		public event ValueExpiredHandler<Color> ValueExpired {
			add { _ValueExpired += value; }
			remove { _ValueExpired -= value; }
		}

		public event ValueChangedHandler<Color> ValueChanged {
			add { _ValueChanged += value; }
			remove { _ValueChanged -= value; }
		}

		#endregion Events.

		#region Properties.

		/// <summary>
		/// Color-level handle; the Property base stores the handle produced by Upcast.
		/// </summary>
		public nint NativeHandle { get; }

		public IProperty<Color> Source { get; set; }

		public Color Value {
			get { return Native.GetValue(NativeHandle); }
			set { Native.SetValue(NativeHandle, value); }
		}

		public IPropertyReal ComponentR { get; }

		public IPropertyReal ComponentG { get; }

		public IPropertyReal ComponentB { get; }

		public IPropertyReal ComponentA { get; }

		#endregion Properties.

		/// <summary>
		/// Instantiate creates a new native color property, which is then wrapped as if its handle
		/// had been passed in.
		/// </summary>
		public PropertyColor() : this(Native.Instantiate()) {
			// Dummy.
		}

		public PropertyColor(nint nativeHandle) : base(Native.Upcast(nativeHandle)) {
			NativeHandle = nativeHandle;
			SubscribeNativeEvents();

			// Each channel wrapper holds a handle obtained from this native object and is created
			// once, in R, G, B, A order.
			ComponentR = new PropertyReal(Native.GetComponentR(NativeHandle));
			ComponentG = new PropertyReal(Native.GetComponentG(NativeHandle));
			ComponentB = new PropertyReal(Native.GetComponentB(NativeHandle));
			ComponentA = new PropertyReal(Native.GetComponentA(NativeHandle));
		}

		static PropertyColor() {
			// Registration runs once, before the first use of PropertyColor, keyed by the string
			// name.
			SharedTypeRegistry.RegisterFactory("PropertyColor", Create);
		}

		~PropertyColor() {
			UnsubscribeNativeEvents();
		}

		public override void Set(Object value) {
			// Passing anything other than a Color throws InvalidCastException.
			Value = (Color) value;
		}

		public override Object Get() {
			return Value;
		}

		#region Native event handling.

		private void SubscribeNativeEvents() {
			// Each native callback packs its two values into event args and raises the managed
			// event with this wrapper as sender; if no handler is attached, nothing is raised.
			_NativeValueExpired = (currentValue, futureValue) => _ValueExpired?.Invoke(this, new ValueExpiredArgs<Color>(currentValue, futureValue));
			Native.SubscribeValueExpired(NativeHandle, _NativeValueExpired);

			_NativeValueChanged = (previousValue, currentValue) => _ValueChanged?.Invoke(this, new ValueChangedArgs<Color>(previousValue, currentValue));
			Native.SubscribeValueChanged(NativeHandle, _NativeValueChanged);
		}

		private void UnsubscribeNativeEvents() {
			// Unsubscribing needs the same delegate instances that were subscribed, which is why
			// they were stored.
			Native.UnsubscribeValueExpired(NativeHandle, _NativeValueExpired);
			_NativeValueExpired = null;

			Native.UnsubscribeValueChanged(NativeHandle, _NativeValueChanged);
			_NativeValueChanged = null;
		}

		private static SharedObject Create(nint nativeHandle) {
			// Lets the registry wrap a native handle that already exists instead of allocating a
			// new one.
			return new PropertyColor(nativeHandle);
		}

		#endregion Native event handling.

		#region Native code.

		private static class Native {

			public const string TypePrefix = "Ixbera_Common_Binding_PropertyColor_";

			[DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "SubscribeValueExpired")]
			public static extern void SubscribeValueExpired(nint handleSelf, ValueExpiredCallback handler);

			[DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "UnsubscribeValueExpired")]
			public static extern void UnsubscribeValueExpired(nint handleSelf, ValueExpiredCallback handler);

			[DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "SubscribeValueChanged")]
			public static extern void SubscribeValueChanged(nint handleSelf, ValueChangedCallback handler);

			[DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "UnsubscribeValueChanged")]
			public static extern void UnsubscribeValueChanged(nint handleSelf, ValueChangedCallback handler);

			[DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "GetComponentR")]
			public static extern nint GetComponentR(nint handleSelf);

			[DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "GetComponentG")]
			public static extern nint GetComponentG(nint handleSelf);

			[DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "GetComponentB")]
			public static extern nint GetComponentB(nint handleSelf);

			[DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "GetComponentA")]
			public static extern nint GetComponentA(nint handleSelf);

			[DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "GetValue")]
			public static extern Color GetValue(nint handleSelf);

			[DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "SetValue")]
			public static extern void SetValue(nint handleSelf, Color value);

			[DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "Instantiate")]
			public static extern nint Instantiate();

			[DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "Upcast")]
			public static extern nint Upcast(nint handleSelf);
			/// <summary>
			/// Callback shapes the native side invokes: changes pass previous then current, and
			/// expiry passes current then future.
			/// </summary>
			public delegate void ValueChangedCallback(Color previousValue, Color currentValue);
			public delegate void ValueExpiredCallback(Color currentValue, Color futureValue);
		}

		#endregion Native code.
	}

}
