/*
 * Wraps a subclass's removal routine in a CoroutineTask over a given sequence of entities,
 * optionally on a given clock; once the task completes, Canceled tells the caller whether to go
 * ahead. The default remover sets Canceled to false and its routine ends at once, so removal goes
 * ahead without any prompt.
 */
using System.Collections;
using System.Collections.Generic;

using Ixbera.Base.Async;

namespace Ixbera.Base.Binding
{
	public abstract class EntityRemover
	{
		public abstract bool Canceled { get; protected set; }

		protected abstract IEnumerator RemoveRoutine(ICoroutineExecution execution, IEnumerable<IEntity> entities);

		public CoroutineTask Begin(IEnumerable<IEntity> entities) { return new CoroutineTask(x => this.RemoveRoutine(x, entities), nameof(RemoveRoutine)); }
		public CoroutineTask Begin(ICoroutineClock clock, IEnumerable<IEntity> entities) { return new CoroutineTask(x => this.RemoveRoutine(x, entities), nameof(RemoveRoutine), clock); }
	}

	public sealed class EntityRemoverDefault : EntityRemover
	{
		public override bool Canceled { get; protected set; }

		protected override IEnumerator RemoveRoutine(ICoroutineExecution execution, IEnumerable<IEntity> entities)
		{
			this.Canceled = false;

			yield break;
		}
	}
}
