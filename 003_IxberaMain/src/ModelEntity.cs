/*
 * Holds a 3D model as a renderable entity: a face tree, a demolding direction, a tint and a linked
 * data entity, with the last three exposed as property features. The constructor picks a random
 * tint and then fills the surface and wireframe render settings for every view mode. Several of
 * those settings take colours derived from the tint, so a ValueChanged handler on the tint
 * property reruns both builders whenever the tint changes. The typed properties only forward to
 * their property objects, so reads and writes through either path see the same value.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Ixbera.Base;
using Ixbera.Base.Binding;
using Ixbera.Base.Math;
using Ixbera.Main.Binding;
using Ixbera.Main.Cascade;
using Ixbera.Main.Data;
using Ixbera.Main.Engine;
using Ixbera.Main.Sculpting;

namespace Ixbera.Main
{
  /// <summary>
  /// Entity that contains a 3D model
  /// </summary>
  public class ModelEntity : RenderableEntity
  {
    /// <summary>
    /// Created once in the constructor by the application's data provider; being readonly, the
    /// reference stays fixed for the entity's lifetime.
    /// </summary>
    private readonly IFaceTree _meshFaces;

    public IFaceTree MeshFaces
    {
      get => _meshFaces;
    }

    public SculptingSurfaceEntity SculptingSurface { get; set; }

    /// <summary>
    /// The constructor sets this to true, so a new model starts out as modified; nothing in this
    /// class resets it.
    /// </summary>
    public bool Modified { get; set; }

    /// <summary>
    /// Forwards to DemoldingDirectionProperty, which the constructor initialises to the zero
    /// vector.
    /// </summary>
    public Real3 DemoldingDirection
    {
      get => DemoldingDirectionProperty.Value;
      set => DemoldingDirectionProperty.Value = value;
    }

    /// <summary>
    /// Assignments go through TintProperty, whose ValueChanged event is wired to HandleTintChanged,
    /// so setting a new tint also recolours every view mode's surface and wireframe.
    /// </summary>
    public Color Tint
    {
      get => TintProperty.Value;
      set => TintProperty.Value = value;
    }

    public IModelData Data
    {
      // Uses an 'as' cast, so an entity stored in DataProperty that is not an IModelData reads
      // back as null rather than throwing.
      get => DataProperty.Value as IModelData;
      // The explicit cast throws InvalidCastException for an IModelData that is not also an
      // IEntity; a null value passes through as null.
      set => DataProperty.Value = (IEntity)value;
    }

    public PropertyEnumeration CategoryProperty { get; }
    public PropertyReal3 DemoldingDirectionProperty { get; }
    public PropertyColor TintProperty { get; }
    public IPropertyEntity DataProperty { get; }

    /// <summary>
    /// Hue comes from NextDouble, in the range [0, 1), while saturation and lightness stay at 0.5
    /// and alpha at 1, so each model gets a random hue at medium strength.
    /// </summary>
    private Color CreateRandomTint()
    {
      var h = new Random().NextDouble();
      var s = 0.5;
      var l = 0.5;
      var a = 1.0;
      return Color.FromHSL(h, s, l, a);
    }

    /// <summary>
    /// Design tint is a paler, washed-out version of the model tint. Example: lightness 0.3 and
    /// saturation 0.8 give lightness 0.65, saturation 0.4, alpha 0.25.
    /// </summary>
    private Color CreateDesignTint()
    {
      var h = Tint.Hue;
      var s = Tint.SaturationHSI * 0.5;
      // Lightness moves halfway towards 1, so it stays in range and reaches 1 only for white.
      var l = (Tint.Lightness + 1) * 0.5;
      var a = 0.25;
      return Color.FromHSL(h, s, l, a);
    }
    /// <summary>
    /// Keeps hue and lightness and cuts saturation to 30%, fully opaque; for example saturation 0.8
    /// becomes 0.24, giving a muted version of the tint.
    /// </summary>
    private Color CreateSculptingTint()
    {
      var h = Tint.Hue;
      var s = Tint.SaturationHSI * 0.3;
      var l = Tint.Lightness * 1;
      var a = 1.0;
      return Color.FromHSL(h, s, l, a);
    }
    /// <summary>
    /// Saturation 0 yields a grey whose lightness matches the tint, so the kept hue has no visible
    /// effect; alpha 0.4 makes it see-through.
    /// </summary>
    private Color CreateIsosurfaceTint()
    {
      var isotint = Tint;
      var h = isotint.Hue;
      var s = 0.0;
      var l = isotint.Lightness;
      var a = 0.4;
      return Color.FromHSL(h, s, l, a);
    }

    /// <summary>
    /// Halves both saturation and lightness at alpha 0.75; for example lightness 0.6 and saturation
    /// 0.8 become 0.3 and 0.4, so edges show darker than the faces.
    /// </summary>
    private Color CreateWireframeTint()
    {
      var h = Tint.Hue;
      var s = Tint.SaturationHSI * 0.5;
      var l = Tint.Lightness * 0.5;
      var a = 0.75;
      return Color.FromHSL(h, s, l, a);
    }

    /// <summary>
    /// Sets the full group of surface render settings for six view modes, taking tints from the
    /// model tint or its derived variants. The two composite modes only have Visible switched off
    /// and keep their other values. Because it reassigns every setting it touches, each rerun on a
    /// tint change also resets those settings to the values here.
    /// </summary>
    private void CreateSurfaceConfig()
    {
      var modelConfiguration = GetSurfaceConfig(ViewMode.Model);
      modelConfiguration.Tint = Tint;
      modelConfiguration.Graticule = Logical.True;
      modelConfiguration.Pointer = Logical.False;
      modelConfiguration.Clipped = Logical.True;
      modelConfiguration.Bounding = BoundingMode.None;
      modelConfiguration.Visible = Logical.True;
      modelConfiguration.Mapping = MappingMode.None;
      modelConfiguration.Rescaling = Logical.False;
      modelConfiguration.PlaneProjection = Logical.True;
      modelConfiguration.Filling = FillingMode.Faces;
      modelConfiguration.Culling = CullingMode.BackFaces;
      modelConfiguration.Blending = BlendingMode.Opaque;
      modelConfiguration.Lighting = LightingMode.BlinnPhong;
      modelConfiguration.RenderLayer = 0UL;

      // Same as Model apart from the paler design tint and translucent blending, so the surface
      // reads as a faint shell.
      var designConfiguration = GetSurfaceConfig(ViewMode.Design);
      designConfiguration.Tint = CreateDesignTint();
      designConfiguration.Graticule = Logical.True;
      designConfiguration.Pointer = Logical.False;
      designConfiguration.Clipped = Logical.True;
      designConfiguration.Bounding = BoundingMode.None;
      designConfiguration.Visible = Logical.True;
      designConfiguration.Mapping = MappingMode.None;
      designConfiguration.Rescaling = Logical.False;
      designConfiguration.PlaneProjection = Logical.True;
      designConfiguration.Filling = FillingMode.Faces;
      designConfiguration.Culling = CullingMode.BackFaces;
      designConfiguration.Blending = BlendingMode.Translucent;
      designConfiguration.Lighting = LightingMode.BlinnPhong;
      designConfiguration.RenderLayer = 0UL;

      // Hidden and unclipped, but with the pointer on and MatCap lighting in the muted sculpting
      // tint.
      var sculptingConfiguration = GetSurfaceConfig(ViewMode.Sculpting);
      sculptingConfiguration.Tint = CreateSculptingTint();
      sculptingConfiguration.Graticule = Logical.True;
      sculptingConfiguration.Pointer = Logical.True;
      sculptingConfiguration.Clipped = Logical.False;
      sculptingConfiguration.Bounding = BoundingMode.None;
      sculptingConfiguration.Visible = Logical.False;
      sculptingConfiguration.Mapping = MappingMode.None;
      sculptingConfiguration.Rescaling = Logical.False;
      sculptingConfiguration.PlaneProjection = Logical.True;
      sculptingConfiguration.Filling = FillingMode.Faces;
      sculptingConfiguration.Culling = CullingMode.BackFaces;
      sculptingConfiguration.Blending = BlendingMode.Opaque;
      sculptingConfiguration.Lighting = LightingMode.MatCap;
      sculptingConfiguration.RenderLayer = 0UL;

      // Ignores the model tint and uses white with volume mapping, so the mapped colours are not
      // shifted by the tint.
      var projectionConfiguration = GetSurfaceConfig(ViewMode.Projection);
      projectionConfiguration.Tint = Color.White;
      projectionConfiguration.Graticule = Logical.True;
      projectionConfiguration.Pointer = Logical.False;
      projectionConfiguration.Clipped = Logical.True;
      projectionConfiguration.Bounding = BoundingMode.None;
      projectionConfiguration.Visible = Logical.True;
      projectionConfiguration.Mapping = MappingMode.Volume;
      projectionConfiguration.Rescaling = Logical.False;
      projectionConfiguration.PlaneProjection = Logical.True;
      projectionConfiguration.Filling = FillingMode.Faces;
      projectionConfiguration.Culling = CullingMode.BackFaces;
      projectionConfiguration.Blending = BlendingMode.Opaque;
      projectionConfiguration.Lighting = LightingMode.MatCap;
      projectionConfiguration.RenderLayer = 0UL;

      // Culling is off, so back faces are drawn as well. That lets the translucent grey surface
      // show both sides, and the graticule is turned off.
      var isosurfaceConfiguration = GetSurfaceConfig(ViewMode.Isosurface);
      isosurfaceConfiguration.Tint = CreateIsosurfaceTint();
      isosurfaceConfiguration.Graticule = Logical.False;
      isosurfaceConfiguration.Pointer = Logical.False;
      isosurfaceConfiguration.Clipped = Logical.True;
      isosurfaceConfiguration.Bounding = BoundingMode.None;
      isosurfaceConfiguration.Visible = Logical.True;
      isosurfaceConfiguration.Mapping = MappingMode.None;
      isosurfaceConfiguration.Rescaling = Logical.False;
      isosurfaceConfiguration.PlaneProjection = Logical.True;
      isosurfaceConfiguration.Filling = FillingMode.Faces;
      isosurfaceConfiguration.Culling = CullingMode.None;
      isosurfaceConfiguration.Blending = BlendingMode.Translucent;
      isosurfaceConfiguration.Lighting = LightingMode.BlinnPhong;
      isosurfaceConfiguration.RenderLayer = 0UL;

      // The surface is hidden here, while the matching wireframe config below stays visible.
      var customConfiguration = GetSurfaceConfig(ViewMode.Custom);
      customConfiguration.Tint = Tint;
      customConfiguration.Graticule = Logical.True;
      customConfiguration.Pointer = Logical.False;
      customConfiguration.Clipped = Logical.True;
      customConfiguration.Bounding = BoundingMode.None;
      customConfiguration.Visible = Logical.False;
      customConfiguration.Mapping = MappingMode.None;
      customConfiguration.Rescaling = Logical.False;
      customConfiguration.PlaneProjection = Logical.True;
      customConfiguration.Filling = FillingMode.Faces;
      customConfiguration.Culling = CullingMode.BackFaces;
      customConfiguration.Blending = BlendingMode.Opaque;
      customConfiguration.Lighting = LightingMode.BlinnPhong;
      customConfiguration.RenderLayer = 0UL;

      // Only visibility is set for the composite modes; their other settings keep whatever values
      // they already hold.
      var compositeProjectionConfiguration = GetSurfaceConfig(ViewMode.CompositeProjection);
      compositeProjectionConfiguration.Visible = Logical.False;

      var compositeIsosurfaceConfiguration = GetSurfaceConfig(ViewMode.CompositeIsosurface);
      compositeIsosurfaceConfiguration.Visible = Logical.False;
    }

    /// <summary>
    /// Fills the edge overlay for the same view modes. Model, Design and Custom use the derived
    /// wireframe tint, Projection and Isosurface use fixed greys, and Sculpting and both composite
    /// modes are hidden.
    /// </summary>
    private void CreateWireframeConfig()
    {
      var modelConfiguration = GetWireframeConfig(ViewMode.Model);
      modelConfiguration.Tint = CreateWireframeTint();
      modelConfiguration.Thickness = 1.0;
      modelConfiguration.Clipped = Logical.True;
      modelConfiguration.Bounding = BoundingMode.None;
      modelConfiguration.Visible = Logical.True;
      modelConfiguration.Blending = BlendingMode.Translucent;
      modelConfiguration.RenderLayer = 0UL;

      var designConfiguration = GetWireframeConfig(ViewMode.Design);
      designConfiguration.Tint = CreateWireframeTint();
      designConfiguration.Thickness = 1.0;
      designConfiguration.Clipped = Logical.True;
      designConfiguration.Bounding = BoundingMode.None;
      designConfiguration.Visible = Logical.True;
      designConfiguration.Blending = BlendingMode.Translucent;
      designConfiguration.RenderLayer = 0UL;

      var sculptingConfiguration = GetWireframeConfig(ViewMode.Sculpting);
      // Color.Clear together with Visible false leaves no edges drawn during sculpting.
      sculptingConfiguration.Tint = Color.Clear;
      sculptingConfiguration.Thickness = 1.0;
      sculptingConfiguration.Clipped = Logical.False;
      sculptingConfiguration.Bounding = BoundingMode.None;
      sculptingConfiguration.Visible = Logical.False;
      sculptingConfiguration.Blending = BlendingMode.Opaque;
      sculptingConfiguration.RenderLayer = 0UL;

      var projectionConfiguration = GetWireframeConfig(ViewMode.Projection);
      // A fixed half-transparent mid grey, independent of the tint; isosurface edges below use a
      // darker quarter grey.
      projectionConfiguration.Tint = new Color(0.5, 0.5, 0.5, 0.5);
      projectionConfiguration.Thickness = 1.0;
      projectionConfiguration.Clipped = Logical.True;
      projectionConfiguration.Bounding = BoundingMode.None;
      projectionConfiguration.Visible = Logical.True;
      projectionConfiguration.Blending = BlendingMode.Translucent;
      projectionConfiguration.RenderLayer = 0UL;

      var isosurfaceConfiguration = GetWireframeConfig(ViewMode.Isosurface);
      isosurfaceConfiguration.Tint = new Color(0.25, 0.25, 0.25, 0.5);
      isosurfaceConfiguration.Thickness = 1.0;
      isosurfaceConfiguration.Clipped = Logical.True;
      isosurfaceConfiguration.Bounding = BoundingMode.None;
      isosurfaceConfiguration.Visible = Logical.True;
      isosurfaceConfiguration.Blending = BlendingMode.Translucent;
      isosurfaceConfiguration.RenderLayer = 0UL;

      var customConfiguration = GetWireframeConfig(ViewMode.Custom);
      customConfiguration.Tint = CreateWireframeTint();
      customConfiguration.Thickness = 1.0;
      customConfiguration.Clipped = Logical.True;
      customConfiguration.Bounding = BoundingMode.None;
      customConfiguration.Visible = Logical.True;
      customConfiguration.Blending = BlendingMode.Translucent;
      customConfiguration.RenderLayer = 0UL;

      var compositeProjectionConfiguration = GetWireframeConfig(ViewMode.CompositeProjection);
      compositeProjectionConfiguration.Visible = Logical.False;

      var compositeIsosurfaceConfiguration = GetWireframeConfig(ViewMode.CompositeIsosurface);
      compositeIsosurfaceConfiguration.Visible = Logical.False;
    }

    /// <summary>
    /// Reruns both builders, because the design, sculpting, isosurface and wireframe tints are
    /// computed from Tint at build time and would otherwise keep the old colour.
    /// </summary>
    private void HandleTintChanged(object sender, ValueChangedArgs<Color> e)
    {
      CreateSurfaceConfig();
      CreateWireframeConfig();
    }

    /// <summary>
    /// Silences the analyser warning for virtual member calls inside this constructor.
    /// </summary>
    [SuppressMessage("ReSharper", "VirtualMemberCallInConstructor", Justification = "Intentional")]
    public ModelEntity()
    {
      // Reads Application.Instance, so the application and its data provider must exist before any
      // ModelEntity is constructed.
      _meshFaces = Application.Instance.DataProvider.CreateFaceTree();
      Modified = true;

      var demoldingDirectionProperty = new PropertyReal3 { Caption = "DemoldingDirection", Value = Real3.Zero };
      DemoldingDirectionProperty = demoldingDirectionProperty;
      AddFeature(demoldingDirectionProperty);

      // The random tint is assigned in the initializer before HandleTintChanged is attached, so
      // setting it does not trigger a rebuild.
      var tintProperty = new PropertyColor { Caption = "Tint", Value = CreateRandomTint() };
      TintProperty = tintProperty;
      AddFeature(tintProperty);

      // No value is assigned, so Data holds whatever PropertyEntity starts with until a caller
      // sets it.
      var dataProperty = new PropertyEntity { Caption = "Data" };
      IPropertyEntity dataBase = dataProperty;
      DataProperty = dataProperty;
      AddFeature(dataBase);

      // Tint has to exist before the builders run because the derived tints read it; the handler
      // is attached first, and then both builders are called directly for the initial settings.
      TintProperty.ValueChanged += HandleTintChanged;
      CreateSurfaceConfig();
      CreateWireframeConfig();
    }
  }
}
