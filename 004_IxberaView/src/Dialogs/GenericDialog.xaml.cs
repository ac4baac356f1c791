/*
 * Fades a general-purpose dialog in and out and fits its button bar to whichever model is set as
 * DataContext. When the context changes, HandleDataContextChanged first strips the three buttons
 * of the old model's commands. It then shows and binds only those buttons whose command on the new
 * model is marked Visible, and it shows the Divider only when at least one button is shown. Fade
 * timing matches the other dialogs: Shown about 0.5 s after Show, Hidden 0.25 s after Hide.
 * InitializeComponent must come before CreateAnimations, which targets MainGrid.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Ixbera.Base.Binding;
using Ixbera.View.Elements;
using Ixbera.Main.Binding;
using Ixbera.View.Forms;

namespace Ixbera.View.Dialogs
{
    public partial class GenericDialog : UserControl, IDialogControl
    {
        /// <summary>
        /// Backing delegate for Shown; the explicit add and remove accessors forward to it, so only
        /// this class raises it.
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
        /// Null whenever the DataContext holds something other than a DialogGeneric.
        /// </summary>
        public DialogGeneric Model
        {
            get
            {
                return DataContext as DialogGeneric;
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
            // Copying to a local first keeps a concurrent unsubscribe from nulling the delegate
            // between the check and the invoke.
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

            var hideAnimation = new DoubleAnimation(1, 0, TimeSpan.FromSeconds(0.25));
            Storyboard.SetTarget(hideAnimation, MainGrid);
            Storyboard.SetTargetProperty(hideAnimation, property);

            HideAnimation = new Storyboard();
            HideAnimation.Children.Add(hideAnimation);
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
        
        void HandleDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Resetting all three buttons first matters when one DialogGeneric replaces another:
            // without it, a button the new model hides would stay visible and still bound to the
            // old command.
            if (e.OldValue is DialogGeneric)
            {
                LeftButton.Visibility = Visibility.Collapsed;
                LeftButton.DataContext = null;
                CenterButton.Visibility = Visibility.Collapsed;
                CenterButton.DataContext = null;
                RightButton.Visibility = Visibility.Collapsed;
                RightButton.DataContext = null;
            }

            // Only buttons marked Visible are turned on, each with its command as DataContext so
            // its bindings read from that command; the others are not touched here.
            if (e.NewValue is DialogGeneric newValue)
            {
                var visible = false;
                var button = newValue.ButtonBar;

                if (button.LeftButtonCommand.Visible)
                {
                    LeftButton.Visibility = Visibility.Visible;
                    LeftButton.DataContext = button.LeftButtonCommand;
                    visible = true;
                }

                if (button.CenterButtonCommand.Visible)
                {
                    CenterButton.Visibility = Visibility.Visible;
                    CenterButton.DataContext = button.CenterButtonCommand;
                    visible = true;
                }

                if (button.RightButtonCommand.Visible)
                {
                    RightButton.Visibility = Visibility.Visible;
                    RightButton.DataContext = button.RightButtonCommand;
                    visible = true;
                }

                // Example: with only the right command visible, visible ends true and the Divider
                // shows; with none visible, the Divider is collapsed.
                Divider.Visibility = visible ? Visibility.Visible : Visibility.Collapsed;
            }
        }
        
        public GenericDialog()
        {
            InitializeComponent();
            CreateAnimations();

            DataContextChanged += HandleDataContextChanged;
        }
    }
}
