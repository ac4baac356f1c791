using System;
using System.Diagnostics.CodeAnalysis;

namespace Ixbera.Base.Async
{
    /// <summary>
    /// Provides methods for executing parallel tasks.
    /// </summary>
    public static class Parallel
    {
        #region Methods

        /// <summary>
        /// Executes the parallel function.
        /// </summary>
        /// <param name="function">The parallel function.</param>
        /// <returns>The started parallel task.</returns>
        public static ParallelTask Run(ParallelFunction function)
        {
            // Each Run or Wait call starts its task immediately and gives it an empty name.
            ParallelTask task = new ParallelTask(string.Empty, function);
            task.Execute();
            return task;
        }

        /// <summary>
        /// Executes the specified action.
        /// </summary>
        /// <param name="action">The action to be executed.</param>
        /// <returns>The started parallel task.</returns>
        public static ParallelTask Run(Action action)
        {
            // The action ignores the execution, so it cannot report progress or observe
            // cancellation.
            ParallelFunction function = execution => action();
            ParallelTask task = new ParallelTask(string.Empty, function);
            task.Execute();
            return task;
        }

        /// <summary>
        /// Suspends the thread it runs in until the specified predicate evaluates as true.
        /// </summary>
        /// <param name="predicate">The predicate.</param>
        /// <param name="interval">The update interval in milliseconds.</param>
        /// <returns>The started parallel task.</returns>
        public static ParallelTask Wait(Func<bool> predicate, ulong interval = 50)
        {
            ParallelFunction function = execution =>
            {
                while (!predicate())
                {
                    // The predicate is polled every interval milliseconds, which is 50 by default.
                    execution.Sleep(interval);
                }
            };

            ParallelTask task = new ParallelTask(string.Empty, function);
            task.Execute();
            return task;
        }

        #endregion
    }
}
