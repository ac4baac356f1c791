/*
 * Base for entities that carry a hidden command which opens the entity dialog for them; the
 * command caption follows the entity's Name.
 */
using Ixbera.Base;
using Ixbera.Base.Binding;
using Ixbera.Base.Text;

namespace Ixbera.Main.Binding
{
	public abstract class PresentableEntity : Entity
    {
		public GlyphType Glyph { get; protected set; } = GlyphType.EntityView;

        public Command ShowContextPanelCommand { get; }



        public void ShowContextPanel() => Application.Instance.UserInterface.ShowEntityDialog(this);



        public PresentableEntity(UniqueId id) : base(id)
        {
            // Renames copy Name into the caption as is, while the initial caption goes through the
            // Caption extension.
            void to(object s, System.ComponentModel.PropertyChangedEventArgs e)
            {
                if (e.PropertyName == nameof(Name))
                    ShowContextPanelCommand.Caption = Name;    
            }



            var showContextPanelCommand = new Command()
            {
                Caption = base.Name.Caption(),

				Glyph = GlyphType.HeaderDetails,

                Visible = false,

				Action = ShowContextPanel,
            };

            ShowContextPanelCommand = showContextPanelCommand;
            AddFeature(showContextPanelCommand);



            PropertyChanged += to;
        }
    }
}
