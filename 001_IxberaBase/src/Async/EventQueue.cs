using System;
using System.Collections.Generic;
using System.Threading;

namespace Ixbera.Base.Async
{
	/// <summary>
	/// Collects event handler calls that arrive where they cannot run, to replay them later on the
	/// thread that calls InvokeExperimental.
	/// </summary>
	public sealed class EventQueue
	{
		private readonly Queue<Action> _actions = new Queue<Action>();
		private Thread _invokingThread;

		/// <summary>
		/// The thread on which handlers may run at once.
		/// </summary>
		public Thread OwningThread { get; set; }

		/// <summary>
		/// True on the owning thread, and on the thread that runs the queue synchronously.
		/// Handlers that find it false call Defer instead.
		/// </summary>
		public bool Synchronous => Thread.CurrentThread == OwningThread || Thread.CurrentThread == _invokingThread;

		public void Defer<TArgs>(Action<object, TArgs> handler, object sender, TArgs e)
		{
			lock (_actions)
				_actions.Enqueue(() => handler(sender, e));
		}

		/// <summary>
		/// Runs the calls queued so far, in order; calls deferred meanwhile wait for the next time.
		/// With synchronous true the handlers find Synchronous true while they run.
		/// </summary>
		public void InvokeExperimental(bool synchronous)
		{
			Action[] actions;
			lock (_actions)
			{
				actions = _actions.ToArray();
				_actions.Clear();
			}
			_invokingThread = synchronous ? Thread.CurrentThread : null;
			try
			{
				foreach (var action in actions)
					action();
			}
			finally
			{
				_invokingThread = null;
			}
		}
	}
}
