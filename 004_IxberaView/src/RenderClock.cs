using System;
using Ixbera.Base.Async;
using System.Windows.Media;

namespace Ixbera.View
{
	/// <summary>
	/// Coroutine clock emitting a tick on each composite rendering event.
	/// </summary>
	public sealed class RenderClock : ICoroutineClock
	{
		public event CoroutineClockTickHandler Tick;

		/// <summary>
		/// Starts at the creation time of the clock, so the first tick reports the interval measured
		/// from construction.
		/// </summary>
		private DateTime PreviousTime { get; set; }

		/// <summary>
		/// Handles the composition target rendering event. Measures the time difference to the
		/// previous tick and emits a tick.
		/// </summary>
		private void HandleCompositionTargetRendering(object sender, EventArgs e)
		{
			var timestamp = DateTime.Now;
			var interval = timestamp - PreviousTime;

			// The tick carries the previous timestamp as its time, not the current one, together
			// with the elapsed span.
			var args = new CoroutineClockTickArgs(PreviousTime, interval);
			Tick?.Invoke(this, args);

			// Updated after handlers ran, so a handler that throws leaves the old timestamp and
			// the next interval spans both frames.
			PreviousTime = timestamp;

            // Communicate most recent clock interval

            this.Interval = interval;
		}

        /// <summary>
		/// Estimated recency time span between next and most recent tick emmitted by this clock.
		/// </summary>
		public TimeSpan Interval { get; private set; }

		/// <summary>
		/// Creates a clock instance, using the composition target rendering. Registers interval measurement.
		/// </summary>
		public RenderClock()
		{
			// Subscribing to a static event roots this instance; it is never unsubscribed, so the
			// clock keeps ticking for the process lifetime.
			PreviousTime = DateTime.Now;
			CompositionTarget.Rendering += HandleCompositionTargetRendering;
		}
	}
}
