/*
 * Removes entities from a feeder catalog. It first asks for confirmation whenever a removed
 * material is still used by a feeder, then clears every cap or base material reference that points
 * at a removed entity.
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

    public sealed class TeleFeederRemover : EntityRemover
    {
        public override bool Canceled { get; protected set; }

        private CatalogTeleFeeder Catalog { get; }

        protected override IEnumerator RemoveRoutine(
          ICoroutineExecution execution,
          IEnumerable<IEntity> entities)
        {
            // Reset on every run so a cancel from an earlier removal isn't reported again.
            this.Canceled = false;
            foreach (IEntity entity in entities)
            {
                if (entity is IMaterial material)
                {
                    foreach (Asset asset in this.Catalog.Assets)
                    {
                        // The question is asked at most once per material, because the loop breaks
                        // after the first feeder found using it.
                        if (asset is TeleFeeder part && (part.MaterialCap == material || part.MaterialBase == material))
                        {
                            DialogQuestion question = new DialogQuestion("The material '" + material.Name + "' is currently still used by at least one feeder.\nAll references will be automatically removed.", QuestionPhrasingType.OkCancel);
                            yield return question.Begin(null);
                            bool? choice = question.Choice;
                            // A null choice counts as cancel, and cancelling ends the routine
                            // before any reference is cleared, so nothing changes.
                            if (!choice.GetValueOrDefault())
                            {
                                this.Canceled = true;
                                yield break;
                            }
                            break;
                        }
                    }
                }
            }
            // Reached only when every prompt was confirmed; a feeder whose cap and base both use
            // removed materials has both cleared. The entity sequence is enumerated repeatedly, so
            // it must stay the same during the routine.
            foreach (Asset asset in this.Catalog.Assets)
            {
                if (asset is TeleFeeder part)
                {
                    if (entities.Contains<IEntity>((IEntity)part.MaterialCap))
                        part.MaterialCap = null;
                    if (entities.Contains<IEntity>((IEntity)part.MaterialBase))
                        part.MaterialBase = null;
                }
            }
        }

        public TeleFeederRemover(CatalogTeleFeeder catalog)
        {
            this.Catalog = catalog;
        }
    }
}
