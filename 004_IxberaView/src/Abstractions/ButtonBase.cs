/*
 * Presents an Ixbera command as a clickable templated WPF control, with the command taken from the
 * DataContext. Visual states follow the command's Enabled flag and the mouse: Base and Lock for
 * idle and disabled, Hover while over the control, Push while pressed. The command runs when the
 * left button is released over the control after being pressed there. The control listens to the
 * command's PropertyChanged, so changes to Enabled re-apply the lock state, and Loaded applies the
 * first state.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using Ixbera.Base.Binding;

using Ixbera.Main.Binding;

using ICommand = Ixbera.Base.Binding.ICommand;

namespace Ixbera.View.Abstractions
{

	public class ButtonBase : Control
	{
		static ButtonBase()
		{
			// Makes the control pick up a theme style keyed by this type, not the Control default.
			DefaultStyleKeyProperty.OverrideMetadata(typeof(ButtonBase), new FrameworkPropertyMetadata(typeof(ButtonBase)));
		}

		public ButtonBase()
		{
			DataContextChanged += HandleDataContextChanged;
			Loaded += HandleLoaded;
		}

		/// <summary>
		/// Set by a left press on an enabled command, so that a release only runs the command if
		/// the press also began on this control.
		/// </summary>
		private bool Clicking
		{
			get;
			set;
		}

		/// <summary>
		/// When the DataContext is not an ICommand, the current visual state is left unchanged.
		/// </summary>
		private void UpdateLockState()
		{
			if (DataContext is ICommand command)
			{
				if (command.Enabled)
				{
					VisualStateManager.GoToState(this, "Base", true);
				}
				else
				{
					VisualStateManager.GoToState(this, "Lock", true);
				}
			}
		}

		protected override void OnMouseEnter(MouseEventArgs e)
		{
			base.OnMouseEnter(e);

			if (DataContext is ICommand command && command.Enabled)
			{
				VisualStateManager.GoToState(this, "Hover", true);
			}
		}

		protected override void OnMouseLeave(MouseEventArgs e)
		{
			base.OnMouseEnter(e);

			if (DataContext is ICommand command && command.Enabled)
			{
				VisualStateManager.GoToState(this, "Base", true);
			}
		}

		protected override void OnMouseLeftButtonDown(System.Windows.Input.MouseButtonEventArgs e)
		{
			base.OnMouseDown(e);

			if (DataContext is ICommand command && command.Enabled)
			{
				Clicking = true;

				VisualStateManager.GoToState(this, "Push", true);
			}
		}

		protected override void OnMouseLeftButtonUp(System.Windows.Input.MouseButtonEventArgs e)
		{
			base.OnMouseDown(e);

			if (DataContext is ICommand command && command.Enabled)
			{
				// Releasing away from the control, or without a matching press, returns the
				// control to Base without running the command.
				if (IsMouseOver && Clicking)
				{
					Clicking = false;

					VisualStateManager.GoToState(this, "Hover", true);

					try
					{
						command.Execute();
					}
					catch
					{
						// Any exception from Execute is shown in a failure dialog naming the
						// command's Caption and is not rethrown.
						new DialogFailure($"An exception has been thrown while executing command [{command.Caption}].").Open();
					}
				}
				else
				{
					VisualStateManager.GoToState(this, "Base", true);
				}
			}

			// Reset on every release, so a press is never carried over into a later click.
			Clicking = false;
		}

		private void HandleContextPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == nameof(ICommand.Enabled))
			{
				UpdateLockState();
			}
		}

		private void HandleDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			if (e.OldValue is ICommand oldCommand)
			{
				// Detaching the old command stops it from changing this control's state after the
				// DataContext is replaced.
				oldCommand.PropertyChanged -= HandleContextPropertyChanged;

			}

			if (e.NewValue is ICommand newCommand)
			{
				// The state is not refreshed here; it is refreshed on Loaded or when Enabled
				// changes.
				newCommand.PropertyChanged += HandleContextPropertyChanged;
			}
		}

		private void HandleLoaded(object sender, RoutedEventArgs e)
		{
			UpdateLockState();
		}
	}

}
