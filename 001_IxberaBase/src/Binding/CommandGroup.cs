/*
 * Binds one proxy command to several target commands. The constructor copies the first target's
 * toggle state onto the proxy when both are toggles, then points the proxy's Action at a loop that
 * executes every target in array order. Destroy clears that Action before it drops the references.
 */
using System.Collections.Generic;
using System.Linq;

namespace Ixbera.Base.Binding
{
	public sealed class CommandGroup
	{
		public ICommand Proxy { get; private set; }
		public ICommand[] Commands { get; private set; }

		public void Destroy()
		{
			this.UnsubscribeEvents();

			this.Proxy = null;
			this.Commands = null;
		}

		private void InitializeValues()
		{
			InitializeProxyState(this.Proxy, this.Commands);
		}

		private void SubscribeEvents()
		{
			this.Proxy.Action = this.ExecuteCommands;
		}

		private void UnsubscribeEvents()
		{
			this.Proxy.Action = null;
		}

		private static void InitializeProxyState(ICommand proxy, IEnumerable<ICommand> commands)
		{
			//
			// ICommand
			//

			var c = commands.First();

			//
			// CommandToggle
			//

			if (proxy is CommandToggle ts)
			{
				if (c is ICommandToggle v)
				{
					ts.State = v.State;
				}
			}
		}

		private void ExecuteCommands()
		{
			foreach (ICommand command in this.Commands)
				command.Execute();
		}

		public CommandGroup(ICommand proxy, ICommand[] commands)
		{
			this.Proxy = proxy;
			this.Commands = commands;

			this.InitializeValues();
			this.SubscribeEvents();
		}
	}
}
