/*
 * Wraps a native exporter model item so managed code can read and set its shape and its
 * local-to-parent transform. Every constructor ends in the handle constructor: the parameterless
 * and UniqueId ones first get a new handle from the native library. That constructor upcasts the
 * handle for the Entity base, keeps the original in NativeHandle, and finds both properties by
 * name, once. Every getter and setter goes through those two property objects. The static
 * constructor registers a handle factory, and the attributed Create plugs the type into entity
 * persistence.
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
   public class ExporterModelItem
      : Entity,
        IExporterModelItem
   {
      // ==== data members ==========

      /* None */


      // ==== object lifecycle ==========

      private static SharedObject Create(IntPtr nativeHandle) {
         return new ExporterModelItem(nativeHandle);
      }

      [Ixbera.Base.Data.Persistence.EntityConstruction]
      public static void Create(Ixbera.Base.Data.Persistence.IEntityConstructionContext context, out Ixbera.Base.Binding.IEntity entity) {
         // The type must match exactly, so a request for a derived type gets null here rather than
         // an ExporterModelItem.
         entity = (context.EntityType == typeof(ExporterModelItem))
            ? new ExporterModelItem(context.EntityId)
            : null;
      }

      [Ixbera.Base.Data.Persistence.EntityDeserialization]
      public static void Deserialize(Ixbera.Base.Data.Persistence.IEntityDeserializationContext context, Ixbera.Base.Binding.IEntity entity) {}

      [Ixbera.Base.Data.Persistence.EntitySerialization]
      public static void Serialize(Ixbera.Base.Data.Persistence.IEntitySerializationContext context, Ixbera.Base.Binding.IEntity entity) {}

      public ExporterModelItem()
         : this(Native.Instantiate_A()) {}

      public ExporterModelItem(UniqueId id)
         : this(Native.Instantiate_B(id)) {}

      public ExporterModelItem(IntPtr nativeHandle)
         : base(Native.Upcast(nativeHandle)) {
         // The base only receives the upcast handle, so native calls specific to this type must
         // use the original handle kept here.
         NativeHandle = nativeHandle;

         ShapeProperty = this.FindFeature<PropertyEntity>("Shape");
         TransformProperty = this.FindFeature<PropertyReal4x4>("Transform");
      }

      /// <summary>
      /// C# runs this before the first instance is made or a static member is used, so the
      /// "ExporterModelItem" factory is registered only once the type has been touched.
      /// </summary>
      static ExporterModelItem() {
         SharedTypeRegistry.RegisterFactory("ExporterModelItem", Create);
      }

      public IntPtr NativeHandle { get; }


      // IExporterModelItem properties

      /// <summary>Shape of geometry instance to export.</summary>
      public IDesignShape Shape {
         // This is an explicit cast: a stored value of another entity type throws
         // InvalidCastException, while null comes back as null.
         get { return (IDesignShape)ShapeProperty.Value; }
         set {
            ShapeProperty.Value = value;
         }
      }

      public IPropertyEntity ShapeProperty { get; }

      /// <summary>Local-to-parent transform of item in exported model.</summary>
      public Base.Math.Real4x4 Transform {
         get { return TransformProperty.Value; }
         set {
            TransformProperty.Value = value;
         }
      }

      public IPropertyReal4x4 TransformProperty { get; }


      // ==== internal declarations ==========

      private static class Native {
         public const String TypePrefix = "Ixbera_Geometry_Cascade_ExporterModelItem_";

         [DllImport("Ixbera.Geometry.dll", EntryPoint = TypePrefix + "Instantiate_A")]
         public static extern IntPtr Instantiate_A();

         [DllImport("Ixbera.Geometry.dll", EntryPoint = TypePrefix + "Instantiate_B")]
         public static extern IntPtr Instantiate_B(Base.UniqueId id);

         [DllImport("Ixbera.Geometry.dll", EntryPoint = TypePrefix + "Upcast")]
         public static extern IntPtr Upcast(IntPtr handleSelf);
      }
   }
}
