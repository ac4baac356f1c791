// Sculpt modulus solution provider.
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
/// Diffusive modulus solution for the sculpt discretization. It first makes sure the sculpt
/// thickness is Ready, since the computation reads the sculpt Proximity. After computing, it
/// re-extracts the sculpt surface mesh before marking itself Ready.
/// </summary>
public sealed class SolutionSculptModulus : SolutionBase {
   public override string Title {
      get {
         return "Modulus (Sculpt)";
      }
   }

   public override string Unit { get; protected set; } = "cm";

   public override IWorkspaceDiscretization Discretization {
      get {
         return Project.Data.Sculpt;
      }
   }

   public override IDenseScalarField<double> Field {
      get {
         return Discretization.DiffusiveModulus;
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

   public bool UseGPUSolver {
      get {
         return UseGPUSolverProperty.Boolean;
      }
      set {
         UseGPUSolverProperty.Boolean = value;
      }
   }

   /// <summary>
   /// State is stored in Project.Data.Sculpt.ModulusStateProperty, whose change event the
   /// constructor routes to UpdateTint.
   /// </summary>
   public override SolutionState State {
      get {
         return (SolutionState)Project.Data.Sculpt.ModulusStateProperty.Value;
      }
      set {
         Project.Data.Sculpt.ModulusStateProperty.Value = (ulong)value;
      }
   }

   public override bool Licensed {
      get {
         var license = Application.Instance.LicenseSession;
         // HasFlag with the combined value requires both ModulusCalculation and SculptingToolkit
         // to be set; one alone is not enough.
         return license != null && license.ProductFeatures.HasFlag(ProductFeatureCode.ModulusCalculation | ProductFeatureCode.SculptingToolkit);
      }
   }

   private SolidificationSimulation? Simulation { get; set; }
   public IPropertyLogical UseGPUSolverProperty { get; }

   /// <summary>
   /// quiet is ignored; the coroutine opens a dialog only for the modulus computation itself.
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
      // A sculpt thickness that is not Ready is updated first, with its dialog. A failed result,
      // or a state still not Ready, ends the run with Failure.
      if(Project.Solution.SculptThickness.State != SolutionState.Ready) {
         var thicknessTask = Project.Solution.SculptThickness.Update(false);
         yield return thicknessTask;

         if(thicknessTask.Result != TaskResult.Success || Project.Solution.SculptThickness.State != SolutionState.Ready) {
            execution.Result = TaskResult.Failure;
            yield break;
         }
      }

      var list = Application.Instance.DataProvider.CreateEntityList();

      foreach(IDomain domain in Project.Data.Domains) {
         if(domain.Material != null) {
            list.Add(domain.Material);
         }
      }

      // Writes DiffusiveModulus of the sculpt discretization from its Proximity, with TempScalars
      // as the third field.
      var task = (IModulusComputation)Application.Instance.ComputationModule.CreateModulusComputationDiffusive(Discretization.DiffusiveModulus, Discretization.Proximity, Discretization.TempScalars, UseGPUSolver);
      // The returned task is named and then started in its own right.
      var euTask = task.Execute();

      euTask.Name = "Modulus Computation";
      euTask.Execute();

      var dialog = new DialogTask(euTask);
      dialog.Open();

      while(euTask.Status == TaskStatus.Executing) {
         yield return null;
      }

      // Only a Failure result shows the error dialog and resets the state to Uninitialized; any
      // other result continues to surface extraction.
      if(euTask.Result == TaskResult.Failure) {
         var failDialog = new DialogFailure("Failed to complete the modulus computation.\nPlease save your progress and restart the application.");
         yield return failDialog.Begin(null);
         State = SolutionState.Uninitialized;
         yield break;
      }

      // The sculpt surface mesh is rebuilt after the modulus field is written and before the state
      // turns Ready.
      Project.Sculpting.ExtractSurface(Project.Data.Sculpt.SurfaceMesh);

      // Update UI

      State = SolutionState.Ready;
      // The threshold starts at the midpoint of the field's range, so 2.0 and 4.0 give 3.0.
      IsosurfaceThreshold = Field.MinValue + (Field.MaxValue - Field.MinValue) / 2;
      Show();
   }

   private void HandleStateChanged(object sender, ValueChangedArgs<ulong> e) {
      UpdateTint();
   }

   public SolutionSculptModulus(Project project, WorkspaceView view) : base(project, view) {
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

      Project.Data.Sculpt.ModulusStateProperty.ValueChanged += HandleStateChanged;
   }
}
