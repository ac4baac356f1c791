/*
 * Hosts the spline editor panel of a dialog with the same opacity fade used by the other dialog
 * panels. CreateAnimations runs once from the constructor after InitializeComponent. It builds a
 * delayed 0.25 s fade-in and an immediate 0.25 s fade-out on MainGrid. Show and Hide begin these
 * fades, and their Completed handlers raise Shown and Hidden through the private delegates. The
 * DataContext is read both as the Dialog and as the spline editor model, and a finalizer writes a
 * log line when the garbage collector reclaims an instance.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

using Ixbera.Base;
using Ixbera.Main.Binding;
using Ixbera.Main.Plotting;

namespace Ixbera.View.Dialogs
{
	public partial class DialogSplineEditor : UserControl, IDialogControl
	{
        #region Events

        EventHandler _Shown;
        public event EventHandler Shown
        {
            add { _Shown += value; }
            remove { _Shown -= value; }
        }

        EventHandler _Hidden;
        public event EventHandler Hidden
        {
            add { _Hidden += value; }
            remove { _Hidden -= value; }
        }

        #endregion

        #region Properties
        public Dialog Dialog
        {
            get { return this.DataContext as Dialog; }
            set { this.DataContext = value; }
        }

        /// <summary>
        /// Reads the same DataContext as Dialog and returns null whenever that context is not this
        /// model type; nothing in this panel subscribes to it.
        /// </summary>
        public Ixbera.Main.Plotting.DialogSplineEditor Model
        {
            get { return this.DataContext as Ixbera.Main.Plotting.DialogSplineEditor; }
        }
        #endregion

        #region Animations

        Storyboard ShowAnimation { get; set; }
        Storyboard HideAnimation { get; set; }

        #endregion

        #region Methods

        public void Show()
        {
            ShowAnimation.Begin();
        }

        public void Hide()
        {
            HideAnimation.Begin();
        }

        void RaiseShowAnimationCompletedEvent()
        {
            // The sender is this panel, not the storyboard, so subscribers can tell which dialog
            // control finished showing.
            _Shown?.Invoke(this, new EventArgs());
        }

        void RaiseHideAnimationCompletedEvent()
        {
            _Hidden?.Invoke(this, new EventArgs());
        }
        #endregion
        
        #region Event handlers

        void CreateAnimations()
        {
            PropertyPath opacityProperty = new PropertyPath("Opacity");

            DoubleAnimation fadeIn = new DoubleAnimation()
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
            // Completed fires after the whole 0.5 s (0.25 s delay plus 0.25 s fade), which is when
            // Shown is raised.
            ShowAnimation.Completed += HandleShowAnimationCompleted;

            DoubleAnimation fadeOut = new DoubleAnimation()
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

        void HandleShowAnimationCompleted(object sender, EventArgs e)
        {
            RaiseShowAnimationCompletedEvent();
        }

        void HandleHideAnimationCompleted(object sender, EventArgs e)
        {
            RaiseHideAnimationCompletedEvent();
        }

        #endregion

        public DialogSplineEditor()
		{
            _Shown = null;
            _Hidden = null;
            this.InitializeComponent();

            CreateAnimations();
        }

        ~DialogSplineEditor()
        {
            // Runs on the garbage collector's finalizer thread, so the log line marks when the
            // instance was reclaimed, not when the dialog was closed.
            Log.Report("DialogSplineEditor finalized.");
        }
	}
}
