// Analysis domain map solution provider.
using System.Collections;
using System.Collections.Generic;
using Ixbera.Base;
using Ixbera.Base.Async;
using Ixbera.Base.Binding;
using Ixbera.Main.Binding;
using Ixbera.Main.Data;

namespace Ixbera.Main.Analysis;

/// <summary>
/// Debug solution that colors each cell by its domain. It writes one value per domain into
/// TempScalars and rebuilds the shared domain gradient from the domains' display colors. It needs
/// no license.
/// </summary>
public sealed class SolutionDomainMap : SolutionBase {
   public override string Title {
      get {
         return "Domain Map (Debug)";
      }
   }

   public override string Unit { get; protected set; } = "";

   public override IWorkspaceDiscretization Discretization {
      get {
         return Project.Data.Analysis;
      }
   }

   /// <summary>
   /// TempScalars is the same scratch field that the thickness and modulus solutions pass to their
   /// computations.
   /// </summary>
   public override IDenseScalarField<double> Field {
      get {
         return Discretization.TempScalars;
      }
   }

   public override SolutionState State {
      get {
         return (SolutionState)Project.Data.Analysis.DomainStateProperty.Value;
      }
      set {
         Project.Data.Analysis.DomainStateProperty.Value = (ulong)value;
      }
   }

   public override bool Interpolation {
      get {
         return true;
      }
   }

   public override ITexture2d Gradient {
      get {
         return SolutionBase.DomainGradient;
      }
   }

   public override bool Licensed {
      get {
         return true;
      }
   }

   protected override CoroutineTask OnUpdate(bool quiet) {
      var task = new CoroutineTask(UpdateCoroutine, "UpdateCoroutine", Application.Instance.UserInterface.DefaultClock) { Name = "Compute Domain Map" };
      task.Execute();

      var dialog = new DialogTask(task);
      dialog.Open();

      return task;
   }

   /// <summary>
   /// Interpolation is off because the values are discrete. With a range of 0 to DomainCount,
   /// domain i covers [i, i+1), and its stored value i + 0.5 sits in the middle of that band.
   /// </summary>
   protected override void OnShow() {
      View.Mapping.InterpolateColor = Logical.False;
      View.Mapping.InterpolateData = Logical.False;
      View.Mapping.MinValue = 0.0;
      View.Mapping.MaxValue = Project.Data.DomainCount;
      ToggleFieldInspectorMode(true);
   }

   private IEnumerator UpdateCoroutine(ICoroutineExecution execution) {
      ulong domainCount = Project.Data.Domains.Count;

      // Default fill with 0

      Field.Clear();

      yield return null;

      // Update gradient

      var colors = new Color[domainCount];

      // Colors are filled in reverse order: with 3 domains, domain 0 goes to slot 2 and domain 2
      // to slot 0. Entries that are not an IDomain get black.
      for(ulong i = 0; i < domainCount; ++i) {
         if(Project.Data.Domains[i] is IDomain domain) {
            colors[domainCount - i - 1] = domain.DisplayColor;
         } else {
            colors[domainCount - i - 1] = Color.Black;
         }
      }

      // DomainGradient is static on SolutionBase, so every instance sees the new gradient.
      SolutionBase.DomainGradient = TextureHelper.CreateColorGradient(colors, 0);

      yield return null;

      // Generate a dictionary that maps the individual domain ids to an appropriate color value

      var map = new Dictionary<UniqueId, double>();

      for(ulong i = 0; i < domainCount; ++i) {
         // Each domain id maps to its index plus 0.5, so index 2 gives 2.5; a duplicate id keeps
         // the later index.
         map[Project.Data.Domains[i].Id] = i + 0.5;
      }

      yield return null;

      // Apply domain distribution

      for(ulong i = 0; i < Field.CellCount; ++i) {
         // A cell whose domain id is not among Project.Data.Domains makes the dictionary indexer
         // throw KeyNotFoundException.
         Field[i] = map[Project.Data.Analysis.Domains[i]];
      }

      yield return null;

      State = SolutionState.Ready;
      Show();
   }

   private void HandleStateChanged(object sender, ValueChangedArgs<ulong> e) {
      UpdateTint();
   }

   public SolutionDomainMap(Project project, WorkspaceView view) : base(project, view) {
      UpdateTint();
      Project.Data.Analysis.DomainStateProperty.ValueChanged += HandleStateChanged;
   }
}
