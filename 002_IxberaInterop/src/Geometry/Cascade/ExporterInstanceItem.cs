/*
 * Wraps a native exporter instance item as an entity with three bound values: a model reference, a
 * 4x4 transform and a tint color. Each value is read and written through a property feature that
 * the constructor finds by name. Its persistence hooks are empty, so they write and read nothing
 * for this type.
 */
using System;
using System.Runtime.InteropServices;

using Ixbera.Base;
using Ixbera.Base.Binding;
using Ixbera.Base.Math;
using Ixbera.Base.Data.Persistence;
using Ixbera.Main.Cascade;

using Ixbera.Interop.Common;
using Ixbera.Interop.Common.Binding;

namespace Ixbera.Interop.Geometry.Cascade
{
	public class ExporterInstanceItem : Entity, IExporterInstanceItem
	{
		/// <summary>
		/// Keeps the item's own handle; the base class holds the upcast one.
		/// </summary>
		public new nint NativeHandle { get; }
		/// <summary>
		/// The getter uses a hard cast, so a stored entity that does not implement
		/// IExporterModelItem throws InvalidCastException, while null passes through.
		/// </summary>
		public IExporterModelItem Model { get => (IExporterModelItem)this.ModelProperty.Value; set => this.ModelProperty.Value = (IEntity)value; }
		public Real4x4 Transform { get => TransformProperty.Value; set => TransformProperty.Value = value; }
		public Color Tint { get => TintProperty.Value; set => TintProperty.Value = value; }

		public IPropertyEntity ModelProperty { get; }
		public IPropertyReal4x4 TransformProperty { get; }
		public IPropertyColor TintProperty { get; }


		private static SharedObject Create(nint nativeHandle) { return new ExporterInstanceItem(nativeHandle); }


		[EntityConstruction]
		public static void Create(IEntityConstructionContext context, out IEntity entity)
		{
			// Returns null unless the requested type is exactly this class.
			entity = context.EntityType == typeof(ExporterInstanceItem) ? new ExporterInstanceItem(context.EntityId) : null;
		}

		[EntityDeserialization]
		public static void Deserialize(IEntityDeserializationContext context, IEntity entity)
		{
		}

		[EntitySerialization]
		public static void Serialize(IEntitySerializationContext context, IEntity entity)
		{
		}

		public ExporterInstanceItem() : this(Native.Instantiate_A()) { }
		public ExporterInstanceItem(UniqueId id) : this(Native.Instantiate_B(id)) { }

		/// <summary>
		/// Property names come from nameof, so each lookup tracks its member's name.
		/// </summary>
		public ExporterInstanceItem(nint nativeHandle) : base(Native.Upcast(nativeHandle))
		{
			this.NativeHandle = nativeHandle;
			this.ModelProperty = this.FindFeature<PropertyEntity>(nameof(this.Model));
			this.TransformProperty = this.FindFeature<PropertyReal4x4>(nameof(this.Transform));
			this.TintProperty = this.FindFeature<PropertyColor>(nameof(this.Tint));
		}

		static ExporterInstanceItem() { SharedTypeRegistry.RegisterFactory(nameof(ExporterInstanceItem), Create); }

		private static class Native
		{
			public const string TypePrefix = "Ixbera_Geometry_Cascade_ExporterInstanceItem_";

			[DllImport("Ixbera.Geometry.dll", EntryPoint = TypePrefix + nameof(Instantiate_A))]
			public static extern nint Instantiate_A();

			[DllImport("Ixbera.Geometry.dll", EntryPoint = TypePrefix + nameof(Instantiate_B))]
			public static extern nint Instantiate_B(UniqueId id);

			[DllImport("Ixbera.Geometry.dll", EntryPoint = TypePrefix + nameof(Upcast))]
			public static extern nint Upcast(nint handleSelf);
		}
	}
}
