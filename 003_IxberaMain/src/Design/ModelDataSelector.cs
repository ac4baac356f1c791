/*
 * Runs a dialog over the current project's models, minus any excluded ones, and exposes clones of
 * the chosen models' data as the selected entities.
 */
using Ixbera.Base;
using Ixbera.Base.Async;
using Ixbera.Base.Binding;

using Ixbera.Main;
using Ixbera.Main.Binding;
using Ixbera.Main.Cascade;

using System.Collections;
using System.Linq;
using System.Collections.Generic;

namespace Ixbera.Main.Design
{
	public class ModelDataSelector : EntitySelector
	{
		public override IEnumerable<IEntity> Entities => Selection;

		private IEnumerable<IEntity> Selection { get; set; }
		private IEnumerable<IEntity> Exclusion { get; }
		private bool Multi { get; }

		/// <summary>
		/// Selection is assigned only after the dialog finishes, so Entities is null until then. It
		/// is a deferred LINQ query, so Clone runs again each time Entities is enumerated, and
		/// entries that are not Model are dropped.
		/// </summary>
		public override IEnumerator SelectionRoutine(ICoroutineExecution execution)
		{
			Project project = Application.Instance.ProjectManager.CurrentData;

			DialogSelectEntity dialog = new DialogSelectEntity(project.Data.Models.Except(Exclusion ?? Enumerable.Empty<Model>()), Multi);
			yield return dialog.Begin(null);

			Selection = dialog.Selection.Where(x => x is Model).Select(x => (x as Model).Data.Clone());
		}

		public ModelDataSelector(IEnumerable<Model> exclusion = null, bool multi = false)
		{
			Exclusion = exclusion;
			Multi = multi;
		}
	}
}
