/*
 * Fades the main grid in and out with two storyboards and reports the end of each fade through the
 * Shown and Hidden events. Show and Hide only start a storyboard, so callers learn that the dialog
 * is fully visible or fully hidden when the matching event fires. Both Dialog and Model read the
 * DataContext, so the object assigned through Dialog decides whether Model returns a value.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Ixbera.Main.Binding;

namespace Ixbera.View.Dialogs {

	public partial class DialogColorPicker : UserControl, IDialogControl {

		private EventHandler _opened;
		private EventHandler _closed;

		/// <summary>
		/// Custom accessors keep the handlers in private delegates so the storyboard Completed
		/// handlers can invoke them.
		/// </summary>
		public event EventHandler Shown { add => _opened += value; remove => _opened -= value; }
		public event EventHandler Hidden { add => _closed += value; remove => _closed -= value; }

		public Dialog Dialog { 
			get => DataContext as Dialog;
			set => DataContext = value;
		}

		/// <summary>
		/// Null unless DataContext is the Main.Binding.DialogColorPicker model.
		/// </summary>
		public Main.Binding.DialogColorPicker Model => DataContext as Main.Binding.DialogColorPicker;
		private Storyboard ShowAnimation { get; set; }
		private Storyboard HideAnimation { get; set; }

		public void Show() {

			ShowAnimation.Begin();
		}

		public void Hide() {

			HideAnimation.Begin();
		}

		private void RaiseShowAnimationCompletedEvent() {

			_opened?.Invoke(this, new EventArgs());
		}

		private void RaiseHideAnimationCompletedEvent() {

			_closed?.Invoke(this, new EventArgs());
		}

		private void CreateAnimations() {

			var opacity = new PropertyPath("Opacity");

			// The fade-in waits 0.25 s and then runs for 0.25 s, so Shown fires about 0.5 s after
			// Show. The fade-out below has no delay, so Hidden fires about 0.25 s after Hide.
			var fadeInAnimation = new DoubleAnimation {
				From = 0,
				To = 1,
				Duration = new Duration(TimeSpan.FromSeconds(0.25)),
				BeginTime = TimeSpan.FromSeconds(0.25)
			};

			Storyboard.SetTarget(fadeInAnimation, MainGrid);
			Storyboard.SetTargetProperty(fadeInAnimation, opacity);
			ShowAnimation = new Storyboard();
			ShowAnimation.Children.Add(fadeInAnimation);
			ShowAnimation.Completed += HandleShowAnimationCompleted;

			var fadeOutAnimation = new DoubleAnimation {
				From = 1,
				To = 0,
				Duration = new Duration(TimeSpan.FromSeconds(0.25))
			};

			Storyboard.SetTarget(fadeOutAnimation, MainGrid);
			Storyboard.SetTargetProperty(fadeOutAnimation, opacity);
			HideAnimation = new Storyboard();
			HideAnimation.Children.Add(fadeOutAnimation);
			HideAnimation.Completed += HandleHideAnimationCompleted;
		}

		/// <summary>
		/// Completed fires after the fade has finished, so subscribers see the grid at its final
		/// opacity.
		/// </summary>
		private void HandleShowAnimationCompleted(object sender, EventArgs e) {

			RaiseShowAnimationCompletedEvent();
		}
		
		private void HandleHideAnimationCompleted(object sender, EventArgs e) {

			RaiseHideAnimationCompletedEvent();
		}

		public DialogColorPicker() {

			_opened = null;
			_closed = null;

			// InitializeComponent has to run first because it assigns MainGrid, which both
			// storyboards target.
			InitializeComponent();
			CreateAnimations();
		}
	}
}
