/*
 * Wraps a native model importer. The caller sets a file path, runs an IGES or STEP import as a
 * task, and then reads the imported models from a native entity list. Each import method builds a
 * new TaskInfo and a ParallelTask whose delegate makes the native call with this object's handle.
 * Nothing is imported until the returned task runs.
 */
using Ixbera.Base.Binding;

namespace Ixbera.Interop.Geometry.Cascade
{
  using System;
  using System.Collections.Generic;
  using System.Runtime.InteropServices;
  using Ixbera.Base.Async;
  using Ixbera.Interop.Common;
  using Ixbera.Interop.Common.Binding;
  using Ixbera.Interop.Common.Threading;
  using Ixbera.Main.Cascade;

  public sealed class ModelImporter : Entity, IModelImporter
  {
    private static class Native
    {
      [DllImport("Ixbera.Geometry.dll", EntryPoint = TypePrefix+"ImportFromIGES")]
      public static extern void ImportFromIGES(IntPtr handleSelf, IntPtr handleTaskInfo);

      [DllImport("Ixbera.Geometry.dll", EntryPoint = TypePrefix+"ImportFromSTEP")]
      public static extern void ImportFromSTEP(IntPtr handleSelf, IntPtr handleTaskInfo);

      [DllImport("Ixbera.Geometry.dll", EntryPoint = TypePrefix+"Instantiate")]
      public static extern IntPtr Instantiate();

      [DllImport("Ixbera.Geometry.dll", EntryPoint = TypePrefix+"Upcast")]
      public static extern IntPtr Upcast(IntPtr instance);
    }

    public const string TypePrefix = "Ixbera_Geometry_Cascade_ModelImporter_";

    public string Filepath { get { return FilepathProperty.Value; } set { FilepathProperty.Value = value; } }
    public IPropertyString FilepathProperty { get; private set; }

    /// <summary>
    /// Walks ModelsCollection lazily on every enumeration and skips elements that are not
    /// IModelData, so the results reflect the list at the time of iteration.
    /// </summary>
    public IEnumerable<IModelData> Models { get { foreach (var e in ModelsCollection) { if (e is IModelData d) yield return d; } } }
    public IEntityList ModelsCollection { get; private set; }

    public ITask ImportFromIGES()
    {
      var taskInfo = new TaskInfo();

      // The delegate ignores its info argument and passes the captured taskInfo's handle, so the
      // native side receives the same TaskInfo the task was built with.
      return new ParallelTask("Import From IGES", taskInfo, info => { Native.ImportFromIGES(NativeHandle, taskInfo.NativeHandle); });
    }

    public ITask ImportFromSTEP()
    {
      var taskInfo = new TaskInfo();

      return new ParallelTask("Import From STEP", taskInfo, info => { Native.ImportFromSTEP(NativeHandle, taskInfo.NativeHandle); });
    }

    public IntPtr NativeHandle { get; }

    public ModelImporter()
      : this(Native.Instantiate())
    {
    }

    public ModelImporter(IntPtr nativeHandle)
      : base(Native.Upcast(nativeHandle))
    {
      NativeHandle = nativeHandle;
      FilepathProperty = this.FindFeature<PropertyString>("Filepath");
      ModelsCollection = this.FindFeature<EntityList>("Models");
    }
  }
}
