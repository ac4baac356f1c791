/*
 * A command whose built-in Action flips State and then raises Toggled, so each Execute that is not
 * excluded inverts the flag once.
 */
using System;

namespace Ixbera.Base.Binding
{
	public class CommandToggle : Command, ICommandToggle
	{
		private Boolean _state;
		private EventHandler _toggled;

		public event EventHandler Toggled
		{
			add => _toggled += value;
			remove => _toggled -= value;
		}

		public Boolean State
		{
			get => _state;
			set => Set(ref _state, value, nameof(State));
		}

		public CommandToggle()
		{
			_state = false;
			_toggled = null;
			Action = delegate
			{
				this.State = !this.State;

				_toggled?.Invoke(this, EventArgs.Empty);
			};
		}
	}
}
