// Selector for solution providers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Ixbera.Base.Async;
using Ixbera.Base.Binding;
using Ixbera.Main.Binding;

namespace Ixbera.Main.Analysis;

/// <summary>
/// Entity selector that lets the user pick licensed solutions of the current project through a
/// selection dialog.
/// </summary>
public class SolutionSelector : EntitySelector {
   public override IEnumerable<IEntity> Entities {
      get {
         return Selection;
      }
   }
   /// <summary>
   /// Has no initializer, so Entities yields null until a dialog closes without being canceled; a
   /// canceled dialog keeps the earlier selection.
   /// </summary>
   private IEnumerable<IEntity> Selection { get; set; }
   private Predicate<SolutionBase>? Predicate { get; }

   public override IEnumerator SelectionRoutine(ICoroutineExecution execution) {
      var node = Application.Instance.ProjectManager.CurrentData;
      // Only licensed solutions are offered, further narrowed by the predicate; a null predicate
      // lets every one pass.
      var list = node.Solution.Solutions.OfType<SolutionBase>().Where(s => s.Licensed).Where(s => Predicate?.Invoke(s) ?? true).ToList();
      var dialog = new DialogSelectEntity(list, false);

      yield return dialog.Begin(null);

      if(dialog.Canceled == false) {
         Selection = dialog.Selection;
      }
   }

   public SolutionSelector(Predicate<SolutionBase>? predicate = null) {
      Predicate = predicate;
   }
}
