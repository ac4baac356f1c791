/*
 * Draws a slider scale from a LabeledSliderModel: long tick marks at each interval and shorter
 * subdivision ticks on DrawingCanvas, plus a value label per interval tick in LabelSpace. The
 * scale is rebuilt when the data context, the model's Minimum or Maximum, or the control's size
 * changes. While the left button is held on the slider, a label above the thumb shows the current
 * value and follows it; releasing the button hides it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using Ixbera.Base.Binding;
using Ixbera.Main.Binding;

namespace Ixbera.View.Controls
{
    public partial class LabeledSlider : UserControl
    {
        /// <summary>
        /// Fixed-point with two decimals, so 2.5 shows as "2.50" on both the scale labels and the
        /// thumb label.
        /// </summary>
        private const String ValuePrecision = "F2";
        private const Double TickLength = 9.0;
        private const Double SubTickLength = 6.0;

        private LabeledSliderModel Model
        {
            get { return this.DataContext as LabeledSliderModel; }
        }

        public LabeledSlider ()
        {
            this.InitializeComponent ();

            this.Loaded += this.HandleLoaded;
            this.DataContextChanged += this.HandleDataContextChanged;
            this.SizeChanged += this.HandleSizeChanged;

            this.AddSliderMouseEvents ();
        }

        /// <summary>
        /// Both surfaces are cleared before the null check, so losing the model leaves an empty
        /// scale.
        /// </summary>
        private void UpdateTicksAndLabels ()
        {
            this.DrawingCanvas.DeleteDrawing ();
            this.LabelSpace.Children.Clear ();

            if ( this.Model == null )
            {
                return;
            }

            this.CreateTickMarks ();
            this.CreateLabels ();
        }

        /// <summary>
        /// Example: width 200, Intervals 4, Subdivision 5 gives interval ticks at 0, 50, 100, 150,
        /// 200 and four subticks 10 apart inside each interval, such as 10, 20, 30, 40.
        /// </summary>
        private void CreateTickMarks ()
        {
            UInt64 intervalMarksCount = this.Model.Intervals + 1;
            Double intervalDistance = this.DrawingCanvas.ActualWidth / this.Model.Intervals;
            // Subdivision n splits each interval into n parts, which needs n - 1 inner ticks.
            UInt64 subTicks = (this.Model.Subdivision - 1);
            Double noDistance = intervalDistance / this.Model.Subdivision;

            this.DrawingCanvas.StartDrawing ();

            for ( UInt64 ticks = 0; ticks < intervalMarksCount; ticks++ )
            {
                Double xPos = ticks * intervalDistance;

                this.DrawingCanvas.DrawLine ( new Point ( xPos, 0.0 ), new Point ( xPos, TickLength ) );

                if ( ticks == intervalMarksCount - 1 ) // skip subticks after drawing of the last interval tick
                {
                    continue;
                }

                for ( UInt64 subticks = 0; subticks < subTicks; subticks++ )
                {
                    xPos += noDistance;

                    // Keeps rounding from placing a subtick at or past the right edge of the
                    // canvas.
                    if ( xPos < this.DrawingCanvas.ActualWidth )
                    {
                        this.DrawingCanvas.DrawLine ( new Point ( xPos, 0.0 ), new Point ( xPos, SubTickLength ) );
                    }
                }
            }

            this.DrawingCanvas.EndDrawing ();
        }

        /// <summary>
        /// One label per interval tick, placed at the same x spacing as the ticks but measured on
        /// LabelSpace's width.
        /// </summary>
        private void CreateLabels ()
        {
            UInt64 intervalLabelsCount = this.Model.Intervals + 1;
            Double intervalDistance = this.LabelSpace.ActualWidth / this.Model.Intervals;

            // Example: Minimum 0, Maximum 10, Intervals 4 gives a step of 2.5 and labels 0.00,
            // 2.50, 5.00, 7.50, 10.00; Math.Abs keeps the step positive, so labels always count up
            // from Minimum.
            Double labelStep = Math.Abs ( this.Model.Maximum - this.Model.Minimum ) / this.Model.Intervals;
            Double labelValue = this.Model.Minimum;

            for ( UInt64 i = 0; i < intervalLabelsCount; i++ )
            {
                if ( i > 0 )
                {
                    labelValue += labelStep;
                }

                FrameworkElement label = this.CreateLabel ( labelValue.ToString ( LabeledSlider.ValuePrecision ) );

                // The closure needs its own copy, since the for loop variable is shared across
                // iterations and every handler would otherwise read its final value.
                UInt64 index = i;

                // Positioned on Loaded because the label's ActualWidth is only known after layout,
                // and half of it is subtracted to center the label on its tick.
                label.Loaded += ( s, e ) =>
                {
                    Double xPos = index * intervalDistance;

                    xPos -= label.ActualWidth / 2.0;

                    Canvas.SetLeft ( label, xPos );
                    // Raised by the tick length plus one unit.
                    Canvas.SetTop ( label, -( TickLength + 1.0 ) );
                };

                this.LabelSpace.Children.Add ( label );
            }
        }

        private FrameworkElement CreateLabel ( String text )
        {
            ContentControl label = new ContentControl ();

            label.Content = new PropertyStaticText () { Value = text };
            label.VerticalContentAlignment = VerticalAlignment.Top;
            label.HorizontalContentAlignment = HorizontalAlignment.Center;

            return label;
        }

        /// <summary>
        /// Example: canvas width 200, range 0 to 10 gives 20 per unit; value 5 lands at x 100,
        /// shifted by the minimum offset and then by half the label's Width to center it over the
        /// thumb.
        /// </summary>
        private void UpdateThumbLabelPosition ()
        {
            Double perValue = this.CurrentValueCanvas.ActualWidth / ( this.Slider.Maximum - this.Slider.Minimum );

            Double xPos = this.Slider.Value * perValue;

            xPos -= this.Slider.Minimum * perValue;
            xPos -= this.CurrentValueLabel.Width / 2.0;

            Canvas.SetLeft ( this.CurrentValueLabel, xPos );
            Canvas.SetTop ( this.CurrentValueLabel, 0.0 );
        }

        /// <summary>
        /// The final true argument (handledEventsToo) lets these handlers run even when the slider
        /// has already marked the mouse events handled.
        /// </summary>
        private void AddSliderMouseEvents ()
        {
            this.Slider.AddHandler ( Control.MouseLeftButtonDownEvent, new MouseButtonEventHandler ( this.HandleSliderMouseDown ), true );
            this.Slider.AddHandler ( Control.MouseMoveEvent, new MouseEventHandler ( this.HandleSliderMouseMove ), true );
            this.Slider.AddHandler ( Control.MouseUpEvent, new MouseButtonEventHandler ( this.HandleSliderMouseUp ), true );
        }

        private void UpdateCurrentValueLabel ()
        {
            this.CurrentValueLabel.Text = this.Slider.Value.ToString ( LabeledSlider.ValuePrecision );

            this.UpdateThumbLabelPosition ();

            this.CurrentValueLabel.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// The tick pen takes its brush from the current theme when the control loads.
        /// </summary>
        private void HandleLoaded ( object sender, RoutedEventArgs e )
        {
            this.DrawingCanvas.PenBrush = Theme.Current.ContentNormalBrush;
            this.DrawingCanvas.PenThickness = 1.0;
        }

        /// <summary>
        /// Moves the Minimum and Maximum subscriptions from the old model to the new one and
        /// redraws the scale.
        /// </summary>
        private void HandleDataContextChanged ( object s, DependencyPropertyChangedEventArgs e )
        {
            if ( e.OldValue is LabeledSliderModel oldModel )
            {
                oldModel.MinimumProperty.ValueChanged -= this.HandleExtremeValuesChanged;
                oldModel.MaximumProperty.ValueChanged -= this.HandleExtremeValuesChanged;
            }

            if ( e.NewValue is LabeledSliderModel newModel )
            {
                this.Model.MinimumProperty.ValueChanged += this.HandleExtremeValuesChanged;
                this.Model.MaximumProperty.ValueChanged += this.HandleExtremeValuesChanged;
                this.UpdateTicksAndLabels ();
            }
        }

        private void HandleSliderMouseDown ( Object s, MouseButtonEventArgs e )
        {
            this.UpdateCurrentValueLabel ();
        }

        private void HandleSliderMouseMove ( Object s, MouseEventArgs e )
        {
            if ( this.Model == null )
            {
                return; // Happens in designer
            }

            if ( Mouse.LeftButton == MouseButtonState.Pressed )
            {
                this.UpdateCurrentValueLabel ();
            }
        }

        /// <summary>
        /// Hides the thumb label once the button is released.
        /// </summary>
        private void HandleSliderMouseUp ( Object s, MouseButtonEventArgs e )
        {
            if ( this.Model == null )
            {
                return; // Happens in designer
            }

            this.CurrentValueLabel.Visibility = Visibility.Hidden;
        }

        private void HandleExtremeValuesChanged ( Object sender, ValueChangedArgs<Double> e )
        {
            this.UpdateTicksAndLabels ();
        }

        private void HandleSizeChanged ( Object sender, SizeChangedEventArgs e )
        {
            this.UpdateTicksAndLabels ();
        }
    }
}
