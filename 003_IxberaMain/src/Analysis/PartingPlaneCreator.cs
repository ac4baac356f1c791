/*
 * Creates a parting plane in the current project, opens its context panel and exposes it as
 * Entity, finishing in a single coroutine step.
 */
using System.Collections;
using System.Collections.Generic;
using Ixbera.Base;
using Ixbera.Base.Async;
using Ixbera.Base.Binding;
using Ixbera.Main.Binding;

namespace Ixbera.Main.Analysis
{
  public class PartingPlaneCreator : EntityCreator
  {
    public override IEntity Entity { get; protected set; }

    public override IEnumerator ConstructionRoutine(ICoroutineExecution execution)
    {
      var plane = PartingPlane.Create(Application.Instance.ProjectManager.CurrentData);
      plane.ShowContextPanel();
      this.Entity = plane;
      yield break;
    }
  }
}
