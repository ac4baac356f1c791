using System;
using System.Diagnostics.CodeAnalysis;

namespace Ixbera.Base.Async
{
    /// <summary>
    /// Contains the data associated with a <see cref="CoroutineClockTickHandler"/> event.
    /// </summary>
    public sealed class CoroutineClockTickArgs: EventArgs
    {
        /// <summary>
        /// Gets the time of the last clock tick.
        /// </summary>
        public DateTime PreviousTime { get; }

        /// <summary>
        /// Gets the time between the most recent clock tick and the previous.
        /// </summary>
        public TimeSpan DeltaTime { get; }

        #region Constructor

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="previousTime">The time of the last tick</param>
        /// <param name="deltaTime">The time between the two most recent ticks.</param>
        public CoroutineClockTickArgs(DateTime previousTime, TimeSpan deltaTime)
        {
            // DeltaTime is supplied by the clock and is not recomputed from PreviousTime here.
            PreviousTime = previousTime;
            DeltaTime = deltaTime;
        }

        #endregion
    }
}
