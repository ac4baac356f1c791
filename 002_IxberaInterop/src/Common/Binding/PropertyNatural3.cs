/*
 * Wraps a native three-component natural-number property, exposing its current value, a property
 * per component and two change events to managed code. The native object holds the state: Value
 * calls through P/Invoke each time, and the constructor registers native callbacks that raise
 * ValueChanged and ValueExpired on this wrapper. Instances are created either fresh, through the
 * parameterless constructor, or around an existing handle by the factory registered with the
 * shared type registry. Callbacks are unregistered in the finalizer.
 */
using System;
using System.Runtime.InteropServices;

using Ixbera.Base;
using Ixbera.Base.Binding;
using Ixbera.Base.Math;

namespace Ixbera.Interop.Common.Binding
{
	/// <summary>
	/// Represents a bindable property holding a three-component natural-number vector.
	/// </summary>
	public class PropertyNatural3 :
		PropertyVector,
		IPropertyNatural3
	{
		/// <summary>
		/// Bindings into Ixbera.Common.dll whose entry points are TypePrefix followed by the
		/// operation, so Instantiate binds to Ixbera_Common_Binding_PropertyNatural3_Instantiate.
		/// </summary>
		private static class Native
		{
			public const string TypePrefix = "Ixbera_Common_Binding_PropertyNatural3_";

			[DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "SubscribeValueExpired")]
			public static extern void SubscribeValueExpired(
				IntPtr handleSelf,
				ValueExpiredCallback handler);

			[DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "UnsubscribeValueExpired")]
			public static extern void UnsubscribeValueExpired(
				IntPtr handleSelf,
				ValueExpiredCallback handler);

			[DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "SubscribeValueChanged")]
			public static extern void SubscribeValueChanged(
				IntPtr handleSelf,
				ValueChangedCallback handler);

			[DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "UnsubscribeValueChanged")]
			public static extern void UnsubscribeValueChanged(
				IntPtr handleSelf,
				ValueChangedCallback handler);

			[DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "GetValue")]
			public static extern Natural3 GetValue(
				IntPtr handleSelf);

			[DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "SetValue")]
			public static extern void SetValue(
				IntPtr handleSelf,
				Natural3 value);

			/// <summary>
			/// Returns the handle of one component property; indices 0, 1 and 2 are requested by
			/// the constructor.
			/// </summary>
			[DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "GetComponent")]
			public static extern IntPtr GetComponent(
				IntPtr handleSelf,
				UInt64 index);

			/// <summary>
			/// Callback shapes native code invokes; each passes two whole vectors, which
			/// SubscribeNativeEvents wraps in the managed args without reordering.
			/// </summary>
			public delegate void ValueChangedCallback(
				Natural3 previousValue,
				Natural3 currentValue);

			public delegate void ValueExpiredCallback(
				Natural3 currentValue,
				Natural3 futureValue);

			[DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "Instantiate")]
			public static extern IntPtr Instantiate();

			/// <summary>
			/// Gives the handle used by the PropertyVector base; NativeHandle keeps the original
			/// handle for this type's own calls.
			/// </summary>
			[DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "Upcast")]
			public static extern IntPtr Upcast(IntPtr handleSelf);
		}

		private ValueExpiredHandler<Natural3> _ValueExpired;

		public event ValueExpiredHandler<Natural3> ValueExpired
		{
			// Delegate.Combine appends a handler and Delegate.Remove drops it; removing a handler
			// that was never added leaves the list unchanged, and removing the last one leaves
			// null.
			add { _ValueExpired = (ValueExpiredHandler<Natural3>)Delegate.Combine(_ValueExpired, value); }
			remove { _ValueExpired = (ValueExpiredHandler<Natural3>)Delegate.Remove(_ValueExpired, value); }
		}

		private ValueChangedHandler<Natural3> _ValueChanged;

		public event ValueChangedHandler<Natural3> ValueChanged
		{
			add { _ValueChanged = (ValueChangedHandler<Natural3>)Delegate.Combine(_ValueChanged, value); }
			remove { _ValueChanged = (ValueChangedHandler<Natural3>)Delegate.Remove(_ValueChanged, value); }
		}

		public IntPtr NativeHandle { get; }

		/// <summary>
		/// Field references keep the native callbacks alive; native code holding only a function
		/// pointer does not stop the garbage collector from collecting a delegate.
		/// </summary>
		private Native.ValueExpiredCallback _NativeValueExpired;
		private Native.ValueChangedCallback _NativeValueChanged;

		private void SubscribeNativeEvents()
		{
			// Captures this so managed handlers receive the wrapper as sender; with no handler
			// attached the null-conditional Invoke does nothing.
			_NativeValueExpired = (currentValue, futureValue) =>
			{
				_ValueExpired?.Invoke(this, new ValueExpiredArgs<Natural3>(currentValue, futureValue));
			};
			Native.SubscribeValueExpired(NativeHandle, _NativeValueExpired);
			_NativeValueChanged = (previousValue, currentValue) =>
			{
				_ValueChanged?.Invoke(this, new ValueChangedArgs<Natural3>(previousValue, currentValue));
			};
			Native.SubscribeValueChanged(NativeHandle, _NativeValueChanged);
		}

		private void UnsubscribeNativeEvents()
		{
			// Unregisters using the same delegate instances that were registered, and clears each
			// field only afterwards.
			Native.UnsubscribeValueExpired(NativeHandle, _NativeValueExpired);
			_NativeValueExpired = null;
			Native.UnsubscribeValueChanged(NativeHandle, _NativeValueChanged);
			_NativeValueChanged = null;
		}

		public IProperty<Natural3> Source { get; set; }

		/// <summary>
		/// The vector is fetched from or stored into the native object on every access, with no
		/// managed copy kept.
		/// </summary>
		public Natural3 Value
		{
			get { return Native.GetValue(NativeHandle); }
			set { Native.SetValue(NativeHandle, value); }
		}

		/// <summary>
		/// Registry factory that wraps an existing native handle in a new PropertyNatural3.
		/// </summary>
		private static SharedObject Create(IntPtr nativeHandle)
		{
			return new PropertyNatural3(nativeHandle);
		}

		/// <summary>
		/// Registers the factory under the name PropertyNatural3; as a static constructor it runs
		/// once, before the type is first used.
		/// </summary>
		static PropertyNatural3()
		{
			SharedTypeRegistry.RegisterFactory(
				"PropertyNatural3",
				(SharedTypeRegistry.FactoryMethod)Create
			);
		}

		/// <summary>
		/// Allocates a new native object and hands its handle to the other constructor.
		/// </summary>
		public PropertyNatural3() :
			this(Native.Instantiate())
		{
		}

		public IPropertyNatural Component1 { get; }
		public IPropertyNatural Component2 { get; }
		public IPropertyNatural Component3 { get; }
		public override IProperty[] Components { get; }

		public PropertyNatural3(IntPtr nativeHandle) :
			base(Native.Upcast(nativeHandle))
		{
			// Set before anything else, because the subscription and component lookups read
			// NativeHandle.
			NativeHandle = nativeHandle;
			SubscribeNativeEvents();
			// Index 0 maps to Component1, 1 to Component2 and 2 to Component3, each wrapped as its
			// own PropertyNatural; Components keeps that order.
			Component1 = new PropertyNatural(Native.GetComponent(NativeHandle, 0));
			Component2 = new PropertyNatural(Native.GetComponent(NativeHandle, 1));
			Component3 = new PropertyNatural(Native.GetComponent(NativeHandle, 2));
			Components = new IProperty[] { Component1, Component2, Component3 };
		}

		/// <summary>
		/// Throws InvalidCastException unless the argument is a Natural3, then stores it through
		/// the native setter.
		/// </summary>
		public override void Set(object value) { Value = (Natural3)value; }
		public override object Get() { return Value; }

		/// <summary>
		/// Finalization unregisters the native callbacks, so native code no longer calls this
		/// wrapper's delegates.
		/// </summary>
		~PropertyNatural3()
		{
			UnsubscribeNativeEvents();
		}
	}
}
