/*
 * Wraps a native importer solid item, which adds no properties beyond those of ImporterItem. The
 * constructors either get a new handle from the native library or take an existing one. The static
 * constructor registers the handle factory under "ImporterSolidItem".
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
   public class ImporterSolidItem
      : ImporterItem,
        IImporterSolidItem
   {
      // ==== object lifecycle ==========

      private static SharedObject Create(IntPtr nativeHandle) {
         return new ImporterSolidItem(nativeHandle);
      }

      [Ixbera.Base.Data.Persistence.EntityConstruction]
      public static void Create(Ixbera.Base.Data.Persistence.IEntityConstructionContext context, out Ixbera.Base.Binding.IEntity entity) {
         // Only an exact type match builds an item from the context's entity id; any other
         // requested type gets null.
         entity = (context.EntityType == typeof(ImporterSolidItem))
            ? new ImporterSolidItem(context.EntityId)
            : null;
      }

      [Ixbera.Base.Data.Persistence.EntityDeserialization]
      public static void Deserialize(Ixbera.Base.Data.Persistence.IEntityDeserializationContext context, Ixbera.Base.Binding.IEntity entity) {}

      [Ixbera.Base.Data.Persistence.EntitySerialization]
      public static void Serialize(Ixbera.Base.Data.Persistence.IEntitySerializationContext context, Ixbera.Base.Binding.IEntity entity) {}

      public ImporterSolidItem()
         : this(Native.Instantiate_A()) {}

      public ImporterSolidItem(UniqueId id)
         : this(Native.Instantiate_B(id)) {}

      public ImporterSolidItem(IntPtr nativeHandle)
         : base(Native.Upcast(nativeHandle)) {
         NativeHandle = nativeHandle;
      }

      static ImporterSolidItem() {
         SharedTypeRegistry.RegisterFactory("ImporterSolidItem", Create);
      }

      /// <summary>
      /// Two handles are in play. This class's Upcast result goes to ImporterItem, which keeps it
      /// as its own NativeHandle and upcasts it again for Entity. The handle here hides the base
      /// one with new and is the original.
      /// </summary>
      public new IntPtr NativeHandle { get; }


      // ==== internal declarations ==========

      private static class Native {
         public const String TypePrefix = "Ixbera_Geometry_Cascade_ImporterSolidItem_";

         [DllImport("Ixbera.Geometry.dll", EntryPoint = TypePrefix + "Instantiate_A")]
         public static extern IntPtr Instantiate_A();

         [DllImport("Ixbera.Geometry.dll", EntryPoint = TypePrefix + "Instantiate_B")]
         public static extern IntPtr Instantiate_B(Base.UniqueId id);

         [DllImport("Ixbera.Geometry.dll", EntryPoint = TypePrefix + "Upcast")]
         public static extern IntPtr Upcast(IntPtr handleSelf);
      }
   }
}
