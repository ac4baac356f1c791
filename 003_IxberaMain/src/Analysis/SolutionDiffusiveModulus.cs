// Diffusive modulus solution provider.
using System.Collections;
using Ixbera.Base;
using Ixbera.Base.Async;
using Ixbera.Base.Binding;
using Ixbera.Base.Text;
using Ixbera.Main.Binding;
using Ixbera.Main.Data;
using Ixbera.Main.Protection;

namespace Ixbera.Main.Analysis;

/// <summary>
/// Diffusive modulus solution for the analysis discretization. Its update depends on the design
/// thickness solution, because the modulus computation reads the Proximity field that thickness
/// fills in the same discretization. It writes DiffusiveModulus and keeps its state in
/// ModulusStateProperty.
/// </summary>
public sealed class SolutionDiffusiveModulus : SolutionBase {
   public override string Title {
      get {
         return "Diffusive Modulus";
      }
   }

   public override string Unit { get; protected set; } = "cm";

   public override IWorkspaceDiscretization Discretization {
      get {
         return Project.Data.Analysis;
      }
   }

   public override IDenseScalarField<double> Field {
      get {
         return Discretization.DiffusiveModulus;
      }
   }

   public override SolutionState State {
      get {
         return (SolutionState)Project.Data.Analysis.ModulusStateProperty.Value;
      }
      set {
         Project.Data.Analysis.ModulusStateProperty.Value = (ulong)value;
      }
   }

   public override bool Interpolation {
      get {
         return true;
      }
   }

   public override ITexture2d Gradient {
      get {
         return SolutionBase.ModulusGradient;
      }
   }

   public override bool Licensed {
      get {
         var license = Application.Instance.LicenseSession;
         // Requires a license session with the ModulusCalculation feature flag.
         return license != null && license.ProductFeatures.HasFlag(ProductFeatureCode.ModulusCalculation);
      }
   }

   public bool UseGPUSolver {
      get {
         return UseGPUSolverProperty.Boolean;
      }
      set {
         UseGPUSolverProperty.Boolean = value;
      }
   }

   public IPropertyLogical UseGPUSolverProperty { get; }

   private SolidificationSimulation? Simulation { get; set; }

   /// <summary>
   /// The quiet flag is ignored here: the coroutine opens its own progress dialog for the modulus
   /// computation.
   /// </summary>
   protected override CoroutineTask OnUpdate(bool quiet) {
      var task = new CoroutineTask(UpdateCoroutine, "UpdateCoroutine", Application.Instance.UserInterface.DefaultClock);
      task.Execute();
      return task;
   }

   protected override void OnShow() {
      View.Mapping.InterpolateColor = Logical.True;
      View.Mapping.InterpolateData = Logical.True;
      ToggleFieldInspectorMode(false);
   }

   private IEnumerator UpdateCoroutine(ICoroutineExecution execution) {
      // This first yield hands control back to the clock before any work is done.
      yield return null;

      // If the design thickness is not Ready, it is first updated non-quietly, with its own
      // dialog, so that Proximity is current.
      if(Project.Solution.DesignThickness.State != SolutionState.Ready) {
         var thicknessTask = Project.Solution.DesignThickness.Update(false);
         yield return thicknessTask;

         // Both a successful result and a Ready thickness state are required. If either is
         // missing, this run ends with Failure and the modulus state is left untouched.
         if(thicknessTask.Result != TaskResult.Success || Project.Solution.DesignThickness.State != SolutionState.Ready) {
            execution.Result = TaskResult.Failure;
            yield break;
         }
      }

      yield return null;

      var list = Application.Instance.DataProvider.CreateEntityList();

      foreach(IDomain domain in Project.Data.Domains) {
         list.Add(domain);
      }

      yield return null;

      // The computation writes DiffusiveModulus from Proximity, takes TempScalars as its third
      // field, and uses the GPU option from the feature.
      var task = (IModulusComputation)Application.Instance.ComputationModule.CreateModulusComputationDiffusive(Discretization.DiffusiveModulus, Discretization.Proximity, Discretization.TempScalars, UseGPUSolver);
      // Execute on the computation returns a task object, which is then named and started in its
      // own right.
      var euTask = task.Execute();

      euTask.Name = "Modulus Computation";
      euTask.Execute();

      var dialog = new DialogTask(euTask);
      dialog.Open();

      // Polls each tick until the computation stops executing; no progress is forwarded to the
      // coroutine.
      while(euTask.Status == TaskStatus.Executing) {
         yield return null;
      }

      // Any result other than Success shows a failure dialog, yields its Begin, and resets the
      // state to Uninitialized rather than Outdated.
      if(euTask.Result != TaskResult.Success) {
         var failDialog = new DialogFailure("Failed to complete the modulus computation.\nPlease save your progress and restart the application.");
         yield return failDialog.Begin(null);
         State = SolutionState.Uninitialized;
         yield break;
      }

      State = SolutionState.Ready;
      // The threshold starts at the midpoint of the new field's range, so 0.2 and 1.0 give 0.6.
      IsosurfaceThreshold = Field.MinValue + (Field.MaxValue - Field.MinValue) / 2;

      Show();
      execution.Result = TaskResult.Success;
   }

   private void HandleStateChanged(object sender, ValueChangedArgs<ulong> e) {
      UpdateTint();
   }

   public SolutionDiffusiveModulus(Project project, WorkspaceView view) : base(project, view) {
      {
         var feature = new PropertyLogical {
            Caption = Format.Caption("UseGPUSolver"),
            Boolean = true
         };
         var uiFeature = (IFeature)feature;
         UseGPUSolverProperty = feature;
         AddFeature(uiFeature, -1);
      }

      UpdateTint();

      Project.Data.Analysis.ModulusStateProperty.ValueChanged += HandleStateChanged;
   }
}
