/*
 * Shows an annotation's comment, or its value for the Solution style, as overlay text placed
 * beside its gizmo, and lets the user drag the text to change the annotation's Spacing. Dragging
 * writes Spacing from cursor movement, and the SpacingProperty change handler then moves the text,
 * so the offset is always derived from the stored Spacing. Hover, drag and the gizmo's selection
 * state choose the colors, and a Ctrl-press over the text toggles selection. The gizmo must be
 * passed to the constructor before Initialize, because initialization subscribes seven handlers
 * through it and destroy removes the same seven.
 */
using System;
using Ixbera.Base;
using Ixbera.Base.Binding;
using Ixbera.Base.Math;

namespace Ixbera.Main
{
    public sealed class AnnotationLabel : OverlayText
    {
        private AnnotationGizmo Gizmo { get; set; }
        private bool Hovered { get; set; }
        private bool Dragging { get; set; }

        protected override void OnInitialize(IReadOnlyEntityList dependencies)
        {
            base.OnInitialize(dependencies);

            Gizmo.Annotation.StyleProperty.ValueChanged += HandleStyleChanged;
            Gizmo.Annotation.SpacingProperty.ValueChanged += HandleSpacingChanged;
            Gizmo.Annotation.CommentProperty.ValueChanged += HandleCommentChanged;
            Gizmo.Annotation.ValueProperty.ValueChanged += HandleValueChanged;
            Gizmo.ForegroundProperty.ValueChanged += HandleForegroundChanged;
            Gizmo.BackgroundProperty.ValueChanged += HandleBackgroundChanged;
            Gizmo.SelectedProperty.ValueChanged += HandleSelectedChanged;

            // Uses the same sign test as LabelPosition, so alignment and standoff switch at the
            // same point; an X of 0 aligns right.
            if (Gizmo.Annotation.Spacing.X > 0)
            {
                HorizontalAlignment = HorizontalAlignmentValue.Left;
            }
            else
            {
                HorizontalAlignment = HorizontalAlignmentValue.Right;
            }

            VerticalAlignment = VerticalAlignmentValue.Center;
            // Converts spacing units to overlay units by a factor of 50 with Y flipped:
            // LabelPosition (2.5, 1) gives an Offset of (125, -50). OnMouseCursorMoved divides by
            // the same factor.
            Offset = Gizmo.LabelPosition * new Real2(50, -50);
            Margin = new Real4(12.0, 4.0, 12.0, 4.0);
            Outline = Gizmo.Thickness;
            // UpdateColors below replaces this with black or white, depending on the selection
            // state.
            Foreground = Gizmo.Foreground;

            UpdateColors();
            UpdateStyle();
        }

        protected override void OnDestroy()
        {
            Gizmo.Annotation.StyleProperty.ValueChanged -= HandleStyleChanged;
            Gizmo.Annotation.SpacingProperty.ValueChanged -= HandleSpacingChanged;
            Gizmo.Annotation.CommentProperty.ValueChanged -= HandleCommentChanged;
            Gizmo.Annotation.ValueProperty.ValueChanged -= HandleValueChanged;
            Gizmo.ForegroundProperty.ValueChanged -= HandleForegroundChanged;
            Gizmo.BackgroundProperty.ValueChanged -= HandleBackgroundChanged;
            Gizmo.SelectedProperty.ValueChanged -= HandleSelectedChanged;
            Gizmo = null;

            base.OnDestroy();
        }

        public AnnotationLabel(AnnotationGizmo gizmo)
        {
            Gizmo = gizmo;
        }

        /// <summary>
        /// Dragging takes precedence over hovering. Dragging keeps the gizmo background's hue and
        /// saturation at lightness 0.2 with a fourth component of 1.0. Hovering keeps its RGB with
        /// a fourth component of 1.0, and otherwise the fourth component is 0.5, whatever the
        /// gizmo's own value is.
        /// </summary>
        private void UpdateColors()
        {
            Color background = Gizmo.Background;

            if (Dragging)
            {
                Background = Color.FromHSL(background.Hue, background.SaturationHSL, 0.2, 1.0);
            }
            else if (Hovered)
            {
                Background = new Color(background.Rf, background.Gf, background.Bf, 1.0);
            }
            else
            {
                Background = new Color(background.Rf, background.Gf, background.Bf, 0.5);
            }

            if (Gizmo.Selected)
            {
                Foreground = Color.White;
            }
            else
            {
                Foreground = Color.Black;
            }
        }

        private void UpdateStyle()
        {
            // Only Solution shows Value and gets a radius of 16; every other style shows Comment
            // with no radius.
            if (Gizmo.Annotation.Style == AnnotationStyle.Solution)
            {
                Text = Gizmo.Annotation.Value;
                Radius = 16.0;
            }
            else
            {
                Text = Gizmo.Annotation.Comment;
                Radius = 0.0;
            }
        }

        protected override void OnMouseButtonPressed(Main.Input.MouseButtonEventArgs e)
        {
            base.OnMouseButtonPressed(e);

            if (e.Button == Base.Input.MouseButton.Left)
            {
                // A drag only starts on a press over the label, but UpdateColors still runs for
                // any left press.
                if (Hovered)
                {
                    Dragging = true;

                    if (e.HoveredView.Keyboard.GetState(Base.Input.KeyModifier.Control) == Base.Input.KeyState.Pressed)
                    {
                        Gizmo.Selected = !Gizmo.Selected;
                    }
                }

                UpdateColors();
            }
        }

        protected override void OnMouseButtonReleased(Main.Input.MouseButtonEventArgs e)
        {
            base.OnMouseButtonReleased(e);

            if (e.Button == Base.Input.MouseButton.Left)
            {
                // Ends the drag on any left release, including one away from the label.
                Dragging = false;
                UpdateColors();
            }
        }

        protected override void OnMouseCursorMoved(Main.Input.MouseCursorEventArgs e)
        {
            base.OnMouseCursorMoved(e);

            if (Dragging)
            {
                // Converts the screen delta back into spacing units, the inverse of the factor
                // used for Offset: a delta of (10, 4) with ScreenResolution 1 adds (0.2, -0.08).
                // Offset is not set here; the Spacing change handler does that.
                Gizmo.Annotation.Spacing += e.ScreenDelta * e.HoveredView.ScreenResolution / new Real2(50, -50);
            }
        }

        public override void OnMouseEnter()
        {
            Hovered = true;
            UpdateColors();
        }

        public override void OnMouseLeave()
        {
            Hovered = false;
            UpdateColors();
        }

        public override void OnMouseDoubleClick()
        {
            Gizmo.Annotation.ShowContextPanel();
        }

        private void HandleStyleChanged(object sender, EventArgs e)
        {
            UpdateStyle();
        }

        private void HandleSpacingChanged(object sender, ValueChangedArgs<Real2> e)
        {
            Offset = Gizmo.LabelPosition * new Real2(50, -50);

            // Alignment flips as X crosses zero during a drag.
            if (Gizmo.Annotation.Spacing.X > 0)
            {
                HorizontalAlignment = HorizontalAlignmentValue.Left;
            }
            else
            {
                HorizontalAlignment = HorizontalAlignmentValue.Right;
            }
        }

        /// <summary>
        /// Comment and Value changes both go through UpdateStyle, which decides which of the two is
        /// shown.
        /// </summary>
        private void HandleCommentChanged(object sender, ValueChangedArgs<string> e)
        {
            UpdateStyle();
        }

        private void HandleValueChanged(object sender, ValueChangedArgs<string> e)
        {
            UpdateStyle();
        }

        private void HandleForegroundChanged(object sender, ValueChangedArgs<Color> e)
        {
            // Copies the gizmo foreground without the selection rule in UpdateColors; that rule
            // applies again on the next hover, drag or selection change.
            Foreground = Gizmo.Foreground;
        }

        private void HandleBackgroundChanged(object sender, ValueChangedArgs<Color> e)
        {
            UpdateColors();
        }

        private void HandleSelectedChanged(object sender, ValueChangedArgs<Logical> e)
        {
            UpdateColors();
        }
    }
}
