/*
 * Task outcomes and delegate signatures, including the parallel function that takes shared
 * execution state and the coroutine function that returns an enumerator.
 */
using System.Collections;

namespace Ixbera.Base.Async
{
	public enum TaskResult
	{
		None,
		Success,
		Failure
	}

	public delegate void TaskExecutedHandler(object sender, TaskExecutedArgs e);
	public delegate void ParallelFunction(IParallelExecution execution);
	public delegate void CoroutineClockTickHandler(object sender, CoroutineClockTickArgs e);
	public delegate IEnumerator CoroutineFunction(ICoroutineExecution execution);
}
