/*
 * Defines an abstract modeled solid that exposes its derived measurements, three alignment
 * choices, a fillet radius and a hidden builder as properties, each registered as a feature, plus
 * a Build command on the context menu. Initialization hands the model's shape to the builder and
 * subscribes to alignment changes, and destruction undoes both. Build runs a coroutine under a
 * dialog that pushes settings into the builder, regenerates the shape, shifts it by the alignment
 * offset and converts it to the mesh. Only the alignments and the fillet go through serialization.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using Ixbera.Base;
using Ixbera.Base.Async;
using Ixbera.Base.Binding;
using Ixbera.Base.Data;
using Ixbera.Base.Data.Persistence;
using Ixbera.Base.Math;
using Ixbera.Base.Text;

namespace Ixbera.Main.Modeling
{
  public abstract class Primitive : Main.Design.Model
  {
    #region Constructors

    /// <summary>
    /// Rejects a null builder before any property is created, so a constructed primitive always
    /// starts with a builder stored in BuilderProperty.
    /// </summary>
    protected Primitive(UniqueId id, PrimitiveBuilder builder)
      : base(id)
    {
      if (builder == null)
      {
        throw new ArgumentNullException(nameof(builder));
      }

      // The three measurement properties are not editable in the UI; their values are written only
      // through the private setters used by UpdateModulus and CopyTo.
      IPropertyReal solidVolumeProperty = SolidVolumeProperty = new PropertyReal
      {
        Caption = Format.Caption("SolidVolume"),
        Unit = "mm³",
        Editable = false,
        Value = 0
      };

      AddFeature(solidVolumeProperty);

      IPropertyReal surfaceAreaProperty = SurfaceAreaProperty = new PropertyReal
      {
        Caption = Format.Caption("SurfaceArea"),
        Unit = "mm²",
        Editable = false,
        Value = 0
      };

      AddFeature(surfaceAreaProperty);

      IPropertyReal modulusProperty = ModulusProperty = new PropertyReal
      {
        Caption = Format.Caption("Modulus"),
        Unit = "cm",
        Editable = false,
        Value = 0
      };

      AddFeature(modulusProperty);

      // The enumeration properties hold their value as an unsigned number, which is why the
      // accessors below cast to and from ulong; zero selects the enum member whose underlying
      // value is 0.
      IPropertyEnumeration lateralAlignmentProperty = LateralAlignmentProperty = new PropertyEnumeration
      {
        Caption = Format.Caption("LateralAlignment"),
        Type = typeof(AlignmentLateral),
        Value = 0
      };

      AddFeature(lateralAlignmentProperty);

      IPropertyEnumeration horizontalAlignmentProperty = HorizontalAlignmentProperty = new PropertyEnumeration
      {
        Caption = Format.Caption("HorizontalAlignment"),
        Type = typeof(AlignmentHorizontal),
        Value = 0
      };

      AddFeature(horizontalAlignmentProperty);

      IPropertyEnumeration verticalAlignmentProperty = VerticalAlignmentProperty = new PropertyEnumeration
      {
        Caption = Format.Caption("VerticalAlignment"),
        Type = typeof(AlignmentVertical),
        Value = 0
      };

      AddFeature(verticalAlignmentProperty);

      // Kept invisible, so the builder is carried as data but not shown for editing.
      IPropertyEntity builderProperty = BuilderProperty = new PropertyEntity
      {
        Caption = Format.Caption("Builder"),
        Value = builder,
        Visible = false
      };
      
      AddFeature(builderProperty);

      // The coercion clamps negative radii to zero, e.g. -2 becomes 0 while 3 stays 3.
      IPropertyReal filletProperty = FilletProperty = new PropertyReal
      {
        Caption = Format.Caption("Fillet"),
        Unit = "mm",
        Coercion = x => x > 0 ? x : 0,
        Value = 0
      };

      AddFeature(filletProperty);

      ICommand buildCommand = BuildCommand = new Command
      {
        Caption = Format.Caption("Build"),
        Glyph = GlyphType.GeometryBuild,
        Action = Build
      };

      ContextMenu.AddCommand(buildCommand);
    }

    #endregion

    #region Constants

    /// <summary>
    /// Shared tessellation and wireframe settings for every primitive.
    /// </summary>
    public const MeshTesselationDetail TesselationDetail = MeshTesselationDetail.Medium;

    public const MeshWireframeDetail WireframeDetail = MeshWireframeDetail.Basic;

    #endregion

    #region Properties

    public double SolidVolume
    {
      get { return SolidVolumeProperty.Value; }

      private set { SolidVolumeProperty.Value = value; }
    }

    public double SurfaceArea
    {
      get { return SurfaceAreaProperty.Value; }

      private set { SurfaceAreaProperty.Value = value; }
    }

    public double Modulus
    {
      get { return ModulusProperty.Value; }

      private set { ModulusProperty.Value = value; }
    }

    public AlignmentLateral LateralAlignment
    {
      get { return (AlignmentLateral)LateralAlignmentProperty.Value; }

      set { LateralAlignmentProperty.Value = (ulong)value; }
    }

    public AlignmentHorizontal HorizontalAlignment
    {
      get { return (AlignmentHorizontal)HorizontalAlignmentProperty.Value; }

      set { HorizontalAlignmentProperty.Value = (ulong)value; }
    }

    public AlignmentVertical VerticalAlignment
    {
      get { return (AlignmentVertical)VerticalAlignmentProperty.Value; }

      set { VerticalAlignmentProperty.Value = (ulong)value; }
    }

    public PrimitiveBuilder Builder
    {
      // Reads back through "as", so an entity of another type yields null, and OnInitialize and
      // UpdateBuilder would then throw on dereference.
      get { return BuilderProperty.Value as PrimitiveBuilder; }

      set { BuilderProperty.Value = value; }
    }

    public double Fillet
    {
      get { return FilletProperty.Value; }

      set { FilletProperty.Value = value; }
    }

    public IPropertyReal SolidVolumeProperty { get; }

    public IPropertyReal SurfaceAreaProperty { get; }

    public IPropertyReal ModulusProperty { get; }

    public IPropertyEnumeration LateralAlignmentProperty { get; }

    public IPropertyEnumeration HorizontalAlignmentProperty { get; }

    public IPropertyEnumeration VerticalAlignmentProperty { get; }

    public IPropertyEntity BuilderProperty { get; }

    public IPropertyReal FilletProperty { get; }

    protected ICommand BuildCommand { get; }

    #endregion

    #region Methods

    /// <summary>
    /// The dialog is opened for the task before the task starts, then Execute drives
    /// BuildCoroutine.
    /// </summary>
    public void Build()
    {
      CoroutineTask task = new CoroutineTask(BuildCoroutine, nameof(BuildCoroutine));
		  Binding.DialogTask dialog = new Binding.DialogTask(task);
      dialog.Open();
		  task.Execute();
    }

    /// <summary>
    /// Subscriptions made here are removed in OnDestroy; the builder is pointed at the model's
    /// shape so that Builder.UpdateShape works on Data.Shape.
    /// </summary>
    protected override void OnInitialize(IReadOnlyEntityList dependencies)
    {
      base.OnInitialize(dependencies);
      
      LateralAlignmentProperty.ValueChanged += HandleAlignmentChanged;
      HorizontalAlignmentProperty.ValueChanged += HandleAlignmentChanged;
      VerticalAlignmentProperty.ValueChanged += HandleAlignmentChanged;

      Builder.Shape = Data.Shape;
    }

    protected override void OnDestroy()
    {
      LateralAlignmentProperty.ValueChanged -= HandleAlignmentChanged;
      HorizontalAlignmentProperty.ValueChanged -= HandleAlignmentChanged;
      VerticalAlignmentProperty.ValueChanged -= HandleAlignmentChanged;

      // Handlers are detached first so that clearing the shape cannot trigger a mesh update.
      Data.Shape.Clear();

      base.OnDestroy();
    }

    /// <summary>
    /// Runs first in BuildCoroutine; overrides should call this base so the name and fillet still
    /// reach the builder.
    /// </summary>
    protected virtual void UpdateBuilder()
    {
      Data.Name = Name;
      Builder.FilletRadius = Fillet;
    }

    /// <summary>
    /// Does nothing by default; derived types regenerate the mesh here when an alignment changes.
    /// </summary>
    protected virtual void UpdateMesh()
    {
    }

    /// <summary>
    /// Volume over area in millimetres gives millimetres, and the factor 0.1 turns that into the
    /// property's centimetre unit.
    /// </summary>
    protected void UpdateModulus()
    {
      SolidVolume = FindSolidVolume();
      SurfaceArea = FindSurfaceArea();

      // Example: volume 1000 mm³ and area 600 mm² give 1.667 mm, stored as 0.1667 cm; an area of
      // zero yields 0 instead of dividing by zero.
      Modulus = SurfaceArea > 0 ? SolidVolume / SurfaceArea * 0.1 : 0;
    }

    protected void UpdateMeshAlignment()
    {
      // Bounds come from the preview mesh, falling back to an empty box when there is none, while
      // the offset is applied to Data.Mesh, which is skipped when null.
      AlignedBox bounds = Preview.Mesh?.Bounds ?? AlignedBox.Empty;

      Data.Mesh?.ApplyTransform(Real3.One, Quaternion.Identity, FindAlignmentOffset(bounds));
    }

    protected void UpdateShapeAlignment()
    {
      AlignedBox bounds = Data.Shape.Bounds;

      Data.Shape.ApplyPosition(FindAlignmentOffset(bounds));
    }

    /// <summary>
    /// Delegates to the source's CopyTo, so both directions share one copy routine.
    /// </summary>
    protected void CopyFrom(Primitive source)
    {
      if(source == null)
      {
        throw new ArgumentNullException($"The source reference cannot be null.");
      }

      source.CopyTo(this);
    }

    /// <summary>
    /// The base model state is copied first, then measurements, alignments and fillet; the builder
    /// reference is not copied.
    /// </summary>
    protected void CopyTo(Primitive target)
    {
      if (target == null)
      {
        throw new ArgumentNullException($"The target reference cannot be null.");
      }

      base.CopyTo(target);

      target.SolidVolume = SolidVolume;
      target.SurfaceArea = SurfaceArea;
      target.Modulus = Modulus;

      target.LateralAlignment = LateralAlignment;
		  target.HorizontalAlignment = HorizontalAlignment;
		  target.VerticalAlignment = VerticalAlignment;

      target.Fillet = Fillet;
    }

    /// <summary>
    /// Each stage depends on the one before: the builder needs fresh parameters before
    /// regenerating, and alignment must move the shape before it is converted so the mesh carries
    /// the offset.
    /// </summary>
    public IEnumerator BuildCoroutine(ICoroutineExecution execution)
    {
      UpdateBuilder();

      yield return Coroutine.Wait(100);

      // Progress is reported as a fraction of 1: 0.1, 0.4, 0.8, then 1.0 once the mesh conversion
      // has been awaited.
      execution.Progress = 0.1;

      Builder.UpdateShape();

      yield return Coroutine.Wait(100);

      execution.Progress = 0.4;

      UpdateShapeAlignment();

      yield return Coroutine.Wait(100);

      execution.Progress = 0.8;

      Cascade.IModelConverter modelConverter = Application.Instance.ModelingKernel.CreateModelConverter();

      modelConverter.Shape = Data.Shape;
      modelConverter.Mesh = Data.Mesh;

      // The coroutine resumes only after the converter's shape-to-mesh work, and only then is
      // Success reported.
      yield return modelConverter.ShapeToMesh();

      execution.Progress = 1.0;
      execution.Result = TaskResult.Success;
    }

    /// <summary>
    /// For each axis, chooses the anchor point on the bounds and negates it, so that point ends up
    /// at the origin.
    /// </summary>
    private Real3 FindAlignmentOffset(AlignedBox bounds)
    {
      double x = 0, y = 0, z = 0;
      
      switch(LateralAlignment)
      {
        case AlignmentLateral.Left:
        // Example: Left with bounds.Min.X = 5 yields an X offset of -5, moving the left face onto
        // X = 0; an enum value matching no case leaves that axis at 0.
        x = bounds.Min.X;
        break;

        case AlignmentLateral.Center:
        x = bounds.Center.X;
        break;

        case AlignmentLateral.Right:
        x = bounds.Max.X;
        break;
      }

      switch(HorizontalAlignment)
      {
        case AlignmentHorizontal.Back:
        y = bounds.Min.Y;
        break;

        case AlignmentHorizontal.Center:
        y = bounds.Center.Y;
        break;

        case AlignmentHorizontal.Front:
        y = bounds.Max.Y;
        break;
      }

      switch(VerticalAlignment)
      {
        case AlignmentVertical.Bottom:
        z = bounds.Min.Z;
        break;

        case AlignmentVertical.Center:
        z = bounds.Center.Z;
        break;
		
        case AlignmentVertical.Top:
        z = bounds.Max.Z;
        break;
      }

      return new Real3(-x, -y, -z);
    }
    
    #endregion

    #region Event Handlers

    /// <summary>
    /// Rebuilds the mesh before realigning it, so the offset is computed from bounds that reflect
    /// the current geometry.
    /// </summary>
    private void HandleAlignmentChanged(object sender, EventArgs e)
    {
      UpdateMesh();
      UpdateMeshAlignment();
    }

    #endregion

    #region Persistence

    /// <summary>
    /// Reads in the same order Serialize writes: the base model, then the lateral, horizontal and
    /// vertical alignment, then the fillet; entities that are not primitives are ignored.
    /// </summary>
    [EntityDeserialization]
    public static void Deserialize(IEntityDeserializationContext context,
      IEntity entity)
    {
      if (entity is Primitive primitive)
      {
        Main.Design.Model.Deserialize(context, primitive);

		    context.Deserialize(primitive.LateralAlignmentProperty);
        context.Deserialize(primitive.HorizontalAlignmentProperty);
        context.Deserialize(primitive.VerticalAlignmentProperty);
        context.Deserialize(primitive.FilletProperty);
      }
    }

    /// <summary>
    /// Measurements and the builder are not written, so after loading they hold the constructor's
    /// values until they are recomputed.
    /// </summary>
    [EntitySerialization]
    public static void Serialize(IEntitySerializationContext context,
      IEntity entity)
    {
      if (entity is Primitive primitive)
      {
        Main.Design.Model.Serialize(context, primitive);

        context.Serialize(primitive.LateralAlignmentProperty);
        context.Serialize(primitive.HorizontalAlignmentProperty);
        context.Serialize(primitive.VerticalAlignmentProperty);
        context.Serialize(primitive.FilletProperty);
      }
    }

    #endregion

    #region Other

    /// <summary>
    /// Supplied by each concrete shape; UpdateModulus calls both to derive the modulus.
    /// </summary>
    public abstract double FindSolidVolume();

    public abstract double FindSurfaceArea();

    #endregion
  }
}
