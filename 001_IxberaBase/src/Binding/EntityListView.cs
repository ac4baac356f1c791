/*
 * Presents an IEntityList as a list of EntityListViewItem wrappers, together with a menu of
 * create, select, remove and clear commands. The constructor builds one item per existing entity,
 * and Items then stays in step through the model's insert and remove notifications. Menu commands
 * start coroutines that wait for an optional creator, selector or remover and only then change the
 * model. Changes to Push, Marking and the three strategies feed back into the items and into
 * command visibility.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;

using Ixbera.Base.Async;

namespace Ixbera.Base.Binding
{
	public sealed class EntityListView : Feature
	{
		private IEntityList Model { get; }

		public ObservableCollection<EntityListViewItem> Items { get; }

		private Action<IEntity> _Push;
		private bool _Marking;
		private EntityCreator _Creator;
		private EntitySelector _Selector;
		private EntityRemover _Remover;

		public bool Marking
		{
			get => _Marking;
			set => Set(ref _Marking, value, nameof(Marking));
		}

		public EntityCreator Creator
		{
			get => _Creator;
			set => Set(ref _Creator, value, nameof(Creator));
		}

		public EntitySelector Selector
		{
			get => _Selector;
			set => Set(ref _Selector, value, nameof(Selector));
		}

		public EntityRemover Remover
		{
			get => _Remover;
			set => Set(ref _Remover, value, nameof(Remover));
		}

		public Action<IEntity> Push
		{
			get => _Push;
			set => Set(ref _Push, value, nameof(Push));
		}

		public EntityListViewMenu Menu { get; }

		//
		// UI command methods
		//

		public void Create()
		{
			Coroutine.Run(CreateCoroutine, nameof(CreateCoroutine));
		}

		public void Select()
		{
			Coroutine.Run(SelectCoroutine, nameof(SelectCoroutine));
		}

		public void Remove()
		{
			Coroutine.Run(RemoveCoroutine, nameof(RemoveCoroutine));
		}

		public void Clear()
		{
			Coroutine.Run(ClearCoroutine, nameof(ClearCoroutine));
		}

		//
		// Private method
		//

		private void CreateItems()
		{
			foreach (var entity in Model)
			{
				var item = new EntityListViewItem(entity);

				item.Initialize(new EntityList());
				item.SelectedProperty.ToggleCommand.Visible = Marking;

				Items.Add(item);

				// This runs once per added item and rebinds every item each time; after the loop
				// the result is the same as a single call.
				this.UpdatePushAction();
			}
		}

		private void UpdatePushAction()
		{
			foreach (var item in Items)
			{
				// Each closure captures its own item, because foreach gives a fresh variable on
				// each pass, and reads Push when it runs. It replaces the action set in the item's
				// constructor.
				item.PushCommand.Action = delegate
				{
					Push?.Invoke(item.Entity);
				};
			}
		}

		private void UpdateMarking()
		{
			foreach (var item in Items)
			{
				item.SelectedProperty.ToggleCommand.Visible = Marking;
			}
		}

		private void UpdateCommands()
		{
			if (Menu.CreateCommand is Command cc)
			{
				cc.Visible = (this.Creator != null);
			}

			if (Menu.SelectCommand is Command sc)
			{
				sc.Visible = (this.Selector != null);
			}

			if (Menu.RemoveCommand is Command rc)
			{
				rc.Visible = (this.Remover != null);
			}

			// Clear uses the same remover as Remove, so both commands are shown or hidden
			// together.
			if (Menu.ClearCommand is Command lc)
			{
				lc.Visible = (this.Remover != null);
			}
		}

		//
		// Coroutines
		//

		private IEnumerator CreateCoroutine(ICoroutineExecution execution)
		{
			if (this.Creator != null)
			{
				// Waits for the creator's task before reading Entity; a null result adds nothing.
				yield return this.Creator.Begin();

				if (this.Creator.Entity != null)
				{
					Model.Add(this.Creator.Entity);
				}
			}
		}

		private IEnumerator SelectCoroutine(ICoroutineExecution execution)
		{
			if (this.Selector != null)
			{
				yield return this.Selector.Begin();

				foreach (var entity in this.Selector.Entities)
				{
					if (entity != null)
					{
						Model.Add(entity);
					}
				}
			}
		}

		private IEnumerator RemoveCoroutine(ICoroutineExecution execution)
		{
			// Without Marking the selection toggles are hidden and nothing is removed; otherwise
			// each checked item's entity is collected in display order.
			if (this.Remover != null && Marking)
			{
				var entities = new List<IEntity>();

				foreach (var item in Items)
				{
					if (item.Selected)
					{
						entities.Add(item.Entity);
					}
				}

				yield return this.Remover.Begin(entities);

				// Only a run that the remover did not cancel removes the collected entities from
				// the model.
				if (!this.Remover.Canceled)
				{
					Model.Remove(entities);
				}
			}
		}

		private IEnumerator ClearCoroutine(ICoroutineExecution execution)
		{
			if (this.Remover != null)
			{
				yield return this.Remover.Begin(Model);

				if (!this.Remover.Canceled)
				{
					Model.Clear();
				}
			}
		}

		//
		// Event handlers
		//

		private void HandleModelItemsChanged(object sender, ListItemsChangedArgs e)
		{
			switch (e.Action)
			{
				case ListItemsChangedAction.Insert:
				{
					// The model index is reused as the Items index, which holds while Items
					// mirrors the model in order as CreateItems builds it; for example, an insert
					// at index 2 becomes the third row.
					var item = new EntityListViewItem((IEntity)e.Item);

					item.Initialize(new EntityList());
					item.SelectedProperty.ToggleCommand.Visible = Marking;

					Items.Insert((Int32)e.Index, item);

					this.UpdatePushAction();

					break;
				}
				case ListItemsChangedAction.Remove:
				{
					// The item is destroyed before removal so that it unsubscribes from its
					// entity's PropertyChanged.
					Items[(Int32)e.Index].Destroy();
					Items.RemoveAt((Int32)e.Index);

					break;
				}
			}
		}

		private void HandlePropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			switch (e.PropertyName)
			{
				case nameof(Push):
					this.UpdatePushAction();
					break;
				case nameof(Marking):
					this.UpdateMarking();
					break;
				case nameof(Creator):
					this.UpdateCommands();
					break;
				case nameof(Selector):
					this.UpdateCommands();
					break;
				case nameof(Remover):
					this.UpdateCommands();
					break;
			}
		}

		public EntityListView(IEntityList model)
		{
			// Marking starts true and only the remover has a default, so UpdateCommands below
			// shows Remove and Clear but hides Create and Select.
			this._Push = delegate (IEntity entity) { Application.Instance.ShowInspectorPanel(entity); };
			this._Marking = true;
			this._Creator = null;
			this._Selector = null;
			this._Remover = new EntityRemoverDefault();

			this.Menu = new EntityListViewMenu(this);

			this.Model = model;
			this.Items = new ObservableCollection<EntityListViewItem>();

			this.CreateItems();
			this.UpdateCommands();

			// Handlers are attached last, once Items and command visibility already match the
			// initial field values.
			this.Model.ItemsChanged += this.HandleModelItemsChanged;
			this.PropertyChanged += this.HandlePropertyChanged;
		}

		~EntityListView()
		{
			foreach (var item in Items)
			{
				item.Destroy();
			}
		}
	}
}
