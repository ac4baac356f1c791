/*
 * Represents a parting plane as a project entity whose normal is derived from a chosen orientation
 * and a rotation, and mirrors that plane into a gizmo and a render plane. Construction fills the
 * property features with defaults. Initialization binds the gizmo's and render plane's properties
 * to this entity's own, attaches the change handlers and registers the render plane with the
 * current views. A change of Orientation resets Rotation to identity, and a change of Rotation
 * recomputes Normal from the orientation's base vector. The static attributed methods let the
 * persistence layer create, restore, initialize and store instances, and OnDestroy undoes the
 * bindings made in initialization.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Ixbera.Base;
using Ixbera.Base.Data.Persistence;
using Ixbera.Base.Math;
using Ixbera.Base.Text;
using Ixbera.Base.Binding;
using Ixbera.Main.Binding;
using Ixbera.Main.Engine;

namespace Ixbera.Main.Analysis
{
  public sealed class PartingPlane : PresentableEntity
  {
    #region Types.

    /// <summary>
    /// Values are stored as UInt64 in OrientationProperty and cast back by the Orientation
    /// property; each value selects the base vector that UpdateNormal rotates.
    /// </summary>
    public enum OrientationValue : System.UInt64
    {
      Horizontal = 0ul,
      Vertical = 1ul,
      Lateral = 2ul,
    }

    #endregion

    #region Properties.

    public PartingPlaneGizmo Gizmo
    {
      // Yields null if the property's value is not a PartingPlaneGizmo; the constructor sets it to
      // a new gizmo and marks the property not mutable.
      get { return this.GizmoProperty.Value as PartingPlaneGizmo; }
    }

    public Boolean Marked
    {
      get { return MarkedProperty.Boolean; }
      set { MarkedProperty.Boolean = value; }
    }

    public Boolean Visible
    {
      get { return VisibleProperty.Boolean; }
      set { VisibleProperty.Boolean = value; }
    }

    public Color Tint
    {
      get { return this.TintProperty.Value; }
      set { this.TintProperty.Value = value; }
    }

    public Real3 Normal
    {
      get { return this.NormalProperty.Value; }
      // Only UpdateNormal writes this; the property's coercion replaces a near-zero vector by
      // Real3.PositiveX3 and normalizes any other.
      private set { this.NormalProperty.Value = value; }
    }

    public Real3 Support
    {
      get { return this.SupportProperty.Value; }
      set { this.SupportProperty.Value = value; }
    }

    public OrientationValue Orientation
    {
      get { return (OrientationValue) this.OrientationProperty.Value; }
      set { this.OrientationProperty.Value = (UInt64) value; }
    }

    public Quaternion Rotation
    {
      get { return this.RotationProperty.Value; }
      set { this.RotationProperty.Value = value; }
    }

    /// <summary>
    /// Created in OnInitialize and cleared in OnDestroy, so it is null outside that span.
    /// </summary>
    private PlaneEntity RenderPlane { get; set; }

    #endregion

    #region Connective Properties.

    public IPropertyEntity GizmoProperty { get; }

    public IPropertyLogical MarkedProperty { get; }

    public IPropertyLogical VisibleProperty { get; }

    public IPropertyColor TintProperty { get; }

    public IPropertyReal3 NormalProperty { get; }

    public IPropertyReal3 SupportProperty { get; }

    public IPropertyEnumeration OrientationProperty { get; }

    public IPropertyQuaternion RotationProperty { get; }

    #endregion

    #region Update.

    /// <summary>
    /// Rotates the base vector chosen by Orientation, e.g. Horizontal with the identity rotation
    /// gives Normal = PositiveX3. An orientation outside the three listed values leaves Normal
    /// unchanged.
    /// </summary>
    private void UpdateNormal()
    {
      switch (this.Orientation)
      {
      case OrientationValue.Horizontal:
        this.Normal = this.Rotation * Real3.PositiveX3;
        break;
      case OrientationValue.Vertical:
        this.Normal = this.Rotation * Real3.PositiveX2;
        break;
      case OrientationValue.Lateral:
        this.Normal = this.Rotation * Real3.PositiveX1;
        break;
      }
    }

    #endregion

    #region Auxilliary.

    /// <summary>
    /// Picks a random hue in [0, 1) with full saturation, lightness 0.5 and full opacity, so new
    /// tints differ only in hue.
    /// </summary>
    private static Color CreateRandomColor()
    {
      Double h = new Random().NextDouble();
      Double s = 1.0;
      Double l = 0.5;
      Double a = 1.0;
      return Color.FromHSL(h, s, l, a);
    }

    #endregion

    #region Event Handling.

    protected override void OnInitialize(IReadOnlyEntityList dependencies)
    {
      base.OnInitialize(dependencies);
      // The workspace is required; without it initialization stops with ArgumentException before
      // any of the bindings below are made.
      ProjectWorkspace workspace = dependencies.Filter<ProjectWorkspace>().FirstOrDefault() ??
        throw new ArgumentException(GetType() + "." + nameof(OnInitialize) + ": " +
                                    "Missing dependency (" + typeof(ProjectWorkspace) + ").");
      this.Gizmo.Parent = workspace.Gizmos;
      // Binding sources make the gizmo follow this plane's normal, support, tint and visibility
      // rather than keep values of its own.
      this.Gizmo.NormalProperty.Source = this.NormalProperty;
      this.Gizmo.SupportProperty.Source = this.SupportProperty;
      this.Gizmo.TintProperty.Source = this.TintProperty;
      this.Gizmo.VisibleProperty.Source = this.VisibleProperty;

      this.RenderPlane = new PlaneEntity();
      this.RenderPlane.NormalProperty.Source = this.NormalProperty;
      this.RenderPlane.SupportProperty.Source = this.SupportProperty;
      this.RenderPlane.VisibleProperty.Source = this.VisibleProperty;
      this.RenderPlane.TintProperty.Source = this.TintProperty;
      this.RenderPlane.Thickness = 2.0;

      this.OrientationProperty.ValueChanged += this.HandleOrientationChanged;
      this.RotationProperty.ValueChanged += this.HandleRotationChanged;

      // Only views present at this point receive the render plane; OnDestroy removes it from the
      // views present at that time.
      foreach (var view in Application.Instance.UserInterface.Views)
        view.PlaneProjection.PlaneList.Add(this.RenderPlane);
    }

    /// <summary>
    /// Reverses OnInitialize: unparents the gizmo, clears the binding sources, detaches the
    /// handlers and removes the render plane from the views before the base teardown.
    /// </summary>
    protected override void OnDestroy()
    {
      this.Gizmo.Parent = null;
      this.Gizmo.NormalProperty.Source = null;
      this.Gizmo.SupportProperty.Source = null;
      this.RenderPlane.VisibleProperty.Source = null;
      this.Gizmo.TintProperty.Source = null;
      this.Gizmo.VisibleProperty.Source = null;
      this.RenderPlane.NormalProperty.Source = null;
      this.RenderPlane.SupportProperty.Source = null;
      this.RenderPlane.TintProperty.Source = null;

      this.OrientationProperty.ValueChanged -= this.HandleOrientationChanged;
      this.RotationProperty.ValueChanged -= this.HandleRotationChanged;

      foreach (var view in Application.Instance.UserInterface.Views)
        view.PlaneProjection.PlaneList.Remove(this.RenderPlane);

      this.RenderPlane = null;
      base.OnDestroy();
    }

    private void HandleOrientationChanged(Object sender, ValueChangedArgs<System.UInt64> e)
    {
      // Setting Rotation may raise its own change event and update the normal; the explicit call
      // below still covers a rotation that was already identity.
      this.Rotation = Quaternion.Identity;
      this.UpdateNormal();
    }

    private void HandleRotationChanged(Object sender, ValueChangedArgs<Quaternion> e)
    {
      this.UpdateNormal();
    }

    #endregion

    #region Serialization.

    /// <summary>
    /// Factory for the persistence layer: yields a plane with the stored id when its own type is
    /// requested and null for any other type.
    /// </summary>
    [EntityConstruction]
    public static void Create(IEntityConstructionContext context, out IEntity entity)
    {
      entity = (context.EntityType == typeof(PartingPlane)) ?
        new PartingPlane(context.EntityId) : null;
    }

    [EntityDeserialization]
    public static void Deserialize(IEntityDeserializationContext context, IEntity entity)
    {
      // Reads the same five properties in the order Serialize writes them; keep both methods in
      // step.
      if (entity is PartingPlane plane)
      {
        context.Deserialize(plane.NormalProperty);
        context.Deserialize(plane.SupportProperty);
        context.Deserialize(plane.TintProperty);
        context.Deserialize(plane.OrientationProperty);
        context.Deserialize(plane.RotationProperty);
      }
    }

    [EntityInitialization]
    public static void Initialize(IEntityInitializationContext context, IEntity entity)
    {
      if (entity is PartingPlane plane)
      {
        // Both lookups are passed on as dependencies; OnInitialize needs the workspace among them.
        context.Environment.TryFind(out ProjectWorkspace workspace);
        context.Content.TryFind(out ProjectData data);
        plane.Initialize(new EntityList
        {
          workspace,
          data,
        });
      }
    }

    [EntitySerialization]
    public static void Serialize(IEntitySerializationContext context, IEntity entity)
    {
      if (entity is PartingPlane plane)
      {
        context.Serialize(plane.NormalProperty);
        context.Serialize(plane.SupportProperty);
        context.Serialize(plane.TintProperty);
        context.Serialize(plane.OrientationProperty);
        context.Serialize(plane.RotationProperty);
      }
    }

    #endregion

    #region Construction and Destruction.

    /// <summary>
    /// Builds a fresh plane for a project. The counter is incremented before use, so a count of 0
    /// names the plane "Parting Plane 1" and leaves the count at 1. The plane is initialized before
    /// it joins the project's plane list.
    /// </summary>
    public static PartingPlane Create(Project project)
    {
      var plane = new PartingPlane();
      plane.Name = $"Parting Plane {++project.Data.PartingPlaneCount}";
      plane.Tint = PartingPlane.CreateRandomColor();
      var dependencies = new EntityList()
        { project.Workspace, project.Data, };
      plane.Initialize(dependencies);
      project.Data.PartingPlanes.Add(plane);
      return plane;
    }

    /// <summary>
    /// New planes get a random id; the id constructor is also used by the persistence factory.
    /// </summary>
    private PartingPlane() : this(UniqueId.CreateFromPRNG())
    {
    }

    private PartingPlane(UniqueId id) : base(id)
    {
      this.AddFeature(this.GizmoProperty = new PropertyEntity()
        {
          Caption = Format.Caption("Gizmo"),
          Value = new PartingPlaneGizmo(),
          Visible = false,
          Editable = false,
          Mutable = false,
        });

      this.AddFeature(this.MarkedProperty = new PropertyLogical()
        {
          Caption = Format.Caption("Marked"),
          Visible = false,
          Boolean = false,
        });

      this.AddFeature(this.VisibleProperty = new PropertyLogical()
        {
          Caption = Format.Caption("Visible"),
          Boolean = true,
          GlyphTrue = GlyphType.VisibilityTrue,
          GlyphFalse = GlyphType.VisibilityFalse,
          Visible = false,
        });

      this.AddFeature(this.TintProperty = new PropertyColor()
        {
          Caption = Format.Caption("Tint"),
        });

      // Not editable, because UpdateNormal derives it from Orientation and Rotation.
      this.AddFeature(this.NormalProperty = new PropertyReal3()
        {
          Caption = Format.Caption("Normal"),
          Coercion = v => v.IsApproxZero ? Real3.PositiveX3 : v.Normalization(),
          Value = Real3.PositiveX3,
          Editable = false,
        });

      this.AddFeature(this.SupportProperty = new PropertyReal3()
        {
          Caption = Format.Caption("Support"),
          Value = Real3.Zero,
        });

      this.AddFeature(this.OrientationProperty = new PropertyEnumeration()
        {
          Caption = Format.Caption("Orientation"),
          Type = typeof(OrientationValue),
          Value = (UInt64) OrientationValue.Horizontal,
        });

      this.AddFeature(this.RotationProperty = new PropertyQuaternion()
        {
          Caption = Format.Caption("Rotation"),
          Value = Quaternion.Identity,
        });

      // Handlers are attached only in OnInitialize, so the normal is computed once here; with the
      // Horizontal default and identity rotation it equals the stored default PositiveX3.
      this.UpdateNormal();
    }

    #endregion
  }
}
