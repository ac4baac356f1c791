/*
 * Lets the user pick feeders and feeder volumes from the current project's subdomains, minus a
 * given exclusion list, in a dialog run as a coroutine. The picked entities become Entities once
 * the dialog finishes.
 */
using Ixbera.Base.Async;
using Ixbera.Base.Binding;
using Ixbera.Main.Binding;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Ixbera.Main.Design.Patterns;
using Ixbera.Main.Design.Instances;

namespace Ixbera.Main.Design
{
	public class FeederSelector : EntitySelector
	{
		public override IEnumerable<IEntity> Entities => Selection;
		private IEnumerable<IEntity> Selection { get; set; }
		private IEnumerable<IEntity> Exclusion { get; }

		public override IEnumerator SelectionRoutine(ICoroutineExecution execution)
		{
			var source = from s in Application.Instance.ProjectManager.CurrentData.Data.Subdomains where s is Feeder || s is FeederVolume select s;
			var dialog = new DialogSelectEntity(source.Except(Exclusion), true);
			yield return dialog.Begin(null);
			// Until this line runs, Selection and therefore Entities are null.
			Selection = dialog.Selection;
		}


		public FeederSelector(IEnumerable<Subdomain> exclusion)
		{
			Exclusion = exclusion;
		}
	}
}
