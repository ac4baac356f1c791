/*
 * Shows a menu of command buttons that fades in and out, hides itself when there are no commands,
 * and shows the caption of the button under the mouse in CaptionBlock. Moving over ButtonItems
 * copies the hovered command's Caption into CaptionBlock, and leaving it clears the text. Entering
 * the menu fades the caption in after a one-second wait, and leaving it drops the caption to zero.
 * Unlike the other dialogs, this class does not implement IDialogControl and has no Dialog
 * property; Model is simply the DataContext as a CommandMenu. InitializeComponent must run before
 * both animation builders, which target MainGrid and CaptionBlock.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Ixbera.Base.Binding;
using ICommand = Ixbera.Base.Binding.ICommand;

namespace Ixbera.View.Dialogs
{
    public partial class RibbonMenuDialog : UserControl
    {
        /// <summary>
        /// Backing delegate for Shown, raised only from HandleShowAnimationCompleted.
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

        public CommandMenu Model
        {
            get
            {
                return DataContext as CommandMenu;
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

        Storyboard ShowCaptionAnimation
        {
            get;
            set;
        }

        Storyboard HideCaptionAnimation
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

        void CreateCaptionAnimations()
        {
            var fadeInProperty = new PropertyPath("Opacity");

            var showAnimation = new DoubleAnimation(0, 1, TimeSpan.FromSeconds(0.25));
            Storyboard.SetTarget(showAnimation, CaptionBlock);
            Storyboard.SetTargetProperty(showAnimation, fadeInProperty);
            // IsAdditive adds the animated 0 to 1 onto the property's base value instead of
            // replacing it.
            showAnimation.IsAdditive = true;
            // The one-second delay means a brief pass of the mouse over the menu never starts the
            // caption fade, because the leave handler replaces this storyboard before it begins.
            showAnimation.BeginTime = TimeSpan.FromSeconds(1.0);

            ShowCaptionAnimation = new Storyboard();
            ShowCaptionAnimation.Children.Add(showAnimation);

            var fadeOutAnimation = new DoubleAnimation();
            fadeOutAnimation.To = 0.0;
            // Zero duration with a one-second delay makes the caption vanish in one step a second
            // after the mouse leaves, instead of fading.
            fadeOutAnimation.Duration = new Duration(TimeSpan.Zero);
            fadeOutAnimation.BeginTime = TimeSpan.FromSeconds(1.0);

            Storyboard.SetTargetProperty(fadeOutAnimation, fadeInProperty);
            Storyboard.SetTarget(fadeOutAnimation, CaptionBlock);

            HideCaptionAnimation = new Storyboard();
            HideCaptionAnimation.Children.Add(fadeOutAnimation);
        }

        void HandleShowAnimationCompleted(object sender, EventArgs e)
        {
            _opened?.Invoke(this, EventArgs.Empty);
        }

        void HandleHideAnimationCompleted(object sender, EventArgs e)
        {
            _closed?.Invoke(this, EventArgs.Empty);
        }

        void HandleDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.OldValue is CommandMenu oldValue)
            {
                if (oldValue.Commands.Count > 0)
                    MainGrid.Visibility = Visibility.Visible;

                // Detaching from the old menu before attaching for the new one keeps exactly one
                // pair of mouse handlers on ButtonItems while a CommandMenu is the context.
                ButtonItems.MouseMove -= HandleButtonsMouseEnter;
                ButtonItems.MouseLeave -= HandleButtonsMouseLeave;
            }

            if (e.NewValue is CommandMenu newValue)
            {
                // Hidden rather than Collapsed keeps the grid's layout space while an empty menu
                // shows nothing.
                if (newValue.Commands.Count > 0)
                    MainGrid.Visibility = Visibility.Visible;
                else
                    MainGrid.Visibility = Visibility.Hidden;

                ButtonItems.MouseMove += HandleButtonsMouseEnter;
                ButtonItems.MouseLeave += HandleButtonsMouseLeave;
            }
            else
            {
                MainGrid.Visibility = Visibility.Hidden;
            }
        }

        void HandleButtonsMouseEnter(object sender, MouseEventArgs e)
        {
            // Each item is checked for the mouse; the hovered container's command supplies the
            // caption, and if none is hovered the text stays as it was.
            for (var i = 0; i < ButtonItems.Items.Count; i++)
            {
                // ContainerFromIndex gives null for an item whose container has not been
                // generated, and the cast gives null for anything that is not a ContentPresenter,
                // so the check below skips both.
                var container = ButtonItems.ItemContainerGenerator.ContainerFromIndex(i) as ContentPresenter;

                if (container != null && container.IsMouseOver)
                {
                    if (container.Content is ICommand command)
                    {
                        CaptionBlock.Text = command.Caption;
                    }
                }
            }
        }

        void HandleButtonsMouseLeave(object sender, MouseEventArgs e)
        {
            CaptionBlock.Text = string.Empty;
        }

        void HandleMenuMouseEnter(object sender, MouseEventArgs e)
        {
            // SnapshotAndReplace swaps out whichever caption storyboard is running and starts from
            // the current opacity, so quick enter and leave events never stack.
            this.BeginStoryboard(ShowCaptionAnimation, HandoffBehavior.SnapshotAndReplace);
        }

        void HandleMenuMouseLeave(object sender, MouseEventArgs e)
        {
            this.BeginStoryboard(HideCaptionAnimation, HandoffBehavior.SnapshotAndReplace);
        }

        public RibbonMenuDialog()
        {
            InitializeComponent();
            CreateAnimations();
            CreateCaptionAnimations();

            DataContextChanged += HandleDataContextChanged;
        }
    }
}
