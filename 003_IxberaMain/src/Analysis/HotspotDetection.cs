/*
 * Offers a hotspot search over the current solution's scalar field as a set of bound properties
 * plus a command. Running the command starts a coroutine task and opens a dialog for it. The
 * coroutine clears the project's annotations and passes the field, the discretization's proximity
 * and temporary scalar data, and the four settings to the computation module's hotspot filter. It
 * waits for the filter, then places one annotation at each cell the filter reports. Overall
 * progress is split evenly between the filter run and the creation of annotations.
 */
using System.Collections;
using Ixbera.Base;
using Ixbera.Base.Async;
using Ixbera.Base.Binding;
using Ixbera.Base.Math;
using Ixbera.Base.Text;
using Ixbera.Main.Binding;
using Ixbera.Main.Data;

namespace Ixbera.Main.Analysis
{
    public sealed class HotspotDetection : PresentableEntity
    {
        /// <summary>
        /// Every annotation that a run creates is given this name.
        /// </summary>
        public const string AnnotationKeyword = "Hotspot";

        /// <summary>
        /// The four public values read and write the bound properties below, so they share state
        /// with what the UI edits.
        /// </summary>
        public ulong KernelRadius
        {
            get
            {
                return this.KernelRadiusProperty.Value;
            }
            set
            {
                this.KernelRadiusProperty.Value = value;
            }
        }

        public ulong MaximumResults
        {
            get
            {
                return this.MaximumResultsProperty.Value;
            }
            set
            {
                this.MaximumResultsProperty.Value = value;
            }
        }

        public double ValueThreshold
        {
            get
            {
                return this.ValueThresholdProperty.Value;
            }
            set
            {
                this.ValueThresholdProperty.Value = value;
            }
        }

        public double ProximityThreshold
        {
            get
            {
                return this.ProximityThresholdProperty.Value;
            }
            set
            {
                this.ProximityThresholdProperty.Value = value;
            }
        }

        public IPropertyNatural KernelRadiusProperty
        {
            get;
        }

        public IPropertyNatural MaximumResultsProperty
        {
            get;
        }

        public IPropertyReal ValueThresholdProperty
        {
            get;
        }

        public IPropertyReal ProximityThresholdProperty
        {
            get;
        }

        public ICommand ExecuteCommand
        {
            get;
        }

        /// <summary>
        /// The project whose current solution is analysed and whose annotations are replaced on
        /// each run.
        /// </summary>
        private Project Project
        {
            get;
        }

        /// <summary>
        /// The task is started before the dialog that shows it is opened.
        /// </summary>
        public void Execute()
        {
            CoroutineTask task = new CoroutineTask(ExecuteCoroutine, nameof(ExecuteCoroutine))
            {
                Name = Ixbera.Base.Text.Format.Caption("HotspotDetection")
            };
            task.Execute();
            (new DialogTask(task)).Open();
        }

        /// <summary>
        /// Each yield hands control back, so the task can report progress between steps.
        /// </summary>
        private IEnumerator ExecuteCoroutine(ICoroutineExecution execution)
        {
            // The annotations are definitely cleared
            this.Project.Annotations.Clear();
            
            // The proximity threshold is entered in percent and divided by 100 for the filter, so
            // the default 150 becomes 1.5. The other settings are passed as they are.
            IHotspotDetection filter = Application.Instance.ComputationModule.CreateHotspotDetection(this.Project.Solution.CurrentSolution.Field, this.Project.Solution.CurrentSolution.Discretization.Proximity, this.Project.Solution.CurrentSolution.Discretization.TempScalars, KernelRadiusProperty.Value, MaximumResultsProperty.Value, ValueThresholdProperty.Value, ProximityThresholdProperty.Value / 100);
            ITask task = filter.Execute();
            task.Execute();

            // Polls the filter task once per coroutine step and maps its progress onto the first
            // half, so filter progress 0.6 shows as 0.3. The loop ends on any status other than
            // Executing, and the results are read in every case.
            while (task.Status == TaskStatus.Executing)
            {
                execution.Progress = task.Progress * 0.5;
                yield return null;
            }

            IDenseScalarField<double> field = this.Project.Solution.CurrentSolution.Field;
            // A buffer is sized from the reported result count, and the filter copies the result
            // cell indices into it.
            ulong count = filter.GetResultsCount();
            ulong[] indices = new ulong[count];
            filter.CopyResults(indices);

            // With zero results, no annotations are made and progress stays at its last filter
            // value.
            for (ulong i = 0; i < count; i++)
            {
                Annotation annotation = Annotation.Create(this.Project.Data, this.Project.Workspace);
                // Each result index is turned into a world position through the field's
                // cell-to-world mapping.
                annotation.Position = field.CellToWorld(indices[i]);
                annotation.Style = AnnotationStyle.Solution;
                annotation.Name = AnnotationKeyword;
                // The second half of progress grows with each annotation. With 4 results, progress
                // after the second is 0.5 + 0.5 × 2/4 = 0.75, and it reaches 1.0 after the last.
                execution.Progress = 0.5 + 0.5 * ((i + 1.0) / count);
                yield return null;
            }
        }

        /// <summary>
        /// The entity gets a new random id. Each setting is built as a property with a caption, a
        /// clamp and a default value, then registered as a feature.
        /// </summary>
        public HotspotDetection(Project project) : base(Ixbera.Base.UniqueId.CreateFromPRNG())
        {
            this.Project = project;
            // The kernel radius is clamped to 1–16 elements, so a request of 20 coerces to 16.
            PropertyNatural kernelRadiusProperty = new PropertyNatural()
            {
                Caption = Format.Caption(nameof(KernelRadius)),
                Unit = "Elements",
                Coercion = (ulong n) => { return Function.Clamp(n, 1, 16); },
                Value = 5
            };
            this.KernelRadiusProperty = kernelRadiusProperty;
            this.AddFeature(kernelRadiusProperty);

            // The result count is clamped to 1–128, so 0 coerces to 1.
            PropertyNatural maximumResultsProperty = new PropertyNatural()
            {
                Caption = Format.Caption(nameof(MaximumResults)),
                Coercion = (ulong n) => { return Function.Clamp(n, 1, 128); },
                Value = 32
            };
            this.MaximumResultsProperty = maximumResultsProperty;
            this.AddFeature(maximumResultsProperty);

            // The value threshold is clamped to 0–1000, with a default of 0.
            PropertyReal valueThresholdProperty = new PropertyReal()
            {
                Caption = Format.Caption(nameof(ValueThreshold)),
                Unit = "cm",
                Coercion = (double x) => { return Function.Clamp(x, 0d, 1000d); },
                Value = 0
            };
            this.ValueThresholdProperty = valueThresholdProperty;
            this.AddFeature(valueThresholdProperty);

            // This setting steps by 10 and shows no decimals. Its 0–500 percent range becomes 0–5
            // after the division in the coroutine.
            PropertyReal proximityThresholdProperty = new PropertyReal()
            {
                Caption = Format.Caption(nameof(ProximityThreshold)),
                Unit = "%",
                Precision = 0,
                Coercion = (double x) => { return Function.Clamp(x, 0d, 500d); },
                Decrement = (double x) => { return x - 10; },
                Increment = (double x) => { return x + 10; },
                Value = 150
            };
            this.ProximityThresholdProperty = proximityThresholdProperty;
            this.AddFeature(proximityThresholdProperty);

            // Binding the command's action to Execute lets the UI start the same run as a direct
            // call to Execute.
            Ixbera.Base.Binding.Command executeCommand = new Ixbera.Base.Binding.Command()
            {
                Caption = Format.Caption(nameof(Execute)),
                Glyph = GlyphType.TaskExecute,
                Action = Execute
            };
            this.ExecuteCommand = executeCommand;
            this.AddFeature(executeCommand);
        }
    }
}
