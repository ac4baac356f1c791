/*
 * Wraps a native importer instance item, which adds a Target reference to another importer item on
 * top of the ImporterItem properties. Every constructor ends in the handle constructor. That
 * constructor upcasts the handle for the base, keeps the original handle, and finds the "Target"
 * property by name. The static constructor registers the "ImporterInstanceItem" handle factory.
 */
using System;
using System.Runtime.InteropServices;
using Ixbera.Base;
using Ixbera.Base.Binding;
using Ixbera.Interop.Common;
using Ixbera.Interop.Common.Binding;
using Ixbera.Main.Cascade;

namespace Ixbera.Interop.Geometry.Cascade
{
   public class ImporterInstanceItem
      : ImporterItem,
        IImporterInstanceItem
   {
      // ==== object lifecycle ==========

      private static SharedObject Create(IntPtr nativeHandle) {
         return new ImporterInstanceItem(nativeHandle);
      }

      [Ixbera.Base.Data.Persistence.EntityConstruction]
      public static void Create(Ixbera.Base.Data.Persistence.IEntityConstructionContext context, out Ixbera.Base.Binding.IEntity entity) {
         // Only an exact type match builds an item from the context's entity id; any other
         // requested type gets null.
         entity = (context.EntityType == typeof(ImporterInstanceItem))
            ? new ImporterInstanceItem(context.EntityId)
            : null;
      }

      [Ixbera.Base.Data.Persistence.EntityDeserialization]
      public static void Deserialize(Ixbera.Base.Data.Persistence.IEntityDeserializationContext context, Ixbera.Base.Binding.IEntity entity) {}

      [Ixbera.Base.Data.Persistence.EntitySerialization]
      public static void Serialize(Ixbera.Base.Data.Persistence.IEntitySerializationContext context, Ixbera.Base.Binding.IEntity entity) {}

      public ImporterInstanceItem()
         : this(Native.Instantiate_A()) {}

      public ImporterInstanceItem(UniqueId id)
         : this(Native.Instantiate_B(id)) {}

      public ImporterInstanceItem(IntPtr nativeHandle)
         : base(Native.Upcast(nativeHandle)) {
         NativeHandle = nativeHandle;

         TargetProperty = this.FindFeature<PropertyEntity>("Target");
      }

      static ImporterInstanceItem() {
         SharedTypeRegistry.RegisterFactory("ImporterInstanceItem", Create);
      }

      /// <summary>
      /// This hides ImporterItem.NativeHandle. Read through an ImporterItem reference it gives the
      /// upcast handle; read through this type it gives the original.
      /// </summary>
      public new IntPtr NativeHandle { get; }


      // IImporterInstanceItem properties

      public IImporterItem Target {
         // The stored entity is cast to IImporterItem. A non-null value of another type throws
         // InvalidCastException, and null comes back as null.
         get { return (IImporterItem)TargetProperty.Value; }
         set {
            TargetProperty.Value = value;
         }
      }

      public IPropertyEntity TargetProperty { get; }


      // ==== internal declarations ==========

      private static class Native {
         public const String TypePrefix = "Ixbera_Geometry_Cascade_ImporterInstanceItem_";

         [DllImport("Ixbera.Geometry.dll", EntryPoint = TypePrefix + "Instantiate_A")]
         public static extern IntPtr Instantiate_A();

         [DllImport("Ixbera.Geometry.dll", EntryPoint = TypePrefix + "Instantiate_B")]
         public static extern IntPtr Instantiate_B(Base.UniqueId id);

         [DllImport("Ixbera.Geometry.dll", EntryPoint = TypePrefix + "Upcast")]
         public static extern IntPtr Upcast(IntPtr handleSelf);
      }
   }
}
