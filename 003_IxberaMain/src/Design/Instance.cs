/*
 * Abstract base for a design instance that places model data at an Origin. During initialization
 * it takes the Origin from its dependencies if none is set and binds its position to the origin's.
 * It then links the model data: it listens for transform changes, shares the data's mesh with its
 * Model and Sketch, builds a collider from the mesh triangles and pushes the combined transform to
 * both. Replacing the value of DataProperty unlinks the old data and links the new, and OnDestroy
 * undoes each subscription. Persistence writes origin, data and name-sync properties after the
 * Subdomain fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ixbera.Base;
using Ixbera.Base.Async;
using Ixbera.Base.Binding;
using Ixbera.Base.Data.Persistence;
using Ixbera.Base.Math;
using Ixbera.Base.Physics;
using Ixbera.Base.Text;
using Ixbera.Main.Cascade;

namespace Ixbera.Main.Design
{
  /// <summary>
  /// Defines an instance of an abstract model.
  /// </summary>
  public abstract class Instance: Subdomain
  {
    #region Copying

    /// <summary>
    /// Clones the current instance.
    /// </summary>
    /// <param name="workspace">Provides the project workspace.</param>
    /// <param name="project">Provides the project data.</param>
    /// <param name="origin">Provides the origin.</param>
    public abstract Instance Clone(ProjectWorkspace workspace, ProjectData project, Origin origin);

    /// <summary>
    /// Copies the properties of given source instance.
    /// </summary>
    /// <param name="source">Provides a valid reference.</param>
    /// <param name="target">Provides a valid reference.</param>
    public static void CopyProperties(Instance source, Instance target)
    {
      // Subdomain state is copied first; origin and data are not copied here, only the name-sync
      // flag.
      Subdomain.CopyProperties(source, target);
      target.SynchronizeName = source.SynchronizeName;
    }

    #endregion Copying

    #region Properties
    
    /// <summary>
    /// Gets the origin (if available).
    /// </summary>
    public Origin Origin
    {
      get => OriginProperty.Value as Origin;
      private set => OriginProperty.Value = value;
    }

    /// <summary>
    /// Gets the model data (if avaiable).
    /// </summary>
    public IModelData Data => DataProperty.Value as IModelData;

    /// <summary>
    /// Gets or sets whether the name is synchronized with the name of the model data.
    /// </summary>
    public bool SynchronizeName
    {
      get => SynchronizeNameProperty.Boolean;
      set => SynchronizeNameProperty.Boolean = value;
    }

    /// <summary>
    /// Created in LinkModelData and disposed in UnlinkModelData, so it is non-null only while data
    /// is linked.
    /// </summary>
    NameSync NameSync { get; set; }

    #endregion Properties

    /// <summary>
    /// Gets the origin property.
    /// </summary>
    public IPropertyEntity OriginProperty { get; }

    /// <summary>
    /// Gets the data property.
    /// </summary>
    public IPropertyEntity DataProperty { get; }

    /// <summary>
    /// Gets the property that controls whether the name is synchronized with the name of the model data.
    /// </summary>
    public IPropertyLogical SynchronizeNameProperty { get; }

    /// <inheritdoc/>
    protected override void OnInitialize(IReadOnlyEntityList dependencies)
    {
      base.OnInitialize(dependencies);

      // Determine origin
      if (Origin == null)
      {
        // Origin may already be set by deserialization; otherwise the first Origin among the
        // dependencies is used, and if none is found an ArgumentException prefixed with the type
        // and method name is thrown.
        Origin = dependencies.Filter<Origin>().FirstOrDefault() ?? 
          throw new ArgumentException(string.Format("{0}.{1}: ", GetType(), nameof(OnInitialize)) + string.Format("Missing dependency of type {0}.", typeof(Origin)));
      }

      // Position follows the origin's position property, and origin matrix changes rerun
      // UpdateTransform.
      PositionProperty.Source = Origin.PositionProperty;
      Origin.Transform.MatrixProperty.ValueChanged += HandleTransformChanged;

      // Data set at construction or by loading is linked now; the change handler is attached
      // afterwards, so this first link is not repeated through it.
      if (Data != null)
        LinkModelData(Data);

      DataProperty.ValueChanged += HandleDataChanged;
    }

    /// <inheritdoc/>
    protected override void OnDestroy()
    {
      // Undoes OnInitialize: data handler and data link first, then the origin subscription and
      // position binding, and the origin is cleared last.
      DataProperty.ValueChanged -= HandleDataChanged;
      if (Data != null)
        UnlinkModelData(Data);
      Origin.Transform.MatrixProperty.ValueChanged -= HandleTransformChanged;
      PositionProperty.Source = null;
      Origin = null;
      base.OnDestroy();
    }

    /// <summary>
    /// Multiplies the origin matrix by the affine transform built from the data's scale, rotation
    /// and translation, then splits the product into global scale, rotation and position set on
    /// both Sketch and Model; without an origin nothing changes. For example, an origin translated
    /// by (10,0,0) and data translated by (1,0,0) with unit scale and no rotation yield global
    /// position (11,0,0).
    /// </summary>
    void UpdateTransform(IModelData data)
    {
      var scale = default(Real3);
      var rotation = default(Quaternion);
      var position = default(Real3);
      if (Origin != null)
      {
        var matrix = Function.ProductMatrix(Origin.Transform.Matrix, Real4x4.AffineTransformation(data.Scale, data.Rotation, data.Translation));
        matrix.DecomposeTransformation(out scale, out rotation, out position);
        Sketch.Transform.GlobalScale = scale;
        Sketch.Transform.GlobalRotation = rotation;
        Sketch.Transform.GlobalPosition = position;
        Model.Transform.GlobalScale = scale;
        Model.Transform.GlobalRotation = rotation;
        Model.Transform.GlobalPosition = position;
      }
    }

    /// <summary>
    /// Sketch.Mesh must be set before CreateColliderMesh, which reads it, and UpdateTransform runs
    /// last so the first placement matches the data.
    /// </summary>
    void LinkModelData(IModelData data)
    {
      data.TranslationProperty.ValueChanged += HandleTransformChanged;
      data.RotationProperty.ValueChanged += HandleTransformChanged;
      data.ScaleProperty.ValueChanged += HandleTransformChanged;
      Model.Mesh = data.Mesh;
      Sketch.Mesh = data.Mesh;
      NameSync = new NameSync(this, data, SynchronizeNameProperty);
      CreateColliderMesh();
      UpdateTransform(data);
    }

    void UnlinkModelData(IModelData data)
    {
      // Both transforms return to identity: scale one, no rotation, zero position.
      Sketch.Transform.GlobalScale = Real3.One;
      Sketch.Transform.GlobalRotation = Quaternion.Identity;
      Sketch.Transform.GlobalPosition = Real3.Zero;
      Model.Transform.GlobalScale = Real3.One;
      Model.Transform.GlobalRotation = Quaternion.Identity;
      Model.Transform.GlobalPosition = Real3.Zero;
      Sketch.Collider = null;
      NameSync.Dispose();  // IMPORTANT: Before removing the mesh
      NameSync = null;
      Sketch.Mesh = null;
      Model.Mesh = null;
      data.TranslationProperty.ValueChanged -= HandleTransformChanged;
      data.RotationProperty.ValueChanged -= HandleTransformChanged;
      data.ScaleProperty.ValueChanged -= HandleTransformChanged;
    }

    /// <summary>
    /// Builds one facet per surface triangle from its three vertex positions, in triangle order; a
    /// mesh with 12 surface triangles gives 12 facets. Without a mesh the collider is empty rather
    /// than null.
    /// </summary>
    void CreateColliderMesh()
    {
      if (Sketch.Mesh != null)
      {
        var triCount = Sketch.Mesh.SurfaceTriangleCount;
        var facets = new List<ColliderMesh.Facet>((int)triCount);
        for (var u = 0UL; u < triCount; ++u)
        {
          var triangle = Sketch.Mesh.GetSurfaceTriangle(u);
          var p0 = Sketch.Mesh.GetVertexPosition(triangle.N1);
          var p1 = Sketch.Mesh.GetVertexPosition(triangle.N2);
          var p2 = Sketch.Mesh.GetVertexPosition(triangle.N3);
          var facet = new ColliderMesh.Facet(p0, p1, p2);
          facets.Add(facet);
        }
        Sketch.Collider = new ColliderMesh(facets);
      }
      else
      {
        Sketch.Collider = new ColliderMesh(new List<ColliderMesh.Facet>());
      }
    }

    /// <summary>
    /// Shared by origin matrix and data translation, rotation and scale changes; does nothing while
    /// no data is set.
    /// </summary>
    void HandleTransformChanged(object sender, EventArgs e)
    {
      if (Data != null)
        UpdateTransform(Data);
    }

    /// <summary>
    /// Each side is handled on its own, so clearing data only unlinks, setting data where none was
    /// set only links, and values that are not model data are ignored.
    /// </summary>
    void HandleDataChanged(object sender, ValueChangedArgs<IEntity> e)
    {
      if (e.PreviousValue is IModelData previous)
        UnlinkModelData(previous);
      if (e.CurrentValue is IModelData current)
        LinkModelData(current); 
    }

    #region Persistence

    [EntityDeserialization, Hot]
    public static void Deserialize(IEntityDeserializationContext context, IEntity entity)
    {
      Subdomain.Deserialize(context, entity);
      if (entity is Instance target)
      {
        context.Deserialize(target.OriginProperty);
        context.Deserialize(target.DataProperty);
        // Files from build 2597 on carry the flag; older files keep the default true set in the
        // constructor.
        if (context.Manifest.Version.Build >= 2597UL)
          context.Deserialize(target.SynchronizeNameProperty);
      }
    }

    [EntitySerialization, Hot]
    public static void Serialize(IEntitySerializationContext context, IEntity entity)
    {
      Subdomain.Serialize(context, entity);
      if (entity is Instance source)
      {
        context.Serialize(source.OriginProperty);
        context.Serialize(source.DataProperty);
        context.Serialize(source.SynchronizeNameProperty);
      }
    }
    
    #endregion Persistence

    #region Construction

    /// <summary>
    /// Initializes a new instance.
    /// </summary>
    /// <param name="model">Provides the model data.</param>
    Instance(IModelData model) : this(UniqueId.CreateFromPRNG(), model)
    {
    }

    /// <summary>
    /// Initializes a new instance.
    /// </summary>
    /// <param name="id">Provides the unique identifier.</param>
    /// <param name="model">Provides the model data.</param>
    public Instance(UniqueId id, IModelData model) : base(id)
    {
      // Origin is left empty here; OnInitialize fills it from the dependencies.
      OriginProperty = new PropertyEntity
      {
        Caption = Format.Caption("Origin"),
        Type = typeof(Origin)
      };
      AddFeature(OriginProperty, -1);
      DataProperty = new PropertyEntity
      {
        Caption = Format.Caption("Data"),
        Type = typeof(IModelData),
        Value = model,
        Unlinking = true,
        Selector = new ModelDataSelector(null, false)
      };
      AddFeature(DataProperty, -1);
      // Name synchronization is on by default.
      SynchronizeNameProperty = new PropertyLogical
      {
        Caption = Format.Caption(nameof(SynchronizeName)),
        Boolean = true
      };
      AddFeature(SynchronizeNameProperty, -1);
      // The initial name comes from the data, or is null when no model is given.
      Name = Data?.Name;
    }

    #endregion Construction
  }
}
