/*
 * Re-orients a selected model by mapping a start point and direction onto a target point and
 * direction. The points and directions can be typed in or copied from the workspace locator's
 * position and normal. ApplyTransform moves the start frame onto the target frame. RevertTransform
 * maps the target frame back onto the start frame. AdjustRotation opens a rotation editor about
 * the effective target axis. Each action reads the model's scale, rotation and translation, and
 * the two transform actions write them back after decomposing a combined matrix.
 */
#region Using Directives

using Ixbera.Base;
using Ixbera.Base.Binding;
using Ixbera.Base.Math;
using Ixbera.Base.Text;
using Ixbera.Main.Binding;
using Ixbera.Main.Cascade;
using Ixbera.Main.Design;

#endregion Using Directives

namespace Ixbera.Main.Modeling
{
    public sealed class OrientationTool : PresentableEntity
    {
        public Model Model { get => this.ModelProperty.Value as Model; set => this.ModelProperty.Value = value; }
        public Real3 StartPosition { get => this.StartPositionProperty.Value; set => this.StartPositionProperty.Value = value; }
        public Real3 StartDirection { get => this.StartDirectionProperty.Value; set => this.StartDirectionProperty.Value = value; }
        public Real3 TargetPosition { get => this.TargetPositionProperty.Value; set => this.TargetPositionProperty.Value = value; }
        public Real3 TargetDirection { get => this.TargetDirectionProperty.Value; set => this.TargetDirectionProperty.Value = value; }
        /// <summary>
        /// Defaults to true in the constructor, so the target direction is flipped unless the user
        /// clears it.
        /// </summary>
        public bool ReverseTargetDirection { get => this.ReverseTargetDirectionProperty.Boolean; set => this.ReverseTargetDirectionProperty.Boolean = value; }

        /// <summary>
        /// Used only to reach the workspace locator.
        /// </summary>
        private Project Project { get; }

        public IPropertyEntity ModelProperty { get; }
        public IPropertyReal3 StartPositionProperty { get; }
        public IPropertyReal3 StartDirectionProperty { get; }
        public ICommand CopyStartFromLocatorCommand { get; }
        public IPropertyReal3 TargetPositionProperty { get; }
        public IPropertyReal3 TargetDirectionProperty { get; }
        public ICommand CopyTargetFromLocatorCommand { get; }
        public IPropertyLogical ReverseTargetDirectionProperty { get; }
        public ICommand ApplyTransformCommand { get; }
        public ICommand RevertTransformCommand { get; }
        public ICommand AdjustRotationCommand { get; }

        /// <summary>
        /// Copies both the locator's position and its normal, overwriting any typed start values.
        /// </summary>
        public void CopyStartFromLocator()
        {
            this.StartPosition = this.Project.Workspace.Locator.Position;
            this.StartDirection = this.Project.Workspace.Locator.Normal;
        }

        public void CopyTargetFromLocator()
        {
            this.TargetPosition = this.Project.Workspace.Locator.Position;
            this.TargetDirection = this.Project.Workspace.Locator.Normal;
        }

        /// <summary>
        /// Does nothing when no model is selected or the model has no data.
        /// </summary>
        public void ApplyTransform()
        {
            var data = this.Model?.Data;
            if (data != null)
            {
                // Example: start direction (0,0,1) and target direction (0,0,1) with reversal on
                // become (0,0,1) to (0,0,-1), so the model is turned 180° and the two directions
                // end up facing each other.
                Apply(data, this.StartPosition, this.StartDirection, this.TargetPosition, this.ReverseTargetDirection ? this.TargetDirection.Reversed : this.TargetDirection);
            }
        }

        public void RevertTransform()
        {
            var data = this.Model?.Data;
            if (data != null)
            {
                // Swaps the roles of start and target, with the same reversal rule applied to the
                // target direction. The model is mapped from the target frame back to the start
                // frame.
                Apply(data, this.TargetPosition, this.ReverseTargetDirection ? this.TargetDirection.Reversed : this.TargetDirection, this.StartPosition, this.StartDirection);
            }
        }

        public void AdjustRotation()
        {
            var data = this.Model?.Data;
            if (data != null)
            {
                // Same effective axis as the transform actions, so the rotation tweak is about the
                // direction the model was aligned to.
                var axis = this.ReverseTargetDirection ? this.TargetDirection.Reversed : this.TargetDirection;
                // The editor works on the model's rotation property directly, so its edits go to
                // the model and not through Apply.
                var editor = new QuaternionEditor(data.RotationProperty)
                {
                    Mode = QuaternionEditorMode.Compose,
                    Axis = axis,
                };
                editor.ShowContextPanel();
            }
        }

        private static void Apply(IModelData data, Real3 posA, Real3 dirA, Real3 posB, Real3 dirB)
        {
            // A direction within 1E-6 of zero is replaced by -X rather than normalized. If both
            // inputs are zero, both become -X, the rotation is identity and only the shift from
            // posA to posB remains.
            var dirAN = Function.IsApproxZero(dirA, 1E-6) ? Real3.NegativeX3 : Function.Normalization(dirA);
            var dirBN = Function.IsApproxZero(dirB, 1E-6) ? Real3.NegativeX3 : Function.Normalization(dirB);
            // Rotation that turns the unit start direction onto the unit target direction.
            var rotationA = Quaternion.FromDirections(dirAN, dirBN, 1E-6);
            var transformation = Real4x4.AffineTransformation(data.Scale, data.Rotation, data.Translation);
            var transformation2 = Real4x4.Translation(-posA);
            var transformation3 = Real4x4.Rotation(rotationA);
            var transformation4 = Real4x4.Translation(posB);
            // The product combines the model's current transform with a move of posA to the
            // origin, the rotation, and a move to posB, in that order of arguments.
            var transformation5 = Function.ProductMatrix(transformation4, transformation3, transformation2, transformation);
            Real3 s = default;
            Quaternion r = default;
            Real3 t = default;
            // The combined matrix is split back into scale, rotation and translation, because the
            // model data stores those three components rather than a matrix.
            transformation5.DecomposeTransformation(out s, out r, out t);
            data.Scale = s;
            data.Rotation = r;
            data.Translation = t;
        }

        public OrientationTool(Project project) : base(UniqueId.CreateFromPRNG())
        {
            // Each feature below is added in the order listed.
            this.Project = project ?? throw new System.ArgumentNullException(nameof(project));
            {
                var modelProperty = new PropertyEntity()
                {
                    Caption = Format.Caption("Model"),
                    Selector = new ModelSelector(null, false),
                    Unlinking = true,
                };
                this.AddFeature(modelProperty, -1);
                this.ModelProperty = modelProperty;
            }
            {
                var startPositionProperty = new PropertyReal3()
                {
                    Caption = Format.Caption("StartPosition"),
                };
                this.AddFeature(startPositionProperty, -1);
                this.StartPositionProperty = startPositionProperty;
            }
            {
                var startDirectionProperty = new PropertyReal3()
                {
                    Caption = Format.Caption("StartDirection"),
                };
                this.AddFeature(startDirectionProperty, -1);
                this.StartDirectionProperty = startDirectionProperty;
            }
            {
                var startFromLocator = new Command()
                {
                    Caption = Format.Caption("CopyStartFromLocator"),
                    Glyph = GlyphType.WorkspaceLocator,
                    Action = this.CopyStartFromLocator,
                };
                this.AddFeature(startFromLocator, -1);
                this.CopyStartFromLocatorCommand = startFromLocator;
            }
            {
                var targetPositionProperty = new PropertyReal3()
                {
                    Caption = Format.Caption("TargetPosition"),
                };
                this.AddFeature(targetPositionProperty, -1);
                this.TargetPositionProperty = targetPositionProperty;
            }
            {
                var targetDirectionProperty = new PropertyReal3()
                {
                    Caption = Format.Caption("TargetDirection"),
                };
                this.AddFeature(targetDirectionProperty, -1);
                this.TargetDirectionProperty = targetDirectionProperty;
            }
            {
                var targetFromLocator = new Command()
                {
                    Caption = Format.Caption("CopyTargetFromLocator"),
                    Glyph = GlyphType.WorkspaceLocator,
                    Action = this.CopyTargetFromLocator,
                };
                this.AddFeature(targetFromLocator, -1);
                this.CopyTargetFromLocatorCommand = targetFromLocator;
            }
            {
                // Starts as true, matching the default for ReverseTargetDirection.
                var reverseTargetDirectionProperty = new PropertyLogical()
                {
                    Caption = Format.Caption("ReverseTargetDirection"),
                    Boolean = true,
                };
                this.AddFeature(reverseTargetDirectionProperty, -1);
                this.ReverseTargetDirectionProperty = reverseTargetDirectionProperty;
            }
            {
                var applyTransform = new Command()
                {
                    Caption = Format.Caption("ApplyTransform"),
                    Glyph = GlyphType.ItemApply,
                    Action = this.ApplyTransform,
                };
                this.AddFeature(applyTransform, -1);
                this.ApplyTransformCommand = applyTransform;
            }
            {
                var revertTransform = new Command()
                {
                    Caption = Format.Caption("RevertTransform"),
                    Glyph = GlyphType.ButtonUndo,
                    Action = this.RevertTransform,
                };
                this.AddFeature(revertTransform, -1);
                this.RevertTransformCommand = revertTransform;
            }
            {
                var adjustRotation = new Command()
                {
                    Caption = Format.Caption("AdjustRotation"),
                    Glyph = GlyphType.ModelingOrientation,
                    Action = this.AdjustRotation,
                };
                this.AddFeature(adjustRotation, -1);
                this.AdjustRotationCommand = adjustRotation;
            }
        }
    }
}
