using System;
using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Controls;
using Ixbera.Main;
using Ixbera.Main.Binding;
using Ixbera.Main.Protection.Frontend;

namespace Ixbera.View.Dialogs
{
    /// <summary>
    /// Interaction logic for DialogLicenseProviders.xaml
    /// </summary>
    /// <seealso cref="System.Windows.Controls.UserControl" />
    /// <seealso cref="Ixbera.View.Dialogs.IDialogControl" />
    public partial class DialogLicenseProviders : UserControl, IDialogControl
    {
        #region Events

        /// <summary>
        /// Backing field for Shown. It is null when nothing is subscribed, hence the
        /// null-conditional invoke below.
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
        /// The Dialog.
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
        public Ixbera.Main.Protection.Frontend.DialogLicenseProviders Model
        {
            get
            {
                // This returns null unless DataContext is this protection frontend model. Callers
                // must handle null.
                return DataContext as Ixbera.Main.Protection.Frontend.DialogLicenseProviders;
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
            // Calling Show before the constructor finishes would throw, because the storyboard is
            // assigned there. Shown arrives about 0.5 s after this call.
            ShowAnimation.Begin();
        }

        /// <summary>
        /// Hides this dialog.
        /// </summary>
        public void Hide()
        {
            // Hidden arrives about 0.25 s after this call.
            HideAnimation.Begin();
        }

        /// <summary>
        /// Raises the show animation completed event.
        /// </summary>
        private void RaiseShowAnimationCompletedEvent()
        {
            // Raised from the storyboard's Completed callback, once per completed fade-in.
            _Shown?.Invoke(this, new System.EventArgs());
        }


        /// <summary>
        /// Raises the hide animation completed event.
        /// </summary>
        private void RaiseHideAnimationCompletedEvent()
        {
            _Hidden?.Invoke(this, new System.EventArgs());
        }

        #endregion Interface

        #region Helper methods

        /// <summary>
        /// Creates the animations.
        /// </summary>
        private void CreateAnimations()
        {
            // The show and hide animations share this Opacity path on MainGrid, so starting one
            // takes over from the other.
            var target = new PropertyPath("Opacity");

            var ao = new DoubleAnimation();
            ao.From = 0.0d;
            ao.To = 1.0d;
            ao.Duration = new Duration(TimeSpan.FromSeconds(0.25));
            // The fade-in starts 0.25 s after Begin and ends at 0.5 s.
            ao.BeginTime = TimeSpan.FromSeconds(0.25);
            // MainGrid comes from the XAML and is available only after InitializeComponent.
            Storyboard.SetTarget(ao, MainGrid);
            Storyboard.SetTargetProperty(ao, target);

            ShowAnimation = new Storyboard();
            ShowAnimation.Children.Add(ao);
            ShowAnimation.Completed += HandleShowAnimationCompleted;

            var ac = new DoubleAnimation();
            ac.From = 1.0d;
            ac.To = 0.0d;
            // The fade-out starts at once and takes 0.25 s.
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
        private void HandleShowAnimationCompleted(object sender, System.EventArgs e)
        {
            RaiseShowAnimationCompletedEvent();
        }

        /// <summary>
        /// Handles the hide animation completed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void HandleHideAnimationCompleted(object sender, System.EventArgs e)
        {
            RaiseHideAnimationCompletedEvent();
        }

        #endregion Helper methods

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="DialogLicenseProviders"/> class.
        /// </summary>
        public DialogLicenseProviders()
        {
            // This has to precede CreateAnimations, which reads MainGrid.
            InitializeComponent();
            CreateAnimations();

            // Loaded and Unloaded can fire more than once, each time the control enters or leaves
            // the visual tree.
            Loaded += HandleDialogLoaded;
            Unloaded += HandleDialogUnloaded;
        }
        #endregion Constructor

        #region Loaded/Unloaded event handler

        /// <summary>
        /// Handles the dialog loaded event.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void HandleDialogLoaded(object sender, RoutedEventArgs e)
        {
            
        }

        /// <summary>
        /// Handles the dialog unloaded event.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void HandleDialogUnloaded(object sender, RoutedEventArgs e)
        {
            
        }

        #endregion Loaded/Unloaded event handler
    }
}
