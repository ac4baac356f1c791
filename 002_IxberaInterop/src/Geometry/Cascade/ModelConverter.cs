/*
 * Wraps a native model converter object from Ixbera.Geometry.dll as a bindable entity that turns a
 * design shape into a render mesh, or a mesh back into a shape. Each instance keeps a native
 * handle, and its tessellation settings, shape and mesh live in named native features. The
 * constructor looks those features up once, and the typed properties read and write through them.
 * Persistence hooks save and load the same nine features, and the static constructor registers a
 * handle factory under the type's name. Both conversions come back as parallel tasks that have not
 * been started yet, and Apply starts the shape-to-mesh one and shows a dialog for it.
 */
using Ixbera.Base.Binding;

namespace Ixbera.Interop.Geometry.Cascade
{
  using System.Runtime.InteropServices;

  using Ixbera.Base;
  using Ixbera.Base.Async;
  using Ixbera.Base.Data.Persistence;
  using Ixbera.Interop.Common;
  using Ixbera.Interop.Common.Binding;
  using Ixbera.Interop.Common.Threading;
  using Ixbera.Main.Cascade;
  using Ixbera.Main.Data;

  public class ModelConverter : Ixbera.Interop.Common.Binding.Entity, Ixbera.Main.Cascade.IModelConverter
  {
    #region Create ..

    /// <summary>
    /// Builds a wrapper only when the requested type is exactly ModelConverter, creating the native
    /// object with the stored entity id. For any other type, a subclass included, the out entity is
    /// null.
    /// </summary>
    [EntityConstruction]
    public static void Create(IEntityConstructionContext context, out IEntity entity)
    {
      entity = context.EntityType == typeof(ModelConverter)
            ? new ModelConverter(context.EntityId)
            : (ModelConverter)null;
    }

    /// <summary>
    /// Loads the same nine features, in the same order, that Serialize writes. A feature that must
    /// be persisted has to be added to both lists at the same position.
    /// </summary>
    [EntityDeserialization]
    public static void Deserialize(IEntityDeserializationContext context, IEntity entity)
    {
      if (entity is ModelConverter native)
      {
        context.Deserialize(native.SurfaceExtractionProperty);
        context.Deserialize(native.WireframeExtractionProperty);
        context.Deserialize(native.SizeBasedTesselationProperty);
        context.Deserialize(native.RelativeDeviationProperty);
        context.Deserialize(native.LinearDeviationProperty);
        context.Deserialize(native.AngularDeviationProperty);
        context.Deserialize(native.SewingToleranceProperty);
        context.Deserialize(native.ShapeProperty);
        context.Deserialize(native.MeshProperty);
      }
    }

    [EntityInitialization]
    public static void Initialize(IEntityInitializationContext context, IEntity entity) { }

    [EntitySerialization]
    public static void Serialize(IEntitySerializationContext context, IEntity entity)
    {
      if (entity is ModelConverter native)
      {
        context.Serialize(native.SurfaceExtractionProperty);
        context.Serialize(native.WireframeExtractionProperty);
        context.Serialize(native.SizeBasedTesselationProperty);
        context.Serialize(native.RelativeDeviationProperty);
        context.Serialize(native.LinearDeviationProperty);
        context.Serialize(native.AngularDeviationProperty);
        context.Serialize(native.SewingToleranceProperty);
        context.Serialize(native.ShapeProperty);
        context.Serialize(native.MeshProperty);
      }
    }

    #endregion Create ..

    #region Create (ModelConverter) ..

    /// <summary>
    /// Factory registered by the static constructor. It wraps a handle that already exists on the
    /// native side instead of instantiating a new native object.
    /// </summary>
    private static SharedObject Create(nint nativeHandle)
    {
      return new ModelConverter(nativeHandle);
    }

    #endregion Create (ModelConverter) ..

    #region FIELDS ..

    #endregion FIELDS ..

    #region PROPERTIES ..

    /// <summary>
    /// Handle as returned by Instantiate, before Upcast. The native conversion calls receive this
    /// handle, while the Entity base class is given the upcast one.
    /// </summary>
    public nint NativeHandle { get; }

    public bool SurfaceExtraction
    {
      get => SurfaceExtractionProperty.Boolean;
      set => SurfaceExtractionProperty.Boolean = value;
    }

    public bool WireframeExtraction
    {
      get => WireframeExtractionProperty.Boolean;
      set => WireframeExtractionProperty.Boolean = value;
    }

    public bool SizeBasedTesselation
    {
      get => SizeBasedTesselationProperty.Boolean;
      set => SizeBasedTesselationProperty.Boolean = value;
    }

    public double RelativeDeviation
    {
      get => RelativeDeviationProperty.Value;
      set => RelativeDeviationProperty.Value = value;
    }

    public double LinearDeviation
    {
      get => LinearDeviationProperty.Value;
      set => LinearDeviationProperty.Value = value;
    }

    public double AngularDeviation
    {
      get => AngularDeviationProperty.Value;
      set => AngularDeviationProperty.Value = value;
    }

    public double SewingTolerance
    {
      get => SewingToleranceProperty.Value;
      set => SewingToleranceProperty.Value = value;
    }

    /// <summary>
    /// The as cast makes the getter return null when the feature holds an entity that is not an
    /// IDesignShape. The setter stores whatever it is given.
    /// </summary>
    public IDesignShape Shape
    {
      get => ShapeProperty.Value as IDesignShape;
      set => ShapeProperty.Value = value;
    }

    public IRenderMesh Mesh
    {
      // Returns null when the stored entity is not an IRenderMesh.
      get => MeshProperty.Value as IRenderMesh;
      set => MeshProperty.Value = value;
    }

    public IPropertyLogical SurfaceExtractionProperty { get; }

    public IPropertyLogical WireframeExtractionProperty { get; }

    public IPropertyLogical SizeBasedTesselationProperty { get; }

    public IPropertyReal RelativeDeviationProperty { get; }

    public IPropertyReal LinearDeviationProperty { get; }

    public IPropertyReal AngularDeviationProperty { get; }

    public IPropertyReal SewingToleranceProperty { get; }

    public IPropertyEntity ShapeProperty { get; }

    public IPropertyEntity MeshProperty { get; }

    public ICommand PresetLowCommand { get; }

    public ICommand PresetMediumCommand { get; }

    public ICommand PresetHighCommand { get; }

    public ICommand ApplyCommand { get; }

    #endregion PROPERTIES ..

    #region CONSTRUCTORS ..

    /// <summary>
    /// Runs once before the type is first used, so the factory is registered before any handle of
    /// this type is wrapped through the registry.
    /// </summary>
    static ModelConverter()
    {
      SharedTypeRegistry.RegisterFactory("ModelConverter", new SharedTypeRegistry.FactoryMethod(Create));
    }

    /// <summary>
    /// Creates a new native object, and the chained constructor then binds the features.
    /// </summary>
    public ModelConverter()
      : this(Native.Instantiate())
    {
      // Nothing ..
    }

    /// <summary>
    /// Creates the native object under the given id, which is the path entity construction uses
    /// when loading.
    /// </summary>
    public ModelConverter(UniqueId id)
      : this(Native.Instantiate(id))
    {
      // Nothing ..
    }

    /// <summary>
    /// Each string must match a feature name defined by the native object, because the properties
    /// are bound only here and the getters never look them up again.
    /// </summary>
    public ModelConverter(nint nativeHandle)
      : base(Native.Upcast(nativeHandle))
    {
      this.NativeHandle = nativeHandle;

      SurfaceExtractionProperty = this.FindFeature<PropertyLogical>("SurfaceExtraction");
      WireframeExtractionProperty = this.FindFeature<PropertyLogical>("WireframeExtraction");
      SizeBasedTesselationProperty = this.FindFeature<PropertyLogical>("SizeBasedTesselation");
      RelativeDeviationProperty = this.FindFeature<PropertyReal>("RelativeDeviation");
      LinearDeviationProperty = this.FindFeature<PropertyReal>("LinearDeviation");
      AngularDeviationProperty = this.FindFeature<PropertyReal>("AngularDeviation");
      SewingToleranceProperty = this.FindFeature<PropertyReal>("SewingTolerance");
      ShapeProperty = this.FindFeature<PropertyEntity>("Shape");
      MeshProperty = this.FindFeature<PropertyEntity>("Mesh");

      // The presets are commands found on the native object, so the settings each one applies are
      // decided there. PresetLow, PresetMedium and PresetHigh only execute them.
      PresetLowCommand = this.FindFeature<Ixbera.Interop.Common.Binding.Command>("PresetLow");
      PresetMediumCommand = this.FindFeature<Ixbera.Interop.Common.Binding.Command>("PresetMedium");
      PresetHighCommand = this.FindFeature<Ixbera.Interop.Common.Binding.Command>("PresetHigh");

      // Apply has no native counterpart. It is built here as a managed command bound to the Apply
      // method and appended to Features, so it is listed alongside the native features.
      this.ApplyCommand = new Ixbera.Base.Binding.Command
      {
        Caption = Ixbera.Base.Text.Format.Caption("Apply"),
        Glyph = Ixbera.Base.Binding.GlyphType.ItemApply,
        Action = Apply,
      };

      Features.Add(this.ApplyCommand);
    }

    #endregion CONSTRUCTORS ..

    #region METHODS ..

    #region IModelConverter Members

    /// <summary>
    /// Returns a task without starting it, so the caller must Execute it. Each call makes a fresh
    /// TaskInfo whose native handle is passed to the native conversion. The delegate ignores its
    /// own execution argument and uses the captured info instead.
    /// </summary>
    public ITask ShapeToMesh()
    {
      var info = new TaskInfo();
      return new ParallelTask(
        name: Ixbera.Base.Text.Format.Caption("ShapeToMesh"),
        execution: info,
        function: execution => Native.ShapeToMesh(NativeHandle, info.NativeHandle));
    }

    /// <summary>
    /// Same structure as ShapeToMesh with the direction reversed, so this task is also returned
    /// unstarted.
    /// </summary>
    public ITask MeshToShape()
    {
      var info = new TaskInfo();
      return new ParallelTask(
        name: Ixbera.Base.Text.Format.Caption("MeshToShape"),
        execution: info,
        function: execution => Native.MeshToShape(NativeHandle, info.NativeHandle));
    }

    public void PresetLow() => PresetLowCommand.Execute();

    public void PresetMedium() => PresetMediumCommand.Execute();

    public void PresetHigh() => PresetHighCommand.Execute();

    /// <summary>
    /// Starts the shape-to-mesh task before the dialog is built, so the dialog opens on a task that
    /// is already running or finished. MeshToShape has no command path here.
    /// </summary>
    public void Apply()
    {
      var task = ShapeToMesh();
      task.Execute();

      var dialog = new Ixbera.Main.Binding.DialogTask(task);
      dialog.Open();
    }

    #endregion IModelConverter Members

    #endregion METHODS ..

    #region NESTED TYPES ..

    /// <summary>
    /// P/Invoke bindings. Each entry point name is TypePrefix plus a suffix, for example
    /// Ixbera_Geometry_Cascade_ModelConverter_ShapeToMesh.
    /// </summary>
    private static class Native
    {
      public const string TypePrefix = "Ixbera_Geometry_Cascade_ModelConverter_";

      #region Static methods ..

      [DllImport("Ixbera.Geometry.dll", EntryPoint = TypePrefix + "ShapeToMesh")]
      public static extern void ShapeToMesh(nint handleSelf, nint handleTaskInfo);

      [DllImport("Ixbera.Geometry.dll", EntryPoint = TypePrefix + "MeshToShape")]
      public static extern void MeshToShape(nint handleSelf, nint handleTaskInfo);

      /// <summary>
      /// The _A and _B suffixes separate the parameterless overload from the id overload on the
      /// native side.
      /// </summary>
      [DllImport("Ixbera.Geometry.dll", EntryPoint = TypePrefix + "Instantiate_A")]
      public static extern nint Instantiate();

      [DllImport("Ixbera.Geometry.dll", EntryPoint = TypePrefix + "Instantiate_B")]
      public static extern nint Instantiate(UniqueId id);

      /// <summary>
      /// Turns the converter handle into the handle passed to the Entity base constructor.
      /// </summary>
      [DllImport("Ixbera.Geometry.dll", EntryPoint = TypePrefix + "Upcast")]
      public static extern nint Upcast(nint handleSelf);

      #endregion Static methods ..
    }

    #endregion NESTED TYPES ..
  } // ModelConverter
} // Ixbera.Interop.Geometry.Cascade
