/*
 * Lets the user pick one material from an assortment and exposes a clone of it as the selection.
 * The assortment is either the one passed to the constructor or the children of the application's
 * material database root. The routine resets Selection on every run, so an earlier pick does not
 * survive a cancelled or empty dialog.
 */
using System.Collections.Generic;

using Ixbera.Base.Async;
using Ixbera.Base.Binding;
using Ixbera.Main.Binding;

namespace Ixbera.Main.Analysis
{
    /// <summary>
    /// Selector for materials.
    /// </summary>
    public class MaterialSelector : EntitySelector
    {
        public override System.Collections.Generic.IEnumerable<Ixbera.Base.Binding.IEntity> Entities
        {
            // Empty until a material is picked in the current selection, so a cancelled or empty
            // dialog selects nothing and the property keeps its material.
            get { return this.Selection; }
        }

        private System.Collections.Generic.IEnumerable<IEntity> Selection { get; set; }
        private System.Collections.Generic.IEnumerable<IHierarchicalEntity> Assortment { get; set; }

        public override System.Collections.IEnumerator SelectionRoutine(Ixbera.Base.Async.ICoroutineExecution execution)
        {
            Application app = Application.Instance;
            // The selection is reset before the dialog opens, so the result always reflects this
            // run only.
            this.Selection = new IEntity[0];

            // If no assortment was given and MaterialDatabaseRoot is null, the dialog receives
            // null.
            System.Collections.Generic.IEnumerable<IHierarchicalEntity> assortment = this.Assortment ?? app.MaterialDatabaseRoot?.Children;
            DialogSelectMaterial dialog = new DialogSelectMaterial(assortment, false);
            yield return dialog.Begin(null);

            // Count enumerates the whole dialog selection. Only a non-cancelled dialog with at
            // least one entry goes on to the next step.
            if (dialog.Canceled == false && System.Linq.Enumerable.Count(dialog.Selection) > 0)
            {
                // Only the first entry is used. If it is not an IMaterial, Selection stays empty.
                var material = System.Linq.Enumerable.First(dialog.Selection) as IMaterial;
                if (material != null)
                {
                    // What is stored is material.Clone(), not the entry the dialog returned.
                    this.Selection = new IMaterial[] { material.Clone() };
                }
            }
        }

        /// <summary>
        /// The IMaterial sequence is stored as IHierarchicalEntity through IEnumerable covariance.
        /// Null means the database root's children are used at selection time.
        /// </summary>
        public MaterialSelector(System.Collections.Generic.IEnumerable<IMaterial> assortment = null)
        {
            this.Assortment = assortment;
        }
    }
}
