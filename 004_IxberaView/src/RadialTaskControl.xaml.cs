/*
 * Shows task progress as a ring of twelve white dots that fade in one by one as a DialogTask
 * model's progress rises. The whole content fades in when a model is attached and fades out when
 * progress reaches 1. The constructor builds the dots and storyboards from the control's Width and
 * Height, then subscribes to data context changes. Attaching a model hooks its progress event and
 * starts a 100 ms timer that calls the model's Update. Detaching unhooks the event, stops the
 * timer and hides every dot again.
 */
using Ixbera.Base;
using Ixbera.Base.Binding;
using Ixbera.Base.Math;
using Ixbera.Main.Binding;

using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using System.Windows.Threading;

namespace Ixbera.View
{
    public partial class RadialTaskControl : UserControl
    {
        private Ellipse[] Circles
        {
            get;
            set;
        }

        private Storyboard[] CircleStories
        {
            get;
            set;
        }

        private Storyboard GlobalFadein
        {
            get;
            set;
        }

        private Storyboard GlobalFadeout
        {
            get;
            set;
        }

        private DispatcherTimer UpdateTimer
        {
            get;
        }

        public DialogTask Model
        {
            get
            {
                return DataContext as DialogTask;
            }
        }

        private void CreateCircles()
        {
            const int circleCount = 12;
            const double circleSize = 8.0;
            // Uses the explicit Width and Height, so both must be set before this runs. For a 100
            // by 100 control the center is (50, 50) and the radius is 50 - 8 - 1 = 41.
            var center = new Point(Width * 0.5, Height * 0.5);
            var radius = Function.Min(center.X, center.Y) - circleSize - 1.0;
            Circles = new Ellipse[circleCount];
            CircleStories = new Storyboard[circleCount];
            for (int i = 0; i < Circles.Length; ++i)
            {
                Circles[i] = new Ellipse();
                ContentCanvas.Children.Add(Circles[i]);
                Circles[i].Width = circleSize;
                Circles[i].Height = circleSize;
                Circles[i].Opacity = 0.0;
                Circles[i].Fill = new SolidColorBrush(Colors.White);

                // Dot 0 sits at 30 degrees and the last dot at 360 degrees. With sine for X and
                // minus cosine for Y, the dots run clockwise from one o'clock and end at twelve
                // o'clock.
                double angle = 2.0 * System.Math.PI / Circles.Length * (i + 1);
                // Canvas Left and Top place the top-left corner, so shifting by half the size puts
                // each dot's center on the ring.
                double offset = circleSize * 0.5;
                Canvas.SetLeft(Circles[i], (center.X - offset) + Function.Sin(angle) * radius);
                Canvas.SetTop(Circles[i], (center.Y - offset) - Function.Cos(angle) * radius);

                var circleFadeinAnimation = new DoubleAnimation
                {
                    From = 0.0,
                    To = 1.0,
                    Duration = new Duration(TimeSpan.FromSeconds(0.25))
                };
                Storyboard.SetTarget(circleFadeinAnimation, Circles[i]);
                Storyboard.SetTargetProperty(circleFadeinAnimation, new PropertyPath(nameof(Opacity)));

                CircleStories[i] = new Storyboard();
                CircleStories[i].Children.Add(circleFadeinAnimation);
            }
        }

        public void ResetCircles()
        {
            // Setting Opacity alone would not hide a dot whose finished fade-in still holds it at
            // 1; stopping the storyboard drops the animated value so the local 0 shows.
            for (int i = 0; i < Circles.Length; ++i)
            {
                Circles[i].Opacity = 0.0;
                CircleStories[i].Stop();
            }
        }

        private void CreateAnimations()
        {
            var fadeinAnimation = new DoubleAnimation
            {
                From = 0.0,
                To = 1.0,
                Duration = new Duration(TimeSpan.FromSeconds(0.25))
            };
            Storyboard.SetTarget(fadeinAnimation, ContentGrid);
            Storyboard.SetTargetProperty(fadeinAnimation, new PropertyPath(nameof(Opacity)));

            GlobalFadein = new Storyboard();
            GlobalFadein.Children.Add(fadeinAnimation);

            var fadeoutAnimation = new DoubleAnimation
            {
                From = 1.0,
                To = 0.0,
                Duration = new Duration(TimeSpan.FromSeconds(0.25))
            };
            Storyboard.SetTarget(fadeoutAnimation, ContentGrid);
            Storyboard.SetTargetProperty(fadeoutAnimation, new PropertyPath(nameof(Opacity)));

            GlobalFadeout = new Storyboard();
            GlobalFadeout.Children.Add(fadeoutAnimation);
        }

        private void HandleDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The old model is detached before the new one is attached, so a swap leaves one
            // progress subscription and a running timer. Dots reset only when a DialogTask was
            // attached before.
            if (e.OldValue is DialogTask oldModel)
            {
                oldModel.ProgressProperty.ValueChanged -= HandleModelProgressChanged;
                UpdateTimer.Stop();

                ResetCircles();
            }
            if (e.NewValue is DialogTask newModel)
            {
                newModel.ProgressProperty.ValueChanged += HandleModelProgressChanged;
                UpdateTimer.Start();

                GlobalFadein.Begin();
            }
        }

        private void HandleModelProgressChanged(object sender, ValueChangedArgs<double> e)
        {
            for (int i = 0; i < Circles.Length; ++i)
            {
                // Dot i lights once progress reaches i/12. At progress 0.5, dots 0 through 6
                // qualify (6/12 = 0.5), and the loop stops at dot 7 (7/12 ≈ 0.58).
                double thresold = (double)i / Circles.Length;

                if (e.CurrentValue < thresold)
                {
                    break;
                }

                // Only dots still at exactly 0 start a fade-in, so a dot that is already fading or
                // visible is not restarted.
                if (Circles[i].Opacity == 0.0)
                {
                    CircleStories[i].Begin();
                }
            }

            // Exact comparison: the fade-out starts only when progress equals 1.0 exactly.
            if (e.CurrentValue == 1.0)
            {
                GlobalFadeout.Begin();
            }
        }

        private void HandleUpdateTimerTick(object sender, EventArgs e)
        {
            // Ticks can arrive while no DialogTask is set; the null check skips them.
            Model?.Update();
        }

        public RadialTaskControl()
        {
            InitializeComponent();
            CreateCircles();
            CreateAnimations();

            // Created here but started only when a DialogTask becomes the data context.
            UpdateTimer = new DispatcherTimer(DispatcherPriority.Render);
            UpdateTimer.Interval = TimeSpan.FromMilliseconds(100);
            UpdateTimer.Tick += HandleUpdateTimerTick;

            // Subscribed last, because the handler uses the timer, the dots and the storyboards
            // created above.
            DataContextChanged += HandleDataContextChanged;
        }
    }
}
