using System;
using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Controls;
using Ixbera.Base;
using Ixbera.Main;
using Ixbera.Main.Binding;

namespace Ixbera.View.Dialogs
{
    /// <summary>
    /// Interaction logic for DialogImageImportEditor.xaml
    /// </summary>
    /// <seealso cref="System.Windows.Controls.UserControl" />
    /// <seealso cref="Ixbera.View.Dialogs.IDialogControl" />
    public partial class DialogImageImportEditor : UserControl, IDialogControl
    {
        #region Events

        /// <summary>
        /// Occurs when this dialog control is shown.
        /// </summary>
        private EventHandler _opened;
        /// <summary>
        /// The custom accessors keep subscribers in the private _opened field, which is raised
        /// after the show storyboard completes.
        /// </summary>
        public event EventHandler Shown
        {
            add { _opened += value; }
            remove { _opened -= value; }
        }

        /// <summary>
        /// Occurs when this dialog control is hidden.
        /// </summary>
        private EventHandler _closed;
        /// <summary>
        /// Subscribers are kept in _closed, which is raised only after the hide storyboard
        /// completes.
        /// </summary>
        public event EventHandler Hidden
        {
            add { _closed += value; }
            remove { _closed -= value; }
        }

        #endregion Events

        #region Interface

        /// <summary>
        /// Gets or sets the dialog (binding model).
        /// </summary>
        /// <value>
        /// The dialog.
        /// </value>
        public Dialog Dialog
        {
            get
            {
                // This returns null whenever DataContext is not a Dialog. No separate Model
                // accessor exists for this editor.
                return DataContext as Dialog;
            }
            set
            {
                DataContext = value;
            }
        }

        /// <summary>
        /// Gets or sets the show animation.
        /// </summary>
        /// <value>
        /// The show animation.
        /// </value>
        private Storyboard ShowAnimation { get; set; }

        /// <summary>
        /// Gets or sets the hide animation.
        /// </summary>
        /// <value>
        /// The hide animation.
        /// </value>
        private Storyboard HideAnimation { get; set; }

        /// <summary>
        /// Shows this dialog.
        /// </summary>
        public void Show()
        {
            // This throws if called before the constructor has built the storyboards. Shown
            // follows about 0.5 s later: a 0.25 s delay plus a 0.25 s fade.
            ShowAnimation.Begin();
        }

        /// <summary>
        /// Hides this dialog.
        /// </summary>
        public void Hide()
        {
            // Hidden follows about 0.25 s later, after the opacity reaches zero.
            HideAnimation.Begin();
        }

        /// <summary>
        /// Raises the show animation completed event.
        /// </summary>
        private void RaiseShowAnimationCompletedEvent()
        {
            _opened?.Invoke(this, new EventArgs());
        }

        /// <summary>
        /// Raises the hide animation completed event.
        /// </summary>
        private void RaiseHideAnimationCompletedEvent()
        {
            _closed?.Invoke(this, new EventArgs());
        }

        #endregion Interface

        #region Helper methods

        /// <summary>
        /// Creates the animations.
        /// </summary>
        private void CreateAnimations()
        {
            // Both storyboards animate MainGrid's Opacity. A Begin call on one replaces the
            // other's effect on that property.
            var target = new PropertyPath("Opacity");

            var ao = new DoubleAnimation();
            ao.From = 0.0d;
            ao.To = 1.0d;
            ao.Duration = new Duration(TimeSpan.FromSeconds(0.25));
            // A 0.25 s start delay, so the fade-in ends 0.5 s after Show.
            ao.BeginTime = TimeSpan.FromSeconds(0.25);
            // MainGrid must already exist, which requires InitializeComponent to have run.
            Storyboard.SetTarget(ao, MainGrid);
            Storyboard.SetTargetProperty(ao, target);

            ShowAnimation = new Storyboard();
            ShowAnimation.Children.Add(ao);
            ShowAnimation.Completed += HandleShowAnimationCompleted;

            var ac = new DoubleAnimation();
            ac.From = 1.0d;
            ac.To = 0.0d;
            // The fade-out has no delay. It starts immediately and runs for 0.25 s.
            ac.Duration = new Duration(TimeSpan.FromSeconds(0.25));
            Storyboard.SetTarget(ac, MainGrid);
            Storyboard.SetTargetProperty(ac, target);

            HideAnimation = new Storyboard();
            HideAnimation.Children.Add(ac);
            HideAnimation.Completed += HandleHideAnimationCompleted;
        }

        /// <summary>
        /// Handles the show animation completed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void HandleShowAnimationCompleted(object sender, EventArgs e)
        {
            RaiseShowAnimationCompletedEvent();
        }

        /// <summary>
        /// Handles the hide animation completed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void HandleHideAnimationCompleted(object sender, EventArgs e)
        {
            RaiseHideAnimationCompletedEvent();
        }

        #endregion Helper methods

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="DialogImageImportEditor"/> class.
        /// </summary>
        public DialogImageImportEditor()
        {
            // The named elements exist only after this call, and CreateAnimations depends on them.
            InitializeComponent();
            CreateAnimations();
        }

        #endregion Constructor
    }
}
