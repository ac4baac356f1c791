/*
 * Binds a native three-component real vector property from Ixbera.Common.dll to the managed
 * IPropertyReal3 interface. Value has no backing field, so each get and set is a native call on
 * NativeHandle. On construction the wrapper registers two native callbacks that forward expiry and
 * change notifications to the managed events. It then wraps components 0, 1 and 2 as PropertyReal
 * objects, and the finalizer removes the callbacks again.
 */
using System;
using System.Runtime.InteropServices;

using Ixbera.Base.Math;
using Ixbera.Base.Binding;

namespace Ixbera.Interop.Common.Binding
{
	public class PropertyReal3 : PropertyVector, IPropertyReal3
	{
		private ValueExpiredHandler<Real3> _ValueExpired;
		public event ValueExpiredHandler<Real3> ValueExpired
		{
			add => _ValueExpired = (ValueExpiredHandler<Real3>)System.Delegate.Combine(_ValueExpired, value);
			// Delegate.Remove drops only the last matching occurrence, so a handler added twice
			// must be removed twice before it stops being called.
			remove => _ValueExpired = (ValueExpiredHandler<Real3>)System.Delegate.Remove(_ValueExpired, value);
		}
		private ValueChangedHandler<Real3> _ValueChanged;
		public event ValueChangedHandler<Real3> ValueChanged
		{
			add => _ValueChanged = (ValueChangedHandler<Real3>)System.Delegate.Combine(_ValueChanged, value);
			remove => _ValueChanged = (ValueChangedHandler<Real3>)System.Delegate.Remove(_ValueChanged, value);
		}

		public nint NativeHandle { get; }

		public IProperty<Real3> Source { get; set; }
		public Real3 Value
		{
			get => Native.GetValue(NativeHandle);
			set => Native.SetValue(NativeHandle, value);
		}

		public IPropertyReal Component1 { get; }
		public IPropertyReal Component2 { get; }
		public IPropertyReal Component3 { get; }

		public override IProperty[] Components { get; }

		public override void Set(object value)
		{
			// A boxed value of another type makes the cast throw InvalidCastException, and nothing
			// is sent to native code in that case.
			Value = (Real3)value;
		}

		public override object Get()
		{
			return Value;
		}

		private static class Native
		{
			public const string TypePrefix = "Ixbera_Common_Binding_PropertyReal3_";

			[DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "SubscribeValueExpired")]
			public static extern void SubscribeValueExpired(nint handleSelf, ValueExpiredCallback handler);
			[DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "UnsubscribeValueExpired")]
			public static extern void UnsubscribeValueExpired(nint handleSelf, ValueExpiredCallback handler);
			public delegate void ValueExpiredCallback(Real3 currentValue, Real3 futureValue);

			[DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "SubscribeValueChanged")]
			public static extern void SubscribeValueChanged(nint handleSelf, ValueChangedCallback handler);
			[DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "UnsubscribeValueChanged")]
			public static extern void UnsubscribeValueChanged(nint handleSelf, ValueChangedCallback handler);
			public delegate void ValueChangedCallback(Real3 previousValue, Real3 currentValue);

			[DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "GetValue")]
			public static extern Real3 GetValue(nint handleSelf);
			[DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "SetValue")]
			public static extern void SetValue(nint handleSelf, Real3 value);

			[DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "GetComponent")]
			public static extern nint GetComponent(nint handleSelf, ulong index);

			[DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "Instantiate")]
			public static extern nint Instantiate();

			[DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "Upcast")]
			public static extern nint Upcast(nint handleSelf);
		}

		/// <summary>
		/// Storing the callbacks here keeps these delegates reachable for the wrapper's lifetime. A
		/// delegate held only by native code could otherwise be collected before it is called.
		/// </summary>
		private Native.ValueExpiredCallback _NativeValueExpired;
		private Native.ValueChangedCallback _NativeValueChanged;
		private void SubscribeNativeEvents()
		{
			_NativeValueExpired = ((currentValue, futureValue) =>
			{
				// The native arguments become a ValueExpiredArgs pair in the same order, current
				// then future. With no subscribers the call does nothing.
				_ValueExpired?.Invoke(this, new ValueExpiredArgs<Real3>(currentValue, futureValue));
			});
			Native.SubscribeValueExpired(NativeHandle, _NativeValueExpired);

			_NativeValueChanged = ((previousValue, currentValue) =>
			{
				_ValueChanged?.Invoke(this, new ValueChangedArgs<Real3>(previousValue, currentValue));
			});
			Native.SubscribeValueChanged(NativeHandle, _NativeValueChanged);
		}
		private void UnsubscribeNativeEvents()
		{
			// Unsubscribing passes the exact delegates that were registered, then drops the
			// references.
			Native.UnsubscribeValueExpired(NativeHandle, _NativeValueExpired);
			_NativeValueExpired = null;
			Native.UnsubscribeValueChanged(NativeHandle, _NativeValueChanged);
			_NativeValueChanged = null;
		}

		private static SharedObject Create(nint nativeHandle)
		{
			return new PropertyReal3(nativeHandle);
		}

		static PropertyReal3()
		{
			// Create is registered under this name so the shared type registry can turn a handle
			// into a PropertyReal3. This happens only once the class is first used.
			SharedTypeRegistry.RegisterFactory("PropertyReal3", Create);
		}

		public PropertyReal3() : this(Native.Instantiate())
		{

		}
		/// <summary>
		/// The base constructor receives the upcast handle, while NativeHandle keeps the original
		/// one for this type's entry points.
		/// </summary>
		public PropertyReal3(nint nativeHandle) : base(Native.Upcast(nativeHandle))
		{
			NativeHandle = nativeHandle;

			SubscribeNativeEvents();

			// Component k maps to native index k-1, so Component3 reads index 2.
			Component1 = new PropertyReal(Native.GetComponent(NativeHandle, 0));
			Component2 = new PropertyReal(Native.GetComponent(NativeHandle, 1));
			Component3 = new PropertyReal(Native.GetComponent(NativeHandle, 2));

			Components = new IProperty[] { Component1, Component2, Component3 };
		}
		~PropertyReal3()
		{
			UnsubscribeNativeEvents();
		}
	}
}
