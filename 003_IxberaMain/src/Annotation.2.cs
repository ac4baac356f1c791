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
        /// Pushes the label 0.5 further out on the side the spacing points to, e.g. spacing (2, 1)
        /// gives (2.5, 1) and spacing (-2, 1) gives (-2.5, 1). A spacing with X exactly 0 counts as
        /// the left side.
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
            Annotation = annotation;

            var foregroundProperty = new PropertyColor()
            {
                Caption = Base.Text.Format.Caption("Foreground")
            };
            foregroundProperty.Value = Color.Black;
            var pfr = foregroundProperty;
            ForegroundProperty = foregroundProperty;
            // Registering the colors as features lets the label subscribe to their ValueChanged
            // events and keep them in step.
            AddFeature(pfr);

            var backgroundProperty = new PropertyColor()
            {
                Caption = Base.Text.Format.Caption("Background"),
            };
            var pbg = backgroundProperty;
            BackgroundProperty = backgroundProperty;
            AddFeature(pbg);
        }

        /// <summary>
        /// Children are created here rather than in the constructor, and the annotation's
        /// properties are bound here, so a gizmo does nothing until it is initialized.
        /// </summary>
        protected override void OnInitialize(IReadOnlyEntityList dependencies)
        {
            base.OnInitialize(dependencies);

            Arrow = new AnnotationArrow(this);
            Arrow.Initialize(new EntityList());
            Arrow.Parent = this;

            Label = new AnnotationLabel(this);
            Label.Initialize(new EntityList());
            Label.Parent = this;

            // Binding these sources makes selection, visibility and position follow the annotation
            // instead of holding a separate copy.
            SelectedProperty.Source = Annotation.MarkedProperty;
            VisibleProperty.Source = Annotation.VisibleProperty;
            Transform.GlobalPositionProperty.Source = Annotation.PositionProperty;
            Annotation.StyleProperty.ValueChanged += HandleStyleChanged;

            // Applies the current style at once, because the handler only fires on later changes.
            UpdateStyle();
        }

        /// <summary>
        /// Tears down in reverse: children first, then bindings and the style subscription, and
        /// Annotation is cleared last because the steps before it still read it.
        /// </summary>
        protected override void OnDestroy()
        {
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

        /// <summary>
        /// Maps each style to colors at 50% alpha; a style with no case here leaves the previous
        /// colors in place.
        /// </summary>
        private void UpdateStyle()
        {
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

    /// <summary>
    /// Screen-space text for an annotation; it shows the comment or, for solutions, the value, and
    /// moving the mouse while dragging changes the annotation's spacing.
    /// </summary>
    public sealed class AnnotationLabel : OverlayText
    {
        private AnnotationGizmo Gizmo { get; set; }
        private bool Hovered { get; set; }
        private bool Dragging { get; set; }

        protected override void OnInitialize(IReadOnlyEntityList dependencies)
        {
            base.OnInitialize(dependencies);

            // Every subscription here is undone in OnDestroy; keep the two lists matched or the
            // label stays reachable from the annotation after destroy.
            Gizmo.Annotation.StyleProperty.ValueChanged += HandleStyleChanged;
            Gizmo.Annotation.SpacingProperty.ValueChanged += HandleSpacingChanged;
            Gizmo.Annotation.CommentProperty.ValueChanged += HandleCommentChanged;
            Gizmo.Annotation.ValueProperty.ValueChanged += HandleValueChanged;
            Gizmo.ForegroundProperty.ValueChanged += HandleForegroundChanged;
            Gizmo.BackgroundProperty.ValueChanged += HandleBackgroundChanged;
            Gizmo.SelectedProperty.ValueChanged += HandleSelectedChanged;

            // The text grows away from the anchor: left-aligned when the label is on the right,
            // right-aligned otherwise. HandleSpacingChanged repeats this rule and must stay in
            // step.
            if (Gizmo.Annotation.Spacing.X > 0)
            {
                HorizontalAlignment = HorizontalAlignmentValue.Left;
            }
            else
            {
                HorizontalAlignment = HorizontalAlignmentValue.Right;
            }

            VerticalAlignment = VerticalAlignmentValue.Center;
            // Scales label space to screen offset by 50 with Y flipped, e.g. LabelPosition (2.5,
            // 1) gives offset (125, -50). OnMouseCursorMoved divides by the same factor.
            Offset = Gizmo.LabelPosition * new Real2(50, -50);
            Margin = new Real4(12.0, 4.0, 12.0, 4.0);
            Outline = Gizmo.Thickness;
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
        /// Dragging wins over hovering: a drag shows the base hue at lightness 0.2, fully opaque; a
        /// hover shows the base color opaque; otherwise alpha is 0.5, so the gizmo's own alpha is
        /// ignored.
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

            // Text turns white while selected, so it stays readable against the highlighted
            // background.
            if (Gizmo.Selected)
            {
                Foreground = Color.White;
            }
            else
            {
                Foreground = Color.Black;
            }
        }

        /// <summary>
        /// Solutions show Value in a rounded box of radius 16; every other style shows Comment with
        /// square corners.
        /// </summary>
        private void UpdateStyle()
        {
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
                // A drag starts only when the press lands on the label; a press elsewhere still
                // refreshes the colors.
                if (Hovered)
                {
                    Dragging = true;

                    // Holding Control toggles selection on the same press that starts the drag.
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
                // Any left release ends a drag, even one that started outside the label.
                Dragging = false;
                UpdateColors();
            }
        }

        protected override void OnMouseCursorMoved(Main.Input.MouseCursorEventArgs e)
        {
            base.OnMouseCursorMoved(e);

            if (Dragging)
            {
                // Converts the screen delta back to spacing units: multiplies by the view
                // resolution, then divides by the 50 / -50 factor used for Offset. For example, a
                // delta of (10, 10) at resolution 1 adds (0.2, -0.2).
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

            if (Gizmo.Annotation.Spacing.X > 0)
            {
                HorizontalAlignment = HorizontalAlignmentValue.Left;
            }
            else
            {
                HorizontalAlignment = HorizontalAlignmentValue.Right;
            }
        }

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
            // Only the foreground is copied here; UpdateColors sets the foreground from selection
            // state, so this value lasts until the next color refresh.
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

    /// <summary>
    /// Menu of mutually exclusive style toggles for one annotation; the toggle states follow
    /// StyleProperty, so a style change made anywhere is reflected here.
    /// </summary>
    public sealed class AnnotationStyleMenu : CommandMenu
    {
        private Annotation Data { get; }
        public ICommandToggle NoteCommand { get; }
        public ICommandToggle WarningCommand { get; }
        public ICommandToggle ProblemCommand { get; }
        public ICommandToggle ApprovalCommand { get; }
        public ICommandToggle SolutionCommand { get; }

        public void Note() { Data.Style = AnnotationStyle.Note; }
        public void Warning() { Data.Style = AnnotationStyle.Warning; }
        public void Problem() { Data.Style = AnnotationStyle.Problem; }
        public void Approval() { Data.Style = AnnotationStyle.Approval; }
        public void Solution() { Data.Style = AnnotationStyle.Solution; }

        public AnnotationStyleMenu(Annotation data)
        {
            Data = data;

            var commandNote = new CommandToggle()
            {
                Caption = Base.Text.Format.Caption("Note"),
                Glyph = GlyphType.DialogReport,
                Action = Note,
            };
            var cno = commandNote;
            NoteCommand = commandNote;
            AddCommand(cno);

            var commandWarning = new CommandToggle()
            {
                Caption = Base.Text.Format.Caption("Warning"),
                Glyph = GlyphType.DialogWarning,
                Action = Warning,
            };
            var cwa = commandWarning;
            WarningCommand = commandWarning;
            AddCommand(cwa);

            var commandProblem = new CommandToggle()
            {
                Caption = Base.Text.Format.Caption("Problem"),
                Glyph = GlyphType.DialogFailure,
                Action = Problem,
            };
            var cpr = commandProblem;
            ProblemCommand = commandProblem;
            AddCommand(cpr);

            var commandApproval = new CommandToggle()
            {
                Caption = Base.Text.Format.Caption("Approval"),
                Glyph = GlyphType.DialogAccept,
                Action = Approval,
            };
            var cap = commandApproval;
            ApprovalCommand = commandApproval;
            AddCommand(cap);

            var commandSolution = new CommandToggle()
            {
                Caption = Base.Text.Format.Caption("Solution"),
                Glyph = GlyphType.ItemApply,
                Action = Solution,
            };
            var csl = commandSolution;
            SolutionCommand = commandSolution;
            AddCommand(csl);

            // Subscribes only after all five commands exist, because UpdateToggleStates touches
            // every one of them.
            Data.StyleProperty.ValueChanged += HandleStyleChanged;
            UpdateToggleStates();
        }

        /// <summary>
        /// Exactly one toggle is on for a known style; for any other value, the states are left as
        /// they were.
        /// </summary>
        private void UpdateToggleStates()
        {
            switch (Data.Style)
            {
                case AnnotationStyle.Note:
                {
                    NoteCommand.State = true;
                    WarningCommand.State = false;
                    ProblemCommand.State = false;
                    ApprovalCommand.State = false;
                    SolutionCommand.State = false;
                    break;
                }

                case AnnotationStyle.Warning:
                {
                    NoteCommand.State = false;
                    WarningCommand.State = true;
                    ProblemCommand.State = false;
                    ApprovalCommand.State = false;
                    SolutionCommand.State = false;
                    break;
                }

                case AnnotationStyle.Problem:
                {
                    NoteCommand.State = false;
                    WarningCommand.State = false;
                    ProblemCommand.State = true;
                    ApprovalCommand.State = false;
                    SolutionCommand.State = false;
                    break;
                }

                case AnnotationStyle.Approval:
                {
                    NoteCommand.State = false;
                    WarningCommand.State = false;
                    ProblemCommand.State = false;
                    ApprovalCommand.State = true;
                    SolutionCommand.State = false;
                    break;
                }

                case AnnotationStyle.Solution:
                {
                    NoteCommand.State = false;
                    WarningCommand.State = false;
                    ProblemCommand.State = false;
                    ApprovalCommand.State = false;
                    SolutionCommand.State = true;
                    break;
                }
            }
        }

        private void HandleStyleChanged(object sender, EventArgs e)
        {
            UpdateToggleStates();
        }
    }
}
