using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using Ixbera.Base;
using Ixbera.Base.Async;
using Ixbera.Base.Binding;

using Ixbera.Main.Binding;

namespace Ixbera.Main.Design
{
    /// <summary>
    /// An <see cref="EntitySelector"/> selecting <see cref="Model"/>s.
    /// </summary>
    public class ModelSelector : EntitySelector
    {
        #region Properties

        /// <summary>
        /// The selected <see cref="Model"/>s.
        /// </summary>
        public override IEnumerable<IEntity> Entities => Selection;
        private IEnumerable<IEntity> Selection { get; set; }

        /// <summary>
        /// The excluded <see cref="Model"/>s.
        /// </summary>
        private IEnumerable<IEntity> Exclusion { get; }

        /// <summary>
        /// Indicates whether multiple selections are allowed.
        /// </summary>
        private bool Multi { get; }

        #endregion

        #region Methods

        /// <summary>
        /// <inheritdoc/>
        /// </summary>
        public override IEnumerator SelectionRoutine(ICoroutineExecution execution)
        {
            var project = Application.Instance.ProjectManager.CurrentData;

            var models = project.Data.Models;

            // Exclusion may be null, so an empty sequence stands in and every project model is
            // offered; Except also drops duplicate models from the list.
            var dialog = new DialogSelectEntity(models.Except(Exclusion ?? Enumerable.Empty<Model>()), Multi);

            yield return dialog.Begin();

            // Selection stays unset until the dialog finishes, so Entities reads null before the
            // routine has completed; a cancelled dialog selects nothing.
            Selection = dialog.Canceled == false ? dialog.Selection : Enumerable.Empty<IEntity>();
        }

        #endregion

        #region Constructors

        public ModelSelector(IEnumerable<Model> exclusion = null,
            Boolean multi = false)
        {
            // Null is kept as given; SelectionRoutine handles a null exclusion when it builds the
            // dialog.
            Exclusion = exclusion;
            Multi = multi;
        }

        #endregion

    }
}
