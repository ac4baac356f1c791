/*
 * Shared base of the importer item wrappers, holding shape, position, rotation, scale, tint and
 * parent. Derived classes pass in a handle they have already upcast. This constructor upcasts it
 * once more for Entity and keeps the handle it received in NativeHandle. Each property is found by
 * name once, and its getter and setter go straight to it.
 */
using System;
using System.Runtime.InteropServices;
using Ixbera.Base;
using Ixbera.Base.Binding;
using Ixbera.Interop.Common.Binding;
using Ixbera.Main.Cascade;

namespace Ixbera.Interop.Geometry.Cascade
{
   public abstract class ImporterItem
      : Entity,
        IImporterItem
   {
      // ==== object lifecycle ==========

      public ImporterItem(IntPtr nativeHandle)
         : base(Native.Upcast(nativeHandle)) {
         // Derived classes hide this with their own NativeHandle. So the value here is the handle
         // their Upcast produced, not their original handle.
         NativeHandle = nativeHandle;

         ShapeProperty = this.FindFeature<PropertyEntity>("Shape");
         PositionProperty = this.FindFeature<PropertyReal3>("Position");
         RotationProperty = this.FindFeature<PropertyQuaternion>("Rotation");
         ScaleProperty = this.FindFeature<PropertyReal3>("Scale");
         TintProperty = this.FindFeature<PropertyColor>("Tint");
         ParentProperty = this.FindFeature<PropertyEntity>("Parent");
      }

      public IntPtr NativeHandle { get; }


      // IImporterItem properties

      /// <summary>Reference to importer shape item.</summary>
      public IDesignShape Shape {
         // This is an explicit cast: a stored entity that is not an IDesignShape throws
         // InvalidCastException, and null comes back as null.
         get { return (IDesignShape)ShapeProperty.Value; }
         set {
            ShapeProperty.Value = value;
         }
      }

      public IPropertyEntity ShapeProperty { get; }

      public Base.Math.Real3 Position {
         get { return PositionProperty.Value; }
         set {
            PositionProperty.Value = value;
         }
      }

      public IPropertyReal3 PositionProperty { get; }

      public Base.Math.Quaternion Rotation {
         get { return RotationProperty.Value; }
         set {
            RotationProperty.Value = value;
         }
      }

      public IPropertyQuaternion RotationProperty { get; }

      public Base.Math.Real3 Scale {
         get { return ScaleProperty.Value; }
         set {
            ScaleProperty.Value = value;
         }
      }

      public IPropertyReal3 ScaleProperty { get; }

      public Base.Color Tint {
         get { return TintProperty.Value; }
         set {
            TintProperty.Value = value;
         }
      }

      public IPropertyColor TintProperty { get; }

      public IImporterItem Parent {
         // The cast means a stored parent that is not an IImporterItem throws
         // InvalidCastException; null passes through as null.
         get { return (IImporterItem)ParentProperty.Value; }
         set {
            ParentProperty.Value = value;
         }
      }

      public IPropertyEntity ParentProperty { get; }


      // ==== internal declarations ==========

      private static class Native {
         public const String TypePrefix = "Ixbera_Geometry_Cascade_ImporterItem_";

         [DllImport("Ixbera.Geometry.dll", EntryPoint = TypePrefix + "Upcast")]
         public static extern IntPtr Upcast(IntPtr handleSelf);
      }
   }
}
