/*
 * Runs undercut detection as one solution of the analysis view, reading its field and state from
 * the project's analysis data. OnUpdate starts a coroutine that runs the detection on the
 * subdomains with the chosen marking depth and shows a progress dialog unless quiet is set. On
 * success the coroutine sets the state to Ready, puts the isosurface threshold midway between the
 * field's minimum and maximum, and shows the result. The solution counts as licensed only if a
 * license session exists and includes geometric analysis.
 */
using System.Collections.Generic;
using Ixbera.Base;
using Ixbera.Base.Async;
using Ixbera.Base.Binding;
using Ixbera.Base.Math;
using Ixbera.Main.Binding;
using Ixbera.Main.Data;
using Ixbera.Main.Protection;
using Text = Ixbera.Base.Text;

namespace Ixbera.Main.Analysis
{
    public sealed class SolutionUndercuts
        : SolutionBase
    {
        public override string Title => "Undercuts";

        public override string Unit { get; protected set; } = "";

        public override IWorkspaceDiscretization Discretization => Project.Data.Analysis;

        public override IDenseScalarField<double> Field => Project.Data.Analysis.Undercuts;

        public override SolutionState State
        {
            get => (SolutionState)Project.Data.Analysis.UndercutsStateProperty.Value;
            // The state is stored as a ulong in the project data, not in this object, so every
            // user of that property sees the same value.
            set => Project.Data.Analysis.UndercutsStateProperty.Value = (ulong)value;
        }

        public override bool Interpolation => true;

        public override ITexture2d Gradient => UndercutsGradient;

        public override bool Licensed
        {
            get
            {
                var session = Application.Instance.LicenseSession;

                if (session == null)
                {
                    return false;
                }

                return session.ProductFeatures.HasFlag(ProductFeatureCode.GeometricAnalysis);
            }
        }

        public ulong MarkingDepth
        {
            get => MarkingDepthProperty.Value;
            set => MarkingDepthProperty.Value = value;
        }

        public IPropertyNatural MarkingDepthProperty { get; }

        public SolutionUndercuts(Project project, WorkspaceView view)
            : base(project, view)
        {
            // Coercion keeps the depth within 1..9, so 0 becomes 1 and 12 becomes 9.
            MarkingDepthProperty = new PropertyNatural()
            {
                Caption = Text.Format.Caption(nameof(MarkingDepth)),
                Coercion = (x) => Function.Clamp(x, 1, 9),
                Value = 2
            };
            AddFeature(MarkingDepthProperty);

            UpdateTint();
            // The tint is refreshed now and on every state change, including changes made through
            // the project data elsewhere.
            Project.Data.Analysis.UndercutsStateProperty.ValueChanged += HandleStateChanged;
        }

        /// <summary>
        /// Returns the task at once; quiet suppresses only the dialog, not the work.
        /// </summary>
        protected override CoroutineTask OnUpdate(bool quiet)
        {
            var update = new CoroutineTask(UpdateCoroutine, nameof(UpdateCoroutine), Application.Instance.UserInterface.DefaultClock) { Name = "Undercut Detection" };
            update.Execute();

            if (!quiet)
            {
                var dialog = new DialogTask(update);
                dialog.Open();
            }

            return update;
        }

        protected override void OnShow()
        {
            View.Mapping.InterpolateColor = Logical.True;
            View.Mapping.InterpolateData = Logical.True;

            ToggleFieldInspectorMode(false);
        }

        private System.Collections.IEnumerator UpdateCoroutine(ICoroutineExecution execution)
        {
            // Each subdomain is a part with its demolding direction; the detection marks the cells
            // of the undercut field that these directions cannot demold.
            var detection = Application.Instance.ComputationModule.CreateUndercutDetection(Project.Data.Subdomains, Discretization.Subdomains, Discretization.Undercuts, MarkingDepth);
            var task = detection.Execute();
            task.Execute();

            // Copies the detection's progress on each clock tick until it finishes.
            while (task.Status == TaskStatus.Executing)
            {
                execution.Progress = task.Progress;
                yield return null;
            }

            // On failure the state stays unchanged and nothing is shown.
            if (task.Result != TaskResult.Success)
            {
                execution.Result = TaskResult.Failure;
                yield break;
            }

            State = SolutionState.Ready;
            // Example: a field from 0 to 4 gives a threshold of 2.
            IsosurfaceThreshold = Field.MinValue + (Field.MaxValue - Field.MinValue) / 2;

            Show();
            execution.Result = TaskResult.Success;
        }

        private void HandleStateChanged(object sender, ValueChangedArgs<ulong> e)
        {
            UpdateTint();
        }
    }
}
