/*
 * Builds a coroutine task that yields on each step until a fixed idle time has passed, then
 * reports full progress and Success, timing from its first step rather than from Execute.
 */
using System;
using System.Collections;

namespace Ixbera.Base.Async
{
	public sealed class WaitTimer
	{
		private TimeSpan IdleTime { get; }
		private DateTime StartTime { get; set; }
		private DateTime EndTime { get; set; }

		private IEnumerator Coroutine(ICoroutineExecution execution)
		{
			StartTime = DateTime.Now;
			EndTime = StartTime + IdleTime;

			while (DateTime.Now < EndTime)
			{
				yield return null;
			}

			execution.Progress = 1.0f;
			execution.Result = TaskResult.Success;
		}

		public CoroutineTask Execute(ICoroutineClock clock)
		{
			return new CoroutineTask(Coroutine, "Wait Timer", clock);
		}

		public WaitTimer(TimeSpan idleTime) =>
			IdleTime = idleTime;
	}
}
