/*
 * Opens a dialog that lists every constraint under the project's layout root except the excluded
 * ones, and stores the user's choice. Entities exposes that stored choice; it stays null until
 * SelectionRoutine has run past the dialog.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Ixbera.Base.Async;
using Ixbera.Base.Binding;
using Ixbera.Main.Binding;

namespace Ixbera.Main.Design
{
    /// <summary>
    /// An entity selector which allows selecting constraints
    /// from the parent design.
    /// </summary>
    public class ConstraintSelector : EntitySelector
    {
        //  PROPERTIES

        public override IEnumerable<IEntity> Entities => Selection;

        /// <summary>
        /// This is assigned only at the end of SelectionRoutine.
        /// </summary>
        private IEnumerable<IEntity> Selection { get; set; }

        /// <summary>
        /// Except enumerates the exclusion lazily, so later changes to the passed sequence can
        /// affect the candidate list.
        /// </summary>
        private IEnumerable<IEntity> Exclusion { get; }

        private ProjectData Data { get; }

        //  CONSTRUCTORS

        public ConstraintSelector(ProjectData data,
            IEnumerable<Constraint> exclusion)
        {
            this.Data = data;

            Exclusion = exclusion;
        }

        //  METHODS

        public override IEnumerator SelectionRoutine(ICoroutineExecution execution)
        {
            // The candidates are all Constraint entities in the layout root minus the exclusion.
            var dialog = new DialogSelectEntity(
                Data.LayoutRoot.Filter<Constraint>().Except(Exclusion),
                true);

            yield return dialog.Begin();

            // This line runs only after the coroutine resumes from the yielded dialog.
            Selection = dialog.Selection;
        }
    }
}
