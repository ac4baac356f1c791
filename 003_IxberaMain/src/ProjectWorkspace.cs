/*
 * Holds a project's scene tree and the tools that act on it. The constructor creates a
 * WorkspaceRoot, hangs four entity groups under it and places a GizmoLocator in the gizmo group.
 * It then creates measuring, selection, transformation, transform and basis helpers, each given
 * this workspace. Several of these instances sit in fixed binding properties and are read back
 * through typed getters. The Find overloads walk Root.Subtree in order and return the first match,
 * or null when nothing matches.
 */
using System.Collections.Generic;
using Ixbera.Base.Binding;
using Ixbera.Base;
using Ixbera.Main.Binding;
using Ixbera.Base.Text;

namespace Ixbera.Main
{
    public sealed class ProjectWorkspace : PresentableEntity
    {
        #region Cache

        /// <summary>
        /// Created first in the constructor. The groups take Root as their Parent, which reads this
        /// field, so it must be set before any group is built.
        /// </summary>
        private readonly WorkspaceRoot _root;

        #endregion

        #region Helpers

        public string Caption => "Workspace";

        public WorkspaceAction CurrentAction { get; set; }

        /// <summary>
        /// Typed getters read their property with as and return null if the stored value has
        /// another type; among these property-backed members only Graticule also has a setter.
        /// </summary>
        public WorkspaceBasis Basis => BasisProperty.Value as WorkspaceBasis;

        public WorkspaceRoot Root => _root;

        public EntityGroupModels Models { get; }

        public EntityGroupGizmos Gizmos { get; }

        public EntityGroupCameras Cameras { get; }

        public EntityGroupSurfaces Surfaces { get; }

        /// <summary>
        /// Each Find walks this sequence from the start, so a lookup costs time in proportion to
        /// the number of entities Root.Subtree yields.
        /// </summary>
        public IEnumerable<WorkspaceEntity> Tree => Root.Subtree;

        public SelectionManager Selection { get; }

        public MeasuringTool MeasuringTool => MeasuringToolProperty.Value as MeasuringTool;

        public GizmoLocator Locator => LocatorProperty.Value as GizmoLocator;

        public TransformationManager Transformation => TransformationProperty.Value as TransformationManager;

        public TransformTool TransformTool { get; }

        public Graticule Graticule
        {
            set => GraticuleProperty.Value = value;
            get => GraticuleProperty.Value as Graticule;
        }

        #endregion

        #region Binding

        public ICommandToggle MenuToggle { get; }

        public PropertyEntity MeasuringToolProperty { get; }

        public PropertyEntity LocatorProperty { get; }

        public PropertyEntity TransformationProperty { get; }

        public PropertyEntity BasisProperty { get; }

        public PropertyEntity GraticuleProperty { get; }

        #endregion

        #region Operations

        public WorkspaceEntity Find(UniqueId id)
        {
            foreach (WorkspaceEntity entity in Tree)
            {
                if (entity.Id == id)
                {
                    return entity;
                }
            }

            return null;
        }

        /// <summary>
        /// Compares names with ==, which is an exact ordinal match; when several entities share a
        /// name, the first one in Tree order is returned.
        /// </summary>
        public WorkspaceEntity Find(string name)
        {
            foreach (WorkspaceEntity entity in Tree)
            {
                if (entity.Name == name)
                {
                    return entity;
                }
            }

            return null;
        }

        /// <summary>
        /// Matches the exact runtime type, so a subclass instance is not found when searching for
        /// its base type.
        /// </summary>
        public WorkspaceEntity Find(System.Type type)
        {
            foreach (WorkspaceEntity entity in Tree)
            {
                if (entity.GetType() == type)
                {
                    return entity;
                }
            }

            return null;
        }
        #endregion

        #region Actions

        public void RecalculateBounds()
        {
        }

        public void OnShowMenu()
        {
        }

        public void OnHideMenu()
        {
        }

        #endregion

        #region Initialization

        /// <summary>
        /// Order matters here: the root, then the groups under it, then the locator under Gizmos,
        /// then the tools and properties.
        /// </summary>
        public ProjectWorkspace() : base(UniqueId.CreateFromPRNG())
        {
            // Create root group.
            _root = new WorkspaceRoot(this);
            Models = new EntityGroupModels
            {
                Parent = Root
            };

            Gizmos = new EntityGroupGizmos
            {
                Parent = Root
            };

            Cameras = new EntityGroupCameras
            {
                Parent = Root
            };

            // Surfaces is the last group; the locator created next is parented to Gizmos, one
            // level below these groups.
            Surfaces = new EntityGroupSurfaces
            {
                Parent = Root
            };

            // Create locator.
            var locator = new GizmoLocator
            {
                Parent = Gizmos
            };

            // Create binding properties.
            var measuringToolProperty = new PropertyEntity()
            {
                Caption = Format.Caption("MeasuringTool"),
                Value = new MeasuringTool(this),
                Mutable = false
            };

            // MeasuringTool, Locator, Transformation and Basis are each stored with Mutable set to
            // false, holding the single instance created in this constructor.
            IPropertyEntity propertyEntity = measuringToolProperty;
            MeasuringToolProperty = measuringToolProperty;
            AddFeature(propertyEntity);

            var locatorProperty = new PropertyEntity()
            {
                Caption = Format.Caption("Locator"),
                Value = locator,
                Mutable = false
            };

            propertyEntity = locatorProperty;
            LocatorProperty = locatorProperty;
            AddFeature(propertyEntity);

            Selection = new SelectionManager(this);

            var transformationProperty = new PropertyEntity()
            {
                Caption = Format.Caption("Transformation"),
                Value = new TransformationManager(this),
                Mutable = false
            };

            propertyEntity = transformationProperty;
            TransformationProperty = transformationProperty;
            AddFeature(propertyEntity);

            TransformTool = new TransformTool(this);

            var basisProperty = new PropertyEntity()
            {
                Caption = Format.Caption("Basis"),
                Type = typeof(WorkspaceBasis),
                Value = new WorkspaceBasis(this),
                Mutable = false
            };

            propertyEntity = basisProperty;
            BasisProperty = basisProperty;
            AddFeature(propertyEntity);

            // Graticule gets no Value and is not editable, so it stays empty until code assigns
            // Graticule.
            var graticuleProperty = new PropertyEntity
            {
                Caption = Format.Caption("Graticule"),
                Editable = false
            };

            propertyEntity = graticuleProperty;
            GraticuleProperty = graticuleProperty;
            AddFeature(propertyEntity);

            // The default name is set last, after every feature has been added.
            Name = "My Workspace";
        }

        #endregion
    }
}
