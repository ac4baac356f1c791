/*
 * Lets the user pick domains of the current project in a selection dialog, and waits on that
 * dialog as a coroutine step.
 */
using System.Collections;
using System.Collections.Generic;

using Ixbera.Base;
using Ixbera.Base.Math;
using Ixbera.Base.Text;
using Ixbera.Base.Binding;
using Ixbera.Base.Async;

using Ixbera.Main.Data;
using Ixbera.Main.Binding;

namespace Ixbera.Main.Analysis
{
	public class DomainSelector : EntitySelector
	{
		public override IEnumerable<IEntity> Entities => Selection;

		private IEnumerable<IEntity> Selection { get; set; }



        public override IEnumerator SelectionRoutine(ICoroutineExecution execution)
		{
			var project = Application.Instance.ProjectManager.CurrentData;

			var dialog = new DialogSelectEntity(project.Data.Domains, false);

			yield return dialog.Begin();

			// Selection is assigned only when the dialog was not canceled. After a cancel,
			// Entities keeps its previous value, which is null if nothing was ever selected.
			if (dialog.Canceled == false)
                Selection = dialog.Selection;
        }
	}
}
