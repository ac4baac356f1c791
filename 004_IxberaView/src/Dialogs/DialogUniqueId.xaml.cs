/*
 * Fades the dialog's MainGrid in and out, reports each finished fade through Shown and Hidden, and
 * turns text typed into InputText into an id on the model. The constructor must call
 * InitializeComponent before CreateAnimations, because the storyboards target MainGrid, which
 * exists only once the markup is loaded. Dialog and Model read the same DataContext, so Model is
 * null whenever that context is not a DialogEnterUniqueId. Show waits 0.25 s and then fades for
 * 0.25 s, so Shown fires about 0.5 s after Show; Hide starts at once and Hidden fires after 0.25
 * s.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Ixbera.Main.Binding;

namespace Ixbera.View.Dialogs
{
    public partial class DialogUniqueId : UserControl, IDialogControl
    {
        /// <summary>
        /// Private backing delegate for Shown; the custom accessors route every subscription here,
        /// so only this class can raise it.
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

        public DialogEnterUniqueId Model
        {
            get
            {
                return DataContext as DialogEnterUniqueId;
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
            // Copying the delegate first means an unsubscribe on another thread between the null
            // check and the call cannot leave a null to invoke.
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
            // Completed is hooked on the storyboard, so it fires once the whole timeline, delay
            // included, has run.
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

        }

        /// <summary>
        /// The typed id is taken once it reads as one of the id's text formats; a dialog that is
        /// being destroyed (no model left) takes nothing.
        /// </summary>
        void HandleInputTextChanged(object sender, TextChangedEventArgs e)
        {
            // Each keystroke rebuilds the id from the full text; if construction throws
            // ArgumentException, the property simply keeps its previous value.
            try
            {
                if (Model != null)
                    Model.InputIdProperty.Value = new Ixbera.Base.UniqueId(InputText.Text);
            }
            catch (ArgumentException)
            {
            }
        }

        public DialogUniqueId()
        {
            InitializeComponent();
            CreateAnimations();

            DataContextChanged += HandleDataContextChanged;
        }
    }
}
