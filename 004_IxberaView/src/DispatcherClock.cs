/*
 * Drives coroutine ticks from a WPF DispatcherTimer, so Tick handlers run on the dispatcher of the
 * thread that created the clock. Each timer tick reports the previous tick's time and the
 * wall-clock time elapsed since then, then stores the current time. The timer starts in the
 * constructor.
 */
using System;
using System.Windows.Threading;

using Ixbera.Base.Async;

namespace Ixbera.View
{
    public sealed class DispatcherClock : ICoroutineClock
    {
        private DispatcherTimer Timer { get; }
        private DateTime PreviousTime { get; set; }

        public event CoroutineClockTickHandler Tick;

        public TimeSpan Interval { get; }

        private void HandleTimerTick(object sender, EventArgs e)
        {
            var currentTime = DateTime.Now;

            var difference = currentTime - PreviousTime;
            var args = new CoroutineClockTickArgs(PreviousTime, difference);
            Tick?.Invoke(this, args);

            PreviousTime = currentTime;
        }

        public DispatcherClock(TimeSpan interval)
        {
            // Intervals of 5 ms or less, zero and negative included, become 10 ms: 5 ms turns into
            // 10 ms, while 6 ms is kept.
            if (interval.TotalMilliseconds > 5)
            {
                Interval = interval;
            }
            else
            {
                Interval = TimeSpan.FromMilliseconds(10.0);
            }

            Timer = new DispatcherTimer(DispatcherPriority.Normal);
            Timer.Interval = Interval;
            Timer.Tick += HandleTimerTick;

            PreviousTime = DateTime.Now;
            Timer.Start();
        }
    }
}
