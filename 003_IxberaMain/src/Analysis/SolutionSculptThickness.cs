// Sculpt thickness solution provider.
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
/// Thickness solution for the sculpt discretization. Its update seeds Proximity from the sculpt
/// distance field, runs fast marching on it, doubles the result into Thickness, and can blur it. It
/// then re-extracts the sculpt surface mesh. The sculpt modulus solution depends on the Proximity
/// this leaves behind.
/// </summary>
public sealed class SolutionSculptThickness : SolutionBase {
   public override string Title {
      get {
         return "Thickness (Sculpt)";
      }
   }

   public override string Unit { get; protected set; } = "mm";

   public override IWorkspaceDiscretization Discretization {
      get {
         return Project.Data.Sculpt;
      }
   }

   public override IDenseScalarField<double> Field {
      get {
         return Discretization.Thickness;
      }
   }

   public override SolutionState State {
      get {
         return (SolutionState)Project.Data.Sculpt.ThicknessStateProperty.Value;
      }
      set {
         Project.Data.Sculpt.ThicknessStateProperty.Value = (ulong)value;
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
         var license = Application.Instance.LicenseSession;
         // Requires both the SculptingToolkit and GeometricAnalysis flags, since HasFlag checks
         // every bit of the combined value.
         return license != null && license.ProductFeatures.HasFlag(ProductFeatureCode.SculptingToolkit | ProductFeatureCode.GeometricAnalysis);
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
   /// quiet is ignored: the progress dialog is always opened.
   /// </summary>
   protected override CoroutineTask OnUpdate(bool quiet) {
      var task = new CoroutineTask(UpdateCoroutine, "UpdateCoroutine", Application.Instance.UserInterface.DefaultClock) { Name = "Compute Thickness" };
      task.Execute();

      var dialog = new DialogTask(task);
      dialog.Open();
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
      // All loops below run over the base layout's cell count for Proximity, Thickness and
      // Domains.
      ulong cellCount = Discretization.BaseLayout.CellCount;

      // Set distance field

      for(ulong i = 0; i < cellCount; ++i) {
         // Steer direction of marching

         var direction = Discretization.Domains[i] == Project.Data.DefaultCastingDomain.Id ? 1.0 : -1.0;
         // Seeds Proximity with a signed distance. Cells of the default casting domain keep the
         // sculpt distance and all others get it negated, so 3.0 stays 3.0 inside and becomes -3.0
         // outside.
         Discretization.Proximity[i] = Project.Data.Sculpt.DistanceField[i] * direction;
      }

      // Yields once after seeding so the UI clock can run before the fast marching starts.
      yield return null;

      // Compute proximity function

      var task = lib.ParallelFastMarchingMethod(Discretization.Proximity, Discretization.Domains, casting, UseHighAccuracy);
      // The fast marching run works on the seeded Proximity, and the loop below polls it,
      // forwarding its progress.
      task.Execute();

      while(task.Status == TaskStatus.Executing) {
         execution.Progress = task.Progress;
         yield return null;
      }

      // On failure the state becomes Outdated, the task's result is returned, and Thickness and
      // the surface mesh keep their previous content.
      if(task.Result != TaskResult.Success) {
         State = SolutionState.Outdated;
         execution.Result = task.Result;
         yield break;
      }

      State = SolutionState.Outdated;

      for(ulong i = 0; i < cellCount; ++i) {
         var p = Discretization.Proximity[i];
         // Negative proximities clamp to 0 and others double, so 1.25 gives 2.5 and -2.0 gives
         // 0.0.
         Discretization.Thickness[i] = p < 0.0 ? 0.0 : 2.0 * p;
      }

      yield return null;

      if(UseGaussFilter) {
         // Blurs Thickness in place, since it is both source and destination.
         Application.Instance.ComputationModule.GaussianBlur(Discretization.Thickness, Discretization.Thickness, Discretization.TempScalars, 2, 2.0, Discretization.BaseLayout.Range);
      }

      yield return null;

      // The sculpt surface mesh is re-extracted after Thickness is final, while the state is still
      // Outdated.
      Project.Sculpting.ExtractSurface(Project.Data.Sculpt.SurfaceMesh);

      yield return null;

      State = SolutionState.Ready;
      // The threshold starts at the middle of the range, so 0 and 8 give 4.
      IsosurfaceThreshold = Field.MinValue + (Field.MaxValue - Field.MinValue) / 2;

      Show();
      execution.Result = TaskResult.Success;
   }

   private void HandleStateChanged(object sender, ValueChangedArgs<ulong> e) {
      UpdateTint();
   }

   /// <summary>
   /// Adds the high accuracy feature (on) and the Gaussian filter feature (off). It then sets the
   /// initial tint and subscribes to sculpt thickness state changes.
   /// </summary>
   public SolutionSculptThickness(Project project, WorkspaceView view) : base(project, view) {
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
      Project.Data.Sculpt.ThicknessStateProperty.ValueChanged += HandleStateChanged;
   }
}
