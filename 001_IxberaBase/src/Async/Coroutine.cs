using System;
using System.Diagnostics.CodeAnalysis;
using System.Collections;

namespace Ixbera.Base.Async
{
   /// <summary>
   /// Provides methods for running a coroutine.
   /// </summary>
   public static class Coroutine
   {
      #region Methods

      /// <summary>
      /// Executes the specified coroutine function on the specified clock.
      /// </summary>
      /// <param name="function">The coroutine function.</param>
      /// <param name="name">The task name.</param>
      /// <param name="clock">The clock.</param>
      /// <returns>The started coroutine task.</returns>
      public static CoroutineTask Run(CoroutineFunction function, string name, ICoroutineClock clock)
      {
         // Each Run overload starts the task before returning it, so the caller never receives a
         // task in the Pending state.
         CoroutineTask task = new CoroutineTask(function, name, clock);
         task.Execute();
         return task;
      }

      /// <summary>
      /// Executes the specified coroutine function on the default clock.
      /// </summary>
      /// <param name="function">The coroutine function.</param>
      /// <param name="name">The task name.</param>
      /// <returns>The started coroutine task.</returns>
      public static CoroutineTask Run(CoroutineFunction function, string name)
      {
         CoroutineTask task = new CoroutineTask(function, name);
         task.Execute();
         return task;
      }

      /// <summary>
      /// Executes the specified coroutine function on the specified clock.
      /// </summary>
      /// <param name="function">The coroutine function.</param>
      /// <param name="name">The task name.</param>
      /// <param name="silent">If true the task will propagate exceptions, if false it will handle exceptions silently.</param>
      /// <param name="clock">The clock.</param>
      /// <returns>The started coroutine task.</returns>
      public static CoroutineTask Run(CoroutineFunction function, string name, bool silent, ICoroutineClock clock)
      {
         CoroutineTask task = new CoroutineTask(function, name, silent, clock);
         task.Execute();
         return task;
      }

      /// <summary>
      /// Executes the specified coroutine function on the default clock.
      /// </summary>
      /// <param name="function">The coroutine function.</param>
      /// <param name="name">The task name.</param>
      /// <param name="silent">If true the task will propagate exceptions, if false it will handle exceptions silently.</param>
      /// <returns>The started coroutine task.</returns>
      public static CoroutineTask Run(CoroutineFunction function, string name, bool silent)
      {
         CoroutineTask task = new CoroutineTask(function, name, silent);
         task.Execute();
         return task;
      }

      /// <summary>
      /// Suspends the execution for the specified number of milliseconds.
      /// </summary>
      /// <param name="milliseconds">The idle time in milliseconds.</param>
      /// <returns>The wait coroutine task.</returns>
      public static CoroutineTask Wait(ulong milliseconds)
      {
         // This waits on the application's default clock, whatever clock the calling coroutine
         // uses.
         WaitTimer timer = new WaitTimer(TimeSpan.FromMilliseconds(milliseconds));
         return timer.Execute(Application.Instance.DefaultClock);
      }

      /// <summary>
      /// Suspends the execution until the predicate evaluates as true.
      /// </summary>
      /// <param name="predicate">The predicate.</param>
      /// <returns>The wait coroutine task.</returns>
      public static CoroutineTask Wait(Func<bool> predicate)
      {
         // The predicate is checked once per clock tick, so the delay before the task notices is
         // up to one tick.
         return Run(execution => WaitForPredicateRoutine(execution, predicate), "Wait for Predicate");
      }

      private static IEnumerator WaitForPredicateRoutine(ICoroutineExecution execution, Func<bool> predicate)
      {
         // The predicate is evaluated on the clock's tick. Returning null yields for a single tick
         // without branching into a subtask.
         while (!predicate())
         {
            yield return null;
         }
      }

      /// <summary>
      /// Executes a subroutine within another coroutine task.
      /// </summary>
      /// <param name="executionSuperTask">The super task.</param>
      /// <param name="subRoutine">The coroutine function to execute.</param>
      /// <param name="subRoutineName">The name of the subtask.</param>
      /// <param name="effortSubTask">The expected effort of the operation.</param>
      /// <param name="relayOutput">Specifies if the output of the sub task should be relayed to the super task.</param>
      /// <returns>The branch coroutine task.</returns>
      public static CoroutineTask Branch(ICoroutineExecution executionSuperTask, CoroutineFunction subRoutine, string subRoutineName, double effortSubTask = 0.0, bool relayOutput = false)
      {
         return Run(executionBranchRoutine => BranchRoutine(executionBranchRoutine, executionSuperTask, subRoutine, subRoutineName, effortSubTask, relayOutput), "BranchRoutine");
      }

      private static IEnumerator BranchRoutine(ICoroutineExecution executionBranchRoutine, ICoroutineExecution executionSuperTask, CoroutineFunction subRoutine, string subRoutineName, double effortSubTask, bool relayOutput)
      {
         // The effort is the share of the super task's progress that this subtask may add. For
         // example, with super progress 0.4 and effort 0.5, a half-done subtask reports 0.4 + 0.5
         // × 0.5 = 0.65.
         effortSubTask = Math.Function.Clamp(effortSubTask, 0.0, 1.0);
         // The starting progress is captured once, so repeated updates do not add on top of each
         // other.
         double superTaskProgress = executionSuperTask.Progress;

         // The subtask runs on the default clock, independently of the clock the super task uses.
         CoroutineTask subTask = new CoroutineTask(subRoutine, subRoutineName);
         subTask.Execute();

         while (subTask.Status != TaskStatus.Terminated)
         {
            executionSuperTask.Progress = superTaskProgress + effortSubTask * subTask.Progress;
            yield return null;
         }

         // Any result other than Success, including None, marks the super task as failed and
         // cancels it.
         if (subTask.Result != TaskResult.Success)
         {
            executionSuperTask.Result = TaskResult.Failure;
            executionSuperTask.Status = TaskStatus.Cancelled;
         }
         else if (relayOutput)
         {
            // Output is copied only on success and only when relayOutput is requested.
            executionSuperTask.Output = subTask.Output;
         }
      }

      #endregion
   }
}
