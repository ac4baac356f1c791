/*
 * Abstract base for properties made of several components. The component count comes straight from
 * native code on each read, while subclasses supply the component wrappers themselves.
 */
using System;
using System.CodeDom.Compiler;
using System.Runtime.InteropServices;
using Ixbera.Base;
using Ixbera.Base.Binding;


namespace Ixbera.Interop.Common.Binding {
	public abstract class PropertyComposite : PropertyNumeric, IPropertyComposite {

		#region Events.
		#endregion Events.

		#region Properties.

		/// <summary>
		/// Composite-level handle; PropertyNumeric receives the upcast one.
		/// </summary>
		public nint NativeHandle { get; }

		public ulong ComponentCount {
			// Queried from native code on every read, so it reflects the native object rather than
			// the managed Components array.
			get { return Native.GetComponentCount(NativeHandle); }
		}

		#endregion Properties.

		#region Abstract properties and methods.

		public abstract IProperty[] Components { get; }

		#endregion Abstract properties and methods.

		public PropertyComposite(nint nativeHandle) : base(Native.Upcast(nativeHandle)) {
			NativeHandle = nativeHandle;
		}

		#region Native code.

		private static class Native {

			public const string TypePrefix = "Ixbera_Common_Binding_PropertyComposite_";

			[DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "GetComponentCount")]
			public static extern ulong GetComponentCount(nint handleSelf);

			[DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "Upcast")]
			public static extern nint Upcast(nint handleSelf);
		}

		#endregion Native code.
	}

}
