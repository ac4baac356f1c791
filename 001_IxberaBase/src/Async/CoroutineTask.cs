/*
 * Runs an iterator-based coroutine, advancing it at most one step per tick of its clock. The
 * constructor calls the coroutine function with its execution object to obtain the enumerator.
 * Execute moves the task from Pending to Executing and subscribes HandleClockTick to the clock's
 * Tick event. When the body yields a CoroutineTask, a CoroutineFunction or a ParallelTask, that
 * object becomes the subtask, and the enumerator is not advanced again until the subtask reports
 * Terminated. Status, progress and result live in the shared execution object, so the body and
 * outside callers see the same values. Ending the enumerator, cancelling or throwing runs the
 * final action, sets Terminated and unsubscribes from the clock.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Collections;
using System.Collections.Generic;

namespace Ixbera.Base.Async
{
    /// <summary>
    /// Represents an asynchronous coroutine task.
    /// </summary>
    public sealed class CoroutineTask: ITask
    {
        #region ITask

        /// <inheritdoc/>
        public string Name { get; set; }

        /// <inheritdoc/>
        public bool Silent { get; }

        /// <inheritdoc/>
        public double Progress
        {
            get => Execution.Progress;
            private set => Execution.Progress = value;
        }

        /// <inheritdoc/>
        public object Output => Execution.Output;

        /// <inheritdoc/>
        public TaskResult Result
        {
            get => Execution.Result;
            private set => Execution.Result = value;
        }

        /// <inheritdoc/>
        public TaskStatus Status
        {
            get => Execution.Status;
            private set => Execution.Status = value;
        }

        /// <inheritdoc/>
        public void Execute()
        {
            // Only a Pending task starts, so calling Execute twice never subscribes twice, and
            // calling it on a suspended or terminated task does nothing.
            if (Status == TaskStatus.Pending)
            {
                Status = TaskStatus.Executing;
                Clock.Tick += HandleClockTick;
            }
        }

        /// <inheritdoc/>
        public void Suspend()
        {
            if (Status == TaskStatus.Executing)
            {
                // A suspended task keeps receiving ticks, but HandleClockTick advances the
                // enumerator only when the status is Executing, so the body pauses where it is.
                Status = TaskStatus.Suspended;
            }
        }

        /// <inheritdoc/>
        public void Resume()
        {
            if (Status == TaskStatus.Suspended)
            {
                Status = TaskStatus.Executing;
            }
        }

        /// <inheritdoc/>
        public void Cancel()
        {
            if (Status != TaskStatus.Terminated)
            {
                if (Status == TaskStatus.Pending)
                {
                    // A task cancelled before it starts is subscribed here so that the next tick
                    // reaches the Cancelled branch and sets Terminated. Without this it would stay
                    // Cancelled, and callers that wait for Terminated, such as
                    // Coroutine.BranchRoutine, would wait forever.
                    Clock.Tick += HandleClockTick;
                }
                // The subtask is not cancelled here. Cancellation takes effect on the first tick
                // after any running subtask has terminated and been cleared.
                Status = TaskStatus.Cancelled;
            }
        }

        /// <inheritdoc/>
        public void Await()
        {
            // Takes the remaining steps on the calling thread, one clock interval apart, since a
            // clock that ticks on this thread could not tick while it waits.
            while (Status == TaskStatus.Executing || Status == TaskStatus.Cancelled)
            {
                // Finishes a pending subtask on this thread first, so that the direct tick that
                // follows can clear it. Await returns immediately for a Pending, Suspended or
                // Terminated task.
                Subtask?.Await();
                // The delta handed to the body is the clock's nominal Interval, not a measured
                // time.
                HandleClockTick(Clock, new CoroutineClockTickArgs(DateTime.Now, Clock.Interval));
            }
        }

        #endregion

        #region Additional

        private CoroutineFunction Function { get; }

        private ICoroutineClock Clock { get; }

        private CoroutineExecution Execution { get; }

        private IEnumerator Enumerator { get; }

        /// <summary>
        /// While this is non-null, ticks only poll it for Terminated; the enumerator stays where it
        /// is.
        /// </summary>
        private ITask Subtask { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// Suspends an asynchronous coroutine.
        /// </summary>
        /// <param name="idleTime">The idle time.</param>
        /// <returns>The suspended coroutine timer.</returns>
        public static CoroutineTask Wait(TimeSpan idleTime)
        {
            // Uses Application.Instance's default clock, so an application instance must already
            // exist.
            return new WaitTimer(idleTime).Execute(Application.Instance.DefaultClock);
        }

        /// <summary>
        /// Suspends an asynchronous coroutine.
        /// </summary>
        /// <param name="idleTime">The idle time.</param>
        /// <param name="clock">The clock.</param>
        /// <returns>The suspended coroutine timer.</returns>
        public static CoroutineTask Wait(TimeSpan idleTime, ICoroutineClock clock)
        {
            return new WaitTimer(idleTime).Execute(clock);
        }

        #endregion

        #region Auxiliaries

        private void InvokeFinalAction()
        {
            try
            {
                // Exceptions are logged and swallowed so that the caller still goes on to set
                // Terminated and unsubscribe from the clock.
                Execution.FinalAction?.Invoke();
            }
            catch (Exception exception)
            {
                Log.Failure($"Final action of coroutine '{Name}' threw an exception.");
                Log.Exception(exception);
            }
        }

        private void HandleClockTick(object sender, CoroutineClockTickArgs e)
        {
            try
            {

                // The delta and the counter are updated on every tick, including ticks spent
                // waiting on a subtask or while suspended, so Iteration counts ticks, not
                // enumerator steps.
                Execution.DeltaTime = e.DeltaTime;
                Execution.Iteration++;

                if (Subtask == null)
                {
                    if (Status == TaskStatus.Executing)
                    {
                        // Yielding null, as Coroutine.WaitForPredicateRoutine does, or any value
                        // of a type not handled below, just waits one tick.
                        if (Enumerator.MoveNext())
                        {
                            // branch task coroutines
                            if (Enumerator.Current is CoroutineTask task)
                            {
                                // Coroutine.Run returns a task that is already Executing, so
                                // yielding its result skips this call and the task is adopted as
                                // it is.
                                if (task.Status == TaskStatus.Pending)
                                {
                                    // start pending subtask automatically
                                    task.Execute();
                                }
                                Subtask = task;
                            }

                            // branch anonymous subroutines
                            else if (Enumerator.Current is CoroutineFunction coroutine)
                            {
                                // The anonymous subroutine inherits Silent and the clock but gets
                                // its own execution, so its Progress and Output never overwrite
                                // the parent's.
                                Subtask = new CoroutineTask(coroutine, "Anonymous Subroutine", Silent, Clock, new CoroutineExecution(Clock));
                                Subtask.Execute();
                            }

                            // branch parallel tasks
                            else if (Enumerator.Current is ParallelTask parallelTask)
                            {
                                if (parallelTask.Status == TaskStatus.Pending)
                                {
                                    parallelTask.Execute();
                                }
                                Subtask = parallelTask;
                            }
                        }
                        else
                        {
                            // The final action runs before Status becomes Terminated, so anyone
                            // who sees Terminated also sees its effects. Result is left as the
                            // body set it, or None if the body never set it.
                            InvokeFinalAction();

                            Status = TaskStatus.Terminated;
                            Clock.Tick -= HandleClockTick;
                        }
                    }
                    else if (Status == TaskStatus.Cancelled)
                    {
                        InvokeFinalAction();

                        Status = TaskStatus.Terminated;
                        Clock.Tick -= HandleClockTick;
                    }
                }
                else
                {
                    if (Subtask.Status == TaskStatus.Terminated)
                    {
                        // The subtask is cleared on the tick that sees it Terminated, and the
                        // parent advances on the following tick, so each subtask costs at least
                        // one extra tick.
                        Subtask = null;
                    }
                }
            }
            catch (Exception exception)
            {
                // This branch catches any exception from MoveNext or from starting a subtask. It
                // marks the task Failed, terminates it and logs the exception, which is not
                // rethrown.
                Result = TaskResult.Failure;

                InvokeFinalAction();

                Status = TaskStatus.Terminated;
                Clock.Tick -= HandleClockTick;

                Log.Failure($"Coroutine '{Name}' was terminated before completion.");
                Log.Exception(exception);
            }
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="function">The coroutine function.</param>
        /// <param name="name">The task name.</param>
        public CoroutineTask(CoroutineFunction function, string name)
        {
            Function = function;
            Name = name;
            Silent = true;
            Clock = Application.Instance.DefaultClock;
            Execution = new CoroutineExecution(Clock);
            // Calling the function here means the enumerator is created once per task; Execute
            // never calls it again.
            Enumerator = function(Execution);
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="function">The coroutine function.</param>
        /// <param name="name">The task name.</param>
        /// <param name="silent">If true the task will propagate exceptions, if false it will handle exceptions silently.</param>
        public CoroutineTask(CoroutineFunction function, string name, bool silent)
        {
            Function = function;
            Name = name;
            Silent = silent;
            Clock = Application.Instance.DefaultClock;
            Execution = new CoroutineExecution(Clock);
            Enumerator = function(Execution);
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="function">The coroutine function.</param>
        /// <param name="name">The task name.</param>
        /// <param name="clock">The clock.</param>
        public CoroutineTask(CoroutineFunction function, string name, ICoroutineClock clock)
        {
            Function = function;
            Name = name;
            Silent = true;
            Clock = clock;
            Execution = new CoroutineExecution(Clock);
            Enumerator = function(Execution);
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="function">The coroutine function.</param>
        /// <param name="name">The task name.</param>
        /// <param name="silent">If true the task will propagate exceptions, if false it will handle exceptions silently.</param>
        /// <param name="clock">The clock.</param>
        public CoroutineTask(CoroutineFunction function, string name, bool silent, ICoroutineClock clock)
        {
            Function = function;
            Name = name;
            Silent = silent;
            Clock = clock;
            Execution = new CoroutineExecution(Clock);
            Enumerator = function(Execution);
        }

        /// <summary>
        /// Lets HandleClockTick supply a freshly built execution for anonymous subroutines.
        /// </summary>
        private CoroutineTask(CoroutineFunction function, string name, bool silent, ICoroutineClock clock, CoroutineExecution execution)
        {
            Function = function;
            Name = name;
            Silent = silent;
            Clock = clock;
            Execution = execution;
            Enumerator = function(Execution);
        }
        #endregion
    }
}
