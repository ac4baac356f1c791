/*
 * Holds the state of one coroutine run (progress, output, result, status, the time of the last
 * tick and a callback for the end of the run), which the coroutine body reads and writes through
 * ICoroutineExecution while CoroutineTask drives it from clock ticks. Every settable value except
 * Iteration is read and written under one private lock object. This lets a branch routine set a
 * parent's Progress, or a caller poll Status from another thread, without overlapping a single
 * property access. A new instance starts Pending, with zero progress, no output and no result.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace Ixbera.Base.Async
{
    internal sealed class CoroutineExecution: ICoroutineExecution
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
                    // Keeps progress in the range 0 to 1. For example, a branch routine that
                    // computes 0.5 + 0.8 * 1.0 = 1.3 stores 1.0, and -0.2 would be stored as 0.0.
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

        private TimeSpan _deltaTime;
        /// <inheritdoc/>
        public TimeSpan DeltaTime
        {
            get
            {
                lock(_syncRoot)
                {
                    return _deltaTime;
                }
            }
            set
            {
                lock(_syncRoot)
                {
                    // Overwritten by CoroutineTask on every clock tick with that tick's delta, so
                    // it describes only the most recent step.
                    _deltaTime = value;
                }
            }
        }

        /// <inheritdoc/>
        public ICoroutineClock Clock { get; }

        /// <inheritdoc/>
        public ulong Iteration { get; set; }

        private Action _FinalAction;

        /// <summary>
        /// Run by CoroutineTask when the task terminates, whether its enumerator ran out, it was
        /// cancelled or a step threw. Exceptions from it are logged there and do not stop
        /// termination.
        /// </summary>
        public Action FinalAction
        {
            get
            {
                lock (_syncRoot)
                {
                    return _FinalAction;
                }
            }
            set
            {
                lock (_syncRoot)
                {
                    _FinalAction = value;
                }
            }
        }

        #region Constructor

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="clock">The coroutine clock.</param>
        public CoroutineExecution(ICoroutineClock clock)
        {
            _syncRoot = new object();
            _progress = 0.0;
            _output = null;
            _result = TaskResult.None;
            // Execute acts only on a Pending task, so this starting value is what allows the first
            // Execute to subscribe to the clock.
            _status = TaskStatus.Pending;
            _deltaTime = TimeSpan.Zero;
            _FinalAction = null;
            Clock = clock;
            Iteration = 0;
        }

        #endregion
    }
}
