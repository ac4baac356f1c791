/*
 * Wraps a native 2x2 natural-number matrix property, giving managed code the whole matrix as
 * Value, each of the four entries as a separate property, and change notifications. The wrapper
 * stores only handles: Value reads and writes cross into native code on each access, and native
 * callbacks registered in the constructor forward ValueChanged and ValueExpired to managed
 * handlers with this object as sender. A new native object is made by the parameterless
 * constructor, while the registry factory wraps a handle that already exists. The finalizer
 * removes the native callbacks.
 */
using System;
using System.Runtime.InteropServices;

using Ixbera.Base;
using Ixbera.Base.Binding;
using Ixbera.Base.Math;

namespace Ixbera.Interop.Common.Binding
{
	/// <summary>
	/// Represents a bindable property holding a 2x2 natural-number matrix.
	/// </summary>
	public class PropertyNatural2x2 :
		PropertyMatrix,
		IPropertyNatural2x2
	{
		/// <summary>
		/// P/Invoke declarations for Ixbera.Common.dll, each bound to TypePrefix plus the operation
		/// name, for example Ixbera_Common_Binding_PropertyNatural2x2_SetValue.
		/// </summary>
		private static class Native
		{
			public const string TypePrefix = "Ixbera_Common_Binding_PropertyNatural2x2_";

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
			public static extern Natural2x2 GetValue(
				IntPtr handleSelf);

			[DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "SetValue")]
			public static extern void SetValue(
				IntPtr handleSelf,
				Natural2x2 value);

			/// <summary>
			/// Returns the native handle of the entry at a flat index; the constructor asks for
			/// indices 0 to 3.
			/// </summary>
			[DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "GetComponent")]
			public static extern IntPtr GetComponent(
				IntPtr handleSelf,
				UInt64 index);

			/// <summary>
			/// Native code calls these with whole matrices; SubscribeNativeEvents forwards both
			/// values, in this order, into the managed event args.
			/// </summary>
			public delegate void ValueChangedCallback(
				Natural2x2 previousValue,
				Natural2x2 currentValue);

			public delegate void ValueExpiredCallback(
				Natural2x2 currentValue,
				Natural2x2 futureValue);

			[DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "Instantiate")]
			public static extern IntPtr Instantiate();

			/// <summary>
			/// Yields the handle the PropertyMatrix base needs; the derived handle itself is kept
			/// in NativeHandle.
			/// </summary>
			[DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "Upcast")]
			public static extern IntPtr Upcast(IntPtr handleSelf);
		}

		private ValueExpiredHandler<Natural2x2> _ValueExpired;

		public event ValueExpiredHandler<Natural2x2> ValueExpired
		{
			// Handlers are merged with Delegate.Combine and taken out with Delegate.Remove; once
			// the last one is removed the field is null and no event is raised.
			add { _ValueExpired = (ValueExpiredHandler<Natural2x2>)Delegate.Combine(_ValueExpired, value); }
			remove { _ValueExpired = (ValueExpiredHandler<Natural2x2>)Delegate.Remove(_ValueExpired, value); }
		}

		private ValueChangedHandler<Natural2x2> _ValueChanged;

		public event ValueChangedHandler<Natural2x2> ValueChanged
		{
			add { _ValueChanged = (ValueChangedHandler<Natural2x2>)Delegate.Combine(_ValueChanged, value); }
			remove { _ValueChanged = (ValueChangedHandler<Natural2x2>)Delegate.Remove(_ValueChanged, value); }
		}

		public IntPtr NativeHandle { get; }

		/// <summary>
		/// Referencing the callbacks from fields keeps them alive as long as native code may call
		/// them; a delegate referenced only from native code could be collected.
		/// </summary>
		private Native.ValueExpiredCallback _NativeValueExpired;
		private Native.ValueChangedCallback _NativeValueChanged;

		private void SubscribeNativeEvents()
		{
			// Forwards the native pair of values as ValueExpiredArgs with the wrapper as sender;
			// the null-conditional call skips it when no handler is attached.
			_NativeValueExpired = (currentValue, futureValue) =>
			{
				_ValueExpired?.Invoke(this, new ValueExpiredArgs<Natural2x2>(currentValue, futureValue));
			};
			Native.SubscribeValueExpired(NativeHandle, _NativeValueExpired);
			_NativeValueChanged = (previousValue, currentValue) =>
			{
				_ValueChanged?.Invoke(this, new ValueChangedArgs<Natural2x2>(previousValue, currentValue));
			};
			Native.SubscribeValueChanged(NativeHandle, _NativeValueChanged);
		}

		private void UnsubscribeNativeEvents()
		{
			// Passes back the exact delegate objects given at subscription so native code can find
			// them, then clears the fields.
			Native.UnsubscribeValueExpired(NativeHandle, _NativeValueExpired);
			_NativeValueExpired = null;
			Native.UnsubscribeValueChanged(NativeHandle, _NativeValueChanged);
			_NativeValueChanged = null;
		}

		public IProperty<Natural2x2> Source { get; set; }

		/// <summary>
		/// Each access is a native round trip with no cached copy, so reading Value twice can give
		/// different matrices if the native side changed in between.
		/// </summary>
		public Natural2x2 Value
		{
			get { return Native.GetValue(NativeHandle); }
			set { Native.SetValue(NativeHandle, value); }
		}

		/// <summary>
		/// Used by the shared type registry to turn an existing native handle into a wrapper.
		/// </summary>
		private static SharedObject Create(IntPtr nativeHandle)
		{
			return new PropertyNatural2x2(nativeHandle);
		}

		/// <summary>
		/// Runs once, before first use of the type, registering the factory under the name
		/// PropertyNatural2x2.
		/// </summary>
		static PropertyNatural2x2()
		{
			SharedTypeRegistry.RegisterFactory(
				"PropertyNatural2x2",
				(SharedTypeRegistry.FactoryMethod)Create
			);
		}

		/// <summary>
		/// Makes a fresh native matrix property and wraps its handle.
		/// </summary>
		public PropertyNatural2x2() :
			this(Native.Instantiate())
		{
		}

		public IPropertyNatural Component11 { get; }
		public IPropertyNatural Component12 { get; }
		public IPropertyNatural Component21 { get; }
		public IPropertyNatural Component22 { get; }
		public override IProperty[] Components { get; }

		public PropertyNatural2x2(IntPtr nativeHandle) :
			base(Native.Upcast(nativeHandle))
		{
			// Must come before the calls below, since subscribing and fetching components both use
			// NativeHandle.
			NativeHandle = nativeHandle;
			SubscribeNativeEvents();
			// The flat indices map as 0 to Component11, 1 to Component12, 2 to Component21 and 3
			// to Component22; for example, the entry at row 2, column 1 is read through index 2.
			Component11 = new PropertyNatural(Native.GetComponent(NativeHandle, 0));
			Component12 = new PropertyNatural(Native.GetComponent(NativeHandle, 1));
			Component21 = new PropertyNatural(Native.GetComponent(NativeHandle, 2));
			Component22 = new PropertyNatural(Native.GetComponent(NativeHandle, 3));
			// Components keeps the same order as the indices, so Components[1] is Component12.
			Components = new IProperty[] { Component11, Component12, Component21, Component22 };
		}

		/// <summary>
		/// Unboxes to Natural2x2, throwing InvalidCastException for any other type, then writes
		/// through the Value setter.
		/// </summary>
		public override void Set(object value) { Value = (Natural2x2)value; }
		public override object Get() { return Value; }

		/// <summary>
		/// Finalization detaches both native callbacks, so native code stops calling delegates that
		/// belong to this wrapper.
		/// </summary>
		~PropertyNatural2x2()
		{
			UnsubscribeNativeEvents();
		}
	}
}
