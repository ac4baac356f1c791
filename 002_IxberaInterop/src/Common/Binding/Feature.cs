/*
 * Wraps a native feature as a view model. Caption, Description, Visible and Focused pass straight
 * through to native getters and setters, and StringHelper marshals the strings as UTF-8.
 * FindDerivedTypename and FindDerivedHandle upcast a feature handle so the view-model layer can
 * resolve the concrete registered type, which Entity relies on when building its feature list.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;

using Ixbera.Base;
using Ixbera.Base.Binding;
using Ixbera.Interop.Common;
using static Ixbera.Interop.Common.StringHelper;

namespace Ixbera.Interop.Common.Binding {

	public class Feature : ViewModel, IFeature {

		public IntPtr NativeHandle { get; }

		/// <summary>
		/// Entity.FindFeature matches features by this value, so changing it changes which lookups
		/// find this feature.
		/// </summary>
		public String Caption {

			get {

				return StringHelper.GetNativeUTF8(Native.GetCaption, NativeHandle);
			}

			set {

				StringHelper.SetNativeUTF8(Native.SetCaption, NativeHandle, value);
			}
		}

		public String Description {

			get {

				return GetNativeUTF8(Native.GetDescription, NativeHandle);
			}

			set {

				SetNativeUTF8(Native.SetDescription, NativeHandle, value);
			}
		}

		public Boolean Visible {

			get {

				return Conversion.ToBoolean(Native.GetVisible(NativeHandle));
			}

			set {

				Native.SetVisible(NativeHandle, Conversion.ToLogical(value));
			}
		}

		public Boolean Focused {

			get {

				return Conversion.ToBoolean(Native.GetFocused(this.NativeHandle));
			}

			set {

				Native.SetFocused(NativeHandle, Conversion.ToLogical(value));
			}
		}

		/// <summary>
		/// Fixed in this class: Reflected is always true and Persistent always false, so a plain
		/// Feature is left out of Entity's persistence layout.
		/// </summary>
		public Boolean Reflected {

			get {

				return true;
			}
		}

		public Boolean Persistent {

			get {

				return false;
			}
		}

		#region Utilities

		internal static new String FindDerivedTypename(IntPtr nativeHandle) {

			return ViewModel.FindDerivedTypename(Native.Upcast(nativeHandle));
		}

		internal static new IntPtr FindDerivedHandle(IntPtr nativeHandle) {

			return ViewModel.FindDerivedHandle(Native.Upcast(nativeHandle));
		}
		#endregion

		/// <summary>
		/// The base receives the upcast view-model handle, while NativeHandle keeps the feature
		/// handle that the native calls below expect.
		/// </summary>
		public Feature(IntPtr nativeHandle) : base(Native.Upcast(nativeHandle)) {

			this.NativeHandle = nativeHandle;
		}

		private static class Native {

			public const String TypePrefix = "Ixbera_Common_Binding_Feature_";

			/// Native method regstrations ///
			[DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "GetCaption")] public static extern IntPtr GetCaption(IntPtr handleSelf);
			[DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "SetCaption")] public static extern void SetCaption(IntPtr handleSelf, IntPtr stringPointer);
			[DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "GetDescription")] public static extern IntPtr GetDescription(IntPtr handleSelf);
			[DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "SetDescription")] public static extern void SetDescription(IntPtr handleSelf, IntPtr stringPointer);
			[DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "GetVisible")] public static extern Logical GetVisible(IntPtr handleSelf);
			[DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "SetVisible")] public static extern void SetVisible(IntPtr handleSelf, Logical value);
			[DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "GetFocused")] public static extern Logical GetFocused(IntPtr handleSelf);
			[DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "SetFocused")] public static extern void SetFocused(IntPtr handleSelf, Logical value);
			[DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "Upcast")] public static extern IntPtr Upcast(IntPtr handleSelf);
		}
	}

}
