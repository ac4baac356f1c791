/*
 * Exposes a subclass's selection routine as a CoroutineTask, optionally bound to a clock. Callers
 * read Entities after the task finishes, and EntityListView skips null entries in it.
 */
using System.Collections;
using System.Collections.Generic;

using Ixbera.Base.Async;

namespace Ixbera.Base.Binding
{
	public abstract class EntitySelector
	{
		public abstract IEnumerable<IEntity> Entities { get; }

		public abstract IEnumerator SelectionRoutine(ICoroutineExecution execution);

		//
		// Helper methods
		//

		public CoroutineTask Begin() { return new CoroutineTask(this.SelectionRoutine, nameof(SelectionRoutine)); }
		public CoroutineTask Begin(ICoroutineClock clock) { return new CoroutineTask(this.SelectionRoutine, nameof(SelectionRoutine), clock); }
	}
}
