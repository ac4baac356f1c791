/*
 * Builds a transform tool around a pivot gizmo that sits under the workspace's gizmo collection,
 * with translation, rotation and scale gizmos hung beneath it according to the current mode. Mode,
 * axis, orientation and pivot choice are stored as UInt64 values in enumeration properties, and
 * the typed accessors cast to and from them. Changes to the mode, the pivot choice or the locator
 * position re-run UpdatePivotPosition, which moves the pivot and re-aligns gizmos and shadow
 * copies. While any gizmo is being manipulated, shadow copies stand in for the original entities,
 * and their transforms are written back to the originals when manipulation ends.
 */
using System;
using Ixbera.Base;
using Ixbera.Base.Binding;
using Ixbera.Base.Math;
using Ixbera.Base.Text;

namespace Ixbera.Main
{
    public sealed class TransformTool : Binding.PresentableEntity
    {
        #region --- Properties ---

        public ProjectWorkspace Workspace
        {
            // Returns null if the stored value is not a ProjectWorkspace, but the constructor
            // stores a non-null workspace and marks the property as not Mutable.
            get { return WorkspaceProperty.Value as ProjectWorkspace; }
        }

        public TransformMode Mode
        {
            get { return (TransformMode)ModeProperty.Value; }
            // The enumeration property holds raw UInt64 values, so the enum is cast on the way in
            // and back on the way out.
            set { ModeProperty.Value = (UInt64)value; }
        }

        public TransformAxis Axis
        {
            get { return (TransformAxis)AxisProperty.Value; }
            set { AxisProperty.Value = (UInt64)value; }
        }

        public TransformOrientation Orientation
        {
            get { return (TransformOrientation)OrientationProperty.Value; }
            set { OrientationProperty.Value = (UInt64)value; }
        }

        public TransformPivot Pivot
        {
            get { return (TransformPivot)PivotProperty.Value; }
            set { PivotProperty.Value = (UInt64)value; }
        }

        public GizmoTransformPosition TranslationGizmo
        {
            get;
        }

        public GizmoTransformRotation RotationGizmo
        {
            get;
        }

        public GizmoTransformScale ScaleGizmo
        {
            get;
        }

        public GizmoPivot PivotGizmo
        {
            get;
        }

        public PropertyEntity WorkspaceProperty
        {
            get;
        }

        public PropertyEnumeration ModeProperty
        {
            get;
        }

        public PropertyEnumeration AxisProperty
        {
            get;
        }

        public PropertyEnumeration OrientationProperty
        {
            get;
        }

        public PropertyEnumeration PivotProperty
        {
            get;
        }

        #endregion

        #region --- Event Handling ---

        private void HandleGizmoManipulationActiveChanged(Object sender, ValueChangedArgs<Logical> e)
        {
            // Any of the three gizmos can raise this event, so the combined state is recomputed
            // from all of them rather than taken from the event argument.
            var active = TranslationGizmo.ManipulationActive || RotationGizmo.ManipulationActive || ScaleGizmo.ManipulationActive;

            foreach (var child in PivotGizmo.ShadowEntities)
            {
                var shadow = child as GizmoShadowCopy;
                if (shadow != null)
                {
                    shadow.Visible = active;
                    // Each shadow and its original get opposite visibility, so only one of the
                    // pair shows at a time.
                    shadow.Original.Visible = !active;

                    // Originals are only updated once manipulation ends; during a drag only the
                    // shadow's transform changes.
                    if (!active)
                    {
                        shadow.Original.Transform.GlobalPosition = shadow.Transform.GlobalPosition;
                        shadow.Original.Transform.GlobalRotation = shadow.Transform.GlobalRotation;
                        shadow.Original.Transform.GlobalScale = shadow.Transform.GlobalScale;
                    }
                }
            }

            if (!active)
            {
                // Runs after the write-back, so an ActiveEntity pivot picks up the entity's new
                // position.
                UpdatePivotPosition();
            }
        }

        private void HandleModeValueChanged(Object sender, ValueChangedArgs<UInt64> e)
        {
            var mode = Mode;

            // A Mode value outside these four cases leaves every gizmo's parent as it was.
            switch (mode)
            {
                case TransformMode.None:
                    TranslationGizmo.Parent = null;
                    RotationGizmo.Parent = null;
                    ScaleGizmo.Parent = null;
                    break;

                case TransformMode.Translation:
                    TranslationGizmo.Parent = PivotGizmo;
                    RotationGizmo.Parent = null;
                    ScaleGizmo.Parent = null;
                    break;

                case TransformMode.Rotation:
                    TranslationGizmo.Parent = null;
                    RotationGizmo.Parent = PivotGizmo;
                    ScaleGizmo.Parent = null;
                    break;

                case TransformMode.Scale:
                    TranslationGizmo.Parent = null;
                    RotationGizmo.Parent = null;
                    ScaleGizmo.Parent = PivotGizmo;
                    break;
            }

            // Reparenting can leave a stale offset, so the pivot and gizmo positions are
            // recomputed after every mode change.
            UpdatePivotPosition();
        }

        private void HandlePivotModeValueChanged(Object sender, ValueChangedArgs<UInt64> e)
        {
            UpdatePivotPosition();
        }

        private void HandleSelectionChanged(Object sender, SelectionChangedEventArgs e)
        {
        }

        private void HandleTreeChanged(Object sender, TreeChangedEventArgs e)
        {
            UpdatePivotPosition();
        }

        private void HandleBoundingBoxChanged()
        {
        }

        private void HandleLocatorPositionChanged(Object sender, ValueChangedArgs<Real3> e)
        {
            UpdatePivotPosition();
        }

        #endregion

        #region --- Methods ---

        private void UpdatePivotPosition()
        {
            // A Pivot value outside these cases leaves the pivot where it is, but the re-zeroing
            // below still runs.
            switch (Pivot)
            {
                case TransformPivot.ActiveEntity:
                    // With no active entity the pivot falls back to the origin rather than
                    // failing.
                    PivotGizmo.Transform.GlobalPosition = Workspace.Selection.ActiveEntity?.Transform.GlobalPosition ?? Real3.Zero;
                    break;

                case TransformPivot.WorkspaceOrigin:
                    PivotGizmo.Transform.GlobalPosition = Real3.Zero;
                    break;

                case TransformPivot.BoundingBoxCenter:
                    PivotGizmo.Transform.GlobalPosition = Workspace.Selection.Bounds.Center;
                    break;

                case TransformPivot.LocatorGizmo:
                    PivotGizmo.Transform.GlobalPosition = Workspace.Locator.Position;
                    break;
            }

            // Zero local offsets keep every transform gizmo exactly on the pivot, whichever one is
            // currently parented.
            TranslationGizmo.Transform.LocalPosition = Real3.Zero;
            RotationGizmo.Transform.LocalPosition = Real3.Zero;
            ScaleGizmo.Transform.LocalPosition = Real3.Zero;

            // The shadow container is zeroed first, so the per-shadow global positions below are
            // not shifted by a leftover container offset.
            PivotGizmo.ShadowEntities.Transform.LocalPosition = Real3.Zero;

            foreach (var child in PivotGizmo.ShadowEntities)
            {
                var shadow = child as GizmoShadowCopy;
                if (shadow != null)
                {
                    // Snaps each shadow onto its original, so shadows line up with the scene
                    // wherever the pivot has moved.
                    shadow.Transform.GlobalPosition = shadow.Original.Transform.GlobalPosition;
                }
            }
        }

        #endregion

        #region --- Constructors / Destructor ---

        /// <summary>Constructs a transform gizmo tool for a given workspace.</summary>
        public TransformTool(ProjectWorkspace workspace)
            : base(Base.UniqueId.CreateFromPRNG())
        {
            // Must come first, because the Workspace accessor used further down reads the value
            // stored from this argument.
            if (workspace == null)
                throw new ArgumentNullException(nameof(workspace));

            {
                // Each property is created, set to its default and registered with AddFeature in
                // its own block; the same pattern repeats for the four enumerations.
                var property = new PropertyEntity();

                property.Caption = Format.Caption("Workspace");

                property.Value = workspace;
                property.Mutable = false;

                this.WorkspaceProperty = property;
                this.AddFeature(property);
            }

            {
                var property = new PropertyEnumeration();

                property.Caption = Format.Caption("Mode");

                property.Type = typeof(TransformMode);
                // Mode starts as None, and because the mode handler is subscribed only later, no
                // gizmo is reparented during construction.
                property.Value = (UInt64)TransformMode.None;

                this.ModeProperty = property;
                this.AddFeature(property);
            }

            {
                var property = new PropertyEnumeration();

                property.Caption = Format.Caption("Axis");

                property.Type = typeof(TransformAxis);
                property.Value = (UInt64)TransformAxis.None;

                this.AxisProperty = property;
                this.AddFeature(property);
            }

            {
                var property = new PropertyEnumeration();

                property.Caption = Format.Caption("Orientation");

                property.Type = typeof(TransformOrientation);
                property.Value = (UInt64)TransformOrientation.Global;

                this.OrientationProperty = property;
                this.AddFeature(property);
            }

            {
                var property = new PropertyEnumeration();

                property.Caption = Format.Caption("Pivot");

                property.Type = typeof(TransformPivot);
                // Pivot defaults to the active entity of the selection.
                property.Value = (UInt64)TransformPivot.ActiveEntity;

                this.PivotProperty = property;
                this.AddFeature(property);
            }

            this.PivotGizmo = new GizmoPivot();
            // Depends on WorkspaceProperty already being set, since Workspace reads its value.
            this.PivotGizmo.Parent = this.Workspace.Gizmos;

            this.TranslationGizmo = new GizmoTransformPosition(this.PivotGizmo);
            // All three gizmos share one handler, which works out the combined manipulation state
            // itself.
            this.TranslationGizmo.ManipulationActiveProperty.ValueChanged += HandleGizmoManipulationActiveChanged;

            this.RotationGizmo = new GizmoTransformRotation(this.PivotGizmo);
            this.RotationGizmo.ManipulationActiveProperty.ValueChanged += HandleGizmoManipulationActiveChanged;

            this.ScaleGizmo = new GizmoTransformScale(this.PivotGizmo);
            this.ScaleGizmo.ManipulationActiveProperty.ValueChanged += HandleGizmoManipulationActiveChanged;

            // Handlers are attached after the default values are assigned, so setting those
            // defaults raises no pivot updates.
            this.ModeProperty.ValueChanged += HandleModeValueChanged;
            this.PivotProperty.ValueChanged += HandlePivotModeValueChanged;

            this.Workspace.Root.SelectionChanged += HandleSelectionChanged;

            // Fires for every locator move, even when the pivot choice does not follow the
            // locator, so UpdatePivotPosition reruns each time.
            this.Workspace.Locator.PositionProperty.ValueChanged += HandleLocatorPositionChanged;
        }

        #endregion
    }
}
