/*
 * Wraps a native shape healer as a persistable Entity. The shape to repair, a precision, minimum
 * and maximum tolerances, and several vertex and wire options are native features exposed as typed
 * properties, and a Start command runs the healing. Start hands a ParallelTask a delegate that
 * calls the native Start with this object's handle and a new TaskInfo. StartAsync, bound to the
 * command, opens a dialog for that task and executes it. All constructors end in the handle
 * constructor, which looks up each feature by name. Static hooks serve the persistence layer, and
 * the static constructor registers a handle factory with the shared type registry.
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

  public class ShapeHealer : Entity, IShapeHealer
  {
    private static class Native
    {
      public const string TypePrefix = "Ixbera_Geometry_Cascade_ShapeHealer_";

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

    /// <summary>
    /// Yields null when the stored entity is not an IDesignShape.
    /// </summary>
    public IDesignShape Shape { get { return ShapeProperty.Value as IDesignShape; } set { ShapeProperty.Value = value; } }
    public IPropertyEntity ShapeProperty { get; private set; }

    public double Precision { get { return PrecisionProperty.Value; } set { PrecisionProperty.Value = value; } }
    public IPropertyReal PrecisionProperty { get; private set; }

    public double MinimumTolerance { get { return MinimumToleranceProperty.Value; } set { MinimumToleranceProperty.Value = value; } }
    public IPropertyReal MinimumToleranceProperty { get; private set; }

    public double MaximumTolerance { get { return MaximumToleranceProperty.Value; } set { MaximumToleranceProperty.Value = value; } }
    public IPropertyReal MaximumToleranceProperty { get; private set; }

    public bool FixVertexPosition { get { return FixVertexPositionProperty.Boolean; } set { FixVertexPositionProperty.Boolean = value; } }
    public IPropertyLogical FixVertexPositionProperty { get; private set; }

    public bool WireModifyTopology { get { return WireModifyTopologyProperty.Boolean; } set { WireModifyTopologyProperty.Boolean = value; } }
    public IPropertyLogical WireModifyTopologyProperty { get; private set; }

    public bool WireFixGapsByRange { get { return WireFixGapsByRangeProperty.Boolean; } set { WireFixGapsByRangeProperty.Boolean = value; } }
    public IPropertyLogical WireFixGapsByRangeProperty { get; private set; }

    public bool WireFixTail { get { return WireFixTailProperty.Boolean; } set { WireFixTailProperty.Boolean = value; } }
    public IPropertyLogical WireFixTailProperty { get; private set; }

    public ICommand StartCommand { get; private set; }
    /// <summary>
    /// Each call builds a separate task and TaskInfo. The native healing runs only when the
    /// returned task executes, and the delegate passes the captured TaskInfo's handle rather than
    /// its info argument.
    /// </summary>
    public ITask Start()
    {
      var taskInfo = new TaskInfo();

      return new ParallelTask("Executing Shape Healer", taskInfo, info => { Native.Start(NativeHandle, taskInfo.NativeHandle); });
    }
    /// <summary>
    /// Serves as the Start command's action: it opens a dialog on the task and then runs it.
    /// </summary>
    public void StartAsync()
    {
      var task = Start();

      new DialogTask(task).Open();
      task.Execute();
    }

    public IntPtr NativeHandle { get; }

    public ShapeHealer()
      : this(Native.Instantiate_A())
    {
    }

    public ShapeHealer(UniqueId id)
      : this(Native.Instantiate_B(id))
    {
    }

    /// <summary>
    /// The base class gets the upcast handle, and NativeHandle keeps the handle as given, which is
    /// the one the native Start call uses. Unlike ShapeAnalyzer, this constructor appends the Start
    /// command to the end of the feature list.
    /// </summary>
    public ShapeHealer(IntPtr nativeHandle)
      : base(Native.Upcast(nativeHandle))
    {
      NativeHandle = nativeHandle;
      AutomaticProperty = this.FindFeature<PropertyLogical>("Automatic");
      ShapeProperty = this.FindFeature<PropertyEntity>("Shape");
      PrecisionProperty = this.FindFeature<PropertyReal>("Precision");
      MinimumToleranceProperty = this.FindFeature<PropertyReal>("MinimumTolerance");
      MaximumToleranceProperty = this.FindFeature<PropertyReal>("MaximumTolerance");
      FixVertexPositionProperty = this.FindFeature<PropertyLogical>("FixVertexPosition");
      WireModifyTopologyProperty = this.FindFeature<PropertyLogical>("WireModifyTopology");
      WireFixGapsByRangeProperty = this.FindFeature<PropertyLogical>("WireFixGapsByRange");
      WireFixTailProperty = this.FindFeature<PropertyLogical>("WireFixTail");
      StartCommand = new Command() { Caption = "Start", Action = StartAsync };
      Features.Add(StartCommand);
    }

    [EntityConstruction]
    public static void Create(IEntityConstructionContext context, out IEntity entity)
    {
      entity = context.EntityType == typeof(ShapeHealer) ? new ShapeHealer(context.EntityId) : null;
    }

    [EntityDeserialization]
    public static void Deserialize(IEntityDeserializationContext context, IEntity entity)
    {
      // Other entity types are skipped. The nine properties are read in the order Serialize writes
      // them, so a new feature needs a line in both methods.
      if (entity is ShapeHealer tool)
      {
        context.Deserialize(tool.AutomaticProperty);
        context.Deserialize(tool.ShapeProperty);
        context.Deserialize(tool.PrecisionProperty);
        context.Deserialize(tool.MinimumToleranceProperty);
        context.Deserialize(tool.MaximumToleranceProperty);
        context.Deserialize(tool.FixVertexPositionProperty);
        context.Deserialize(tool.WireModifyTopologyProperty);
        context.Deserialize(tool.WireFixGapsByRangeProperty);
        context.Deserialize(tool.WireFixTailProperty);
      }
    }

    [EntitySerialization]
    public static void Serialize(IEntitySerializationContext context, IEntity entity)
    {
      if (entity is ShapeHealer tool)
      {
        context.Serialize(tool.AutomaticProperty);
        context.Serialize(tool.ShapeProperty);
        context.Serialize(tool.PrecisionProperty);
        context.Serialize(tool.MinimumToleranceProperty);
        context.Serialize(tool.MaximumToleranceProperty);
        context.Serialize(tool.FixVertexPositionProperty);
        context.Serialize(tool.WireModifyTopologyProperty);
        context.Serialize(tool.WireFixGapsByRangeProperty);
        context.Serialize(tool.WireFixTailProperty);
      }
    }

    static ShapeHealer()
    {
      // The static constructor runs once, before the first instance or static member access, so
      // this factory is registered only after the type is first touched. The IntPtr overload of
      // Create is the one that matches the factory delegate.
      SharedTypeRegistry.RegisterFactory("ShapeHealer", Create);
    }

    private static SharedObject Create(IntPtr nativeHandle)
    {
      return new ShapeHealer(nativeHandle);
    }
  }
}
