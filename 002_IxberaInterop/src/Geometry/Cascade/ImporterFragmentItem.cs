/*
 * Wraps a native importer fragment item, which adds no properties beyond those of ImporterItem.
 * The constructors either get a new handle from the native library or take an existing one. The
 * static constructor registers the handle factory under "ImporterFragmentItem".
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
   public class ImporterFragmentItem
      : ImporterItem,
        IImporterFragmentItem
   {
      // ==== object lifecycle ==========

      private static SharedObject Create(IntPtr nativeHandle) {
         return new ImporterFragmentItem(nativeHandle);
      }

      [Ixbera.Base.Data.Persistence.EntityConstruction]
      public static void Create(Ixbera.Base.Data.Persistence.IEntityConstructionContext context, out Ixbera.Base.Binding.IEntity entity) {
         // Only an exact type match builds an item from the context's entity id; any other
         // requested type gets null.
         entity = (context.EntityType == typeof(ImporterFragmentItem))
            ? new ImporterFragmentItem(context.EntityId)
            : null;
      }

      [Ixbera.Base.Data.Persistence.EntityDeserialization]
      public static void Deserialize(Ixbera.Base.Data.Persistence.IEntityDeserializationContext context, Ixbera.Base.Binding.IEntity entity) {}

      [Ixbera.Base.Data.Persistence.EntitySerialization]
      public static void Serialize(Ixbera.Base.Data.Persistence.IEntitySerializationContext context, Ixbera.Base.Binding.IEntity entity) {}

      public ImporterFragmentItem()
         : this(Native.Instantiate_A()) {}

      public ImporterFragmentItem(UniqueId id)
         : this(Native.Instantiate_B(id)) {}

      public ImporterFragmentItem(IntPtr nativeHandle)
         : base(Native.Upcast(nativeHandle)) {
         NativeHandle = nativeHandle;
      }

      static ImporterFragmentItem() {
         SharedTypeRegistry.RegisterFactory("ImporterFragmentItem", Create);
      }

      /// <summary>
      /// Two handles are in play. This class's Upcast result goes to ImporterItem, which stores it
      /// as its own NativeHandle and upcasts it again for Entity. The handle kept here hides the
      /// base one with new and is the original.
      /// </summary>
      public new IntPtr NativeHandle { get; }


      // ==== internal declarations ==========

      private static class Native {
         public const String TypePrefix = "Ixbera_Geometry_Cascade_ImporterFragmentItem_";

         [DllImport("Ixbera.Geometry.dll", EntryPoint = TypePrefix + "Instantiate_A")]
         public static extern IntPtr Instantiate_A();

         [DllImport("Ixbera.Geometry.dll", EntryPoint = TypePrefix + "Instantiate_B")]
         public static extern IntPtr Instantiate_B(Base.UniqueId id);

         [DllImport("Ixbera.Geometry.dll", EntryPoint = TypePrefix + "Upcast")]
         public static extern IntPtr Upcast(IntPtr handleSelf);
      }
   }
}
