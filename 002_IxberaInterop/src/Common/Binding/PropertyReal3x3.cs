/*
 * Exposes a native 3x3 real-matrix property from Ixbera.Common.dll through the managed
 * IPropertyReal3x3 interface. The handle passed to the constructor is the only link to the native
 * object, and Value, both events and all nine entry wrappers are driven through it. Native expiry
 * and change callbacks are turned into ValueExpired and ValueChanged events raised with this
 * object as sender. A registry factory lets other code wrap an existing handle by name.
 */
using System;
using System.Runtime.InteropServices;

using Ixbera.Base.Math;
using Ixbera.Base.Binding;

namespace Ixbera.Interop.Common.Binding
{
	public class PropertyReal3x3 : PropertyMatrix, IPropertyReal3x3
	{
		private ValueExpiredHandler<Real3x3> _ValueExpired;
		public event ValueExpiredHandler<Real3x3> ValueExpired
		{
			// Adding a handler never touches native code. The native callback is registered once
			// in the constructor and only reads this field when it fires.
			add => _ValueExpired = (ValueExpiredHandler<Real3x3>)System.Delegate.Combine(_ValueExpired, value);
			remove => _ValueExpired = (ValueExpiredHandler<Real3x3>)System.Delegate.Remove(_ValueExpired, value);
		}
		private ValueChangedHandler<Real3x3> _ValueChanged;
		public event ValueChangedHandler<Real3x3> ValueChanged
		{
			add => _ValueChanged = (ValueChangedHandler<Real3x3>)System.Delegate.Combine(_ValueChanged, value);
			remove => _ValueChanged = (ValueChangedHandler<Real3x3>)System.Delegate.Remove(_ValueChanged, value);
		}

		public nint NativeHandle { get; }

		public IProperty<Real3x3> Source { get; set; }
		public Real3x3 Value
		{
			// The whole matrix is read from native code on every access, with no managed cache.
			get => Native.GetValue(NativeHandle);
			set => Native.SetValue(NativeHandle, value);
		}

		public IPropertyReal Component11 { get; }
		public IPropertyReal Component12 { get; }
		public IPropertyReal Component13 { get; }
		public IPropertyReal Component21 { get; }
		public IPropertyReal Component22 { get; }
		public IPropertyReal Component23 { get; }
		public IPropertyReal Component31 { get; }
		public IPropertyReal Component32 { get; }
		public IPropertyReal Component33 { get; }

		public override IProperty[] Components { get; }

		public override void Set(object value)
		{
			// A boxed value of any other type makes the cast throw InvalidCastException before
			// SetValue is called.
			Value = (Real3x3)value;
		}

		public override object Get()
		{
			return Value;
		}

		private static class Native
		{
			public const string TypePrefix = "Ixbera_Common_Binding_PropertyReal3x3_";
			
			[DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "SubscribeValueExpired")]
			public static extern void SubscribeValueExpired(nint handleSelf, ValueExpiredCallback handler);
			[DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "UnsubscribeValueExpired")]
			public static extern void UnsubscribeValueExpired(nint handleSelf, ValueExpiredCallback handler);
			public delegate void ValueExpiredCallback(Real3x3 currentValue, Real3x3 futureValue);

			[DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "SubscribeValueChanged")]
			public static extern void SubscribeValueChanged(nint handleSelf, ValueChangedCallback handler);
			[DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "UnsubscribeValueChanged")]
			public static extern void UnsubscribeValueChanged(nint handleSelf, ValueChangedCallback handler);
			public delegate void ValueChangedCallback(Real3x3 previousValue, Real3x3 currentValue);

			[DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "GetValue")]
			public static extern Real3x3 GetValue(nint handleSelf);
			[DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "SetValue")]
			public static extern void SetValue(nint handleSelf, Real3x3 value);

			[DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "GetComponent")]
			public static extern nint GetComponent(nint handleSelf, ulong index);
			
			[DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "Instantiate")]
			public static extern nint Instantiate();

			[DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "Upcast")]
			public static extern nint Upcast(nint handleSelf);
		}

		/// <summary>
		/// These fields keep the delegates handed to native code reachable while this wrapper
		/// lives. A delegate that only native code references could be collected, and its next
		/// callback would fail.
		/// </summary>
		private Native.ValueExpiredCallback _NativeValueExpired;
		private Native.ValueChangedCallback _NativeValueChanged;
		private void SubscribeNativeEvents()
		{
			_NativeValueExpired = ((currentValue, futureValue) =>
			{
				_ValueExpired?.Invoke(this, new ValueExpiredArgs<Real3x3>(currentValue, futureValue));
			});
			Native.SubscribeValueExpired(NativeHandle, _NativeValueExpired);

			_NativeValueChanged = ((previousValue, currentValue) =>
			{
				// Arguments are forwarded as previous then current, and the ?. means a change with
				// no subscribers is simply dropped.
				_ValueChanged?.Invoke(this, new ValueChangedArgs<Real3x3>(previousValue, currentValue));
			});
			Native.SubscribeValueChanged(NativeHandle, _NativeValueChanged);
		}
		private void UnsubscribeNativeEvents()
		{
			Native.UnsubscribeValueExpired(NativeHandle, _NativeValueExpired);
			_NativeValueExpired = null;
			Native.UnsubscribeValueChanged(NativeHandle, _NativeValueChanged);
			_NativeValueChanged = null;
		}

		private static SharedObject Create(nint nativeHandle)
		{
			return new PropertyReal3x3(nativeHandle);
		}

		static PropertyReal3x3()
		{
			// Registering Create under this name lets the shared type registry wrap a raw handle.
			// This runs once, when the class is first used.
			SharedTypeRegistry.RegisterFactory("PropertyReal3x3", Create);
		}

		public PropertyReal3x3() : this(Native.Instantiate())
		{
			
		}
		/// <summary>
		/// The base class gets the handle converted by Upcast, while NativeHandle keeps the
		/// original for this class's entry points.
		/// </summary>
		public PropertyReal3x3(nint nativeHandle) : base(Native.Upcast(nativeHandle))
		{
			NativeHandle = nativeHandle;
			
			SubscribeNativeEvents();
			
			// Entries are fetched row by row: row r, column c uses index (r-1)*3+(c-1), so
			// Component23 is 1*3+2=5 and Component31 is 6.
			Component11 = new PropertyReal(Native.GetComponent(NativeHandle, 0));
			Component12 = new PropertyReal(Native.GetComponent(NativeHandle, 1));
			Component13 = new PropertyReal(Native.GetComponent(NativeHandle, 2));
			Component21 = new PropertyReal(Native.GetComponent(NativeHandle, 3));
			Component22 = new PropertyReal(Native.GetComponent(NativeHandle, 4));
			Component23 = new PropertyReal(Native.GetComponent(NativeHandle, 5));
			Component31 = new PropertyReal(Native.GetComponent(NativeHandle, 6));
			Component32 = new PropertyReal(Native.GetComponent(NativeHandle, 7));
			Component33 = new PropertyReal(Native.GetComponent(NativeHandle, 8));
			
			// Components lists the entries in the same row-major order as their native indices, so
			// Components[i] matches index i.
			Components = new IProperty[] { Component11, Component12, Component13, Component21, Component22, Component23, Component31, Component32, Component33 };
		}
		/// <summary>
		/// Finalization unhooks both native callbacks before their delegates become unreachable
		/// along with this object.
		/// </summary>
		~PropertyReal3x3()
		{
			UnsubscribeNativeEvents();
		}
	}
}
