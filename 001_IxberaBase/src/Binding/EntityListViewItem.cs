/*
 * Wraps one entity as a list row with a Selected toggle and a push command captioned with the
 * entity's name. Initialize subscribes to the entity's PropertyChanged and Destroy unsubscribes,
 * and in between a name change updates the caption.
 */
using System;
using System.ComponentModel;

namespace Ixbera.Base.Binding
{
	public sealed class EntityListViewItem : Entity
	{
		public IEntity Entity { get; }

		public bool Selected
		{
			get => this.SelectedProperty.Boolean;
			set => this.SelectedProperty.Boolean = value;
		}

		public IPropertyLogical SelectedProperty { get; }
		public ICommand PushCommand { get; }

		protected override void OnInitialize(IReadOnlyEntityList dependencies)
		{
			base.OnInitialize(dependencies);

			if (this.Entity != null)
				this.Entity.PropertyChanged += this.HandleEntityPropertyChanged;
		}

		protected override void OnDestroy()
		{
			if (this.Entity != null)
				this.Entity.PropertyChanged -= this.HandleEntityPropertyChanged;

			base.OnDestroy();
		}

		private void HandleEntityPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Checking the sender ignores events from other objects; only a Name change updates
			// the caption.
			if (sender == this.Entity && e.PropertyName == nameof(IEntity.Name))
			{
				//
				// Update the button's caption
				//

				this.PushCommand.Caption = Text.Format.Caption(this.Entity.Name);
			}
		}

		/// <summary>
		/// The wrapper's id comes from UniqueId.CreateFromPRNG rather than from the wrapped entity.
		/// </summary>
		public EntityListViewItem(IEntity entity) : base(UniqueId.CreateFromPRNG())
		{
			this.Entity = entity;
			this.AddFeature(this.SelectedProperty = new PropertyLogical() { Caption = Text.Format.Caption("Selected"), Boolean = false });
			this.AddFeature(this.PushCommand = new Command());

			// A null entity gives a row with no caption and no action.
			if (entity != null)
			{
				this.PushCommand.Caption = Text.Format.Caption(entity.Name);
				this.PushCommand.Action = delegate
				{
					Application.Instance.ShowInspectorPanel(entity);
				};
			}
		}
	}
}
