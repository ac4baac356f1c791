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
    /// Interaction logic for DialogProtocolCurves.xaml
    /// </summary>
    /// <seealso cref="System.Windows.Controls.UserControl" />
    /// <seealso cref="Ixbera.View.Dialogs.IDialogControl" />
    public partial class DialogProtocolCurves : UserControl, IDialogControl
    {
        #region Events

        /// <summary>
        /// Backing field for Shown. It remains null until a handler is added.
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
            get
            {
                // The getter returns null if DataContext is not a Dialog.
                return DataContext as Dialog;
            }
            set
            {
                DataContext = value;
            }
        }

        /// <summary>
        /// Gets the model.
        /// </summary>
        /// <value>
        /// The model.
        /// </value>
        public Ixbera.Main.Plotting.DialogProtocolCurves Model
        {
            get
            {
                // This returns null unless DataContext is this plotting model.
                return DataContext as Ixbera.Main.Plotting.DialogProtocolCurves;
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
            // Shown is raised about 0.5 s after this call, once the delayed fade-in completes.
            ShowAnimation.Begin();
        }

        /// <summary>
        /// Hides this dialog.
        /// </summary>
        public void Hide()
        {
            // Hidden is raised about 0.25 s after this call.
            HideAnimation.Begin();
        }

        /// <summary>
        /// Raises the show animation completed event.
        /// </summary>
        private void RaiseShowAnimationCompletedEvent()
        {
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
            // Both storyboards target MainGrid's Opacity. The one begun last governs the value.
            var target = new PropertyPath("Opacity");

            var ao = new DoubleAnimation();
            ao.From = 0.0d;
            ao.To = 1.0d;
            ao.Duration = new Duration(TimeSpan.FromSeconds(0.25));
            // The fade-in is held for 0.25 s before it starts.
            ao.BeginTime = TimeSpan.FromSeconds(0.25);
            // MainGrid is set by InitializeComponent, so this must run after it.
            Storyboard.SetTarget(ao, MainGrid);
            Storyboard.SetTargetProperty(ao, target);

            ShowAnimation = new Storyboard();
            ShowAnimation.Children.Add(ao);
            ShowAnimation.Completed += HandleShowAnimationCompleted;

            var ac = new DoubleAnimation();
            ac.From = 1.0d;
            ac.To = 0.0d;
            // There is no delay, so the grid reaches zero opacity 0.25 s after Hide.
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
        /// Initializes a new instance of the <see cref="DialogProtocolCurves"/> class.
        /// </summary>
        public DialogProtocolCurves()
        {
            // This must run first, because CreateAnimations needs MainGrid.
            InitializeComponent();
            CreateAnimations();
        }

        #endregion Constructor

        #region Destructor

        /// <summary>
        /// Finalizes an instance of the <see cref="DialogProtocolCurves"/> class.
        /// </summary>
        ~DialogProtocolCurves()
        {
            // This runs on the finalizer thread at collection and only writes a log entry.
            Log.Report("DialogProtocolCurves finalized.");
        }

        #endregion Destructor
    }
}
