/*
 * Fades the directory list's MainGrid in and out and raises Shown or Hidden when each fade
 * completes. The constructor calls InitializeComponent before CreateAnimations because both
 * storyboards target MainGrid from the loaded markup. Dialog and Model share the DataContext:
 * Dialog assigns it, and Model is null unless it holds the directory list model. Shown fires about
 * 0.5 s after Show (a 0.25 s delay plus a 0.25 s fade), and Hidden fires 0.25 s after Hide.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Ixbera.Main.Binding;

namespace Ixbera.View.Dialogs
{
    public partial class DirectoryListDialog : UserControl, IDialogControl
    {
        /// <summary>
        /// Backing delegate for Shown; the explicit accessors keep raising it private to this
        /// class.
        /// </summary>
        event EventHandler _opened;
        public event EventHandler Shown
        {
            add
            {
                _opened += value;
            }

            remove
            {
                _opened -= value;
            }
        }

        event EventHandler _closed;
        public event EventHandler Hidden
        {
            add
            {
                _closed += value;
            }

            remove
            {
                _closed -= value;
            }
        }

        public Dialog Dialog
        {
            get
            {
                return DataContext as Dialog;
            }
            set
            {
                DataContext = value;
            }
        }

        /// <summary>
        /// Written with the Main qualifier because the bare name would resolve to this control
        /// class, which shares the simple name.
        /// </summary>
        public Main.DirectoryListDialog Model
        {
            get
            {
                return DataContext as Main.DirectoryListDialog;
            }
        }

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
            // The local copy keeps a concurrent unsubscribe from turning the delegate null between
            // the check and the call.
            var Handler = _opened;
            Handler?.Invoke(this, new EventArgs());
        }

        void RaiseHideAnimationCompletedEvent()
        {
            var Handler = _closed;
            Handler?.Invoke(this, new EventArgs());
        }

        Storyboard ShowAnimation
        {
            get;
            set;
        }

        Storyboard HideAnimation
        {
            get;
            set;
        }

        void CreateAnimations()
        {
            var property = new PropertyPath("Opacity");

            var showAnimation = new DoubleAnimation(0, 1, TimeSpan.FromSeconds(0.25));
            Storyboard.SetTarget(showAnimation, MainGrid);
            Storyboard.SetTargetProperty(showAnimation, property);
            showAnimation.BeginTime = TimeSpan.FromSeconds(0.25);

            ShowAnimation = new Storyboard();
            ShowAnimation.Children.Add(showAnimation);
            ShowAnimation.Completed += HandleShowAnimationCompleted;

            // Unlike the show fade, this one has no delay, so the dialog starts fading the moment
            // Hide is called.
            var hideAnimation = new DoubleAnimation(1, 0, TimeSpan.FromSeconds(0.25));
            Storyboard.SetTarget(hideAnimation, MainGrid);
            Storyboard.SetTargetProperty(hideAnimation, property);

            HideAnimation = new Storyboard();
            HideAnimation.Children.Add(hideAnimation);
            // Completed is on the storyboard rather than the animation, so Hidden is raised only
            // after the fade reaches 0.
            HideAnimation.Completed += HandleHideAnimationCompleted;
        }

        void HandleSelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }

        void HandleShowAnimationCompleted(object sender, EventArgs e)
        {
            RaiseShowAnimationCompletedEvent();
        }

        void HandleHideAnimationCompleted(object sender, EventArgs e)
        {
            RaiseHideAnimationCompletedEvent();
        }

        void HandleDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {

        }

        public DirectoryListDialog()
        {
            InitializeComponent();
            CreateAnimations();

            DataContextChanged += HandleDataContextChanged;
        }
    }
}
