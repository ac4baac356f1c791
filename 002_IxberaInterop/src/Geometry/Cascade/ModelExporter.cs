/*
 * Wraps a native exporter from Ixbera.Geometry.dll that writes a list of models to a file in a
 * chosen format, optionally fused, and reports failures through a LastError text. Start only
 * queues a coroutine on the application's task queue. When it runs, the coroutine starts the
 * native export as a parallel task, copies its progress while it executes, and shows a failure
 * dialog with LastError if the result is not Success. No persistence hooks are declared for this
 * type.
 */
using Ixbera.Base.Binding;

namespace Ixbera.Interop.Geometry.Cascade
{
  using System.Collections;
  using System.Runtime.InteropServices;

  using Ixbera.Base;
  using Ixbera.Base.Async;
  using Ixbera.Base.Data.Persistence;
  using Ixbera.Interop.Common;
  using Ixbera.Interop.Common.Binding;
  using Ixbera.Interop.Common.Threading;
  using Ixbera.Main.Binding;
  using Ixbera.Main.Cascade;

#pragma warning disable 0108

  public class ModelExporter : Ixbera.Interop.Common.Binding.Entity, Ixbera.Main.Cascade.IModelExporter
  {
    #region Create (ModelExporter) ..

    private static SharedObject Create(nint nativeHandle)
    {
      return new ModelExporter(nativeHandle);
    }

    #endregion Create (ModelExporter) ..

    #region FIELDS ..

    #endregion FIELDS ..

    #region PROPERTIES ..

    public nint NativeHandle { get; }

    public IEntityList Models => ModelsList;

    public string Filepath
    {
      get => FilepathProperty.Value;
      set => FilepathProperty.Value = value;
    }

    public ModelFileFormat Format
    {
      // The enum goes through long on the way in and out. A member with value 3 is stored as 3UL
      // and read back as 3, and the long step lets negative values round-trip as well.
      get => (ModelFileFormat)(long)FormatProperty.Value;
      set => FormatProperty.Value = (ulong)(long)value;
    }

    public bool Fusion
    {
      get => FusionProperty.Boolean;
      set => FusionProperty.Boolean = value;
    }

    /// <summary>
    /// Read-only from managed code. ExportCoroutine shows this text in its failure dialog.
    /// </summary>
    public string LastError => LastErrorProperty.Value;

    public IEntityList ModelsList { get; }

    public IPropertyString FilepathProperty { get; }

    public IPropertyEnumeration FormatProperty { get; }

    public IPropertyLogical FusionProperty { get; }

    public IPropertyString LastErrorProperty { get; }

    public ICommand StartCommand { get; }

    #endregion PROPERTIES ..

    #region CONSTRUCTORS ..

    static ModelExporter()
    {
      SharedTypeRegistry.RegisterFactory("ModelExporter", new SharedTypeRegistry.FactoryMethod(Create));
    }

    public ModelExporter()
      : this(Native.Instantiate())
    {
      // Nothing ..
    }

    /// <summary>
    /// Models is a native entity list found by name. Start is a managed command added to Features,
    /// bound to the Start method.
    /// </summary>
    public ModelExporter(nint nativeHandle)
      : base(Native.Upcast(nativeHandle))
    {
      this.NativeHandle = nativeHandle;

      this.ModelsList = this.FindFeature<EntityList>("Models");
      this.FilepathProperty = this.FindFeature<PropertyString>("Filepath");
      this.FormatProperty = this.FindFeature<PropertyEnumeration>("Format");
      this.FusionProperty = this.FindFeature<PropertyLogical>("Fusion");
      this.LastErrorProperty = this.FindFeature<PropertyString>("LastError");

      this.StartCommand = new Ixbera.Base.Binding.Command
      {
        Caption = Ixbera.Base.Text.Format.Caption("Start"),
        Glyph = Ixbera.Base.Binding.GlyphType.TaskExecute,
        Action = Start
      };

      this.Features.Add(this.StartCommand);
    }

    #endregion CONSTRUCTORS ..

    #region METHODS ..

    /// <summary>
    /// Returns immediately. The export runs only when the application's task queue runs the
    /// coroutine, not during this call.
    /// </summary>
    public void Start()
    {
      var coroutine = new CoroutineTask(this.ExportCoroutine, "Exporting Models", false);
      Ixbera.Main.Application.Instance.Tasks.Enqueue(coroutine);
    }

    private IEnumerator ExportCoroutine(ICoroutineExecution execution)
    {
      // The native task is created inside the coroutine, so every Start gets its own TaskInfo. The
      // delegate casts its execution argument to TaskInfo to get the native handle for
      // Native.Start.
      var info = new TaskInfo();
      var nativeTask = new ParallelTask(
        name: "Start",
        execution: info,
        function: delegate(IParallelExecution x) { Native.Start(this.NativeHandle, (x as TaskInfo).NativeHandle); });

      // Runs when the coroutine ends, including when it is stopped during the progress loop. It
      // cancels the native export if that export has not reached Terminated.
      execution.FinalAction = delegate {
        if (nativeTask.Status != Ixbera.Base.Async.TaskStatus.Terminated)
          nativeTask.Cancel();
      };

      nativeTask.Execute();
      // Each pass copies the native progress and yields null to give control back until the next
      // step. If the task has already left Executing right after Execute, the loop is skipped.
      while (nativeTask.Status == Ixbera.Base.Async.TaskStatus.Executing)
      {
        execution.Progress = nativeTask.Progress;
        yield return null;
      }

      // Any result other than Success shows the failure dialog and waits for it through
      // dialog.Begin() before ending. A successful export ends without any dialog.
      if (nativeTask.Result != TaskResult.Success)
      {
        var dialog = new Ixbera.Main.Binding.DialogFailure(this.LastError);
        yield return dialog.Begin();
        yield break;
      }
    }

    #endregion METHODS ..

    #region NESTED TYPES ..

    private static class Native
    {
      public const string TypePrefix = "Ixbera_Geometry_Cascade_ModelExporter_";

      #region Static methods ..

      [DllImport("Ixbera.Geometry.dll", EntryPoint = TypePrefix + "Start")]
      public static extern void Start(nint handleSelf, nint handleTaskInfo);

      /// <summary>
      /// Only a parameterless native constructor exists, so there is no id-based constructor for
      /// this type.
      /// </summary>
      [DllImport("Ixbera.Geometry.dll", EntryPoint = TypePrefix + "Instantiate")]
      public static extern nint Instantiate();

      [DllImport("Ixbera.Geometry.dll", EntryPoint = TypePrefix + "Upcast")]
      public static extern nint Upcast(nint handleSelf);

      #endregion Static methods ..
    }

    #endregion NESTED TYPES ..
  } // ModelExporter
} // Ixbera.Interop.Geometry.Cascade
