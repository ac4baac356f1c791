/*
 * Wraps a native shape analyzer as a persistable Entity. The input shape, several boolean options
 * and the text output are native features exposed as typed properties, and a Start command runs
 * the analysis. Start builds a ParallelTask whose delegate calls the native Start with this
 * object's handle and a new TaskInfo. StartAsync, which the command invokes, opens a dialog for
 * that task and then executes it. Instances come from a new native object, from a native object
 * created with a given UniqueId, or from an adopted handle, and all three paths end in the handle
 * constructor. Static hooks let the persistence layer create, load and save instances, and the
 * static constructor registers a handle factory with the shared type registry.
 */
using Ixbera.Base.Binding;

namespace Ixbera.Interop.Geometry.Cascade
{
  using System;
  using System.Runtime.InteropServices;
  using Ixbera.Base;
  using Ixbera.Base.Async;
  using Ixbera.Base.Data.Persistence;
  using Ixbera.Interop.Common;
  using Ixbera.Interop.Common.Binding;
  using Ixbera.Interop.Common.Threading;
  using Ixbera.Main.Binding;
  using Ixbera.Main.Cascade;
  using Command = Ixbera.Base.Binding.Command;

  public class ShapeAnalyzer : Entity, IShapeAnalyzer
  {
    private static class Native
    {
      public const string TypePrefix = "Ixbera_Geometry_Cascade_ShapeAnalyzer_";

      [DllImport("Ixbera.Geometry.dll", EntryPoint = TypePrefix+"Start")]
      public static extern void Start(IntPtr handleSelf, IntPtr handleTaskInfo);
      
      [DllImport("Ixbera.Geometry.dll", EntryPoint = TypePrefix+"Instantiate_A")]
      public static extern IntPtr Instantiate_A();

      [DllImport("Ixbera.Geometry.dll", EntryPoint = TypePrefix+"Instantiate_B")]
      public static extern IntPtr Instantiate_B(UniqueId id);

      [DllImport("Ixbera.Geometry.dll", EntryPoint = TypePrefix+"Upcast")]
      public static extern IntPtr Upcast(IntPtr handleSelf);
    }

    public bool Automatic { get { return AutomaticProperty.Boolean; } set { AutomaticProperty.Boolean = value; } }
    public IPropertyLogical AutomaticProperty { get; private set; }

    public IDesignShape Shape { get { return ShapeProperty.Value as IDesignShape; } set { ShapeProperty.Value = value; } }
    public IPropertyEntity ShapeProperty { get; private set; }

    public bool CheckTopologyOnly { get { return CheckTopologyOnlyProperty.Boolean; } set { CheckTopologyOnlyProperty.Boolean = value; } }
    public IPropertyLogical CheckTopologyOnlyProperty { get; private set; }

    public bool AllowParallelExecution { get { return AllowParallelExecutionProperty.Boolean; } set { AllowParallelExecutionProperty.Boolean = value; } }
    public IPropertyLogical AllowParallelExecutionProperty { get; private set; }

    public bool ExactDistanceCalculation { get { return ExactDistanceCalculationProperty.Boolean; } set { ExactDistanceCalculationProperty.Boolean = value; } }
    public IPropertyLogical ExactDistanceCalculationProperty { get; private set; }

    public ICommand StartCommand { get; private set; }
    /// <summary>
    /// Each call returns a new task with its own TaskInfo. The native analysis runs only when that
    /// task executes, and the delegate passes the captured TaskInfo's handle rather than its info
    /// argument.
    /// </summary>
    public ITask Start()
    {
      var taskInfo = new TaskInfo();

      return new ParallelTask("Executing Shape Analyzer", taskInfo, info => { Native.Start(NativeHandle, taskInfo.NativeHandle); });
    }
    public void StartAsync()
    {
      var task = Start();

      new DialogTask(task).Open();
      task.Execute();
    }

    public string Output { get { return OutputProperty.Value; } set { OutputProperty.Value = value; } }
    public IPropertyString OutputProperty { get; private set; }

    public IntPtr NativeHandle { get; }

    public ShapeAnalyzer()
      : this(Native.Instantiate_A())
    {
    }

    public ShapeAnalyzer(UniqueId id)
      : this(Native.Instantiate_B(id))
    {
    }

    /// <summary>
    /// Every other constructor chains here. The base receives the upcast handle, while NativeHandle
    /// keeps the original handle for the native calls. Properties are found by feature name, but
    /// the Start command is created here in managed code rather than looked up.
    /// </summary>
    public ShapeAnalyzer(IntPtr nativeHandle)
      : base(Native.Upcast(nativeHandle))
    {
      NativeHandle = nativeHandle;
      AutomaticProperty = this.FindFeature<PropertyLogical>("Automatic");
      ShapeProperty = this.FindFeature<PropertyEntity>("Shape");
      CheckTopologyOnlyProperty = this.FindFeature<PropertyLogical>("CheckTopologyOnly");
      AllowParallelExecutionProperty = this.FindFeature<PropertyLogical>("AllowParallelExecution");
      ExactDistanceCalculationProperty = this.FindFeature<PropertyLogical>("ExactDistanceCalculation");
      StartCommand = new Command() { Caption = "Start", Action = StartAsync };
      // Inserts the command at index 5 of the feature list instead of appending it, so features
      // previously at index 5 and beyond shift down by one. Output is looked up afterwards by
      // name, so the shift does not affect that lookup.
      Features.Insert(5, StartCommand);
      OutputProperty = this.FindFeature<PropertyString>("Output");
    }

    [EntityConstruction]
    public static void Create(IEntityConstructionContext context, out IEntity entity)
    {
      entity = context.EntityType == typeof(ShapeAnalyzer) ? new ShapeAnalyzer(context.EntityId) : null;
    }

    [EntityDeserialization]
    public static void Deserialize(IEntityDeserializationContext context, IEntity entity)
    {
      // Entities of other types are ignored. Properties are read in the same order that Serialize
      // writes them; keep the two lists in step when adding a feature.
      if (entity is ShapeAnalyzer tool)
      {
        context.Deserialize(tool.AutomaticProperty);
        context.Deserialize(tool.ShapeProperty);
        context.Deserialize(tool.CheckTopologyOnlyProperty);
        context.Deserialize(tool.AllowParallelExecutionProperty);
        context.Deserialize(tool.ExactDistanceCalculationProperty);
        context.Deserialize(tool.OutputProperty);
      }
    }

    [EntitySerialization]
    public static void Serialize(IEntitySerializationContext context, IEntity entity)
    {
      if (entity is ShapeAnalyzer tool)
      {
        context.Serialize(tool.AutomaticProperty);
        context.Serialize(tool.ShapeProperty);
        context.Serialize(tool.CheckTopologyOnlyProperty);
        context.Serialize(tool.AllowParallelExecutionProperty);
        context.Serialize(tool.ExactDistanceCalculationProperty);
        context.Serialize(tool.OutputProperty);
      }
    }

    static ShapeAnalyzer()
    {
      // The static constructor runs once, before the first instance or static member access, so
      // this factory is registered only after the type is first touched. The IntPtr overload of
      // Create is the one that matches the factory.
      SharedTypeRegistry.RegisterFactory("ShapeAnalyzer", Create);
    }

    private static SharedObject Create(IntPtr nativeHandle)
    {
      return new ShapeAnalyzer(nativeHandle);
    }
  }
}
