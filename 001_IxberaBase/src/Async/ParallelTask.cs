/*
 * Runs a ParallelFunction on its own thread and exposes progress, output, result and status, all
 * stored in a shared IParallelExecution that both the task and the function read and write.
 * Execute starts the worker only from Pending. Suspend, Resume and Cancel only change Status, so
 * the function must poll it to honor them. The worker ends in Terminated, with Result set to
 * Failure if the function threw. Wait and FailTest build sample functions that follow this polling
 * pattern.
 */
using System;
using System.Threading;

namespace Ixbera.Base.Async
{
	public sealed class ParallelTask : ITask
	{
		private string _Name;
		private bool _Silent;

		private readonly ParallelFunction _Function;
		private readonly IParallelExecution _Execution;
		private readonly Thread _Worker;

		public string Name { get => _Name; set => _Name = value; }
		public bool Silent { get => _Silent; }

		/// <summary>
		/// State lives in the execution object, not the task, so the running function sees status
		/// changes made here.
		/// </summary>
		public double Progress { get => Execution.Progress; private set => Execution.Progress = value; }
		public object Output { get => Execution.Output; }
		public TaskResult Result { get => Execution.Result; private set => Execution.Result = value; }
		public TaskStatus Status { get => Execution.Status; private set => Execution.Status = value; }

		private ParallelFunction Function { get => _Function; }
		private IParallelExecution Execution { get => _Execution; }
		private Thread Worker { get => _Worker; }

		public void Execute()
		{
			// Only Pending starts the worker, so any later call does nothing.
			if (Status == TaskStatus.Pending)
			{
				Status = TaskStatus.Executing;
				Worker.Start();
			}
		}

		public void Suspend()
		{
			if (Status == TaskStatus.Executing)
				Status = TaskStatus.Suspended;
		}

		public void Resume()
		{
			if (Status == TaskStatus.Suspended)
				Status = TaskStatus.Executing;
		}

		public void Cancel()
		{
			// A pending task goes straight to Terminated, so Execute will not start it and
			// TaskQueue treats it as done.
			if (Status == TaskStatus.Executing || Status == TaskStatus.Suspended)
				Status = TaskStatus.Cancelled;
			else if (Status == TaskStatus.Pending)
				Status = TaskStatus.Terminated;
		}

		public void Await()
		{
			// Polls every 5 ms while Executing, and returns at once if the task is Pending,
			// Suspended or finished.
			while (Status == TaskStatus.Executing)
				Thread.Sleep(5);
		}

		public static ITask Wait(ulong seconds)
		{
			ParallelFunction function = delegate (IParallelExecution info)
			{
				for (ulong i = 0; i < seconds; i++)
				{
					Thread.Sleep(millisecondsTimeout: 1000);
					// Progress is set after each second: for seconds = 4 it reads 0, 0.25, 0.5,
					// 0.75, then 1.0 after the loop, while seconds = 0 succeeds at once.
					info.Progress = (double)i / seconds;

					while (info.Status == TaskStatus.Suspended)
						Thread.Sleep(50);

					if (info.Status == TaskStatus.Cancelled)
					{
						info.Result = TaskResult.Failure;

						// Throwing ends the function, and TryExecuteProcedure catches it and sets
						// Result to Failure.
						throw new Exception();
					}
				}

				info.Progress = 1.0f;
				info.Result = TaskResult.Success;
			};

			return new ParallelTask("Waiting", function);
		}

		public static ITask FailTest()
		{
			ParallelFunction function = delegate (IParallelExecution info)
			{
				ulong delay = 20;

				for (ulong i = 0; i < delay; i++)
				{
					Thread.Sleep(millisecondsTimeout: 1000);
					info.Progress = (double)i / delay;

					// With delay 20 this throws during the eleventh pass, at progress 0.5, to
					// exercise the failure path.
					if (i == 10)
						throw new Exception();

					while (info.Status == TaskStatus.Suspended)
						Thread.Sleep(50);

					if (info.Status == TaskStatus.Cancelled)
					{
						info.Result = TaskResult.Failure;

						throw new Exception();
					}
				}

				info.Progress = 1.0f;
				info.Result = TaskResult.Success;
			};

			return new ParallelTask("Waiting", function);
		}

		/// <summary>
		/// Worker thread body: it resets the state, runs the function, and in finally sets
		/// Terminated whether or not the function threw, which is the status TaskQueue waits for.
		/// </summary>
		private void TryExecuteProcedure()
		{
			try
			{
				Progress = 0.0f;
				Result = TaskResult.None;
				Status = TaskStatus.Executing;

				Function(Execution);
			}
			catch
			{
				Result = TaskResult.Failure;

				Log.Failure("Task was terminated before completion.");
			}
			finally
			{
				Status = TaskStatus.Terminated;
			}
		}

		public ParallelTask(string name, ParallelFunction function)
		{
			_Name = name;
			_Function = function;
			_Execution = new ParallelExecution();
			// The thread is created here but started only by Execute.
			_Worker = new Thread(TryExecuteProcedure);
		}

		public ParallelTask(string name, bool silent, ParallelFunction function)
		{
			_Name = name;
			_Silent = silent;
			_Function = function;
			_Execution = new ParallelExecution();
			_Worker = new Thread(TryExecuteProcedure);
		}

		/// <summary>
		/// These overloads let callers supply the state object, while the others create a fresh
		/// ParallelExecution, and Silent stays false unless given.
		/// </summary>
		public ParallelTask(string name, IParallelExecution execution, ParallelFunction function)
		{
			_Name = name;
			_Function = function;
			_Execution = execution;
			_Worker = new Thread(TryExecuteProcedure);
		}

		public ParallelTask(string name, bool silent, IParallelExecution execution, ParallelFunction function)
		{
			_Name = name;
			_Silent = silent;
			_Function = function;
			_Execution = execution;
			_Worker = new Thread(TryExecuteProcedure);
		}
	}
}
