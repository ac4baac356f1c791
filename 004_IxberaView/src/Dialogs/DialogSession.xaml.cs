/*
 * Hosts the session panel of a dialog and animates its appearance. Show starts a storyboard that
 * waits 0.25 s and then fades MainGrid from transparent to opaque over 0.25 s. Hide fades it back
 * out over 0.25 s with no delay. Each storyboard's Completed handler raises Shown or Hidden
 * through private delegates, so subscribers are notified once the fade finishes rather than when
 * Show or Hide is called. The DataContext is read both as the Dialog and as the session model.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

using Ixbera.Main.Binding;

namespace Ixbera.View.Dialogs
{
	public partial class DialogSession : UserControl, IDialogControl
	{
		#region Events

		private EventHandler _opened;

		private EventHandler _closed;

		public event EventHandler Shown
		{
			add { _opened += value; }
			remove { _opened -= value; }
		}

		public event EventHandler Hidden
		{
			add { _closed += value; }
			remove { _closed -= value; }
		}

		#endregion

		#region Properties

		public Dialog Dialog
		{
			get => DataContext as Dialog;
			set => DataContext = value;
		}

		/// <summary>
		/// The session model is read from the same DataContext as Dialog; this panel attaches no
		/// handlers to the model.
		/// </summary>
		public Main.Protection.Frontend.DialogSession Model => DataContext as Main.Protection.Frontend.DialogSession;

		#endregion

		#region Animations

		private Storyboard ShowAnimation
		{
			get;
			set;
		}

		private Storyboard HideAnimation
		{
			get;
			set;
		}

		#endregion

		public void Show()
		{
			ShowAnimation.Begin();
		}

		public void Hide()
		{
			HideAnimation.Begin();
		}

		private void RaiseShowAnimationCompletedEvent()
		{
			_opened?.Invoke(this, new EventArgs());
		}

		private void RaiseHideAnimationCompletedEvent()
		{
			_closed?.Invoke(this, new EventArgs());
		}

        #region Event handlers

        private void CreateAnimations()
        {
	        PropertyPath opacityProperty = new PropertyPath("Opacity");

	        // Because From is fixed at 0, once this fade starts the grid drops to fully
	        // transparent whatever opacity it had before.
	        var fadeIn = new DoubleAnimation
	        {
		        From = 0.0,
		        To = 1.0,
		        Duration = new Duration(System.TimeSpan.FromSeconds(0.25)),
		        BeginTime = System.TimeSpan.FromSeconds(0.25)
	        };

	        Storyboard.SetTarget(fadeIn, MainGrid);
	        Storyboard.SetTargetProperty(fadeIn, opacityProperty);

	        ShowAnimation = new Storyboard();
	        ShowAnimation.Children.Add(fadeIn);
	        ShowAnimation.Completed += HandleShowAnimationCompleted;

	        // No BeginTime is set, so the fade-out starts at once and Hidden follows about 0.25 s
	        // after Hide.
	        var fadeOut = new DoubleAnimation
	        {
		        From = 1.0,
		        To = 0.0,
		        Duration = new Duration(System.TimeSpan.FromSeconds(0.25))
	        };

	        Storyboard.SetTarget(fadeOut, MainGrid);
	        Storyboard.SetTargetProperty(fadeOut, opacityProperty);

	        HideAnimation = new Storyboard();
	        HideAnimation.Children.Add(fadeOut);
	        HideAnimation.Completed += HandleHideAnimationCompleted;
        }

        private void HandleShowAnimationCompleted(object sender, EventArgs e)
        {
	        RaiseShowAnimationCompletedEvent();
        }

        private void HandleHideAnimationCompleted(object sender, EventArgs e)
        {
	        RaiseHideAnimationCompletedEvent();
        }
        #endregion


        public DialogSession()
		{
			_opened = null;
			_closed = null;

			InitializeComponent();

			// Runs after InitializeComponent, which assigns the MainGrid that both storyboards
			// target.
			CreateAnimations();
		}
	}
}
