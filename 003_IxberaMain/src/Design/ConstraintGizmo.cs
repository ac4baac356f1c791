/*
 * Provides the base gizmo for constraints, which holds its constraint in a non-null entity
 * property and opens that constraint's dialog on interaction. Whenever the visual state changes,
 * it fetches the design-view surface and wireframe configs and lets subclasses fill them.
 */
using System;
using Ixbera.Base;
using Ixbera.Base.Binding;
using Ixbera.Base.Text;
using Ixbera.Main.Engine;

namespace Ixbera.Main.Design
{
    public abstract class ConstraintGizmo : BasicGizmo
    {
        public Constraint Constraint
        {
            get => ConstraintProperty.Value as Constraint;
        }

        public IPropertyEntity ConstraintProperty { get; }

        private void UpdateRenderConfig()
        {
            var surfaceConfig = GetSurfaceConfig(ViewMode.Design);
            UpdateSurfaceConfig(surfaceConfig, VisualState);
            var wireframeConfig = GetWireframeConfig(ViewMode.Design);
            UpdateWireframeConfig(wireframeConfig, VisualState);
        }

        protected abstract void UpdateSurfaceConfig(
            SurfaceConfig config,
            BasicVisualState state);

        protected abstract void UpdateWireframeConfig(
            WireframeConfig config,
            BasicVisualState state);

        protected override void OnInteract()
        {
            Application.Instance.UserInterface.ShowEntityDialog(Constraint);
        }

        private void HandleVisualStateChanged(object sender, EventArgs args)
        {
            UpdateRenderConfig();
        }

        public ConstraintGizmo(Constraint constraint)
        {
            ConstraintProperty = AddFeature<PropertyEntity>(-1, property =>
            {
                property.Caption = Format.Caption("Constraint");
                property.Type = typeof(Constraint);
                // Coercion throws on null, so a gizmo can never lose its constraint.
                property.Coercion = e => e ?? throw new ArgumentNullException();
                property.Value = constraint;
            });
            // The handler is attached before the first update so that later state changes refresh
            // the render configs. The abstract update methods run from this base constructor,
            // before any subclass constructor body, so overrides must not rely on subclass fields.
            VisualStateProperty.ValueChanged += HandleVisualStateChanged;
            UpdateVisualState();
            UpdateRenderConfig();
        }
    }
}
