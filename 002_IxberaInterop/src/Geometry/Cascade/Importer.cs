/*
 * Wraps a native importer that reads IGES or STEP files and exposes its settings and the items it
 * produces. The handle constructor upcasts the handle for the Entity base and keeps the original
 * in NativeHandle. It also finds the Filepath, SolidifyFragments and Items features by name. Each
 * import method only builds a task; the native import runs later, when that task invokes its local
 * function with this importer's handle and the task's own handle.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Ixbera.Base;
using Ixbera.Base.Async;
using Ixbera.Base.Binding;
using Ixbera.Interop.Common;
using Ixbera.Interop.Common.Binding;
using Ixbera.Interop.Common.Threading;
using Ixbera.Main.Cascade;

namespace Ixbera.Interop.Geometry.Cascade
{
   public sealed class Importer
      : Entity,
        IImporter
   {
      // ==== data members ==========

      public const String TypePrefix = "Ixbera_Geometry_Cascade_Importer_";


      // ==== object lifecycle ==========

      public Importer()
         : this(Native.Instantiate()) {}

      public Importer(IntPtr nativeHandle)
         : base(Native.Upcast(nativeHandle)) {
         NativeHandle = nativeHandle;

         FilepathProperty = this.FindFeature<PropertyString>("Filepath");
         SolidifyFragmentsProperty = this.FindFeature<PropertyLogical>("SolidifyFragments");
         ItemList = this.FindFeature<EntityList>("Items");
      }

      public IntPtr NativeHandle { get; }


      // operations

      public ITask ImportFromIGES() {
         // Each call makes a fresh TaskInfo, so each returned task reports through its own native
         // handle. Nothing is imported until the ParallelTask runs Function.
         var taskInfo = new TaskInfo();

         void Function(IParallelExecution info) {
            Native.ImportFromIGES(NativeHandle, taskInfo.NativeHandle);
         }

         return new ParallelTask("Import From IGES", taskInfo, Function);
      }

      public ITask ImportFromSTEP() {
         var taskInfo = new TaskInfo();

         void Function(IParallelExecution info) {
            Native.ImportFromSTEP(NativeHandle, taskInfo.NativeHandle);
         }

         return new ParallelTask("Import From STEP", taskInfo, Function);
      }


      // IImporter properties

      public String Filepath {
         get {
            return FilepathProperty.Value;
         }
         set {
            FilepathProperty.Value = value;
         }
      }

      public IPropertyString FilepathProperty { get; }

      public Boolean SolidifyFragments {
         get {
            // The logical property is read and written through Boolean, not Value.
            return SolidifyFragmentsProperty.Boolean;
         }
         set {
            SolidifyFragmentsProperty.Boolean = value;
         }
      }

      public IPropertyLogical SolidifyFragmentsProperty { get; }

      public IEnumerable<IImporterItem> Items {
         get {
            // This filters ItemList lazily, again on every enumeration, and skips any entity that
            // does not implement IImporterItem. For example, a list of three where one entry is
            // another entity type yields two items.
            foreach (var entity in ItemList)
               if (entity is IImporterItem item)
                  yield return item;
         }
      }

      public IEntityList ItemList { get; }


      // ==== internal declarations ==========

      private static class Native {
         [DllImport("Ixbera.Geometry.dll", EntryPoint = TypePrefix + "ImportFromIGES")]
         public static extern void ImportFromIGES(IntPtr handleSelf, IntPtr handleTaskInfo);

         [DllImport("Ixbera.Geometry.dll", EntryPoint = TypePrefix + "ImportFromSTEP")]
         public static extern void ImportFromSTEP(IntPtr handleSelf, IntPtr handleTaskInfo);

         [DllImport("Ixbera.Geometry.dll", EntryPoint = TypePrefix + "Instantiate")]
         public static extern IntPtr Instantiate();

         [DllImport("Ixbera.Geometry.dll", EntryPoint = TypePrefix + "Upcast")]
         public static extern IntPtr Upcast(IntPtr instance);
      }
   }
}
