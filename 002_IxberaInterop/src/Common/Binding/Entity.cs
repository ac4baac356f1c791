/*
 * Wraps a native entity object in a managed view model. Its flags are read and written straight
 * through P/Invoke calls on NativeHandle. The feature list and persistence layout are built once
 * in the constructor: it walks the native feature table and resolves each entry through
 * SharedTypeRegistry. The constructor also creates a command that opens the entity dialog and
 * keeps its caption in step with Name. EntityHelper converts between native handles and managed
 * Entity instances, and EntityList uses it to marshal items in both directions.
 */
using System;
using System.Collections.ObjectModel;
using System.Runtime.InteropServices;

using Ixbera.Interop.Common;

using Ixbera.Base;
using Ixbera.Base.Binding;
using Ixbera.Base.Data.Persistence;
using Ixbera.Main;

namespace Ixbera.Interop.Common.Binding {
	public abstract class Entity : ViewModel, IEntity {

		/// <summary>
		/// Filled only by InitializeFeatures during construction; nothing in this class adds to or
		/// removes from it afterwards.
		/// </summary>
		private ObservableCollection<IFeature> _Features;
		/// <summary>
		/// The features whose Persistent is true, sorted by Name; built after _Features.
		/// </summary>
		private System.Collections.Generic.List<IFeature> _PersistenceLayout;

		/// <summary>
		/// The handle exactly as passed to the constructor; the base class receives the upcast
		/// handle from Native.Upcast instead.
		/// </summary>
		public IntPtr NativeHandle { get; }

		public Boolean Initialized {

			get {

				return Conversion.ToBoolean(Native.GetInitialized(NativeHandle));
			}
		}

		public Boolean Destroyed {

			get {

				return Conversion.ToBoolean(Native.GetDestroyed(NativeHandle));
			}
		}

		public Boolean Persistent {

			get {

				return Conversion.ToBoolean(Native.GetPersistent(NativeHandle));
			}

			set {

				Native.SetPersistent(NativeHandle, Conversion.ToLogical(value));
			}
		}

		public Boolean Restricted {

			get {

				return Conversion.ToBoolean(Native.GetRestricted(NativeHandle));
			}

			set {

				Native.SetRestricted(NativeHandle, Conversion.ToLogical(value));
			}
		}

		public ObservableCollection<IFeature> Features {

			get {

				return _Features;
			}
		}

		public System.Collections.Generic.IEnumerable<IFeature> PersistenceLayout {

			get {

				return _PersistenceLayout;	
			}
		}

		public Command ShowContextPanelCommand { get; }

		#region Utilities

		/// <summary>
		/// Hides ViewModel's version. The handle is first upcast to the view-model level, so
		/// callers can pass an entity handle and still get the name of the most-derived registered
		/// type.
		/// </summary>
		internal static new String FindDerivedTypename(IntPtr nativeHandle) {

			return ViewModel.FindDerivedTypename(Native.Upcast(nativeHandle));
		}

		internal static new IntPtr FindDerivedHandle(IntPtr nativeHandle) {

			return ViewModel.FindDerivedHandle(Native.Upcast(nativeHandle));
		}

		#endregion

		public void Initialize(IReadOnlyEntityList dependencies) {

			// Only an EntityList can hand over a native handle, so any other list, including null,
			// makes this a no-op.
			if (dependencies is EntityList d) Native.Initialize(NativeHandle, d.NativeHandle);
		}

		public void Destroy() {

			Native.Destroy(NativeHandle);
		}

		public void ShowContextPanel() {

			Application.Instance.UserInterface.ShowEntityDialog(this);
		}

		/// <summary>
		/// Linear scan matching Caption, not Name. The loop stops at the first caption hit, so it
		/// returns null when nothing matches or when that first match is not a TFeature.
		/// </summary>
		public TFeature FindFeature<TFeature>(String name) where TFeature : Feature {

			foreach (IFeature f in _Features) {

				if (f.Caption == name) return f as TFeature;
			}

			return null;
		}

		public void RaiseInspectorOpen() {

			Native.RaiseInspectorOpen(NativeHandle);
		}

		public void RaiseInspectorClose() {

			Native.RaiseInspectorClose(NativeHandle);
		}

		private void InitializeFeatures() {

			_Features = new System.Collections.ObjectModel.ObservableCollection<IFeature>();

			UInt64 cmax = Native.GetFeatureCount(NativeHandle);

			if (cmax > 0) {

				for (UInt64 n = 0; n < cmax; ++n) {

					IntPtr c = Native.GetFeature(NativeHandle, n);

					// The registry builds the managed wrapper for the most-derived native type;
					// entries it can't turn into an IFeature are skipped here, unlike in
					// InitializePersistenceLayout.
					if (SharedTypeRegistry.CreateReference(Feature.FindDerivedTypename(c), Feature.FindDerivedHandle(c)) is IFeature f) {

						_Features.Add(f);
					}
				}
			}
		}

		private void InitializePersistenceLayout() {

			_PersistenceLayout = new System.Collections.Generic.List<IFeature>();

			UInt64 cmax = Native.GetFeatureCount(NativeHandle);

			// Indexed by native feature position; with a count of zero the array is empty and the
			// sort and loop below do nothing.
			var array = new IFeature[cmax];

			if (cmax > 0) {

				for (UInt64 n = 0; n < cmax; ++n) {

					IntPtr c = Native.GetFeature(NativeHandle, n);

					if (SharedTypeRegistry.CreateReference(Feature.FindDerivedTypename(c), Feature.FindDerivedHandle(c)) is IFeature f) {

						array[n] = f;
						continue;
					}

					// Any feature the registry can't resolve aborts construction of the entity.
					throw new Exception();
				}
			}

			// Sort the array alphabetically

			Array.Sort(array, (p1, p2) => string.Compare(p1?.Name, p2?.Name));

			// After the sort the layout follows Name order rather than native order, with
			// string.Compare placing a null Name first; only features reporting Persistent true
			// are kept.
			foreach (var p in array) {

				if (p.Persistent == true) _PersistenceLayout.Add(p);
			}
		}

		public Entity(IntPtr nativeHandle) : base(Native.Upcast(nativeHandle)) {

			NativeHandle = nativeHandle;

			// The caption copies Name now; the PropertyChanged handler below updates it whenever
			// Name changes later.
			ShowContextPanelCommand = new Command() {
				Caption = this.Name,
				Glyph = GlyphType.HeaderDetails,
				Visible = false,
				Action = this.ShowContextPanel
			};

			// Features must exist before the persistence layout is built. Both exist before
			// derived constructors such as HierarchicalEntity's run, and those look features up by
			// caption.
			this.InitializeFeatures();
			this.InitializePersistenceLayout();

			PropertyChanged += (s, e) => {

				if (e.PropertyName == nameof(Name)) ShowContextPanelCommand.Caption = this.Name;
			};
		}

		private static class Native {

			public const String TypePrefix = "Ixbera_Common_Binding_Entity_";

			/// Native method regstrations ///
			[DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "GetInitialized")] public static extern Logical GetInitialized(IntPtr handleSelf);
			[DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "GetDestroyed")] public static extern Logical GetDestroyed(IntPtr handleSelf);
			[DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "GetPersistent")] public static extern Logical GetPersistent(IntPtr handleSelf);
			[DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "SetPersistent")] public static extern void SetPersistent(IntPtr handleSelf, Logical value);
			[DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "GetRestricted")] public static extern Logical GetRestricted(IntPtr handleSelf);
			[DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "SetRestricted")] public static extern void SetRestricted(IntPtr handleSelf, Logical value);

			[DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "Initialize")] public static extern void Initialize(IntPtr handleSelf, IntPtr handleDependencies);
			[DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "Destroy")] public static extern void Destroy(IntPtr handleSelf);
			[DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "RaiseInspectorOpen")] public static extern void RaiseInspectorOpen(IntPtr handleSelf);
			[DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "RaiseInspectorClose")] public static extern void RaiseInspectorClose(IntPtr handleSelf);
			[DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "GetFeatureCount")] public static extern UInt64 GetFeatureCount(IntPtr handleSelf);
			[DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "GetFeature")] public static extern IntPtr GetFeature(IntPtr handleSelf, UInt64 index);
			[DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "Upcast")] public static extern IntPtr Upcast(IntPtr handleSelf);
		}
	}

	public static class EntityHelper {

		public static Entity NativeToManaged(IntPtr handle) {

			// A zero handle maps to null, mirroring ManagedToNative's null-to-zero.
			if (handle == IntPtr.Zero) return null;

			// Resolves the most-derived type name and handle so the registry returns the concrete
			// subclass; a result that isn't an Entity throws.
			if (SharedTypeRegistry.CreateReference(Entity.FindDerivedTypename(handle), Entity.FindDerivedHandle(handle)) is Entity s) return s;
			
			throw new Exception("Exception of doom and northern darkness!");
		}

		public static IntPtr ManagedToNative(IEntity instance) {

			// Only Entity wrappers carry a native handle. Null becomes zero, and any other IEntity
			// implementation throws below.
			if (instance is Entity e) return e.NativeHandle;

			if (instance == null) return IntPtr.Zero;

			throw new Exception("Unable to accept a managed entity for the native property.");
		}
	}

}
