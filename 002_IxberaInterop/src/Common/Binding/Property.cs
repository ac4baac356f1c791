/*
 * Wraps a native property object behind a managed abstract base. The editable, mutable and
 * persistence settings are read and written straight through native calls on NativeHandle, with no
 * managed copy. Concrete subclasses supply the typed Get and Set.
 */
using System;
using System.CodeDom.Compiler;
using System.Runtime.InteropServices;
using Ixbera.Base;
using Ixbera.Base.Binding;


namespace Ixbera.Interop.Common.Binding {
	public abstract class Property : Feature, IProperty {

		/// <summary>
		/// Handle for this level of the native type. The base constructor receives the upcast
		/// handle instead, so each class in the chain holds a handle for its own type.
		/// </summary>
		public nint NativeHandle { get; }

		public bool Editable {
			get { return Conversion.ToBoolean(Native.GetEditable(NativeHandle)); }
			// Booleans cross the native boundary as Logical values, converted by Conversion in
			// both directions.
			set { Native.SetEditable(NativeHandle, Conversion.ToLogical(value)); }
		}

		public bool Mutable {
			get { return Conversion.ToBoolean(Native.GetMutable(NativeHandle)); }
			set { Native.SetMutable(NativeHandle, Conversion.ToLogical(value)); }
		}

		public PersistenceMode Persistence {
			get { return (PersistenceMode) Native.GetPersistence(NativeHandle); }
			// The enum's numeric value is passed through unchanged, so PersistenceMode values must
			// match the native numbering.
			set { Native.SetPersistence(NativeHandle, (ulong) value); }
		}

		public Property(nint nativeHandle) : base(Native.Upcast(nativeHandle)) {
			NativeHandle = nativeHandle;
		}

		public abstract void Set(Object value);

		public abstract Object Get();

		private static class Native {

			public const string TypePrefix = "Ixbera_Common_Binding_Property_";

			[DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "GetEditable")]
			public static extern Logical GetEditable(nint handleSelf);

			[DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "SetEditable")]
			public static extern void SetEditable(nint handleSelf, Logical value);

			[DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "GetMutable")]
			public static extern Logical GetMutable(nint handleSelf);

			[DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "SetMutable")]
			public static extern void SetMutable(nint handleSelf, Logical value);

			[DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "GetPersistence")]
			public static extern ulong GetPersistence(nint handleSelf);

			[DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "SetPersistence")]
			public static extern void SetPersistence(nint handleSelf, ulong value);

			[DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "Upcast")]
			public static extern nint Upcast(nint handleSelf);

		}

	}

}
