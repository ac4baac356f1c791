/*
 * Keeps an ordered stack of dialogs in a list whose last element is the top, and raises an event
 * after each change. Push appends a dialog that names this stack as its parent, Pop takes the top
 * one off, and Remove takes out any dialog below the top. Each change builds a
 * DialogStackChangedEventArgs pair of current and previous dialogs for its handlers. Peek reads
 * the top without changing anything.
 */
namespace Ixbera.Main.Binding
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	
	public sealed class DialogStack
	{
		/// <summary>
		/// The bottom is at index 0 and the top at the last index; Push refuses duplicates, so each
		/// dialog appears at most once.
		/// </summary>
		private List<Dialog> Dialogs;
		
		private DialogStackChangedEventHandler _Pushed;
		
		private DialogStackChangedEventHandler _Popped;
		
		private DialogStackChangedEventHandler _Removed;
		
		public event DialogStackChangedEventHandler Pushed
		{
			add
			{
				_Pushed += value;
			}
			remove
			{
				_Pushed -= value;
			}
		}
		
		public event DialogStackChangedEventHandler Popped
		{
			add
			{
				_Popped += value;
			}
			remove
			{
				_Popped -= value;
			}
		}
		
		public event DialogStackChangedEventHandler Removed
		{
			add
			{
				_Removed += value;
			}
			remove
			{
				_Removed -= value;
			}
		}

		public DialogStack()
		{
			Dialogs = new List<Dialog>();
		}

		public bool Contains(Dialog dialog)
		{
			if (dialog == null)
				throw new ArgumentNullException("dialog");
			return Dialogs.Contains(dialog);
		}

		/// <exception cref="ArgumentNullException"/>
		/// <exception cref="ArgumentException"/>
		/// <exception cref="InvalidOperationException"/>
		public void Push(Dialog @dialog)
		{
			if (@dialog == null)
				throw new ArgumentNullException(nameof(@dialog));
			// A dialog can be pushed only onto the stack its Parent points at.
			if (@dialog.Parent != this)
				throw new ArgumentException("The specified dialog belongs to a different stack.", nameof(@dialog));
			if (Dialogs.Contains(@dialog))
				throw new InvalidOperationException("The specified dialog is already on the stack.");
			// Captured before Add so the args pair the new top with the dialog it covers; this is
			// null when the stack was empty.
			Dialog previous = Dialogs.Count > 0 ? Dialogs.Last() : null;
			DialogStackChangedEventArgs args = new DialogStackChangedEventArgs(@dialog, previous);
			Dialogs.Add(@dialog);
			_Pushed?.Invoke(this, args);
		}

		/// <exception cref="InvalidOperationException"/>
		public Dialog Pop()
		{
			if (Dialogs.Count == 0)
				throw new InvalidOperationException("The stack is currently empty.");
			Dialog dialog = Dialogs.Last();
			Dialogs.Remove(dialog);
			// The args carry the new top as current, or null once the stack is empty, and the
			// popped dialog as previous.
			DialogStackChangedEventArgs args = new DialogStackChangedEventArgs(Dialogs.Count > 0 ? Dialogs.Last() : null, dialog);
			_Popped?.Invoke(this, args);
			return dialog;
		}

		/// <exception cref="ArgumentNullException"/>
		/// <exception cref="ArgumentException"/>
		public void Remove(Dialog @dialog)
		{
			if (@dialog == null)
				throw new ArgumentNullException(nameof(@dialog));
			if (!Dialogs.Contains(@dialog))
				throw new ArgumentException("The specified dialog is not on the stack.", nameof(@dialog));
			// Removing the top is refused, so the top can leave only through Pop, which reports
			// the new top.
			if (@dialog == Dialogs.Last())
				throw new InvalidOperationException("The dialog is currently on top, hence pop must be used.");
			Dialogs.Remove(@dialog);
			Dialog current = Dialogs.Count > 0 ? Dialogs.Last() : null;
			DialogStackChangedEventArgs args = new DialogStackChangedEventArgs(current, current);
			_Removed?.Invoke(this, args);
		}

		public Dialog Peek()
		{
			// Unlike Pop, an empty stack yields null here rather than an exception.
			if (Dialogs.Count == 0)
				return null;
			return Dialogs.Last();
		}
	}
}
