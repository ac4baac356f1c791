/*
 * Offers five toggle commands, one per annotation style, whose actions write the style onto the
 * annotation passed in. The toggles are never set by their own actions. Instead, the menu
 * subscribes to the annotation's StyleProperty, so a change made from here or anywhere else reruns
 * UpdateToggleStates, which turns on just the toggle for the current style when it is one of the
 * five. The initial states are set at the end of construction.
 */
using System;
using Ixbera.Base;
using Ixbera.Base.Binding;
using Ixbera.Base.Math;

namespace Ixbera.Main
{
    public sealed class AnnotationStyleMenu : CommandMenu
    {
        private Annotation Data { get; }
        public ICommandToggle NoteCommand { get; }
        public ICommandToggle WarningCommand { get; }
        public ICommandToggle ProblemCommand { get; }
        public ICommandToggle ApprovalCommand { get; }
        public ICommandToggle SolutionCommand { get; }

        /// <summary>
        /// Each action only writes Data.Style; the toggle states follow through HandleStyleChanged.
        /// </summary>
        public void Note() { Data.Style = AnnotationStyle.Note; }
        public void Warning() { Data.Style = AnnotationStyle.Warning; }
        public void Problem() { Data.Style = AnnotationStyle.Problem; }
        public void Approval() { Data.Style = AnnotationStyle.Approval; }
        public void Solution() { Data.Style = AnnotationStyle.Solution; }

        public AnnotationStyleMenu(Annotation data)
        {
            // Stored first because every command action and the style subscription below read
            // Data.
            Data = data;

            // Commands are added to the menu in the order Note, Warning, Problem, Approval,
            // Solution.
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

            // Subscribed and synchronized only after all five commands exist, since
            // UpdateToggleStates writes every one of them.
            Data.StyleProperty.ValueChanged += HandleStyleChanged;
            UpdateToggleStates();
        }

        private void UpdateToggleStates()
        {
            // Each case sets all five states so that exactly one toggle is on; a style outside
            // these five leaves the states as they were.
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

        /// <summary>
        /// Reached for any style change on the annotation, not only for those made from this menu.
        /// </summary>
        private void HandleStyleChanged(object sender, EventArgs e)
        {
            UpdateToggleStates();
        }
    }
}
