// Designed object thickness solution provider.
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
/// Thickness solution for the analysis discretization. Its update runs fast marching into
/// Proximity, turns that into Thickness and can blur it. Its state lives in
/// Project.Data.Analysis.ThicknessStateProperty. The diffusive modulus solution reads the Proximity
/// field this update fills, and it updates this solution first whenever this state is not Ready.
/// </summary>
public sealed class SolutionDesignThickness : SolutionBase {
   public override string Title {
      get {
         return "Thickness (Design)";
      }
   }

   public override string Unit { get; protected set; } = "mm";

   public override IWorkspaceDiscretization Discretization {
      get {
         return Project.Data.Analysis;
      }
   }

   public override IDenseScalarField<double> Field {
      get {
         return Discretization.Thickness;
      }
   }

   /// <summary>
   /// State is kept as a ulong in project data, not in this object, so setting it raises
   /// ThicknessStateProperty.ValueChanged, which the constructor routes to UpdateTint.
   /// </summary>
   public override SolutionState State {
      get {
         return (SolutionState)Project.Data.Analysis.ThicknessStateProperty.Value;
      }
      set {
         Project.Data.Analysis.ThicknessStateProperty.Value = (ulong)value;
      }
   }

   public override bool Interpolation {
      get {
         return true;
      }
   }

   public override ITexture2d Gradient {
      get {
         return SolutionBase.ThicknessGradient;
      }
   }

   public override bool Licensed {
      get {
         // With no license session the solution counts as unlicensed; otherwise the
         // GeometricAnalysis feature flag must be set.
         var license = Application.Instance.LicenseSession;
         return license != null && license.ProductFeatures.HasFlag(ProductFeatureCode.GeometricAnalysis);
      }
   }

   public bool UseHighAccuracy {
      get {
         return UseHighAccuracyProperty.Boolean;
      }
      set {
         UseHighAccuracyProperty.Boolean = value;
      }
   }

   public bool UseGaussFilter {
      get {
         return UseGaussFilterProperty.Boolean;
      }
      set {
         UseGaussFilterProperty.Boolean = value;
      }
   }

   public IPropertyLogical UseHighAccuracyProperty { get; }
   public IPropertyLogical UseGaussFilterProperty { get; }

   /// <summary>
   /// Starts the coroutine on the UI default clock and returns the running task; quiet only
   /// suppresses the progress dialog, not the computation.
   /// </summary>
   protected override CoroutineTask OnUpdate(bool quiet) {
      var task = new CoroutineTask(UpdateCoroutine, "UpdateCoroutine", Application.Instance.UserInterface.DefaultClock) { Name = "Compute Thickness" };
      task.Execute();

      if(!quiet) {
         var dialog = new DialogTask(task);
         dialog.Open();
      }

      return task;
   }

   protected override void OnShow() {
      View.Mapping.InterpolateColor = Logical.True;
      View.Mapping.InterpolateData = Logical.True;
      ToggleFieldInspectorMode(false);
   }

   private IEnumerator UpdateCoroutine(ICoroutineExecution execution) {
      var lib = Application.Instance.DataProvider;
      var casting = Project.Data.DefaultCastingDomain.Id;
      // Both loops below index Proximity and Thickness from 0 up to the base layout's cell count.
      ulong cellCount = Discretization.BaseLayout.CellCount;

      // Compute proximity function

      var task = lib.ParallelFastMarchingMethod(Discretization.Proximity, Discretization.Domains, Discretization.Proximity, casting, UseHighAccuracy);
      // The fast marching run writes Proximity; the loop below polls it every tick and copies its
      // progress to the coroutine's execution.
      task.Execute();

      while(task.Status == TaskStatus.Executing) {
         execution.Progress = task.Progress;
         yield return null;
      }

      // On failure the state becomes Outdated, the task's result is passed on, and Thickness keeps
      // its previous values.
      if(task.Result != TaskResult.Success) {
         State = SolutionState.Outdated;
         execution.Result = task.Result;
         yield break;
      }

      // The state stays Outdated while Thickness is rewritten and filtered, and turns Ready only
      // at the end.
      State = SolutionState.Outdated;

      for(ulong i = 0; i < cellCount; ++i) {
         var p = Discretization.Proximity[i];
         // Thickness is twice the proximity, with negative proximities clamped to zero: p = 1.5
         // gives 3.0 and p = -0.4 gives 0.0.
         Discretization.Thickness[i] = p < 0.0 ? 0.0 : 2.0 * p;
      }

      yield return null;

      if(UseGaussFilter) {
         // Thickness is passed as both source and destination, so the blurred values replace the
         // doubled ones.
         Application.Instance.ComputationModule.GaussianBlur(Discretization.Thickness, Discretization.Thickness, Discretization.TempScalars, 2, 2.0, Discretization.BaseLayout.Range);
      }

      yield return null;

      State = SolutionState.Ready;
      // The isosurface threshold starts at the middle of the field's range: a minimum of 0 and a
      // maximum of 12 give 6.
      IsosurfaceThreshold = Field.MinValue + (Field.MaxValue - Field.MinValue) / 2;

      Show();
      execution.Result = TaskResult.Success;
   }

   private void HandleStateChanged(object sender, ValueChangedArgs<ulong> e) {
      UpdateTint();
   }

   /// <summary>
   /// Registers the two option features, with high accuracy on and the Gaussian filter off by
   /// default. It then sets the initial tint and subscribes so that every later state change
   /// retints.
   /// </summary>
   public SolutionDesignThickness(Project project, WorkspaceView view) : base(project, view) {
      {
         var feature = new PropertyLogical {
            Caption = Format.Caption("UseHighAccuracy"),
            Boolean = true
         };
         var uiFeature = (IFeature)feature;
         UseHighAccuracyProperty = feature;
         AddFeature(uiFeature, -1);
      }

      {
         var feature = new PropertyLogical {
            Caption = Format.Caption("UseGaussFilter"),
            Boolean = false
         };
         var uiFeature = (IFeature)feature;
         UseGaussFilterProperty = feature;
         AddFeature(uiFeature, -1);
      }

      UpdateTint();

      Project.Data.Analysis.ThicknessStateProperty.ValueChanged += HandleStateChanged;
   }
}
