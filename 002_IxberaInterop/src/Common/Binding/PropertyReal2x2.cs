/*
 * Wraps a native 2x2 real-matrix property from Ixbera.Common.dll in the managed binding
 * interfaces. Value is read and written through P/Invoke on the stored handle on every access, and
 * no copy is kept on the managed side. The constructor hooks native callbacks that re-raise
 * ValueExpired and ValueChanged with this object as sender. It also wraps each of the four matrix
 * entries as a PropertyReal. A static constructor registers a factory that builds wrappers from
 * raw handles.
 */
using System;
using System.Runtime.InteropServices;

using Ixbera.Base.Math;
using Ixbera.Base.Binding;

namespace Ixbera.Interop.Common.Binding
{
	public class PropertyReal2x2 : PropertyMatrix, IPropertyReal2x2
	{
		private ValueExpiredHandler<Real2x2> _ValueExpired;
		public event ValueExpiredHandler<Real2x2> ValueExpired
		{
			// Delegate.Combine with a null field returns just the new handler. Removing the last
			// handler sets the field back to null, and the native callback's ?.Invoke then skips
			// it.
			add => _ValueExpired = (ValueExpiredHandler<Real2x2>)System.Delegate.Combine(_ValueExpired, value);
			remove => _ValueExpired = (ValueExpiredHandler<Real2x2>)System.Delegate.Remove(_ValueExpired, value);
		}
		private ValueChangedHandler<Real2x2> _ValueChanged;
		public event ValueChangedHandler<Real2x2> ValueChanged
		{
			add => _ValueChanged = (ValueChangedHandler<Real2x2>)System.Delegate.Combine(_ValueChanged, value);
			remove => _ValueChanged = (ValueChangedHandler<Real2x2>)System.Delegate.Remove(_ValueChanged, value);
		}

		public nint NativeHandle { get; }

		public IProperty<Real2x2> Source { get; set; }
		public Real2x2 Value
		{
			get => Native.GetValue(NativeHandle);
			set => Native.SetValue(NativeHandle, value);
		}

		public IPropertyReal Component11 { get; }
		public IPropertyReal Component12 { get; }
		public IPropertyReal Component21 { get; }
		public IPropertyReal Component22 { get; }

		public override IProperty[] Components { get; }

		/// <summary>
		/// An argument of any type other than Real2x2 makes the cast throw InvalidCastException
		/// before native code is reached.
		/// </summary>
		public override void Set(object value)
		{
			Value = (Real2x2)value;
		}

		public override object Get()
		{
			return Value;
		}

		private static class Native
		{
			public const string TypePrefix = "Ixbera_Common_Binding_PropertyReal2x2_";

			[DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "SubscribeValueExpired")]
			public static extern void SubscribeValueExpired(nint handleSelf, ValueExpiredCallback handler);
			[DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "UnsubscribeValueExpired")]
			public static extern void UnsubscribeValueExpired(nint handleSelf, ValueExpiredCallback handler);
			public delegate void ValueExpiredCallback(Real2x2 currentValue, Real2x2 futureValue);

			[DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "SubscribeValueChanged")]
			public static extern void SubscribeValueChanged(nint handleSelf, ValueChangedCallback handler);
			[DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "UnsubscribeValueChanged")]
			public static extern void UnsubscribeValueChanged(nint handleSelf, ValueChangedCallback handler);
			public delegate void ValueChangedCallback(Real2x2 previousValue, Real2x2 currentValue);

			[DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "GetValue")]
			public static extern Real2x2 GetValue(nint handleSelf);
			[DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "SetValue")]
			public static extern void SetValue(nint handleSelf, Real2x2 value);

			[DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "GetComponent")]
			public static extern nint GetComponent(nint handleSelf, ulong index);

			[DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "Instantiate")]
			public static extern nint Instantiate();

			[DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "Upcast")]
			public static extern nint Upcast(nint handleSelf);
		}

		/// <summary>
		/// These fields keep the delegates reachable while this wrapper lives. A delegate
		/// referenced only by native code could be garbage-collected, and its later callback would
		/// then fail.
		/// </summary>
		private Native.ValueExpiredCallback _NativeValueExpired;
		private Native.ValueChangedCallback _NativeValueChanged;
		private void SubscribeNativeEvents()
		{
			_NativeValueExpired = ((currentValue, futureValue) =>
			{
				_ValueExpired?.Invoke(this, new ValueExpiredArgs<Real2x2>(currentValue, futureValue));
			});
			Native.SubscribeValueExpired(NativeHandle, _NativeValueExpired);

			_NativeValueChanged = ((previousValue, currentValue) =>
			{
				_ValueChanged?.Invoke(this, new ValueChangedArgs<Real2x2>(previousValue, currentValue));
			});
			Native.SubscribeValueChanged(NativeHandle, _NativeValueChanged);
		}
		private void UnsubscribeNativeEvents()
		{
			// The same delegate instances that were registered are passed here so the native side
			// can match them, and the fields are cleared only afterwards.
			Native.UnsubscribeValueExpired(NativeHandle, _NativeValueExpired);
			_NativeValueExpired = null;
			Native.UnsubscribeValueChanged(NativeHandle, _NativeValueChanged);
			_NativeValueChanged = null;
		}

		private static SharedObject Create(nint nativeHandle)
		{
			return new PropertyReal2x2(nativeHandle);
		}

		static PropertyReal2x2()
		{
			// This runs once, before the type is first used, so the factory exists only after
			// managed code has touched PropertyReal2x2.
			SharedTypeRegistry.RegisterFactory("PropertyReal2x2", Create);
		}

		public PropertyReal2x2() : this(Native.Instantiate())
		{

		}
		/// <summary>
		/// The base class gets the handle converted by Upcast, while NativeHandle keeps the
		/// original handle that this type's own entry points expect.
		/// </summary>
		public PropertyReal2x2(nint nativeHandle) : base(Native.Upcast(nativeHandle))
		{
			NativeHandle = nativeHandle;

			SubscribeNativeEvents();

			// Indices run row by row: row r, column c uses index (r-1)*2+(c-1), so Component21 is
			// (2-1)*2+(1-1)=2.
			Component11 = new PropertyReal((Native.GetComponent(NativeHandle, 0)));
			Component12 = new PropertyReal((Native.GetComponent(NativeHandle, 1)));
			Component21 = new PropertyReal((Native.GetComponent(NativeHandle, 2)));
			Component22 = new PropertyReal((Native.GetComponent(NativeHandle, 3)));

			Components = new IProperty[] { Component11, Component12, Component21, Component22 };
		}
		/// <summary>
		/// Finalization unhooks the native callbacks whose delegates become unreachable together
		/// with this object.
		/// </summary>
		~PropertyReal2x2()
		{
			UnsubscribeNativeEvents();
		}
	}
}
