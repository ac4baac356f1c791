/*
 * Event data carrying the task that was just started.
 */
using System;

namespace Ixbera.Base.Async
{
	public sealed class TaskExecutedArgs : EventArgs
	{
		public ITask Task { get; }

		public TaskExecutedArgs(ITask task) =>
			Task = task;
	}
}
