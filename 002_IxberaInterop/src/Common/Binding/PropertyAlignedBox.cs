/*
 * Wraps a native aligned-box property. Value reads and writes the box through native calls, and
 * native value-expired and value-changed callbacks are relayed as managed events. The constructor
 * subscribes those callbacks and builds four PropertyReal3 wrappers from component handles that
 * the native object returns. The finalizer unsubscribes the callbacks, and a static constructor
 * registers Create so the shared type registry can build this wrapper from a bare native handle.
 */
using System;
using System.CodeDom.Compiler;
using System.Runtime.InteropServices;
using Ixbera.Base;
using Ixbera.Base.Binding;
using Ixbera.Base.Math;


namespace Ixbera.Interop.Common.Binding {
	public class PropertyAlignedBox : Property, IPropertyAlignedBox {

		#region Events.

		private ValueExpiredHandler<AlignedBox> _ValueExpired;

		private ValueChangedHandler<AlignedBox> _ValueChanged;

		/// <summary>
		/// Kept in fields so the delegates handed to native code stay reachable while native code
		/// may still call them, and so the same instances can be passed back when unsubscribing.
		/// </summary>
		private Native.ValueExpiredCallback _NativeValueExpired;

		private Native.ValueChangedCallback _NativeValueChanged;

		public event ValueExpiredHandler<AlignedBox> ValueExpired {
			add { _ValueExpired += value; }
			remove { _ValueExpired -= value; }
		}

		public event ValueChangedHandler<AlignedBox> ValueChanged {
			add { _ValueChanged += value; }
			remove { _ValueChanged -= value; }
		}

		#endregion Events.

		#region Properties.

		/// <summary>
		/// Handle of the aligned-box object itself; Property and the further bases get the upcast
		/// handle.
		/// </summary>
		public nint NativeHandle { get; }

		public IProperty<AlignedBox> Source { get; set; }

		public AlignedBox Value {
			// Every read and write goes to the native object; nothing is cached on the managed
			// side.
			get { return Native.GetValue(NativeHandle); }
			set { Native.SetValue(NativeHandle, value); }
		}

		public IPropertyReal3 MinComponentProperty { get; }

		public IPropertyReal3 MaxComponentProperty { get; }

		public IPropertyReal3 CenterComponentProperty { get; }

		public IPropertyReal3 SizeComponentProperty { get; }

		#endregion Properties.

		/// <summary>
		/// Creates a new native instance and wraps it through the handle constructor.
		/// </summary>
		public PropertyAlignedBox() : this(Native.Instantiate()) {
			// Dummy.
		}

		public PropertyAlignedBox(nint nativeHandle) : base(Native.Upcast(nativeHandle)) {
			NativeHandle = nativeHandle;
			SubscribeNativeEvents();

			// The component wrappers are created once here and keep the handles the native object
			// returns; later reads of these properties reuse the same wrappers.
			MinComponentProperty = new PropertyReal3(Native.GetMinComponentProperty(NativeHandle));
			MaxComponentProperty = new PropertyReal3(Native.GetMaxComponentProperty(NativeHandle));
			CenterComponentProperty = new PropertyReal3(Native.GetCenterComponentProperty(NativeHandle));
			SizeComponentProperty = new PropertyReal3(Native.GetSizeComponentProperty(NativeHandle));
		}

		static PropertyAlignedBox() {
			// Runs once, before the type is first used, so the factory is registered only after
			// something touches PropertyAlignedBox.
			SharedTypeRegistry.RegisterFactory("PropertyAlignedBox", Create);
		}

		~PropertyAlignedBox() {
			// Removes the native subscriptions made by SubscribeNativeEvents, passing back the
			// stored delegate instances.
			UnsubscribeNativeEvents();
		}

		public override void Set(Object value) {
			// An object that is not an AlignedBox throws InvalidCastException here.
			Value = (AlignedBox) value;
		}

		public override Object Get() {
			return Value;
		}

		#region Native event handling.

		private void SubscribeNativeEvents() {
			// The lambda captures this, so this wrapper is the sender of each event; when no
			// managed handler is attached, the null-conditional call does nothing.
			_NativeValueExpired = (currentValue, futureValue) => _ValueExpired?.Invoke(this, new ValueExpiredArgs<AlignedBox>(currentValue, futureValue));
			Native.SubscribeValueExpired(NativeHandle, _NativeValueExpired);

			_NativeValueChanged = (previousValue, currentValue) => _ValueChanged?.Invoke(this, new ValueChangedArgs<AlignedBox>(previousValue, currentValue));
			Native.SubscribeValueChanged(NativeHandle, _NativeValueChanged);
		}

		private void UnsubscribeNativeEvents() {
			Native.UnsubscribeValueExpired(NativeHandle, _NativeValueExpired);
			_NativeValueExpired = null;

			Native.UnsubscribeValueChanged(NativeHandle, _NativeValueChanged);
			_NativeValueChanged = null;
		}

		private static SharedObject Create(nint nativeHandle) {
			// Factory the registry uses to wrap an existing native handle without creating a new
			// native object.
			return new PropertyAlignedBox(nativeHandle);
		}

		#endregion Native event handling.

		#region Native code.

		private static class Native {

			public const string TypePrefix = "Ixbera_Common_Binding_PropertyAlignedBox_";

			[DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "SubscribeValueExpired")]
			public static extern void SubscribeValueExpired(nint handleSelf, ValueExpiredCallback handler);

			[DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "UnsubscribeValueExpired")]
			public static extern void UnsubscribeValueExpired(nint handleSelf, ValueExpiredCallback handler);

			[DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "SubscribeValueChanged")]
			public static extern void SubscribeValueChanged(nint handleSelf, ValueChangedCallback handler);

			[DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "UnsubscribeValueChanged")]
			public static extern void UnsubscribeValueChanged(nint handleSelf, ValueChangedCallback handler);

			[DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "GetValue")]
			public static extern AlignedBox GetValue(nint handleSelf);

			[DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "SetValue")]
			public static extern void SetValue(nint handleSelf, AlignedBox value);

			[DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "GetMinComponentProperty")]
			public static extern nint GetMinComponentProperty(nint handleSelf);

			[DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "GetMaxComponentProperty")]
			public static extern nint GetMaxComponentProperty(nint handleSelf);

			[DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "GetCenterComponentProperty")]
			public static extern nint GetCenterComponentProperty(nint handleSelf);

			[DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "GetSizeComponentProperty")]
			public static extern nint GetSizeComponentProperty(nint handleSelf);

			[DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "Instantiate")]
			public static extern nint Instantiate();

			[DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "Upcast")]
			public static extern nint Upcast(nint handleSelf);
			/// <summary>
			/// Signatures native code calls back with: changes pass previous then current, and
			/// expiry passes current then future.
			/// </summary>
			public delegate void ValueChangedCallback(AlignedBox previousValue, AlignedBox currentValue);
			public delegate void ValueExpiredCallback(AlignedBox currentValue, AlignedBox futureValue);
		}

		#endregion Native code.
	}

}
