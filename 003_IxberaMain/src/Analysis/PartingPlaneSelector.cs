/*
 * Lets the user pick parting planes of the current project from a dialog and exposes the choice as
 * Entities.
 */
using System.Collections;
using System.Collections.Generic;
using Ixbera.Base;
using Ixbera.Main.Binding;
using Ixbera.Base.Binding;
using Ixbera.Base.Async;

namespace Ixbera.Main.Analysis
{
  public class PartingPlaneSelector : EntitySelector
  {
    private IEnumerable<IEntity> Selection { get; set; }

    public override IEnumerable<IEntity> Entities => this.Selection;

    public override IEnumerator SelectionRoutine(ICoroutineExecution execution)
    {
      var project = Application.Instance.ProjectManager.CurrentData;
      DialogSelectEntity dialog = new DialogSelectEntity(project.Data.PartingPlanes, false);
      yield return dialog.Begin();
      // On cancel, Selection keeps its earlier value, which is null if nothing was chosen before.
      if (dialog.Canceled == false)
        this.Selection = dialog.Selection;
    }
  }
}
