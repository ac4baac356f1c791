/*
 * Wraps a native importer group item, which adds a list of child items to the ImporterItem
 * properties. The handle constructor upcasts the handle for the base, keeps the original, and
 * finds the "Children" list by name. Children then reads through that list. The static constructor
 * registers the "ImporterGroupItem" handle factory.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Ixbera.Base;
using Ixbera.Base.Binding;
using Ixbera.Interop.Common;
using Ixbera.Interop.Common.Binding;
using Ixbera.Main.Cascade;

namespace Ixbera.Interop.Geometry.Cascade
{
   public class ImporterGroupItem
      : ImporterItem,
        IImporterGroupItem
   {
      // ==== data members ==========

      /* None */


      // ==== object lifecycle ==========

      private static SharedObject Create(IntPtr nativeHandle) {
         return new ImporterGroupItem(nativeHandle);
      }

      [Ixbera.Base.Data.Persistence.EntityConstruction]
      public static void Create(Ixbera.Base.Data.Persistence.IEntityConstructionContext context, out Ixbera.Base.Binding.IEntity entity) {
         // Only an exact type match builds an item from the context's entity id; any other
         // requested type gets null.
         entity = (context.EntityType == typeof(ImporterGroupItem))
            ? new ImporterGroupItem(context.EntityId)
            : null;
      }

      [Ixbera.Base.Data.Persistence.EntityDeserialization]
      public static void Deserialize(Ixbera.Base.Data.Persistence.IEntityDeserializationContext context, Ixbera.Base.Binding.IEntity entity) {}

      [Ixbera.Base.Data.Persistence.EntitySerialization]
      public static void Serialize(Ixbera.Base.Data.Persistence.IEntitySerializationContext context, Ixbera.Base.Binding.IEntity entity) {}

      public ImporterGroupItem()
         : this(Native.Instantiate_A()) {}

      public ImporterGroupItem(UniqueId id)
         : this(Native.Instantiate_B(id)) {}

      public ImporterGroupItem(IntPtr nativeHandle)
         : base(Native.Upcast(nativeHandle)) {
         NativeHandle = nativeHandle;

         // This list is found once, here, and both Children and ChildrenList read from it.
         ChildrenList = this.FindFeature<EntityList>("Children");
      }

      static ImporterGroupItem() {
         SharedTypeRegistry.RegisterFactory("ImporterGroupItem", Create);
      }

      /// <summary>
      /// This hides ImporterItem.NativeHandle. Read through an ImporterItem reference it gives the
      /// upcast handle; read through this type it gives the original.
      /// </summary>
      public new IntPtr NativeHandle { get; }


      // IImporterGroupItem properties

      /// <summary>Child items.</summary>
      public IEnumerable<IImporterItem> Children {
         get {
            // This enumerates lazily, again on every call, and skips list entries that do not
            // implement IImporterItem. An empty ChildrenList yields nothing.
            foreach (var entity in ChildrenList)
               if (entity is IImporterItem item)
                  yield return item;
         }
      }

      /// <summary>Child items.</summary>
      public IEntityList ChildrenList { get; }


      // ==== internal declarations ==========

      private static class Native {
         public const String TypePrefix = "Ixbera_Geometry_Cascade_ImporterGroupItem_";

         [DllImport("Ixbera.Geometry.dll", EntryPoint = TypePrefix + "Instantiate_A")]
         public static extern IntPtr Instantiate_A();

         [DllImport("Ixbera.Geometry.dll", EntryPoint = TypePrefix + "Instantiate_B")]
         public static extern IntPtr Instantiate_B(Base.UniqueId id);

         [DllImport("Ixbera.Geometry.dll", EntryPoint = TypePrefix + "Upcast")]
         public static extern IntPtr Upcast(IntPtr handleSelf);
      }
   }
}
