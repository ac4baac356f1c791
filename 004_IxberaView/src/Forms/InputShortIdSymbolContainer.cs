/*
 * Shows one symbol of a short ID as a control, with IsSelected following keyboard focus so that
 * the template can highlight the active slot. A mouse press moves keyboard focus onto the control,
 * and ResetState clears the slot.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Ixbera.View.Forms
{
	/// <summary>
	/// Kapselt das Erfassen einzelner Zeichen, die zu einer kurzen ID zusammengesetzt werden.
	/// </summary>
	public class InputShortIdSymbolContainer : Control
	{
		// Dependency properties
		public static readonly DependencyProperty SymbolProperty;
		public static readonly DependencyProperty IsSelectedProperty;

		// Properties
		public string Symbol
		{
			get => (string)GetValue(SymbolProperty);
			set => SetValue(SymbolProperty, value);
		}
		public bool IsSelected
		{
			get => (bool)GetValue(IsSelectedProperty);
			set => SetValue(IsSelectedProperty, value);
		}


		/// <summary>
		/// Statisches Konstruktor
		/// </summary>
		static InputShortIdSymbolContainer()
		{
			// The symbol starts as an empty string, so an untouched slot shows nothing.
			SymbolProperty = DependencyProperty.Register(nameof(Symbol), typeof(string), typeof(InputShortIdSymbolContainer), new FrameworkPropertyMetadata(string.Empty));
			IsSelectedProperty = DependencyProperty.Register(nameof(IsSelected), typeof(bool), typeof(InputShortIdSymbolContainer), new FrameworkPropertyMetadata(false));

			DefaultStyleKeyProperty
				.OverrideMetadata(
					typeof(InputShortIdSymbolContainer),
					new FrameworkPropertyMetadata(typeof(InputShortIdSymbolContainer)));
		}

		/// <summary>
		/// Konstruktor
		/// </summary>
		public InputShortIdSymbolContainer()
		{
			// IsSelected is set from the focus events, not from clicks, so moving with the
			// keyboard also selects.
			this.GotFocus += (s, e) => { IsSelected = true; };
			this.LostFocus += (s, e) => { IsSelected = false; };

			// A click asks for keyboard focus, and GotFocus then sets IsSelected.
			this.MouseDown += (s, e) => { Keyboard.Focus(this); };
		}

		/// <summary>
		/// Clears the symbol and the selection flag, even if the control still has focus.
		/// </summary>
		public void ResetState()
		{
			Symbol = string.Empty;
			IsSelected = false;
		}
	}
}
