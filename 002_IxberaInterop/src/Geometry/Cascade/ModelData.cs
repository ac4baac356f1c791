/*
 * Wraps a native model record from Ixbera.Geometry.dll that pairs a render mesh and a design shape
 * with a scale, rotation, translation and tint, plus analyzer, healer and simplifier entities. As
 * in the other wrappers, the constructor binds each typed property to a named native feature once,
 * and the properties read and write through those features. Persistence hooks save and load nine
 * of the ten features. Copying between instances and applying the transform are handed to the
 * native side through the stored handle.
 */
using Ixbera.Base.Binding;

namespace Ixbera.Interop.Geometry.Cascade
{
  using System.Runtime.InteropServices;

  using Ixbera.Base;
  using Ixbera.Base.Data.Persistence;
  using Ixbera.Base.Math;
  using Ixbera.Interop.Common;
  using Ixbera.Interop.Common.Binding;
  using Ixbera.Main.Cascade;
  using Ixbera.Main.Data;

  public class ModelData : Ixbera.Interop.Common.Binding.Entity, Ixbera.Main.Cascade.IModelData
  {
    #region Create ..

    /// <summary>
    /// Creates a wrapper only when the requested type is exactly ModelData, with the native object
    /// built under the stored entity id. Any other type, a subclass included, gives null.
    /// </summary>
    [EntityConstruction]
    public static void Create(IEntityConstructionContext context, out IEntity entity)
    {
      entity = context.EntityType == typeof(ModelData)
             ? new ModelData(context.EntityId)
             : (ModelData)null;
    }

    /// <summary>
    /// Loads features in the same order Serialize writes them. Modified is not in either list, so
    /// its value is not restored from storage.
    /// </summary>
    [EntityDeserialization]
    public static void Deserialize(IEntityDeserializationContext context, IEntity entity)
    {
      if (entity is ModelData native)
      {
        context.Deserialize(native.MeshProperty);
        context.Deserialize(native.ShapeProperty);
        context.Deserialize(native.ScaleProperty);
        context.Deserialize(native.RotationProperty);
        context.Deserialize(native.TranslationProperty);
        context.Deserialize(native.TintProperty);
        context.Deserialize(native.AnalyzerProperty);
        context.Deserialize(native.HealerProperty);
        context.Deserialize(native.SimplifierProperty);
      }
    }

    [EntityInitialization]
    public static void Initialize(IEntityInitializationContext context, IEntity entity) { }

    [EntitySerialization]
    public static void Serialize(IEntitySerializationContext context, IEntity entity)
    {
      if (entity is ModelData native)
      {
        context.Serialize(native.MeshProperty);
        context.Serialize(native.ShapeProperty);
        context.Serialize(native.ScaleProperty);
        context.Serialize(native.RotationProperty);
        context.Serialize(native.TranslationProperty);
        context.Serialize(native.TintProperty);
        context.Serialize(native.AnalyzerProperty);
        context.Serialize(native.HealerProperty);
        context.Serialize(native.SimplifierProperty);
      }
    }

    #endregion Create ..

    #region Create (ModelData) ..

    /// <summary>
    /// Registered factory that wraps an existing native handle instead of creating a new native
    /// object.
    /// </summary>
    private static SharedObject Create(nint nativeHandle)
    {
      return new ModelData(nativeHandle);
    }

    #endregion Create (ModelData) ..

    #region FIELDS ..

    #endregion FIELDS ..

    #region PROPERTIES ..

    /// <summary>
    /// Un-upcast handle. CopyFrom and CopyTo pass this handle to the native side, while the base
    /// class holds the upcast one.
    /// </summary>
    public nint NativeHandle { get; }

    public IRenderMesh Mesh
    {
      get => MeshProperty.Value as IRenderMesh;
      set => MeshProperty.Value = value;
    }

    public IDesignShape Shape
    {
      get => ShapeProperty.Value as IDesignShape;
      set => ShapeProperty.Value = value;
    }

    public Real3 Scale
    {
      get => ScaleProperty.Value;
      set => ScaleProperty.Value = value;
    }

    public Quaternion Rotation
    {
      get => RotationProperty.Value;
      set => RotationProperty.Value = value;
    }

    public Real3 Translation
    {
      get => TranslationProperty.Value;
      set => TranslationProperty.Value = value;
    }

    public Color Tint
    {
      get => TintProperty.Value;
      set => TintProperty.Value = value;
    }

    /// <summary>
    /// Bound to a native feature like the others, but left out of Serialize and Deserialize.
    /// </summary>
    public bool Modified
    {
      get => ModifiedProperty.Boolean;
      set => ModifiedProperty.Boolean = value;
    }

    public IShapeAnalyzer Analyzer
    {
      // The as cast makes the getter yield null when the stored entity is not an IShapeAnalyzer.
      // The Healer and Simplifier getters behave the same way for their own interfaces.
      get => AnalyzerProperty.Value as IShapeAnalyzer;
      set => AnalyzerProperty.Value = value;
    }

    public IShapeHealer Healer
    {
      get => HealerProperty.Value as IShapeHealer;
      set => HealerProperty.Value = value;
    }

    public IShapeSimplifier Simplifier
    {
      get => SimplifierProperty.Value as IShapeSimplifier;
      set => SimplifierProperty.Value = value;
    }

    public IPropertyEntity MeshProperty { get; }

    public IPropertyEntity ShapeProperty { get; }

    public IPropertyReal3 ScaleProperty { get; }

    public IPropertyQuaternion RotationProperty { get; }

    public IPropertyReal3 TranslationProperty { get; }

    public IPropertyColor TintProperty { get; }

    public IPropertyLogical ModifiedProperty { get; }

    public IPropertyEntity AnalyzerProperty { get; }

    public IPropertyEntity HealerProperty { get; }

    public IPropertyEntity SimplifierProperty { get; }

    public ICommand ApplyTransformCommand { get; }

    #endregion PROPERTIES ..

    #region CONSTRUCTORS ..

    /// <summary>
    /// Registers the handle factory under the name ModelData before the type is first used.
    /// </summary>
    static ModelData()
    {
      SharedTypeRegistry.RegisterFactory("ModelData", new SharedTypeRegistry.FactoryMethod(Create));
    }

    public ModelData()
      : this(Native.Instantiate())
    {
      // Nothing ..
    }

    /// <summary>
    /// Path used by entity construction, so a loaded record keeps its stored id.
    /// </summary>
    public ModelData(UniqueId id)
      : this (Native.Instantiate(id))
    {
      // Nothing ..
    }

    /// <summary>
    /// The feature names must match those defined natively, because each property is bound once
    /// here and never looked up again.
    /// </summary>
    public ModelData(nint nativeHandle)
      : base(Native.Upcast(nativeHandle))
    {
      this.NativeHandle = nativeHandle;

      this.MeshProperty = this.FindFeature<PropertyEntity>("Mesh");
      this.ShapeProperty = this.FindFeature<PropertyEntity>("Shape");
      this.ScaleProperty = this.FindFeature<PropertyReal3>("Scale");
      this.RotationProperty = this.FindFeature<PropertyQuaternion>("Rotation");
      this.TranslationProperty = this.FindFeature<PropertyReal3>("Translation");
      this.TintProperty = this.FindFeature<PropertyColor>("Tint");
      this.ModifiedProperty = this.FindFeature<PropertyLogical>("Modified");
      this.AnalyzerProperty = this.FindFeature<PropertyEntity>("Analyzer");
      this.HealerProperty = this.FindFeature<PropertyEntity>("Healer");
      this.SimplifierProperty = this.FindFeature<PropertyEntity>("Simplifier");
      // Unlike the converter's Apply, ApplyTransform is a native command, so what it changes in
      // the record is decided on the native side.
      this.ApplyTransformCommand = this.FindFeature<Ixbera.Interop.Common.Binding.Command>("ApplyTransform");
    }

    #endregion CONSTRUCTORS ..

    #region METHODS ..

    #region IModelData Members

    /// <summary>
    /// Only executes the native command and returns.
    /// </summary>
    public void ApplyTransform() => this.ApplyTransformCommand.Execute();

    #endregion IModelData Members

    #region ISharedObject Members

    /// <summary>
    /// The parameterless constructor gives the clone a new native instance with its own identity.
    /// The native side then copies this record into it, so the clone never shares this object's
    /// handle.
    /// </summary>
    public IModelData Clone() { var r = new ModelData(); r.CopyFrom(this); return r; }
    /// <summary>
    /// The source is used only through its NativeHandle, so a null source throws before any native
    /// call is made.
    /// </summary>
    public void CopyFrom(IModelData source) => Native.CopyFrom(this.NativeHandle, source.NativeHandle);
    /// <summary>
    /// Mirror of CopyFrom, with this record as the source and target as the destination.
    /// </summary>
    public void CopyTo(IModelData target) => Native.CopyTo(this.NativeHandle, target.NativeHandle);

    #endregion ISharedObject Members

    #endregion METHODS ..

    #region NESTED TYPES ..

    private static class Native
    {
      public const string TypePrefix = "Ixbera_Geometry_Cascade_ModelData_";

      #region Static methods ..

      /// <summary>
      /// Entry point names are TypePrefix plus the suffix, for example
      /// Ixbera_Geometry_Cascade_ModelData_CopyFrom.
      /// </summary>
      [DllImport("Ixbera.Geometry.dll", EntryPoint = TypePrefix + "CopyFrom")]
      public static extern void CopyFrom(nint handleSelf, nint handleSource);

      [DllImport("Ixbera.Geometry.dll", EntryPoint = TypePrefix + "CopyTo") ]
      public static extern void CopyTo  (nint handleSelf, nint handleTarget);

      [DllImport("Ixbera.Geometry.dll", EntryPoint = TypePrefix + "Instantiate_A") ]
      public static extern nint Instantiate();

      /// <summary>
      /// Overload used when a record must be created with a known id.
      /// </summary>
      [DllImport("Ixbera.Geometry.dll", EntryPoint = TypePrefix + "Instantiate_B") ]
      public static extern nint Instantiate(UniqueId id);

      [DllImport("Ixbera.Geometry.dll", EntryPoint = TypePrefix + "Upcast") ]
      public static extern nint Upcast(nint handleSelf);

      #endregion Static methods ..
    }

    #endregion NESTED TYPES ..
  } // ModelData
} // Ixbera.Interop.Geometry.Cascade
