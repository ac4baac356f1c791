/*
 * Interfaces that split a task's control surface (ITask) from the state it shares with its running
 * code (IExecution). Parallel code gets helpers to check status, sleep and wait on conditions, and
 * coroutine code gets a clock, its tick interval, the elapsed delta and an iteration count.
 */
using System;

namespace Ixbera.Base.Async
{
	public interface ITask
	{
		string Name { get; set; }
		double Progress { get; }
		object Output { get; }
		TaskResult Result { get; }
		TaskStatus Status { get; }
		bool Silent { get; }

		void Execute();
		void Suspend();
		void Resume();
		void Cancel();
		void Await();
	}

	public interface IExecution
	{
		double Progress { get; set; }
		object Output { get; set; }
		TaskResult Result { get; set; }
		TaskStatus Status { get; set; }
	}

	public interface IParallelExecution : IExecution
	{
		void CheckStatus();
		void Sleep(ulong milliseconds);
		void Wait(TimeSpan idleTime);
		void Wait(Func<bool> condition);
		void Wait(Func<bool> condition, TimeSpan updateInterval);
	}

	public interface ICoroutineExecution : IExecution
	{
		TimeSpan DeltaTime { get; }
		Action FinalAction { get; set; }
		ICoroutineClock Clock { get; }
		ulong Iteration { get; }
	}

	public interface ICoroutineClock
	{
		event CoroutineClockTickHandler Tick;

		TimeSpan Interval { get; }
	}
}
