/*
 * Starts a subclass's ConstructionRoutine as a coroutine. Once the returned task finishes, callers
 * read Entity, and EntityListView checks that value for null.
 */
using System.Collections;

using Ixbera.Base.Async;

namespace Ixbera.Base.Binding
{
	public abstract class EntityCreator
	{
		public abstract IEntity Entity { get; protected set; }

		public abstract IEnumerator ConstructionRoutine(ICoroutineExecution execution);

		public CoroutineTask Begin()
		{
			return Coroutine.Run(ConstructionRoutine, nameof(ConstructionRoutine));
		}
	}
}
