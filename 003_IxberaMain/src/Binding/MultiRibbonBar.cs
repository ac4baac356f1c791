/*
 * Holds command menus, each with a toggle header, and tracks which menu is current, switching the
 * headers' on state to match.
 */
using System;
using System.Collections.ObjectModel;

using Ixbera.Base;
using Ixbera.Base.Math;
using Ixbera.Base.Binding;

namespace Ixbera.Main.Binding
{
	public sealed class MultiRibbonBar : Entity
	{
		public CommandMenu CurrentMenu
		{
			get => _CurrentMenu;
			set => SetCurrentMenu(value);
		}



		public ObservableCollection<CommandToggle> Headers { get; }

		public ObservableCollection<CommandMenu> Menus { get; }



		private CommandMenu _CurrentMenu;

		/// <summary>
		/// Null menus are ignored. Each added menu gets a header whose action selects it, and the
		/// newest menu becomes current.
		/// </summary>
		public void Add(CommandMenu menu)
		{
			if (menu == null)
				return;

			var header = new CommandToggle()
			{
				Caption = menu.Caption,

				Action = () => CurrentMenu = menu
			};

			Headers.Add(header);
			Menus.Add(menu);

			CurrentMenu = menu;
		}

		/// <summary>
		/// Headers are matched to the menu by caption, so two menus with equal captions toggle
		/// together. The menu must not be null, because its caption is read.
		/// </summary>
		private void SetCurrentMenu(CommandMenu menu)
		{
			foreach (var header in Headers)
				header.State = header.Caption.Equals(menu.Caption);


			Set(ref _CurrentMenu, menu, nameof(CurrentMenu));
		}



		public MultiRibbonBar() :
			base(UniqueId.CreateFromPRNG())
		{
			Headers = new ObservableCollection<CommandToggle>();
			Menus = new ObservableCollection<CommandMenu>();
		}
	}
}
