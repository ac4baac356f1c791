/*
 * Wraps model data whose shape is turned into a mesh by a converter taken from the application's
 * modeling kernel. The public Create fills Data from optional source data, binds a new converter
 * to Data's shape and mesh, initializes the entity with the workspace as its dependency and adds
 * it to the project data. When loaded from storage, Deserialize reads properties in a layout
 * chosen by the manifest build number. Initialize then moves any legacy data into Data,
 * initializes the entity and, if the shape is not empty, reruns the shape-to-mesh conversion to
 * completion. OnDestroy unbinds the converter before the base teardown.
 */
using System;
using System.Linq;
using Ixbera.Base;
using Ixbera.Base.Async;
using Ixbera.Base.Binding;
using Ixbera.Base.Data.Persistence;
using Ixbera.Base.Text;
using Ixbera.Main.Cascade;

namespace Ixbera.Main.Design
{
  /// <summary>
  /// Defines an imported model whose shape is converted to a mesh.
  /// </summary>
  public sealed class ImportModel : Model
  {
    /// <summary>
    /// Gets the converter instance (if available).
    /// </summary>
    public IModelConverter Converter
    {
      get => ConverterProperty.Value as IModelConverter;
      private set => ConverterProperty.Value = value;
    }

    /// <summary>
    /// Filled only by the two older deserialization layouts; Initialize copies its shape and mesh
    /// into Data.
    /// </summary>
    IModelData _LegacyData => _LegacyDataProperty.Value as IModelData;

    /// <summary>
    /// Gets the converter property.
    /// </summary>
    public IPropertyEntity ConverterProperty { get; }

    IPropertyEntity _LegacyDataProperty { get; }

    /// <summary>
    /// Copies the properties of given model.
    /// </summary>
    /// <param name="source">Provides a valid reference.</param>
    /// <exception cref="ArgumentNullException">source == null</exception>
    public void CopyFrom(ImportModel source)
    {
      if (source == null)
        throw new ArgumentNullException("The source reference cannot be null.");
      // Delegates to the source's CopyTo, so both directions share one copy path.
      source.CopyTo(this);
    }

    /// <summary>
    /// Copies the properties to given model.
    /// </summary>
    /// <param name="target">Provides a valid reference.</param>
    /// <exception cref="ArgumentNullException">target == null</exception>
    public void CopyTo(ImportModel target)
    {
      if (target == null)
        throw new ArgumentNullException("The target reference cannot be null.");
      // Base model properties come first, then shape and mesh contents go into the target's own
      // Data shape and mesh.
      base.CopyTo(target);
      Data.Shape.CopyTo(target.Data.Shape);
      Data.Mesh.CopyTo(target.Data.Mesh);
    }

    /// <inheritdoc/>
    protected override void OnInitialize(IReadOnlyEntityList dependencies)
    {
      base.OnInitialize(dependencies);
    }

    /// <inheritdoc/>
    protected override void OnDestroy()
    {
      // Unbinds the converter from shape and mesh before base teardown; assumes Converter is set.
      Converter.Shape = null;
      Converter.Mesh = null;
      base.OnDestroy();
    }

    #region Persistence

    [EntityConstruction]
    public static void Create(IEntityConstructionContext context, out IEntity entity)
    {
      // Matches only the exact ImportModel type; any other requested type yields null.
      entity = context.EntityType == typeof(ImportModel) ? new ImportModel(context.EntityId) : null;
    }

    [EntityDeserialization, Hot]
    public static void Deserialize(IEntityDeserializationContext context, IEntity entity)
    {
      if (entity is ImportModel target)
      {
        // Builds up to 2601 stored DataProperty directly instead of the base Model layout; the
        // throwaway PropertyEntity reads one stored slot that has no counterpart now, keeping the
        // read order aligned for ConverterProperty.
        if (context.Manifest.Version.Build < 2602UL) // Breaking change from 2602 to 2603
        {
          context.Deserialize(target.DataProperty);
          context.Deserialize(target._LegacyDataProperty);
          context.Deserialize(new PropertyEntity());
          context.Deserialize(target.ConverterProperty);
        }
        else
          if (context.Manifest.Version.Build < 2709UL) // Breaking change from 2709 to 2710
        {
          // Builds 2602 through 2708 use the base Model layout but still carry the legacy data and
          // the unused slot.
          Model.Deserialize(context, target);
          context.Deserialize(target._LegacyDataProperty);
          context.Deserialize(new PropertyEntity());
          context.Deserialize(target.ConverterProperty);
        }
        else
        {
          // Build 2709 and later: base layout followed only by the converter, so the legacy data
          // property is not read.
          Model.Deserialize(context, target);
          context.Deserialize(target.ConverterProperty);
        }
      }
    }

    [EntityInitialization, Hot]
    public static void Initialize(IEntityInitializationContext context, IEntity entity)
    {
      if (entity is ImportModel target)
      {
        context.Environment.TryFind(out ProjectWorkspace projectWorkspace);
        // The workspace from the environment is the only dependency, as in the public Create path.
        var dependencies = new EntityList { projectWorkspace };
        
        // Data loaded by the older layouts is copied into Data, and shape and mesh are flagged
        // Persistent.
        if (target._LegacyData != null)
        {
          target.Data.Shape.CopyFrom(target._LegacyData.Shape);
          target.Data.Mesh.CopyFrom(target._LegacyData.Mesh);

          target.Data.Shape.Persistent = true;
          target.Data.Mesh.Persistent = true;
        }

        // Runs after the migration, so Data already holds the copied shape and mesh when
        // initialized.
        target.Initialize(dependencies);

        if (!target.Data.Shape.Empty)
        {
          // The mesh is rebuilt from the shape on load; executing and awaiting the task here means
          // Initialize returns only once the conversion has finished.
          var task = target.Converter.ShapeToMesh();
          task.Execute();
          task.Await();
        }
      }
    }

    [EntitySerialization, Hot]
    public static void Serialize(IEntitySerializationContext context, IEntity entity)
    {
      if (entity is ImportModel source)
      {
        // Writes only the newest layout, base fields then the converter; legacy data is never
        // written.
        Model.Serialize(context, source);
        context.Serialize(source.ConverterProperty);
      }
    }

    #endregion Persistence

    #region Construction

    /// <summary>
    /// Creates a new instance and adds it to the given project data.
    /// </summary>
    /// <param name="projectData">Provides the project data.</param>
    /// <param name="projectWorkspace">Provides the project workspace.</param>
    /// <param name="modelData">Provides the model data.</param>
    /// <param name="name">Provides the name.</param>
    public static ImportModel Create(ProjectData projectData, ProjectWorkspace projectWorkspace, IModelData modelData, string name)
    {
      // The parameterless constructor gives the new model a fresh PRNG-based id.
      var result = new ImportModel { Name = name };
      result.Data.Name = name;
      // With null modelData, Data keeps its default scale, rotation, translation, shape and mesh.
      if (modelData != null)
      {
        result.Data.Scale = modelData.Scale;
        result.Data.Rotation = modelData.Rotation;
        result.Data.Translation = modelData.Translation;
        result.Data.Shape.CopyFrom(modelData.Shape);
        result.Data.Mesh.CopyFrom(modelData.Mesh);
      }
      // The converter is bound to this model's own shape and mesh and given the medium preset
      // before Initialize and before the model is added to projectData.
      result.Converter = Application.Instance.ModelingKernel.CreateModelConverter();
      result.Converter.Shape = result.Data.Shape;
      result.Converter.Mesh = result.Data.Mesh;
      result.Converter.PresetMedium();
      var dependencies = new EntityList { projectWorkspace };
      result.Initialize(dependencies);
      projectData.AddModel(result);
      return result;
    }

    ImportModel() : this(UniqueId.CreateFromPRNG())
    {
    }

    ImportModel(UniqueId id) : base(id)
    {
      // The converter is a read-only feature; the legacy data property is hidden, read-only and
      // not added as a feature, so it only carries data from older files.
      var converterProperty = new PropertyEntity { Caption = Format.Caption("Converter") };
      converterProperty.Editable = false;
      ConverterProperty = converterProperty;
      AddFeature(ConverterProperty, -1);
      var legacyDataProperty = new PropertyEntity();
      legacyDataProperty.Editable = false;
      legacyDataProperty.Visible = false;
      _LegacyDataProperty = legacyDataProperty;
    }

    #endregion Construction
  }
}
