/*
 * Groups child layout elements and constraints under one transform and gives them a gizmo handle
 * in the workspace. Position, rotation and scale are bindable properties whose source is the
 * transform's global values. OnInitialize creates a CompoundGizmo, parents it under the workspace
 * gizmos, binds the properties and subscribes events; OnDestroy undoes these steps in reverse. A
 * change to the children list is passed up the Parent chain. The attribute-marked static methods
 * let persistence construct, read, initialize and write a compound, children included. A coercion
 * on Position keeps root-level moves on the gizmo's combined constraint.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Real3 = Ixbera.Base.Math.Real3;
using Quaternion = Ixbera.Base.Math.Quaternion;
using Function = Ixbera.Base.Math.Function;
using UniqueId = Ixbera.Base.UniqueId;
using Logical = Ixbera.Base.Logical;
using Color = Ixbera.Base.Color;
using Format = Ixbera.Base.Text.Format;
using IEntity = Ixbera.Base.Binding.IEntity;
using PropertyQuaternion = Ixbera.Base.Binding.PropertyQuaternion;
using IPropertyReal3 = Ixbera.Base.Binding.IPropertyReal3;
using IPropertyQuaternion = Ixbera.Base.Binding.IPropertyQuaternion;
using IReadOnlyEntityList = Ixbera.Base.Binding.IReadOnlyEntityList;
using EntityList = Ixbera.Base.Binding.EntityList;
using EntityListView = Ixbera.Base.Binding.EntityListView;
using ICommandToggle = Ixbera.Base.Binding.ICommandToggle;
using CommandToggle = Ixbera.Base.Binding.CommandToggle;
using ListItemsChangedAction = Ixbera.Base.Binding.ListItemsChangedAction;
using ListItemsChangedArgs = Ixbera.Base.Binding.ListItemsChangedArgs;
using EntityConstructionAttribute = Ixbera.Base.Data.Persistence.EntityConstructionAttribute;
using IEntityConstructionContext = Ixbera.Base.Data.Persistence.IEntityConstructionContext;
using EntityDeserializationAttribute = Ixbera.Base.Data.Persistence.EntityDeserializationAttribute;
using IEntityDeserializationContext = Ixbera.Base.Data.Persistence.IEntityDeserializationContext;
using EntityInitializationAttribute = Ixbera.Base.Data.Persistence.EntityInitializationAttribute;
using IEntityInitializationContext = Ixbera.Base.Data.Persistence.IEntityInitializationContext;
using EntitySerializationAttribute = Ixbera.Base.Data.Persistence.EntitySerializationAttribute;
using IEntitySerializationContext = Ixbera.Base.Data.Persistence.IEntitySerializationContext;

namespace Ixbera.Main.Design {
  public class Compound : LayoutElement {
    public new Real3 Position {
      get { return PositionProperty.Value; }
      set { PositionProperty.Value = value; }
    }

    public new Quaternion Rotation {
      get { return RotationProperty.Value; }
      set { RotationProperty.Value = value; }
    }

    public new Real3 Scale {
      get { return ScaleProperty.Value; }
      set { ScaleProperty.Value = value; }
    }

    public new CompoundGizmo Gizmo {
      get { return GizmoProperty.Value as CompoundGizmo; }
      private set { GizmoProperty.Value = value; }
    }

    public IEnumerable<LayoutElement> Children {
      get { return ChildrenList.Filter<LayoutElement>(); }
    }

    /// <summary>
    /// Lazy depth-first pre-order walk, built again on each enumeration: each child comes before
    /// its own descendants. Example: children [A, B] with A a Compound holding X yields A, X, B.
    /// The compound itself is not included.
    /// </summary>
    public IEnumerable<LayoutElement> Subtree {
      get {
        foreach (var child in Children) {
          yield return child;
          if (child is Compound c) {
            foreach (var d in c.Subtree) {
              yield return d;
            }
          }
        }
      }
    }

    public IEnumerable<Constraint> Constraints {
      get { return ConstraintList.Filter<Constraint>(); }
    }

    public IPropertyReal3 PositionProperty { get; }
    public IPropertyQuaternion RotationProperty { get; }
    public IPropertyReal3 ScaleProperty { get; }
    public EntityList ConstraintList { get; }
    public EntityListView ConstraintsView { get; }
    public EntityList ChildrenList { get; }
    public ICommandToggle ExpandToggle { get; }

    /// <summary>
    /// Goes through Subtree, so it searches every nesting level but never yields this compound
    /// itself.
    /// </summary>
    public IEnumerable<ElementType> Filter<ElementType>() where ElementType : LayoutElement {
      foreach (var child in Subtree) {
        if (child is ElementType e) {
          yield return e;
        }
      }
    }

    /// <summary>
    /// Unlike Subtree, the action runs on this compound and recurses only into child Compounds, so
    /// children that are not Compounds never reach it. With a null action the recursion still runs
    /// but nothing is invoked.
    /// </summary>
    public void ForEach(Action<LayoutElement> action) {
      action?.Invoke(this);
      foreach (var child in Children) {
        if (child is Compound c) {
          c.ForEach(action);
        }
      }
    }

    protected override void OnInitialize(IReadOnlyEntityList dependencies) {
      base.OnInitialize(dependencies);

      // A ProjectWorkspace is required because the gizmo is parented under its Gizmos list;
      // without one, initialization stops here with ArgumentException.
      var workspace = dependencies.Filter<ProjectWorkspace>().FirstOrDefault()
        ?? throw new ArgumentException($"{GetType()}.{nameof(OnInitialize)}: " +
          $"Missing dependency ({typeof(ProjectWorkspace)}).");

      // The gizmo must exist before SubscribeEvents, which dereferences Gizmo.
      Gizmo = new CompoundGizmo(this);
      Gizmo.Parent = workspace.Gizmos;

      PositionProperty.Source = Transform.GlobalPositionProperty;
      RotationProperty.Source = Transform.GlobalRotationProperty;
      ScaleProperty.Source = Transform.GlobalScaleProperty;

      SubscribeEvents();
    }

    /// <summary>
    /// Steps run in the reverse order of OnInitialize, so event handlers and bindings are dropped
    /// before the gizmo they touch is detached and destroyed.
    /// </summary>
    protected override void OnDestroy() {
      UnsubscribeEvents();

      ScaleProperty.Source = null;
      RotationProperty.Source = null;
      PositionProperty.Source = null;

      Gizmo.Parent = null;
      Gizmo.Destroy();

      base.OnDestroy();
    }

    private void SubscribeEvents() {
      // The gizmo's position takes this compound's PositionProperty as its source, so the handle
      // follows the compound.
      Gizmo.Transform.GlobalPositionProperty.Source = PositionProperty;
      Gizmo.SelectedProperty.ValueChanged += HandleSelectionChanged;
      ChildrenList.ItemsChanged += HandleChildrenChanged;
    }

    private void UnsubscribeEvents() {
      Gizmo.Transform.GlobalPositionProperty.Source = null;
      Gizmo.SelectedProperty.ValueChanged -= HandleSelectionChanged;
      ChildrenList.ItemsChanged -= HandleChildrenChanged;
    }

    /// <summary>
    /// Each compound forwards the notification to its Parent, so a change at any depth runs up the
    /// chain until a null Parent ends it.
    /// </summary>
    protected virtual void OnChildrenChanged() {
      Parent?.OnChildrenChanged();
    }

    /// <summary>
    /// Coercion for PositionProperty. It acts only when a gizmo with a constraint exists, the
    /// parent is the LayoutRoot and the value actually changes. It builds a plane through the
    /// requested value whose normal points back toward the current position, intersects it with the
    /// gizmo constraint, and projects the value onto that intersection. If no projection is found
    /// the move is refused and the current Position kept. Example: Position (0,0,0) and value
    /// (1,0,0) give support (1,0,0) and normal (-1,0,0).
    /// </summary>
    private Real3 CoercePosition(Real3 value) {
      if (Gizmo != null && Gizmo.Constraint != null && Parent is LayoutRoot && Position != value) {
        var plane = new ConstraintPlane() { Support = value, Normal = Function.Normalization(Position - value) };
        if (Constraint.Intersection(Gizmo.Constraint, plane).TryFindProjection(value, out Real3 r)) {
          return r;
        }
        return Position;
      }
      else {
        return value;
      }
    }

    private void HandleChildrenChanged(object sender, ListItemsChangedArgs e) {
      OnChildrenChanged();
    }

    private void HandleSelectionChanged(object sender, Ixbera.Base.Binding.ValueChangedArgs<Logical> e) {
    }

    [EntityConstruction]
    public static void Create(IEntityConstructionContext context, out IEntity entity) {
      // Only the exact Compound type is built here; for a derived type the entity stays null.
      entity = context.EntityType == typeof(Compound) ? new Compound(context.EntityId) : null;
    }

    [EntityDeserialization]
    public static void Deserialize(IEntityDeserializationContext context, IEntity entity) {
      // Base-class fields are read first and the children list after them, the same order
      // Serialize writes them in.
      LayoutElement.Deserialize(context, entity);
      if (entity is Compound compound) {
        context.Deserialize(compound.ChildrenList);
      }
    }

    [EntityInitialization]
    public static void Initialize(IEntityInitializationContext context, IEntity entity) {
      if (entity is Compound compound) {
        // Whatever the lookups yield goes into the dependency list; OnInitialize rejects the list
        // if it holds no ProjectWorkspace.
        context.Environment.TryFind(out ProjectWorkspace w);
        context.Content.TryFind(out ProjectData d);
        var dependencies = new EntityList { w, d };
        compound.Initialize(dependencies);
      }
    }

    [EntitySerialization]
    public static void Serialize(IEntitySerializationContext context, IEntity entity) {
      LayoutElement.Serialize(context, entity);
      if (entity is Compound compound) {
        context.Serialize(compound.ChildrenList);
      }
    }

    /// <summary>
    /// Builds a new compound with a PRNG-generated id, initializes it, and then links it under the
    /// data's LayoutRoot, the parent that CoercePosition's projection requires.
    /// </summary>
    public static Compound Create(ProjectWorkspace workspace, ProjectData data) {
      var compound = new Compound();
      var dependencies = new EntityList { workspace, data };
      compound.Initialize(dependencies);
      compound.LinkParent(data.LayoutRoot);
      return compound;
    }

    private Compound() : this(UniqueId.CreateFromPRNG()) {
    }

    /// <summary>
    /// The position coercion is set before the first Value, but Gizmo is still null then, so
    /// Real3.Zero passes through unchanged. ConstraintList and ChildrenList are not added as
    /// features; constraints are exposed only through ConstraintsView.
    /// </summary>
    protected Compound(UniqueId id) : base(id) {
      {
        var feature = new Ixbera.Base.Binding.PropertyReal3() { Caption = Format.Caption("Position") };
        feature.Coercion = CoercePosition;
        feature.Value = Real3.Zero;
        AddFeature(PositionProperty = feature);
      }
      {
        var feature = new PropertyQuaternion() { Caption = Format.Caption("Rotation") };
        feature.Value = Quaternion.Identity;
        AddFeature(RotationProperty = feature);
      }
      {
        var feature = new Ixbera.Base.Binding.PropertyReal3() { Caption = Format.Caption("Scale") };
        feature.Value = Real3.One;
        AddFeature(ScaleProperty = feature);
      }
      {
        var feature = new EntityList();
        ConstraintList = feature;
      }
      {
        var feature = new EntityListView(ConstraintList) { Caption = Format.Caption("Constraints") };
        AddFeature(ConstraintsView = feature);
      }
      {
        var feature = new EntityList();
        ChildrenList = feature;
      }
      {
        var feature = new CommandToggle() { Caption = "Expand", State = false };
        AddFeature(ExpandToggle = feature);
      }
    }
  }
}
