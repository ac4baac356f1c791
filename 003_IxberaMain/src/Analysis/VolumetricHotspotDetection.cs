/*
 * Finds hotspots of the current solution's field in the default casting domain and marks the
 * qualifying ones with annotations. Execute runs ExecuteCoroutine under a progress dialog. The
 * coroutine first removes the previous run's annotations, then runs the hotspot detection with the
 * significance threshold as its persistence threshold. It then creates an annotation for each
 * hotspot whose field value and segment volume reach the value and volume thresholds. The
 * detection fills the first half of the progress and annotation creation fills the second.
 */
using System;
using System.Collections.Generic;
using Ixbera.Base;
using Ixbera.Base.Async;
using Ixbera.Base.Binding;
using Ixbera.Base.Math;
using Ixbera.Main.Binding;
using Text = Ixbera.Base.Text;

namespace Ixbera.Main.Analysis
{
    public sealed class VolumetricHotspotDetection
        : PresentableEntity
    {
        public const string AnnotationKeyword = "Hotspot";

        public double ValueThreshold
        {
            get => ValueThresholdProperty.Value;
            set => ValueThresholdProperty.Value = value;
        }

        public double VolumeThreshold
        {
            get => VolumeThresholdProperty.Value;
            set => VolumeThresholdProperty.Value = value;
        }

        public double SignificanceThreshold
        {
            get => SignificanceThresholdProperty.Value;
            set => SignificanceThresholdProperty.Value = value;
        }

        /// <summary>
        /// Holds only annotations created here, so ClearAnnotations never removes other annotations
        /// from the project.
        /// </summary>
        private List<Annotation> HotspotAnnotations { get; }

        public IPropertyReal ValueThresholdProperty { get; }

        public IPropertyReal VolumeThresholdProperty { get; }

        public IPropertyReal SignificanceThresholdProperty { get; }

        public ICommand ExecuteCommand { get; }

        private Project Project { get; }

        public VolumetricHotspotDetection(Project project)
            : base(UniqueId.CreateFromPRNG())
        {
            Project = project;

            HotspotAnnotations = new List<Annotation>();

            // Stepped by 0.05 and never negative; the default of 0 admits every non-negative
            // value.
            ValueThresholdProperty = new PropertyReal
            {
                Caption = Text.Format.Caption(nameof(ValueThreshold)),
                Unit = "cm",
                Precision = 2,
                Decrement = x => x - 0.05,
                Increment = x => x + 0.05,
                Coercion = x => Function.Max(0.0d, x),
                Value = 0.0
            };
            AddFeature(ValueThresholdProperty);

            // Coerced to at least 0.1, so stepping down from the default 0.5 gives 0.1 rather than
            // 0.0.
            VolumeThresholdProperty = new PropertyReal
            {
                Caption = Text.Format.Caption(nameof(VolumeThreshold)),
                Unit = "cm³",
                Precision = 1,
                Decrement = x => x - 0.5,
                Increment = x => x + 0.5,
                Coercion = x => Function.Max(0.1, x),
                Value = 0.5
            };
            AddFeature(VolumeThresholdProperty);

            // A percentage clamped to 0..100, passed unchanged to the detection as its persistence
            // threshold.
            SignificanceThresholdProperty = new PropertyReal
            {
                Caption = Text.Format.Caption(nameof(SignificanceThreshold)),
                Unit = "%",
                Precision = 1,
                Decrement = x => x - 0.1,
                Increment = x => x + 0.1,
                Coercion = x => Function.Clamp(x, 0.0, 100.0),
                Value = 0.5
            };
            AddFeature(SignificanceThresholdProperty);

            ExecuteCommand = new Command
            {
                Caption = Text.Format.Caption(nameof(Execute)),
                Glyph = GlyphType.TaskExecute,
                Action = Execute
            };
            AddFeature(ExecuteCommand);
        }

        /// <summary>
        /// Does not wait: the dialog tracks the task while it runs.
        /// </summary>
        public void Execute()
        {
            var task = new CoroutineTask(ExecuteCoroutine, nameof(ExecuteCoroutine))
            {
                Name = Text.Format.Caption("HotspotDetection")
            };
            task.Execute();

            var dialog = new DialogTask(task);
            dialog.Open();
        }

        private void ClearAnnotations()
        {
            foreach (var annotation in HotspotAnnotations)
            {
                Project.Data.Annotations.Remove(annotation);
                annotation.Destroy();
            }

            HotspotAnnotations.Clear();
        }

        private System.Collections.IEnumerator ExecuteCoroutine(ICoroutineExecution execution)
        {
            // Cleared before the computation, so a failed run leaves the project with no hotspot
            // annotations.
            ClearAnnotations();

            // Uses whichever solution is current when the run starts, for both hotspot values and
            // positions.
            var fieldSolution = Project.Solution.CurrentSolution.Field;
            var fieldDomains = Project.Data.Analysis.Domains;

            var computationModule = Application.Instance.ComputationModule;
            var hotspotDetection = computationModule.CreateVolumetricHotspotDetection();
            hotspotDetection.FieldModulus = fieldSolution;
            hotspotDetection.FieldDomains = fieldDomains;
            hotspotDetection.PersistenceThreshold = SignificanceThreshold;
            hotspotDetection.AddDomainId(Project.Data.DefaultCastingDomain.Id); // Exclusively: this is only relevant to the casting domain.
            var task = hotspotDetection.StartComputation();

            while (task.Status == TaskStatus.Executing)
            {
                execution.Progress = task.Progress * 0.5;
                yield return null;
            }

            if (task.Result != TaskResult.Success)
            {
                // An error dialog appears only when the detection reported a message.
                if (!string.IsNullOrEmpty(hotspotDetection.LastError))
                {
                    var dialog = new DialogFailure(hotspotDetection.LastError);
                    yield return dialog.Begin();
                }
                yield break;
            }

            var valueMin = double.MaxValue;
            var valueMax = 0.0d;
            var volumeMin = double.MaxValue;
            var volumeMax = 0.0d;
            var hotspots = new List<(Natural3 index, double value, double volume)>();

            for (var i = 0ul; i < hotspotDetection.HotspotCount; ++i)
            {
                var index = hotspotDetection.GetHotspot(i);
                var value = fieldSolution[index];
                var volume = hotspotDetection.GetHotspotSegmentVolume(i);

                // Millimetres³ to centimetres³.
                volume /= 1000.0d;

                volumeMin = Function.Min(volumeMin, value);
                volumeMax = Function.Max(volumeMax, value);
                valueMin = Function.Min(valueMin, volume);
                valueMax = Function.Max(valueMax, volume);

                hotspots.Add((index, value, volume));
            }

            // Yields about every hundredth hotspot. Example: 250 hotspots give an interval of 2,
            // and fewer than 200 give 1.
            var yieldInterval = Function.Max(1L, hotspots.Count / 100L);
            // The second half of the progress starts from where the polling loop left it.
            var progressOffset = execution.Progress;
            var progressShare = 0.5;
            for (var i = 0; i < hotspots.Count; ++i)
            {
                var (index, value, volume) = hotspots[i];
                
                // A hotspot exactly at a threshold is kept; both thresholds must be reached.
                if (value < ValueThreshold) continue;
                if (volume < VolumeThreshold) continue;

                var annotation = Annotation.Create(Project.Data, Project.Workspace);
                // Placed at the world position of the hotspot's grid cell.
                annotation.Position = fieldSolution.GridToWorld(index);
                annotation.Style = AnnotationStyle.Solution;
                annotation.Name = AnnotationKeyword;
                HotspotAnnotations.Add(annotation);

                if (i % yieldInterval == 0)
                {
                    execution.Progress = progressOffset + (i + 1) * progressShare / hotspots.Count;
                    yield return null;
                }
            }

            // Set explicitly because the loop updates progress only on iterations that yield.
            execution.Progress = 1.0;
            execution.Result = TaskResult.Success;
        }
    }
}
