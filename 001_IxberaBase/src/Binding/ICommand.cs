/*
 * Contract for a bindable command feature that Execute runs, with an action delegate, hotkey,
 * glyph, enabled and excluded flags, requirement bits and an Executed event.
 */
using System.ComponentModel;

using Ixbera.Base.Input;

namespace Ixbera.Base.Binding
{
	public interface ICommand : IFeature, IViewModel, INotifyPropertyChanged, INamedObject, IUniqueObject
	{
		event System.EventHandler Executed;

		CommandAction Action { get; set; }
		Hotkey Hotkey { get; set; }
		GlyphType Glyph { get; set; }
		bool Enabled { get; set; }
		bool Excluded { get; }
		ulong Requirements { get; set; }

		void Execute();
	}
}
