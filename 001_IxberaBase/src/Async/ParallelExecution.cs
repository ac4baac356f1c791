/*
 * Holds the shared state of a ParallelTask, using the same locked properties as the coroutine
 * execution, plus blocking helpers that the parallel function calls from its own thread.
 * CheckStatus is the only point where suspension and cancellation take effect. It polls every 50
 * ms while Suspended, and when Cancelled it sets Failure and throws, so a function that never
 * calls it neither pauses nor stops. Sleep and the Wait overloads block the calling thread.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading;

namespace Ixbera.Base.Async
{
   /// <summary>
   /// Stores the execution of a <see cref="ParallelTask"/>.
   /// </summary>
   public sealed class ParallelExecution: IParallelExecution
   {
      private readonly object _syncRoot;

      private double _progress;
      /// <inheritdoc/>
      public double Progress
      {
         get
         {
            lock (_syncRoot)
            {
               return _progress;
            }
         }
         set
         {
            lock (_syncRoot)
            {
               _progress = Math.Function.Clamp(value, 0.0, 1.0);
            }
         }
      }

      private object _output;
      /// <inheritdoc/>
      public object Output
      {
         get
         {
            lock (_syncRoot)
            {
               return _output;
            }
         }
         set
         {
            lock (_syncRoot)
            {
               _output = value;
            }
         }
      }

      private TaskResult _result;
      /// <inheritdoc/>
      public TaskResult Result
      {
         get
         {
            lock (_syncRoot)
            {
               return _result;
            }
         }
         set
         {
            lock (_syncRoot)
            {
               _result = value;
            }
         }
      }

      private TaskStatus _status;
      /// <inheritdoc/>
      public TaskStatus Status
      {
         get
         {
            lock (_syncRoot)
            {
               return _status;
            }
         }
         set
         {
            lock (_syncRoot)
            {
               _status = value;
            }
         }
      }

      /// <inheritdoc/>
      public void CheckStatus()
      {
         while (Status == TaskStatus.Suspended)
         {
            // Polls instead of blocking on a signal, so resuming is seen up to 50 ms late.
            Thread.Sleep(50);
         }
         if (Status == TaskStatus.Cancelled)
         {
            Result = TaskResult.Failure;
            // Throwing unwinds the parallel function from wherever it called CheckStatus. Result
            // is set first, so observers see Failure even though the exception carries no message.
            throw new Exception();
         }
      }

      /// <inheritdoc/>
      public void Sleep(ulong milliseconds)
      {
         // Parallel.Wait passes its interval here, 50 ms by default, between predicate checks.
         Thread.Sleep((int)milliseconds);
      }

      /// <inheritdoc/>
      public void Wait(TimeSpan idleTime)
      {
         Thread.Sleep(idleTime);
      }

      /// <inheritdoc/>
      public void Wait(Func<bool> condition)
      {
         // Loops for as long as the condition is true and returns once it is false, rechecking
         // every 50 ms. A null condition returns at once.
         while (condition != null && condition())
         {
            Thread.Sleep(50);
         }
      }

      /// <inheritdoc/>
      public void Wait(Func<bool> condition, TimeSpan updateInterval)
      {
         // Works like the overload above, but rechecks at the caller's interval instead of 50 ms.
         while (condition != null && condition())
         {
            Thread.Sleep(updateInterval);
         }
      }

      #region Constructor

      /// <summary>
      /// Constructor.
      /// </summary>
      public ParallelExecution()
      {
         _syncRoot = new object();
         _progress = 0.0;
         _output = null;
         _result = TaskResult.None;
         _status = TaskStatus.Pending;
      }

      #endregion
   }
}
