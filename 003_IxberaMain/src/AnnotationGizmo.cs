/*
 * Draws an annotation in the scene as a gizmo with an arrow child and a label child, and supplies
 * the colors, label anchor and thickness that those children read back through their owner
 * reference. The annotation is passed in at construction. Initialization then builds the children,
 * links selection, visibility and position to the annotation's properties, and applies colors for
 * the annotation's style, which are reapplied whenever the style changes. Destroy undoes each of
 * these links before the annotation reference is cleared.
 */
using System;
using Ixbera.Base;
using Ixbera.Base.Binding;
using Ixbera.Base.Math;

namespace Ixbera.Main
{
    public sealed class AnnotationGizmo : GizmoEntity
    {
        public Annotation Annotation { get; set; }
        public AnnotationArrow Arrow { get; set; }
        public AnnotationLabel Label { get; set; }

        /// <summary>
        /// Setting this writes ForegroundProperty, whose ValueChanged event the label listens to;
        /// Background below works the same way.
        /// </summary>
        public Color Foreground
        {
            get { return ForegroundProperty.Value; }
            set { ForegroundProperty.Value = value; }
        }

        public Color Background
        {
            get { return BackgroundProperty.Value; }
            set { BackgroundProperty.Value = value; }
        }

        public double Thickness => 1.0;
        public double LabelStandoff => 0.5;

        /// <summary>
        /// Label anchor in spacing units: Spacing pushed a further LabelStandoff outward along X.
        /// Spacing (2, 1) gives (2.5, 1) and (-2, 1) gives (-2.5, 1); an X of exactly 0 takes the
        /// negative branch and gives (-0.5, 1).
        /// </summary>
        public Real2 LabelPosition
        {
            get
            {
                return (Annotation.Spacing.X > 0)
                    ? Annotation.Spacing + new Real2(LabelStandoff, 0)
                    : Annotation.Spacing - new Real2(LabelStandoff, 0);
            }
        }

        public IPropertyColor ForegroundProperty { get; }
        public IPropertyColor BackgroundProperty { get; }

        public AnnotationGizmo(Annotation annotation)
        {
            // Set first because OnInitialize here and in both children reads Annotation.
            Annotation = annotation;

            var foregroundProperty = new PropertyColor()
            {
                Caption = Base.Text.Format.Caption("Foreground")
            };
            foregroundProperty.Value = Color.Black;
            var pfr = foregroundProperty;
            ForegroundProperty = foregroundProperty;
            AddFeature(pfr);

            // No value is given here; UpdateStyle in OnInitialize sets the background for the
            // annotation's style.
            var backgroundProperty = new PropertyColor()
            {
                Caption = Base.Text.Format.Caption("Background"),
            };
            var pbg = backgroundProperty;
            BackgroundProperty = backgroundProperty;
            AddFeature(pbg);
        }

        protected override void OnInitialize(IReadOnlyEntityList dependencies)
        {
            base.OnInitialize(dependencies);

            // Each child takes this gizmo in its constructor and reads Annotation and the color
            // properties during its own initialization, so the children are built after the base
            // initialization and after Annotation is set.
            Arrow = new AnnotationArrow(this);
            Arrow.Initialize(new EntityList());
            Arrow.Parent = this;

            Label = new AnnotationLabel(this);
            Label.Initialize(new EntityList());
            Label.Parent = this;

            SelectedProperty.Source = Annotation.MarkedProperty;
            VisibleProperty.Source = Annotation.VisibleProperty;
            Transform.GlobalPositionProperty.Source = Annotation.PositionProperty;
            Annotation.StyleProperty.ValueChanged += HandleStyleChanged;

            // Runs after the label is initialized, so the styled colors reach it through the
            // property change handlers it has just subscribed.
            UpdateStyle();
        }

        protected override void OnDestroy()
        {
            // Children are destroyed while Annotation is still set, because the label's own
            // OnDestroy unsubscribes through Gizmo.Annotation; the style handler here is removed
            // before Annotation is cleared for the same reason.
            Arrow.Destroy();
            Arrow.Parent = null;
            Arrow = null;
            Label.Destroy();
            Label.Parent = null;
            Label = null;
            SelectedProperty.Source = null;
            VisibleProperty.Source = null;
            Transform.GlobalPositionProperty.Source = null;
            Annotation.StyleProperty.ValueChanged -= HandleStyleChanged;
            Annotation = null;

            base.OnDestroy();
        }

        private void UpdateStyle()
        {
            // Each listed style keeps a black foreground and picks its own background; a style not
            // listed leaves both colors as they were.
            switch (Annotation.Style)
            {
                case AnnotationStyle.Note:
                {
                    Foreground = Color.Black;
                    Background = Color.FromHSL(0.0, 0.0, 1.0, 0.50);
                    break;
                }

                case AnnotationStyle.Warning:
                {
                    Foreground = Color.Black;
                    Background = Color.FromHSL(0.1, 1.0, 0.5, 0.50);
                    break;
                }

                case AnnotationStyle.Problem:
                {
                    Foreground = Color.Black;
                    Background = Color.FromHSL(0.0, 1.0, 0.5, 0.50);
                    break;
                }

                case AnnotationStyle.Approval:
                {
                    Foreground = Color.Black;
                    Background = Color.FromHSL(0.3, 0.5, 0.5, 0.50);
                    break;
                }

                case AnnotationStyle.Solution:
                {
                    Foreground = Color.Black;
                    Background = Color.FromHSL(0.5, 0.5, 0.5, 0.50);
                    break;
                }
            }
        }

        protected override void OnInteract()
        {
            base.OnInteract();
            Application.Instance.UserInterface.ShowEntityDialog(Annotation);
        }

        private void HandleStyleChanged(object sender, EventArgs e)
        {
            UpdateStyle();
        }
    }
}
