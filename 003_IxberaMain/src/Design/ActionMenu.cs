/*
 * Builds the "Action" command menu with five mode toggles (inspect, select, translate, rotate,
 * scale) and keeps the modes mutually exclusive. Each toggle's command and hotkey only switches
 * its own toggle on. One shared change handler then switches the other four off, so exclusivity is
 * enforced in one place rather than in every action. Inspect starts on. The five boolean
 * properties pass straight through to the toggles' State, so setting one to true from outside goes
 * through the same handler.
 */
using System;
using System.ComponentModel;
using Ixbera.Base;
using Ixbera.Base.Binding;
using Ixbera.Base.Input;
using Ixbera.Base.Text;

namespace Ixbera.Main.Design
{
	public sealed class ActionMenu : CommandMenu
	{
		private Project Project { get; }

		public Boolean Inspect
		{
			get => InspectToggle.State;
			set => InspectToggle.State = value;
		}

		public Boolean Select
		{
			get => SelectToggle.State;
			set => SelectToggle.State = value;
		}

		public Boolean Translate
		{
			get => TranslateToggle.State;
			set => TranslateToggle.State = value;
		}

		public Boolean Rotate
		{
			get => RotateToggle.State;
			set => RotateToggle.State = value;
		}

		public Boolean Scale
		{
			get => ScaleToggle.State;
			set => ScaleToggle.State = value;
		}

		public ICommandToggle InspectToggle { get; }
		public ICommandToggle SelectToggle { get; }
		public ICommandToggle TranslateToggle { get; }
		public ICommandToggle RotateToggle { get; }
		public ICommandToggle ScaleToggle { get; }

		/// <summary>
		/// Runs for every PropertyChanged raised by any of the five toggles and ignores
		/// e.PropertyName, so any property change on a toggle that is currently on clears the other
		/// four again. Only a toggle that is on has an effect: switching one off leaves all five
		/// off rather than picking another. Change events raised by the toggles it clears come back
		/// here with a sender whose State is now false, so the nesting stops after one level.
		/// </summary>
		private void HandleToggleStateChanged(Object sender, PropertyChangedEventArgs e)
		{
			if (sender == InspectToggle)
			{
				if (InspectToggle.State)
				{
					SelectToggle.State = false;
					TranslateToggle.State = false;
					RotateToggle.State = false;
					ScaleToggle.State = false;
				}
			}
			else if (sender == SelectToggle)
			{
				if (SelectToggle.State)
				{
					InspectToggle.State = false;
					TranslateToggle.State = false;
					RotateToggle.State = false;
					ScaleToggle.State = false;
				}
			}
			else if (sender == TranslateToggle)
			{
				if (TranslateToggle.State)
				{
					InspectToggle.State = false;
					SelectToggle.State = false;
					RotateToggle.State = false;
					ScaleToggle.State = false;
				}
			}
			else if (sender == RotateToggle)
			{
				if (RotateToggle.State)
				{
					InspectToggle.State = false;
					SelectToggle.State = false;
					TranslateToggle.State = false;
					ScaleToggle.State = false;
				}
			}
			else if (sender == ScaleToggle)
			{
				if (ScaleToggle.State)
				{
					InspectToggle.State = false;
					SelectToggle.State = false;
					TranslateToggle.State = false;
					RotateToggle.State = false;
				}
			}
		}

		public ActionMenu(Project project)
		{
			Caption = "Action";
			// A null project is rejected before any toggle is built.
			Project = project ?? throw new ArgumentNullException(nameof(project));

			// Inspect is the initial mode. Its State is set in the initializer, before any handler
			// is attached, so the other toggles are not touched at that point.
			InspectToggle = new CommandToggle
			{
				Caption = Format.Caption("Inspect"),
				Description = "Toggles a mode where mouse interaction with entities opens their inspector dialog.",
				Glyph = GlyphType.DesignModeInteraction,
				Hotkey = new Hotkey("I"),
				Action = new CommandAction(() =>
				{
					// Sets the state rather than flipping it, so triggering the active mode's
					// hotkey again keeps it on. The lambda reads the InspectToggle property only
					// when it runs, after the constructor has assigned it.
					InspectToggle.State = true;
				}),
				State = true,
			};
			AddCommand(InspectToggle);

			SelectToggle = new CommandToggle
			{
				Caption = Format.Caption("Select"),
				Description = "Toggles a mode where mouse interaction with entities changes their selection state.",
				Glyph = GlyphType.DesignModeSelection,
				Hotkey = new Hotkey("C"),
				Action = new CommandAction(() =>
				{
					SelectToggle.State = true;
				}),
			};
			AddCommand(SelectToggle);

			TranslateToggle = new CommandToggle
			{
				Caption = Format.Caption("Translate"),
				Description = "Toggles a mode where mouse interaction with entities is used for movement.",
				Glyph = GlyphType.DesignModeTranslation,
				Hotkey = new Hotkey("T"),
				Action = new CommandAction(() =>
				{
					TranslateToggle.State = true;
				}),
			};
			AddCommand(TranslateToggle);

			RotateToggle = new CommandToggle
			{
				Caption = Format.Caption("Rotate"),
				Description = "Toggles a mode where mouse interaction with entities is used for rotation.",
				Glyph = GlyphType.DesignModeRotation,
				Hotkey = new Hotkey("R"),
				Action = new CommandAction(() =>
				{
					RotateToggle.State = true;
				}),
			};
			AddCommand(RotateToggle);

			ScaleToggle = new CommandToggle
			{
				Caption = Format.Caption("Scale"),
				Description = "Toggles a mode where mouse interaction with entities is used for scaling.",
				Glyph = GlyphType.DesignModeScaling,
				Hotkey = new Hotkey("S"),
				Action = new CommandAction(() =>
				{
					ScaleToggle.State = true;
				}),
			};
			AddCommand(ScaleToggle);

			// Handlers are attached only after all five toggles exist and hold their initial
			// states. Attaching earlier would let Inspect's initial State assignment reach a
			// handler that dereferences toggles that are still null.
			InspectToggle.PropertyChanged += HandleToggleStateChanged;
			SelectToggle.PropertyChanged += HandleToggleStateChanged;
			TranslateToggle.PropertyChanged += HandleToggleStateChanged;
			RotateToggle.PropertyChanged += HandleToggleStateChanged;
			ScaleToggle.PropertyChanged += HandleToggleStateChanged;
		}
	}
}
