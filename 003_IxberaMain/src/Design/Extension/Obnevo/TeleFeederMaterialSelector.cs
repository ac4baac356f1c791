/*
 * Lets the user pick one material from the feeder's catalog in a dialog run as a coroutine, and
 * exposes that pick as the selector's entities.
 */
#pragma warning disable 1591

namespace Ixbera.Main.Design.Extension.Obnevo
{
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using Ixbera.Base;
    using Ixbera.Base.Async;
    using Ixbera.Base.Binding;
    using Ixbera.Main.Analysis;
    using Ixbera.Main.Binding;

    public class TeleFeederMaterialSelector : EntitySelector
    {
        /// <summary>
        /// Null until a material has been chosen; after that, a sequence with one element.
        /// </summary>
        public override IEnumerable<IEntity> Entities => (IEnumerable<IEntity>)this.Selection;

        private IEnumerable<IMaterial> Selection { get; set; }

        private TeleFeeder Feeder { get; }

        public override IEnumerator SelectionRoutine(ICoroutineExecution execution)
        {
            IEnumerable<IMaterial> materials = this.Feeder.GetCatalogMaterials();
            // A null or empty catalog shows an error dialog and leaves Selection unchanged.
            if (materials == null || materials.Count<IMaterial>() < 1)
            {
                yield return (object)new DialogFailure("The current catalog contains no materials to be selected.").Begin(null);
            }
            else
            {
                DialogSelectEntity dialog = new DialogSelectEntity((IEnumerable<IEntity>)materials, false);
                dialog.Name = "Material Selection";
                yield return dialog.Begin(null);
                bool? canceled = dialog.Canceled;
                bool flag = false;
                // Only an explicit false for Canceled counts as confirmation. A null or true
                // value, an empty selection, or a first entry that isn't a material keeps the
                // previous Selection.
                if (canceled.GetValueOrDefault() == flag && canceled.HasValue && dialog.Selection.Count<IEntity>() > 0 && dialog.Selection.First<IEntity>() is IMaterial material)
                    this.Selection = (IEnumerable<IMaterial>)new IMaterial[1]
                    {
                        material
                    };
            }
        }

        public TeleFeederMaterialSelector(TeleFeeder feeder)
        {
            this.Selection = null;
            this.Feeder = feeder;
        }
    }
}
