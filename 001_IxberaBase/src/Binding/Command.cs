/*
 * Holds an action together with the hotkey, icon, glyph, enabled flag and requirement mask that a
 * UI binds to, and writes each property through the base Set under its own name. Execute runs the
 * action and then raises Executed, but only while the requirement mask passes the application's
 * feature check.
 */
using System;

using Ixbera.Base.Input;
using Ixbera.Base.Async;

namespace Ixbera.Base.Binding
{
	public class Command : Feature, ICommand
	{
		private EventHandler _Executed;

		private CommandAction _action;
		private Hotkey _hotkey;
		private InteractiveIcon _icon;
		private GlyphType _glyph;
		private bool _Enabled;
		private UInt64 _Requirements;

		public event EventHandler Executed
		{
			add => _Executed += value;
			remove => _Executed -= value;
		}

		public CommandAction Action
		{
			get => _action;
			set => Set(ref _action, value, nameof(Action));
		}

		public Hotkey Hotkey
		{
			get => _hotkey;
			set => Set(ref _hotkey, value, nameof(Hotkey));
		}

		public InteractiveIcon Icon
		{
			get => _icon;
			set => Set(ref _icon, value, nameof(Icon));
		}

		public GlyphType Glyph
		{
			get => _glyph;
			set => Set(ref _glyph, value, nameof(Glyph));
		}

		public bool Enabled
		{
			get => _Enabled;
			set => Set(ref _Enabled, value, nameof(Enabled));
		}

		public UInt64 Requirements
		{
			get => _Requirements;
			set => Set(ref _Requirements, value, nameof(Requirements));
		}

		/// <summary>
		/// Evaluated against Application.Instance on every read, so the result is never cached.
		/// </summary>
		public Boolean Excluded => !Application.Instance.CheckFeature(Requirements);

		public void Execute()
		{
			if (!Excluded)
			{
				// Action runs before Executed fires, and a null Action still raises Executed.
				Action?.Invoke();
				_Executed?.Invoke(this, EventArgs.Empty);
			}
		}

		public Command()
		{
			_action = null;
			_hotkey = Hotkey.None;
			_icon = null;
			_glyph = GlyphType.None;
			_Enabled = true;
			_Requirements = 0;
		}
	}
}
