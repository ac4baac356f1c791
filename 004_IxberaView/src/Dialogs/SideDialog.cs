/*
 * A templated content control for a dialog docked at a screen edge or centre. Title, Position and
 * TitleBarRadius are dependency properties whose change callbacks call a virtual hook and then
 * raise a matching event. The constructor listens to PositionChanged so the title-bar corner
 * rounding follows the position. ExecuteAnimation sets the position, then runs a fade and, for
 * edge positions, a slide through Canvas attached properties, which only move the dialog when its
 * parent is a Canvas. Four commands route back, close, details and manual actions to the
 * application's user interface or to a new process.
 */
using Ixbera.Base;
using Ixbera.Base.Binding;
using Ixbera.Base.Text;
using Ixbera.Main;
using Ixbera.Main.Binding;
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace Ixbera.View.Dialogs
{
    public class SideDialog : ContentControl
    {
        /// <summary>
        /// The change callback runs OnTitleChanged and then the TitleChanged subscribers; WPF calls
        /// it only when the effective value actually changes.
        /// </summary>
        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register( nameof( Title ), typeof( string ), typeof( SideDialog ), new FrameworkPropertyMetadata( DefaultTitle, OnTitlePropertyChanged ) );
        /// <summary>
        /// Each change re-derives TitleBarRadius through the handler the constructor attaches to
        /// PositionChanged.
        /// </summary>
        public static readonly DependencyProperty PositionProperty = DependencyProperty.Register( nameof( Position ), typeof( DialogPosition ), typeof( SideDialog ), new FrameworkPropertyMetadata( DefaultPosition, OnPositionPropertyChanged ) );
        /// <summary>
        /// Normally set by DetermineTitleBarRadius; a value set directly is overwritten on the next
        /// change of Position.
        /// </summary>
        public static readonly DependencyProperty TitleBarRadiusProperty = DependencyProperty.Register( nameof( TitleBarRadius ), typeof( CornerRadius ), typeof( SideDialog ), new FrameworkPropertyMetadata( DefaultTitleBarRadius, OnTitleBarRadiusPropertyChanged ) );

        private static readonly string DefaultTitle = null;
        private static readonly DialogPosition DefaultPosition = DialogPosition.Left;
        private static readonly CornerRadius DefaultTitleBarRadius = new CornerRadius( );

        /// <summary>
        /// Backing delegates for the custom events below; the static change callbacks invoke them
        /// after the virtual hooks.
        /// </summary>
        private DependencyPropertyChangedEventHandler _titleChanged = null;
        private DependencyPropertyChangedEventHandler _positionChanged = null;
        private DependencyPropertyChangedEventHandler _titleBarRadiusChanged = null;

        public event DependencyPropertyChangedEventHandler TitleChanged
        {
            add => _titleChanged += value;
            remove => _titleChanged -= value;
        }

        public event DependencyPropertyChangedEventHandler PositionChanged
        {
            add => _positionChanged += value;
            remove => _positionChanged -= value;
        }

        public event DependencyPropertyChangedEventHandler TitleBarRadiusChanged
        {
            add => _titleBarRadiusChanged += value;
            remove => _titleBarRadiusChanged -= value;
        }

        public string Title
        {
            get => (string)GetValue( TitleProperty );
            set => SetValue( TitleProperty, value );
        }

        public DialogPosition Position
        {
            get => (DialogPosition)GetValue( PositionProperty );
            set => SetValue( PositionProperty, value );
        }

        public CornerRadius TitleBarRadius
        {
            get => (CornerRadius)GetValue( TitleBarRadiusProperty );
            set => SetValue( TitleBarRadiusProperty, value );
        }

        public Command BackCommand { get; }
        public Command ManualCommand { get; }
        public Command DetailsCommand { get; }
        public Command CloseCommand { get; }

        /// <summary>
        /// Starts as UniqueId.Nil; no code in this class reads it.
        /// </summary>
        public UniqueId ContentId { get; set; }

        /// <summary>
        /// Plays one 0.25 second transition. Active fades opacity from 0 to 1, and any other state
        /// fades from 1 to 0. Position is assigned first, so a changed position updates the
        /// title-bar radius before the animation starts.
        /// </summary>
        public void ExecuteAnimation( DialogPosition targetPosition, DialogState targetState )
        {
            Position = targetPosition;

            string property = null;
            DoubleAnimation positionAnimation = null;

            if ( targetPosition == DialogPosition.Left )
            {
                // Example: ActualWidth 300, Active: Canvas.Left goes from -300 to 0, sliding in
                // from the left; any other state goes from 0 to -300. ActualWidth is read now, so
                // a dialog not yet measured (width 0) only fades.
                property = "(Canvas.Left)";
                positionAnimation = new DoubleAnimation
                {
                    From = targetState == DialogState.Active ? -ActualWidth : 0.0,
                    To = targetState == DialogState.Active ? 0.0 : -ActualWidth,
                    Duration = new Duration( TimeSpan.FromSeconds( 0.25 ) )
                };
            }
            else if ( targetPosition == DialogPosition.Right )
            {
                // Canvas.Right measures from the right edge, so a negative value pushes the dialog
                // off to the right; the From/To rule is the same as for Left.
                property = "(Canvas.Right)";
                positionAnimation = new DoubleAnimation
                {
                    From = targetState == DialogState.Active ? -ActualWidth : 0.0,
                    To = targetState == DialogState.Active ? 0.0 : -ActualWidth,
                    Duration = new Duration( TimeSpan.FromSeconds( 0.25 ) )
                };
            }
            else if ( targetPosition == DialogPosition.Bottom )
            {
                // Uses ActualHeight: with a height of 200, Active slides Canvas.Bottom from -200
                // to 0, rising from below the bottom edge.
                property = "(Canvas.Bottom)";
                positionAnimation = new DoubleAnimation
                {
                    From = targetState == DialogState.Active ? -ActualHeight : 0.0,
                    To = targetState == DialogState.Active ? 0.0 : -ActualHeight,
                    Duration = new Duration( TimeSpan.FromSeconds( 0.25 ) )
                };
            }

            // Center, or any other position, leaves positionAnimation null, so only the opacity
            // animation runs and the dialog does not move.
            if ( positionAnimation != null )
            {
                Storyboard.SetTarget( positionAnimation, this );
                Storyboard.SetTargetProperty( positionAnimation, new PropertyPath( property ) );
            }

            // Runs for every position and state; it shares the slide's duration, so both finish
            // together.
            DoubleAnimation opacyAnimation = new DoubleAnimation
            {
                From = targetState == DialogState.Active ? 0.0 : 1.0,
                To = targetState == DialogState.Active ? 1.0 : 0.0,
                Duration = new Duration( TimeSpan.FromSeconds( 0.25 ) )
            };

            Storyboard.SetTarget( opacyAnimation, this );
            Storyboard.SetTargetProperty( opacyAnimation, new PropertyPath( "Opacity" ) );

            Storyboard storyboard = new Storyboard
            {
                Children =
                {
                    opacyAnimation
                }
            };

            if ( positionAnimation != null )
            {
                storyboard.Children.Add( positionAnimation );
            }

            // Each call builds a new storyboard, and its animations start together.
            storyboard.Begin( );
        }

        /// <summary>
        /// Rounds only the title-bar corners away from the docked edge. Left rounds the top-right
        /// corner, Right the top-left, and Center and Bottom both top corners. CornerRadius takes
        /// top-left, top-right, bottom-right, bottom-left in that order. Any other position keeps
        /// the current radius.
        /// </summary>
        private void DetermineTitleBarRadius( )
        {
            if ( Position == DialogPosition.Left )
            {
                TitleBarRadius = new CornerRadius( 0.0, 4.0, 0.0, 0.0 );
            }
            else if ( Position == DialogPosition.Center )
            {
                TitleBarRadius = new CornerRadius( 4.0, 4.0, 0.0, 0.0 );
            }
            else if ( Position == DialogPosition.Right )
            {
                TitleBarRadius = new CornerRadius( 4.0, 0.0, 0.0, 0.0 );
            }
            else if ( Position == DialogPosition.Bottom )
            {
                TitleBarRadius = new CornerRadius( 4.0, 4.0, 0.0, 0.0 );
            }
        }

        private void Back( )
        {
            // Delegates to the application's user interface singleton; this class keeps no
            // navigation state of its own.
            Ixbera.Main.Application.Instance.UserInterface.RestoreEntityDialog( );
        }

        private void Details( )
        {
            // A DataContext that is not an IEntity, including null, makes Details do nothing.
            if ( DataContext is IEntity entity )
            {
                new DialogEntityDetails( entity ).Open( );
            }
        }

        private void Manual( )
        {
            try
            {
                // Drops the first ten characters of the DataContext's full type name, lowercases
                // the rest and turns dots into slashes to form the URL path. A null DataContext or
                // a name shorter than ten characters throws, and the catch below shows the
                // exception's message in a message box.
                string url = DataContext.GetType( ).FullName.Remove( 0, 10 ).ToLower( ).Replace( '.', '/' );
                Process.Start( $"https://manual.vendor.example/{url}" );
            }
            catch ( Exception e )
            {
                MessageBox.Show( e.Message );
            }
        }

        private void Close( )
        {
            // Closing goes through the application's user interface rather than removing this
            // control directly.
            Ixbera.Main.Application.Instance.UserInterface.CloseEntityDialog( );
        }

        /// <summary>
        /// Overridable hooks; each runs before the subscribers of the matching public event.
        /// </summary>
        protected virtual void OnTitleChanged( DependencyPropertyChangedEventArgs e )
        {

        }

        protected virtual void OnPositionChanged( DependencyPropertyChangedEventArgs e )
        {

        }

        protected virtual void OnTitleBarRadiusChanged( DependencyPropertyChangedEventArgs e )
        {

        }

        /// <summary>
        /// Static because dependency property metadata takes static callbacks; the type check
        /// routes the change to the instance that owns it.
        /// </summary>
        private static void OnTitlePropertyChanged( DependencyObject sender, DependencyPropertyChangedEventArgs e )
        {
            if ( sender is SideDialog dialog )
            {
                dialog.OnTitleChanged( e );
                dialog._titleChanged?.Invoke( sender, e );
            }
        }

        private static void OnPositionPropertyChanged( DependencyObject sender, DependencyPropertyChangedEventArgs e )
        {
            if ( sender is SideDialog dialog )
            {
                dialog.OnPositionChanged( e );
                dialog._positionChanged?.Invoke( sender, e );
            }
        }

        private static void OnTitleBarRadiusPropertyChanged( DependencyObject sender, DependencyPropertyChangedEventArgs e )
        {
            if ( sender is SideDialog dialog )
            {
                dialog.OnTitleBarRadiusChanged( e );
                dialog._titleBarRadiusChanged?.Invoke( sender, e );
            }
        }

        public SideDialog( )
        {
            ContentId = UniqueId.Nil;

            // Captions pass through Format.Caption, and each Action is a private method of this
            // instance.
            BackCommand = new Command
            {
                Caption = Format.Caption( "Back" ),
                Glyph = GlyphType.NavigateBack,
                Action = Back
            };

            ManualCommand = new Command
            {
                Caption = Format.Caption( "Manual" ),
                Glyph = GlyphType.HeaderManual,
                Action = Manual
            };

            DetailsCommand = new Command
            {
                Caption = Format.Caption( "Details" ),
                Glyph = GlyphType.HeaderDetails,
                Action = Details
            };

            CloseCommand = new Command
            {
                Caption = Format.Caption( "Close" ),
                Glyph = GlyphType.HeaderClose,
                Action = Close
            };

            // The default Position never raises a change callback, so the radius for the initial
            // position is computed once here; the handler below covers later changes.
            DetermineTitleBarRadius( );
            PositionChanged += ( s, e ) =>
            {
                DetermineTitleBarRadius( );
            };
        }

        static SideDialog( )
        {
            // Makes WPF look up the theme style keyed on SideDialog instead of the one inherited
            // from ContentControl; GeneralMenu overrides it again for its own type.
            DefaultStyleKeyProperty.OverrideMetadata( typeof( SideDialog ), new FrameworkPropertyMetadata( typeof( SideDialog ) ) );
        }
    }
}
