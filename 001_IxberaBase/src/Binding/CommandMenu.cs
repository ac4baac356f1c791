/*
 * Keeps an observable list of commands and re-raises each member's Executed event as its own
 * ItemExecuted, with the menu as sender.
 */
using System;
using System.Collections.ObjectModel;

namespace Ixbera.Base.Binding
{
	public class CommandMenu : Feature
	{
		public ObservableCollection<ICommand> Commands { get; }

		private EventHandler _ItemExecuted;

		public event EventHandler ItemExecuted
		{
			add => _ItemExecuted += value;
			remove => _ItemExecuted -= value;
		}

		public void AddCommand(ICommand command)
		{
			Commands.Add(command);

			command.Executed += HandleItemExecuted;
		}

		public void RemoveCommand(ICommand command)
		{
			// Unsubscribing keeps a removed command from still raising ItemExecuted; removing a
			// command that was never added leaves the list unchanged.
			Commands.Remove(command);

			command.Executed -= HandleItemExecuted;
		}

		private void HandleItemExecuted(object sender, EventArgs e)
		{
			_ItemExecuted?.Invoke(this, EventArgs.Empty);
		}

		public CommandMenu()
		{
			Commands = new ObservableCollection<ICommand>();
		}
	}
}
