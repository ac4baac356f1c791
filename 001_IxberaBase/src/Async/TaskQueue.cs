/*
 * Runs tasks one at a time in arrival order. Enqueue starts a task at once when none is current
 * and otherwise queues it up to Capacity. A background thread polls every 50 ms and starts the
 * next queued task once the current one reports Terminated. CurrentTask and the queue are only
 * touched under one lock, and Executed is raised inside that lock each time a task starts.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace Ixbera.Base.Async
{
	public class TaskQueue : IDisposable
	{
		public const ulong MaximumCapacity = 128;
		public const ulong UpdateInterval = 50;

		/// <summary>
		/// Volatile so the updater thread sees the cleared flag from Dispose or the finalizer.
		/// </summary>
		private volatile bool _RunUpdater;
		private object _ThreadSync;
		private TaskExecutedHandler _Executed;

		public event TaskExecutedHandler Executed { add => _Executed += value; remove => _Executed -= value; }

		public ulong Capacity { get; }
		public ITask CurrentTask { get; private set; }

		private Queue<ITask> Tasks { get; }

		public void Dispose() =>
			StopUpdater(disposing: true);

		public void Enqueue(ITask task)
		{
			try
			{
				Monitor.Enter(_ThreadSync);

				if (CurrentTask == null)
				{
					CurrentTask = task;
					CurrentTask.Execute();

					RaiseTaskExecutedEvent(CurrentTask);
				}
				else
				{
					// The running task is not counted, so with capacity 2 and two tasks waiting, a
					// third is dropped with a warning.
					if (Capacity > (ulong)Tasks.Count)
					{
						Tasks.Enqueue(task);
					}
					else
					{
						Log.Warning("The task with the name '" + task.Name + "' has been discarded because " + string.Format("the queue has reached its capacity limit of {0} tasks.", Capacity));
					}
				}
			}
			finally
			{
				Monitor.Exit(_ThreadSync);
			}
		}

		private void Update()
		{
			while (_RunUpdater)
			{
				try
				{
					Monitor.Enter(_ThreadSync);

					// A task that never reaches Terminated holds the queue, and a ParallelTask
					// gets there when its worker returns or throws.
					if (CurrentTask == null || CurrentTask.Status == TaskStatus.Terminated)
						Dequeue();
				}
				finally
				{
					Monitor.Exit(_ThreadSync);
				}

				Thread.Sleep(TimeSpan.FromMilliseconds(UpdateInterval));
			}
		}

		private void Dequeue()
		{
			if (Tasks.Count > 0)
			{
				CurrentTask = Tasks.Dequeue();
				CurrentTask.Execute();

				RaiseTaskExecutedEvent(CurrentTask);
			}
			else
			{
				CurrentTask = null;
			}
		}

		private void StopUpdater(bool disposing)
		{
			// The updater stops on its next check, up to one interval later, and no thread is
			// joined.
			_RunUpdater = false;

			if (disposing)
				GC.SuppressFinalize(this);
		}

		private void RaiseTaskExecutedEvent(ITask task)
		{
			if (_Executed != null)
				_Executed(this, new TaskExecutedArgs(task));
		}

		public TaskQueue(ulong capacity = MaximumCapacity)
		{
			if (capacity > MaximumCapacity)
				throw new ArgumentException("Value exceeds the limit.", nameof(capacity));

			_RunUpdater = true;
			_ThreadSync = new object();

			Capacity = capacity;
			Tasks = new Queue<ITask>();

			// Background, so this loop does not keep the process alive.
			new Thread(Update) { IsBackground = true }.Start();
		}

		~TaskQueue() =>
			StopUpdater(disposing: false);
	}
}
