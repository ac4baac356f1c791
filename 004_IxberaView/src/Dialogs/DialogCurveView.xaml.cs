using System;
using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Controls;
using Ixbera.Base;
using Ixbera.Main;
using Ixbera.Main.Binding;
using Ixbera.Main.Plotting;

namespace Ixbera.View.Dialogs
{
    /// <summary>
    /// Interaction logic for DialogCurveView.xaml
    /// </summary>
    /// <seealso cref="System.Windows.Controls.UserControl" />
    /// <seealso cref="Ixbera.View.Dialogs.IDialogControl" />
    public partial class DialogCurveView : UserControl, IDialogControl
    {
        #region Events

        /// <summary>
        /// Backing field for Shown. It stays null until a handler is added, so raising the event
        /// checks for null first.
        /// </summary>
        private EventHandler _Shown;
        public event EventHandler Shown
        {
            add { _Shown += value; }
            remove { _Shown -= value; }
        }

        private EventHandler _Hidden;
        public event EventHandler Hidden
        {
            add { _Hidden += value; }
            remove { _Hidden -= value; }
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
            // The getter returns null when DataContext is unset or is not a Dialog.
            get
            {
                return DataContext as Dialog;
            }
            set
            {
                // Setting the Dialog replaces the DataContext, so every binding in this control
                // now resolves against the new model.
                DataContext = value;
            }
        }

        /// <summary>
        /// Gets the model.
        /// </summary>
        /// <value>
        /// The model.
        /// </value>
        public Ixbera.Main.Plotting.DialogCurveView Model
        {
            get
            {
                // This returns null unless the current DataContext is this plotting model. A
                // Dialog of another type set through the Dialog property gives null here.
                return DataContext as Ixbera.Main.Plotting.DialogCurveView;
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
            // Shown is raised only when this storyboard completes. With the start delay that is
            // about 0.5 s after this call, not right away.
            ShowAnimation.Begin();
        }

        /// <summary>
        /// Hides this dialog.
        /// </summary>
        public void Hide()
        {
            // Hidden is raised about 0.25 s after this call, once the fade-out completes.
            HideAnimation.Begin();
        }

        /// <summary>
        /// Raises the show animation completed event.
        /// </summary>
        private void RaiseShowAnimationCompletedEvent()
        {
            // A new EventArgs is created on each call. Handlers run in the order they were added.
            _Shown?.Invoke(this, new EventArgs());
        }


        /// <summary>
        /// Raises the hide animation completed event.
        /// </summary>
        private void RaiseHideAnimationCompletedEvent()
        {
            _Hidden?.Invoke(this, new EventArgs());
        }

        #endregion Interface

        #region Helper methods

        /// <summary>
        /// Creates the animations.
        /// </summary>
        private void CreateAnimations()
        {
            // Both storyboards drive the same property on MainGrid. Whichever begins last takes
            // over the opacity.
            var target = new PropertyPath("Opacity");

            var ao = new DoubleAnimation();
            ao.From = 0.0d;
            ao.To = 1.0d;
            ao.Duration = new Duration(TimeSpan.FromSeconds(0.25));
            // The fade-in waits 0.25 s before starting. The grid keeps its current opacity during
            // that wait.
            ao.BeginTime = TimeSpan.FromSeconds(0.25);
            // MainGrid is only assigned by InitializeComponent, so this method must run after it.
            Storyboard.SetTarget(ao, MainGrid);
            Storyboard.SetTargetProperty(ao, target);

            ShowAnimation = new Storyboard();
            ShowAnimation.Children.Add(ao);
            ShowAnimation.Completed += HandleShowAnimationCompleted;

            var ac = new DoubleAnimation();
            ac.From = 1.0d;
            ac.To = 0.0d;
            // There is no BeginTime here, so the fade-out starts at once and lasts 0.25 s.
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
        /// Initializes a new instance of the <see cref="DialogCurveView"/> class.
        /// </summary>
        public DialogCurveView()
        {
            // This must come before CreateAnimations, because the animations target the MainGrid
            // element it creates.
            InitializeComponent();
            CreateAnimations();
        }

        #endregion Constructor

        #region Destructor

        /// <summary>
        /// Finalizes an instance of the <see cref="DialogCurveView"/> class.
        /// </summary>
        ~DialogCurveView()
        {
            // This runs on the finalizer thread when the instance is collected. It only writes a
            // log entry and releases nothing.
            Log.Report("DialogCurveView finalized.");
        }

        #endregion Destructor
    }
}
