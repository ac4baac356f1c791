using System.Collections;

using Ixbera.Base;
using Ixbera.Base.Async;
using Ixbera.Base.Text;
using Ixbera.Base.Binding;

namespace Ixbera.Main.Binding
{
	/// <summary>
	/// <see cref="Dialog"/>s are used to interact with the user. Only the topmost (i.e. newest) dialog in a <see cref="DialogStack"/> is visible.
	/// </summary>
	public abstract class Dialog : Entity
	{
		/// <summary>
		/// A dialog is active while it is anywhere in its stack and visible only while it is on
		/// top.
		/// </summary>
		public bool Active => Parent.Contains(this);
		public bool Visible => Parent.Peek() == this;

		public DialogStack Parent { get; }

		/// <summary>
		/// Opens the dialog and returns a task that finishes on the first clock tick after the
		/// dialog leaves the stack, whoever closes it.
		/// </summary>
		public CoroutineTask  Begin(ICoroutineClock clock = null)
		{
			Open();
			return new CoroutineTask(
				WaitForCloseCoroutine,
				nameof(WaitForCloseCoroutine),
				clock ?? Application.Instance.UserInterface.DefaultClock
			);
		}

		public void Open()
		{
			// Opening or closing twice does nothing, so OnOpened and OnClosed run once per stay in
			// the stack.
			if (!Active)
			{
				Parent.Push(this);
				OnOpened();
			}
		}

		public void Close()
		{
			if (Active)
			{
				if (Visible)
				{
					// Only the top dialog is popped. A covered dialog is removed in place so the
					// dialogs above it stay in order.
					Parent.Pop();
				}
				else
				{
					Parent.Remove(this);
				}
				OnClosed();
			}
		}

		// REM: setting up the dialog e.g. subscribing to events
		protected virtual void OnOpened()
		{
		}

		// REM: breaking down the dialog e.g. unsubscribing from events
		protected virtual void OnClosed()
		{
		}

		IEnumerator WaitForCloseCoroutine(ICoroutineExecution execution)
		{
			while (Active)
			{
				yield return null;
			}
		}

		public Dialog(DialogStack parent = null) : base(UniqueId.CreateFromPRNG())
		{
			Parent = parent ?? Application.Instance.UserInterface.Dialogs;
		}
	}
}
