using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Threading;

using Ixbera.Main.Binding;

namespace Ixbera.View
{
    /// <summary>
    /// Modal control of a <see cref="DialogTask"/>: name, progress bar and the task commands. The
    /// task is polled while the control is shown, so the dialog closes itself when the task ends.
    /// </summary>
    public partial class LinearTaskControl : UserControl, IDialogControl
    {
        public event EventHandler Shown;
        public event EventHandler Hidden;

        public Dialog Dialog
        {
            get => DataContext as Dialog;
            set => DataContext = value;
        }

        public DialogTask Model => DataContext as DialogTask;

        private DispatcherTimer UpdateTimer { get; }

        public void Show()
        {
            UpdateTimer.Start();
            BeginFade(1.0, Shown);
        }

        public void Hide()
        {
            UpdateTimer.Stop();
            BeginFade(0.0, Hidden);
        }

        /// <summary>
        /// Fades the content in 0.25 s and raises the given event when done.
        /// </summary>
        private void BeginFade(double opacity, EventHandler completed)
        {
            var animation = new DoubleAnimation(opacity, TimeSpan.FromSeconds(0.25));
            animation.Completed += (s, e) => completed?.Invoke(this, EventArgs.Empty);
            ContentBorder.BeginAnimation(OpacityProperty, animation);
        }

        public LinearTaskControl()
        {
            InitializeComponent();

            // Polls the task 10 times a second, as RadialTaskControl does.
            UpdateTimer = new DispatcherTimer(DispatcherPriority.Render) { Interval = TimeSpan.FromMilliseconds(100) };
            UpdateTimer.Tick += (s, e) => Model?.Update();
        }
    }
}
