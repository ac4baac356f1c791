/*
 * Mirrors a native list of entities with a managed cache of Entity wrappers. The constructor fills
 * Cache from the native list and then subscribes to the native items-changed callback. From then
 * on, each mutation method only calls into native code. The cache changes only when the callback
 * reports an insert or remove, which also raises ItemsChanged and CollectionChanged. Reads and
 * enumeration come from the cache, while Count and Find ask native code directly. A static
 * constructor registers a factory so SharedTypeRegistry can create EntityList wrappers for native
 * handles.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;

using Ixbera.Base;
using Ixbera.Base.Binding;

namespace Ixbera.Interop.Common.Binding {

	public class EntityList : Feature, IEntityList {

		/// <summary>
		/// Backing delegates for the custom event accessors; only HandleNativeItemsChanged invokes
		/// them.
		/// </summary>
		private ListItemsChangedHandler _ItemsChanged;
		private NotifyCollectionChangedEventHandler _CollectionChanged;

		#region Public properties

		public event ListItemsChangedHandler ItemsChanged {

			add { _ItemsChanged += value; }

			remove { _ItemsChanged -= value; }
		}

		public event NotifyCollectionChangedEventHandler CollectionChanged {

			add { _CollectionChanged += value; }

			remove { _CollectionChanged -= value; }
		}

		public IntPtr NativeHandle { get; }

		/// <summary>
		/// Asks native code on each call rather than using the cache's count.
		/// </summary>
		public UInt64 Count {

			get {

				return Native.Count(NativeHandle);
			}
		}

		public IEntity this[UInt64 index] {

			get {

				return this.Get(index);
			}

			set {

				this.Set(index, value);
			}
		}

		/// <summary>
		/// Index-aligned copy of the native list: position i holds the wrapper for native item i.
		/// BuildCache and HandleNativeItemsChanged keep it aligned.
		/// </summary>
		private System.Collections.Generic.List<Entity> Cache { get; }
		#endregion

		#region Query interface

		/// <summary>
		/// Lazily walks the cache and yields only items that are TTarget, in list order.
		/// </summary>
		public System.Collections.Generic.IEnumerable<TTarget> Filter<TTarget>() where TTarget : class, IEntity {

			foreach (var item in this.Cache) {

				if (item is TTarget t) yield return t;
			}
		}

		#endregion

		#region IEnumerable interface

		public System.Collections.Generic.IEnumerator<IEntity> GetEnumerator() {

			return this.Cache.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator() {

			return this.Cache.GetEnumerator();
		}

		#endregion

		#region Mutation interface

		public UInt64 Find(IEntity item) {

			return Native.Find(NativeHandle, EntityHelper.ManagedToNative(item));
		}

		public IEntity Get(UInt64 index) {

			// Reads the cache, not native code. The UInt64 index is narrowed to int, and an index
			// past the end throws from List.
			return this.Cache[(int)index];
		}

		public void Set(UInt64 index, IEntity item) {

			// Set, Add, Insert, Remove and Clear only change the native list; the cache and events
			// follow when native code calls HandleNativeItemsChanged.
			Native.Set(NativeHandle, index, EntityHelper.ManagedToNative(item));
		}

		public void Add(IEntity item) {

			Native.Add(NativeHandle, EntityHelper.ManagedToNative(item));
		}

		public void Add<T>(System.Collections.Generic.IEnumerable<T> items) where T : IEntity {

			// Adds one at a time, so each item makes its own native call and its own change
			// notification.
			foreach (var item in items) this.Add(item);
		}

		public void Insert(UInt64 index, IEntity item) {

			Native.Insert(NativeHandle, index, EntityHelper.ManagedToNative(item));
		}

		public void Remove(UInt64 index) {

			Native.Remove_A(NativeHandle, index);
		}

		public Boolean Remove(IEntity item) {

			return Conversion.ToBoolean(Native.Remove_B(NativeHandle, EntityHelper.ManagedToNative(item)));
		}

		public void Remove(System.Collections.Generic.IEnumerable<IEntity> items) {

			foreach (var item in items) this.Remove(item);
		}

		public void Clear() {

			Native.Clear(NativeHandle);
		}
		#endregion

		#region Event notifications

		/// <summary>
		/// Held in a field so the delegate handed to native code stays reachable and isn't
		/// collected while native code may still call it; the same instance is passed back to
		/// unsubscribe.
		/// </summary>
		private Native.ItemsChangedHandler _NativeItemsChanged;

		private void SubscribeNativeEvents() {

			this._NativeItemsChanged = this.HandleNativeItemsChanged;

			Native.SubscribeItemsChanged(NativeHandle, this._NativeItemsChanged);
		}

		private void UnsubscribeNativeEvents() {

			Native.UnsubscribeItemsChanged(NativeHandle, this._NativeItemsChanged);

			this._NativeItemsChanged = null;
		}
		#endregion

		#region Cache coherence

		/// <summary>
		/// Inserting at i into an initially empty list simply appends in native order; a zero
		/// handle becomes a null entry via EntityHelper.
		/// </summary>
		private void BuildCache() {

			UInt64 n = Native.Count(NativeHandle);

			for (UInt64 i = 0; i < n; ++i) {

				var item = EntityHelper.NativeToManaged(Native.Get(NativeHandle, i));
			
				this.Cache.Insert((int) i, item);
			}
		}

		/// <summary>
		/// Action 0 inserts and action 1 removes; any other value is ignored and raises no events.
		/// For example, an insert at index 2 of a three-item list moves the former item 2 to index
		/// 3 in Cache, matching the native shift.
		/// </summary>
		private void HandleNativeItemsChanged(IntPtr sender, Native.ItemsChangedArgs e) {

			switch (e.Action) {

				case 0: {

					var item = EntityHelper.NativeToManaged(e.HandleItem);
					
					this.Cache.Insert((int)e.Index, item);

					this._ItemsChanged?.Invoke(this, new ListItemsChangedArgs(ListItemsChangedAction.Insert, item, e.Index));

					this._CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, item, (int) e.Index));
				}
				break;

				case 1: {

					var itemInCache = this.Cache[(int) e.Index];

					this.Cache.RemoveAt((int)e.Index);

					// The cached entry has already been removed when a handle mismatch throws; a
					// null cache entry skips the check.
					if (itemInCache != null && itemInCache.NativeHandle != e.HandleItem) throw new Exception("Native handle mismatch due to corrupted entity cache.");

					this._ItemsChanged?.Invoke(this, new ListItemsChangedArgs(ListItemsChangedAction.Remove, itemInCache, e.Index));

					this._CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, itemInCache, (int)e.Index));
				}
				break;
			}
		}
		#endregion

		#region Class construction

		public EntityList() : this(Native.Instantiate()) {
		}

		/// <summary>
		/// Cache is created and filled before subscribing, so indices reported by later callbacks
		/// refer to an already populated cache.
		/// </summary>
		public EntityList(IntPtr nativeHandle) : base(Native.Upcast(nativeHandle)) {

			this.NativeHandle = nativeHandle;

			this.Cache = new List<Entity>();

			this.BuildCache();

			this.SubscribeNativeEvents();
		}
		#endregion

		#region Factory registration

		/// <summary>
		/// Registers under "EntityList" so SharedTypeRegistry.CreateReference can build an
		/// EntityList when a native handle resolves to that type name.
		/// </summary>
		static EntityList() {

			SharedTypeRegistry.RegisterFactory("EntityList", EntityList.Create);
		}

		private static new SharedObject Create(IntPtr nativeHandle) {

			return new EntityList(nativeHandle);
		}
		#endregion

		#region Object deletion

		/// <summary>
		/// Drops the native callback once the handle is released; after this, native changes no
		/// longer reach Cache or the events.
		/// </summary>
		protected override void OnReleaseHandle() {

			base.OnReleaseHandle();

			UnsubscribeNativeEvents();
		}
		#endregion

		private static class Native {

			public const String TypePrefix = "Ixbera_Common_Binding_EntityList_";

			/// Native method regstrations ///
			[DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "SubscribeItemsChanged")] public static extern void SubscribeItemsChanged(IntPtr handleSelf, ItemsChangedHandler handler);
			[DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "UnsubscribeItemsChanged")] public static extern void UnsubscribeItemsChanged(IntPtr handleSelf, ItemsChangedHandler handler);
			[DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "Count")] public static extern UInt64 Count(IntPtr handleSelf);
			[DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "Find")] public static extern UInt64 Find(IntPtr handleSelf, IntPtr handleItem);
			[DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "Get")] public static extern IntPtr Get(IntPtr handleSelf, UInt64 index);
			[DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "Set")] public static extern void Set(IntPtr handleSelf, UInt64 index, IntPtr handleItem);
			[DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "Add")] public static extern void Add(IntPtr handleSelf, IntPtr handleItem);
			[DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "Insert")] public static extern void Insert(IntPtr handleSelf, UInt64 index, IntPtr handleItem);
			[DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "Remove_A")] public static extern void Remove_A(IntPtr handleSelf, UInt64 index);
			[DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "Remove_B")] public static extern Logical Remove_B(IntPtr handleSelf, IntPtr handleItem);
			[DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "Clear")] public static extern void Clear(IntPtr handleSelf);
			[DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "Instantiate")] public static extern IntPtr Instantiate();
			[DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "Upcast")] public static extern IntPtr Upcast(IntPtr handleSelf);

			/// <summary>
			/// Passed by native code to the callback: Action selects insert or remove, HandleItem
			/// is the affected entity and Index is its position.
			/// </summary>
			public struct ItemsChangedArgs {

				public UInt64 Action;
				public IntPtr HandleItem;
				public UInt64 Index;
			}

			public delegate void ItemsChangedHandler(IntPtr sender, ItemsChangedArgs e);
		}
	}
}
