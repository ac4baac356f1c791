/*
 * Adds a parent link and a child list to an entity by locating two of its features, captioned
 * "Parent" and "Children", through Entity.FindFeature. Parent and Children read those features,
 * while LinkParent and UnlinkSubtree change the tree in native code. Serialize and Deserialize
 * both process the parent property first and the children list second.
 */
using System;
using System.Runtime.InteropServices;

using Ixbera.Interop.Common;

using Ixbera.Base;
using Ixbera.Base.Binding;
using Ixbera.Base.Data.Persistence;

namespace Ixbera.Interop.Common.Binding {

	public abstract class HierarchicalEntity : Entity, IHierarchicalEntity {

		/// <summary>
		/// Hides Entity.NativeHandle. This one is the hierarchical handle as passed in, while the
		/// base holds the upcast entity handle.
		/// </summary>
		public IntPtr NativeHandle { get; }

		public IHierarchicalEntity Parent {

			get {

				return ParentProperty.Value as IHierarchicalEntity;
			}

			private set {

				ParentProperty.Value = value;
			}
		}

		public System.Collections.Generic.IEnumerable<IHierarchicalEntity> Children {

			get {

				// Lazily yields only children that implement IHierarchicalEntity, skipping any
				// others in the list.
				foreach (var item in ChildrenList) {

					if (item is IHierarchicalEntity e) yield return e;
				}
			}
		}

		public IPropertyEntity ParentProperty { get; }

		public IEntityList ChildrenList { get; }

		public void LinkParent(IHierarchicalEntity value) {

			// Null unlinks by passing a zero handle; an implementation other than
			// HierarchicalEntity is ignored.
			if (value == null) Native.LinkParent(NativeHandle, IntPtr.Zero);

			else if (value is HierarchicalEntity e) Native.LinkParent(this.NativeHandle, e.NativeHandle);
		}

		public void UnlinkSubtree() {

			Native.UnlinkSubtree(this.NativeHandle);
		}

		#region Serialization and deserialization

		[EntityDeserialization]
		public static void Deserialize(IEntityDeserializationContext context, IEntity entity) {

			if (entity is HierarchicalEntity e) {

				context.Deserialize(e.ParentProperty);

				context.Deserialize(e.ChildrenList);
			}
		}

		[EntitySerialization]
		public static void Serialize(IEntitySerializationContext context, IEntity entity) {

			if (entity is HierarchicalEntity e) {

				context.Serialize(e.ParentProperty);

				context.Serialize(e.ChildrenList);
			}
		}
		#endregion

		public HierarchicalEntity(IntPtr nativeHandle) : base(Native.Upcast(nativeHandle)) {

			NativeHandle = nativeHandle;

			// Runs after Entity's constructor has built the feature list. Each property is null if
			// the first feature with that caption isn't of the requested type or no feature has
			// that caption.
			ParentProperty = this.FindFeature<PropertyEntity>(nameof(Parent));

			ChildrenList = this.FindFeature<EntityList>(nameof(Children));
		}

		private static class Native {

			public const String TypePrefix = "Ixbera_Common_Binding_HierarchicalEntity_";

			/// Native method regstrations ///
			[DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "LinkParent")] public static extern void LinkParent(IntPtr handleSelf, IntPtr handleValue);
			[DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "UnlinkSubtree")] public static extern void UnlinkSubtree(IntPtr handleSelf);
			[DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "Upcast")] public static extern IntPtr Upcast(IntPtr handleSelf);
		}
	}
}
