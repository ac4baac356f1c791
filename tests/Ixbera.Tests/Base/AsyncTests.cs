using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;

using Ixbera.Base.Async;

using Xunit;

namespace Ixbera.Tests.Base
{
	public class AsyncTests
	{
		private sealed class ManualClock : ICoroutineClock
		{
			public event CoroutineClockTickHandler Tick;

			public TimeSpan Interval => TimeSpan.FromMilliseconds(10);

			public void Step() => Tick?.Invoke(this, new CoroutineClockTickArgs(DateTime.Now, Interval));
		}

		private static IEnumerator CountToThree(ICoroutineExecution execution)
		{
			for (int i = 1; i <= 3; i++)
			{
				execution.Progress = i / 3.0;
				yield return null;
			}
			execution.Output = "done";
			execution.Result = TaskResult.Success;
		}

		[Fact]
		public void CoroutineRunsToItsEndOnAClock()
		{
			var clock = new ManualClock();
			var task = Coroutine.Run(CountToThree, "count", clock);

			int ticks = 0;
			while (task.Status != TaskStatus.Terminated && ticks < 10)
			{
				clock.Step();
				ticks++;
			}

			Assert.Equal(4, ticks);
			Assert.Equal(1.0, task.Progress);
			Assert.Equal("done", task.Output);
			Assert.Equal(TaskResult.Success, task.Result);
		}

		[Fact]
		public void CoroutineThatThrowsEndsAsFailureAndRunsItsFinalAction()
		{
			bool finalActionRan = false;
			IEnumerator Throwing(ICoroutineExecution execution)
			{
				execution.FinalAction = () => finalActionRan = true;
				yield return null;
				throw new InvalidOperationException();
			}
			var clock = new ManualClock();
			var task = Coroutine.Run(Throwing, "throwing", clock);

			clock.Step();
			clock.Step();

			Assert.Equal(TaskStatus.Terminated, task.Status);
			Assert.Equal(TaskResult.Failure, task.Result);
			Assert.True(finalActionRan);
		}

		[Fact]
		public void AwaitRunsACoroutineAndItsSubtaskWithoutTheClockTicking()
		{
			var clock = new ManualClock();
			var inner = new CoroutineTask(CountToThree, "inner", clock);
			IEnumerator Outer(ICoroutineExecution execution)
			{
				yield return inner;
				execution.Output = inner.Output;
			}
			var outer = new CoroutineTask(Outer, "outer", clock);

			outer.Execute();
			outer.Await();

			Assert.Equal(TaskStatus.Terminated, inner.Status);
			Assert.Equal(TaskStatus.Terminated, outer.Status);
			Assert.Equal("done", outer.Output);
		}

		[Fact]
		public void CoroutineWaitingOnASubtaskCancelledBeforeItsStartEnds()
		{
			var clock = new ManualClock();
			var inner = new CoroutineTask(CountToThree, "inner", clock);
			IEnumerator Outer(ICoroutineExecution execution)
			{
				inner.Cancel();
				yield return inner;
			}
			var outer = Coroutine.Run(Outer, "outer", clock);

			for (int ticks = 0; ticks < 10 && outer.Status != TaskStatus.Terminated; ticks++)
				clock.Step();

			Assert.Equal(TaskStatus.Terminated, inner.Status);
			Assert.Equal(TaskStatus.Terminated, outer.Status);
		}

		[Fact]
		public void TaskQueueRunsAQueuedTaskAfterTheCurrentOne()
		{
			var order = new List<string>();
			var first = new ParallelTask("first", e => { Thread.Sleep(100); lock (order) order.Add("first"); });
			var second = new ParallelTask("second", e => { lock (order) order.Add("second"); });

			using (var queue = new TaskQueue())
			{
				queue.Enqueue(first);
				queue.Enqueue(second);
				Assert.Equal(TaskStatus.Pending, second.Status);

				for (int i = 0; i < 100 && second.Status != TaskStatus.Terminated; i++)
					Thread.Sleep(20);
			}

			Assert.Equal(TaskStatus.Terminated, second.Status);
			Assert.Equal(new[] { "first", "second" }, order);
		}

		[Fact]
		public void EventQueueRunsDeferredHandlersWhenInvoked()
		{
			var queue = new EventQueue();
			var handled = new List<string>();
			Action<object, string> handler = null;
			handler = (sender, e) =>
			{
				if (!queue.Synchronous)
				{
					queue.Defer(handler, sender, e);
					return;
				}
				handled.Add(e);
			};

			var worker = new Thread(() => handler(this, "from worker"));
			worker.Start();
			worker.Join();
			Assert.Empty(handled);

			queue.InvokeExperimental(true);
			Assert.Equal(new[] { "from worker" }, handled);
			Assert.False(queue.Synchronous);
		}
	}
}
