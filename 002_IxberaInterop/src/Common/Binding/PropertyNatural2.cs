/*
 * Wraps a native two-component natural-number property so managed code can read and write its
 * value, reach each component as its own property, and receive change notifications. All state
 * lives on the native side behind NativeHandle: Value goes straight through P/Invoke on every
 * access, and the two callbacks registered in the constructor re-raise ValueChanged and
 * ValueExpired with this wrapper as sender. An instance either creates a new native object or
 * wraps an existing handle, which is what the registry factory does. The finalizer detaches the
 * callbacks again.
 */
using System;
using System.Runtime.InteropServices;

using Ixbera.Base;
using Ixbera.Base.Binding;
using Ixbera.Base.Math;

namespace Ixbera.Interop.Common.Binding
{
	/// <summary>
	/// Represents a bindable property holding a two-component natural-number vector.
	/// </summary>
	public class PropertyNatural2 :
		PropertyVector,
		IPropertyNatural2
	{
		/// <summary>
		/// P/Invoke bindings into Ixbera.Common.dll; each entry point name is TypePrefix plus the
		/// operation, so GetValue binds to Ixbera_Common_Binding_PropertyNatural2_GetValue.
		/// </summary>
		private static class Native
		{
			public const string TypePrefix = "Ixbera_Common_Binding_PropertyNatural2_";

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
			public static extern Natural2 GetValue(
				IntPtr handleSelf);

			[DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "SetValue")]
			public static extern void SetValue(
				IntPtr handleSelf,
				Natural2 value);

			/// <summary>
			/// Returns the native handle of one component property; the constructor asks for index
			/// 0 and index 1.
			/// </summary>
			[DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "GetComponent")]
			public static extern IntPtr GetComponent(
				IntPtr handleSelf,
				UInt64 index);

			/// <summary>
			/// Signatures native code calls back through; their parameter order (previous then
			/// current, or current then future) is passed unchanged into the event args by
			/// SubscribeNativeEvents.
			/// </summary>
			public delegate void ValueChangedCallback(
				Natural2 previousValue,
				Natural2 currentValue);

			public delegate void ValueExpiredCallback(
				Natural2 currentValue,
				Natural2 futureValue);

			[DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "Instantiate")]
			public static extern IntPtr Instantiate();

			/// <summary>
			/// Converts this type's handle into the one the PropertyVector base works with; the
			/// constructor hands the result to base and keeps the unconverted handle in
			/// NativeHandle.
			/// </summary>
			[DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "Upcast")]
			public static extern IntPtr Upcast(IntPtr handleSelf);
		}

		private ValueExpiredHandler<Natural2> _ValueExpired;

		public event ValueExpiredHandler<Natural2> ValueExpired
		{
			// Delegate.Combine and Delegate.Remove rebuild the invocation list; removing the last
			// handler leaves the field null, which the null-conditional Invoke in the native
			// callbacks treats as having no subscribers.
			add { _ValueExpired = (ValueExpiredHandler<Natural2>)Delegate.Combine(_ValueExpired, value); }
			remove { _ValueExpired = (ValueExpiredHandler<Natural2>)Delegate.Remove(_ValueExpired, value); }
		}

		private ValueChangedHandler<Natural2> _ValueChanged;

		public event ValueChangedHandler<Natural2> ValueChanged
		{
			add { _ValueChanged = (ValueChangedHandler<Natural2>)Delegate.Combine(_ValueChanged, value); }
			remove { _ValueChanged = (ValueChangedHandler<Natural2>)Delegate.Remove(_ValueChanged, value); }
		}

		public IntPtr NativeHandle { get; }

		/// <summary>
		/// These fields keep the callback delegates reachable while native code holds function
		/// pointers to them; without them the garbage collector could collect a delegate that
		/// native code later calls.
		/// </summary>
		private Native.ValueExpiredCallback _NativeValueExpired;
		private Native.ValueChangedCallback _NativeValueChanged;

		private void SubscribeNativeEvents()
		{
			// The lambda captures this so the event sender is the wrapper, and packs the two
			// native values into the matching args object; nothing is raised when no managed
			// handler is attached.
			_NativeValueExpired = (currentValue, futureValue) =>
			{
				_ValueExpired?.Invoke(this, new ValueExpiredArgs<Natural2>(currentValue, futureValue));
			};
			Native.SubscribeValueExpired(NativeHandle, _NativeValueExpired);
			_NativeValueChanged = (previousValue, currentValue) =>
			{
				_ValueChanged?.Invoke(this, new ValueChangedArgs<Natural2>(previousValue, currentValue));
			};
			Native.SubscribeValueChanged(NativeHandle, _NativeValueChanged);
		}

		private void UnsubscribeNativeEvents()
		{
			// The same delegate instances passed at subscription are handed back so native code
			// can match them, and only afterwards are the fields cleared.
			Native.UnsubscribeValueExpired(NativeHandle, _NativeValueExpired);
			_NativeValueExpired = null;
			Native.UnsubscribeValueChanged(NativeHandle, _NativeValueChanged);
			_NativeValueChanged = null;
		}

		public IProperty<Natural2> Source { get; set; }

		/// <summary>
		/// Nothing is cached here: every get and set is a native call, so a read returns whatever
		/// the native object holds at that moment.
		/// </summary>
		public Natural2 Value
		{
			get { return Native.GetValue(NativeHandle); }
			set { Native.SetValue(NativeHandle, value); }
		}

		/// <summary>
		/// Factory for the shared type registry, building a wrapper around an existing native
		/// handle.
		/// </summary>
		private static SharedObject Create(IntPtr nativeHandle)
		{
			return new PropertyNatural2(nativeHandle);
		}

		/// <summary>
		/// The static constructor runs before the type is first used, so the factory is registered
		/// under the name PropertyNatural2 from that point on.
		/// </summary>
		static PropertyNatural2()
		{
			SharedTypeRegistry.RegisterFactory(
				"PropertyNatural2",
				(SharedTypeRegistry.FactoryMethod)Create
			);
		}

		/// <summary>
		/// Creates a new native object and passes its handle to the handle constructor.
		/// </summary>
		public PropertyNatural2() :
			this(Native.Instantiate())
		{
		}

		public IPropertyNatural Component1 { get; }
		public IPropertyNatural Component2 { get; }
		public override IProperty[] Components { get; }

		public PropertyNatural2(IntPtr nativeHandle) :
			base(Native.Upcast(nativeHandle))
		{
			// Assigned first because SubscribeNativeEvents and GetComponent both read
			// NativeHandle.
			NativeHandle = nativeHandle;
			SubscribeNativeEvents();
			// Each component gets its own PropertyNatural wrapper around the handle for index 0 or
			// 1, and Components lists them in that index order.
			Component1 = new PropertyNatural(Native.GetComponent(NativeHandle, 0));
			Component2 = new PropertyNatural(Native.GetComponent(NativeHandle, 1));
			Components = new IProperty[] { Component1, Component2 };
		}

		/// <summary>
		/// The cast throws InvalidCastException when the argument is not a Natural2; otherwise the
		/// value is written to the native object.
		/// </summary>
		public override void Set(object value) { Value = (Natural2)value; }
		public override object Get() { return Value; }

		/// <summary>
		/// On finalization the native callbacks are detached, so native code no longer calls
		/// delegates that are about to be released.
		/// </summary>
		~PropertyNatural2()
		{
			UnsubscribeNativeEvents();
		}
	}
}
