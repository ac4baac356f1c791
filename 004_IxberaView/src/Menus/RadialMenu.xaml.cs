/*
 * Shows a circular pop-up menu. Show sets the context and adds a background ellipse, a caption
 * control and one button per command, and each added child raises a counter. As each child loads,
 * its button animations are built and cached, and once every added child has loaded, all buttons
 * fly out along curves while the background grows. The circle guides from InitCircleGuides must
 * exist before Show, because the caption size, the button positions and the flight paths are all
 * read from them. Hide removes the children and resets the counters and the cached animations, so
 * the next Show starts clean.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using System;
using Ixbera.Base.Binding;
using Ixbera.View.Forms;
using MouseEventArgs = System.Windows.Input.MouseEventArgs;

namespace Ixbera.View.Menus {
	/// <summary>
	/// Interaction logic for RadialMenu.xaml
	/// </summary>
	public partial class RadialMenu : UserControl {

		/// <summary>
		/// Kept in a field so Animations.Begin can target the ellipse after it has loaded.
		/// </summary>
		private Shape _backgroundControl;
		private TextRadialMenu _textControl;

		/// <summary>
		/// Animations start only when _controlsLoaded catches up with _controlsAdded.
		/// ClearChildControls resets both to zero.
		/// </summary>
		private int _controlsAdded;
		private int _controlsLoaded;

		/// <summary>
		/// All three circles share one origin and differ only in radius: the inner circle is 0.3
		/// and the middle circle 0.8 of the outer radius.
		/// </summary>
		private Circle _innerCircle;
		private Circle _middleCircle;
		private Circle _outerCircle;

		private readonly Animations _animationHelper;

		/// <summary>
		/// Milliseconds, which gives 400 ms for button flights and background scaling and 800 ms
		/// for the background fade.
		/// </summary>
		private const double AnimationTime = 0.4 * 1000;
		private const double InnerCircleRatio = 0.3;
		private const double MiddleCircleRatio = 0.8;
		/// <summary>
		/// A button's curve bends through its own angle plus 45° and ends at its own angle plus
		/// 90°.
		/// </summary>
		private const int ControlPointDeltaAngle = 45;
		private const int EndPointDeltaAngle = 90;

		public const double DecelerationRatio = 0.3;

		public bool Active { get; private set; }




		/// <summary>
		/// The Active guard stops a second Show from adding a second set of children on top of the
		/// first.
		/// </summary>
		public void Show(object context) {

			if (!Active) {

				Active = true;
				Visibility = Visibility.Visible;
				DataContext = context;
				AddChildControls();
			}
		}

		/// <summary>
		/// Children and counters are cleared before the context is dropped, so a later Show
		/// rebuilds everything from the new context.
		/// </summary>
		public void Hide() {

			if (Active) {

				ClearChildControls();
				DataContext = null;
				Visibility = Visibility.Hidden;
				Active = false;
			}
		}




		private void OnMenuLoaded(object s, RoutedEventArgs e) {

			InitCircleGuides(ContentPanel.RenderSize);
		}

		/// <summary>
		/// Every child counts toward the total, but only buttons get animations. The last child to
		/// load starts the whole sequence.
		/// </summary>
		private void OnChildLoaded(object s, EventArgs e) {

			_controlsLoaded++;

			if (s is ButtonRadialMenu button) {

				_animationHelper.SetupAnimationOf(button);
			}

			if (_controlsLoaded == _controlsAdded) {

				_animationHelper.Begin();
			}
		}




		public RadialMenu() {

			Active = false;
			_animationHelper = new Animations(this);
			InitializeComponent();
		}

		/// <summary>
		/// For a 300×300 panel, the outer circle has radius 150 and its origin is moved from
		/// (150,150) to (100,100). The middle radius is then 120 and the inner radius 45.
		/// </summary>
		public void InitCircleGuides(Size size) {

			_outerCircle = Circle.CloneThatFitsInto(size);
			_middleCircle = _outerCircle.CloneWith(MiddleCircleRatio);
			_innerCircle = _outerCircle.CloneWith(InnerCircleRatio);
		}

		private void ClearChildControls() {

			ContentPanel.Children.Clear();
			_controlsAdded = 0;
			_controlsLoaded = 0;
			_animationHelper.Reset();
		}

		private void AddChildControls() {

			AddBackgroundControl();
			AddTextControl();
			AddButtonControls();
		}

		private void AddBackgroundControl() {

			_backgroundControl = CreateBackgroundControl();
			AddToPanel(_backgroundControl);
		}

		private Shape CreateBackgroundControl() {

			const double scale = 0.9;
			const double diameterOffset = 6; // Let it look a little nicer
			// Equals H/√2. For a height of 300 that is 212.13, giving a diameter of 2·212.13·0.9+6
			// ≈ 387.8. The ellipse starts invisible and at zero scale until BackgroundAnimation
			// runs.
			var spaceToFill = Math.Sqrt(Math.Pow(ContentPanel.RenderSize.Height, 2) / 2);

			var backgroundControl = new Ellipse {
				Width = 2 * spaceToFill * scale + diameterOffset,
				Height = 2 * spaceToFill * scale + diameterOffset,
				Fill = Theme.Current.DialogBackgroundBrush,
				Opacity = 0,
				RenderTransformOrigin = new Point(0.5, 0.5),
				RenderTransform = new ScaleTransform(0, 0)
			};

			backgroundControl.Loaded += OnChildLoaded;
			return backgroundControl;
		}

		private void AddToPanel(Shape s) {

			_controlsAdded++;

			// Centres the shape on the panel by subtracting half its own size from the panel
			// centre.
			Canvas.SetLeft(s, ContentPanel.RenderSize.Width / 2 - s.Width / 2);
			Canvas.SetTop(s, ContentPanel.RenderSize.Height / 2 - s.Height / 2);
			ContentPanel.Children.Add(s);
		}

		private void AddTextControl() {

			_textControl = CreateTextControl();
			AddToPanel(_textControl);
		}

		private TextRadialMenu CreateTextControl() {

			// Uses 0.6 of the outer diameter, for example 180 for an outer radius of 150. The −90°
			// rotation pivots around the control's top-left corner.
			var text = new TextRadialMenu {
				Width = _outerCircle.Diameter * 0.6,
				Height = _outerCircle.Diameter * 0.6,
				RenderTransform = new RotateTransform(-90)
			};

			text.Loaded += OnChildLoaded;
			return text;
		}

		private void AddToPanel(TextRadialMenu text) {

			_controlsAdded++;

			// Height and Width are swapped because, after the −90° rotation about the top-left
			// corner, the control extends right by its Height and upward by its Width. These
			// offsets therefore centre the rotated box.
			Canvas.SetLeft(text, ContentPanel.RenderSize.Width / 2 - text.Height / 2);
			Canvas.SetTop(text, ContentPanel.RenderSize.Height / 2 + text.Width / 2);
			ContentPanel.Children.Add(text);
		}

		private void AddButtonControls() {

			// Only a CommandMenu or an Entity context produces buttons. Any other context gets
			// just the background and the caption.
			if ((DataContext as CommandMenu) is CommandMenu menu) {

				var buttons = CreateButtonsFrom(menu.Commands);
				SetRotationAngleTo(buttons);
				AddToPanel(buttons);
			}
			else if ((DataContext as Entity) is Entity entity) {

				var buttons = CreateButtonsFrom(entity.Commands);
				SetRotationAngleTo(buttons);
				AddToPanel(buttons);
			}
		}

		private List<ButtonRadialMenu> CreateButtonsFrom(IEnumerable<ICommand> commands) {

			var buttons = new List<ButtonRadialMenu>();

			foreach (var command in commands) {

				var button = new ButtonRadialMenu();
				button.Loaded += OnChildLoaded;
				button.DataContext = command;
				// Each button gets its own name scope so that the fixed names registered in
				// ButtonAnimation do not clash between buttons.
				buttons.Add(button);

				// Necessary to use a ColorAnimation for AnimationButton.Path inside Animations.SetupAnimationOf
				NameScope.SetNameScope(button, new NameScope());
			}

			return buttons;
		}

		private void SetRotationAngleTo(List<ButtonRadialMenu> buttons) {

			// With four buttons the angles are 0, 90, 180 and 270. Each glyph gets the negative
			// angle to cancel the button's rotation. An empty list never enters the loop.
			var deltaAngle = 360.0 / (double)buttons.Count;

			for (var i = 0; i < buttons.Count; i++) {

				var angle = i * deltaAngle;
				buttons[i].RotationAngle = angle;
				buttons[i].GlyphRotationAngle = -angle;
			}
		}

		private void AddToPanel(List<ButtonRadialMenu> buttons) {

			foreach (var button in buttons) {

				_controlsAdded++;

				// Angle 0 points right, and because the y axis points down, larger angles move
				// clockwise on screen.
				var position = _innerCircle.GetPointOnCircumference(button.RotationAngle);
				Canvas.SetLeft(button, position.X - 50);
				Canvas.SetTop(button, position.Y - 50);
				ContentPanel.Children.Add(button);
			}
		}

		/// <summary>
		/// Shared by the nested animation classes to bind a timeline to an element and property
		/// path.
		/// </summary>
		public static void SetStoryboardTargets(Timeline animation, DependencyObject element, string propertyPath) {

			Storyboard.SetTarget(animation, element);
			Storyboard.SetTargetProperty(animation, new PropertyPath(propertyPath));
		}




		/// <summary>
		/// Holds per-show animation state. _buttons and _buttonAnimations are appended together, so
		/// equal indices always pair a button with its own storyboard.
		/// </summary>
		private class Animations {

			private readonly List<ButtonRadialMenu> _buttons;
			private readonly List<ButtonAnimation> _buttonAnimations;
			private readonly RadialMenu _menu;

			public void Begin() {

				for (var i = 0; i < _buttons.Count; i++) {

					// Passing the button as the containing object lets the storyboard resolve its
					// TargetName entries in that button's own name scope.
					_buttonAnimations[i].Animation.Begin(_buttons[i]);
				}

				// Built here rather than cached, because the background ellipse is replaced on
				// every Show.
				var backgroundAnimation = new BackgroundAnimation(_menu._backgroundControl);
				backgroundAnimation.Animation.Begin();
			}

			public void SetupAnimationOf(ButtonRadialMenu button) {

				AnimateTextOnMouseHoverOf(button);
				SetAndCacheAnimationOf(button);
			}

			public void Reset() {

				_buttons.Clear();
				_buttonAnimations.Clear();
			}

			public Animations(RadialMenu menu) {

				_menu = menu;
				_buttons = new List<ButtonRadialMenu>();
				_buttonAnimations = new List<ButtonAnimation>();
			}

			/// <summary>
			/// Only buttons bound to a Command show a caption on hover. Each button gets its own
			/// storyboards, but all of them target the one shared caption control.
			/// </summary>
			private void AnimateTextOnMouseHoverOf(ButtonRadialMenu button) {

				if ((button.DataContext as Command) is Command command) {

					var animation = new TextAnimation(_menu._textControl);

					button.MouseEnter += (s, e) => {
						_menu._textControl.Text = command.Caption;
						animation.FadeIn.Begin();
					};

					button.MouseLeave += (s, e) => {
						animation.FadeOut.Begin();
						_menu._textControl.Text = string.Empty;
					};
				}
			}

			/// <summary>
			/// For a 90° button on a 300×300 panel, the curve runs from (100,145) on the inner
			/// circle, through control point (15.1,184.9) on the middle circle at 135°, to
			/// (−50,100) on the outer circle at 180°.
			/// </summary>
			private void SetAndCacheAnimationOf(ButtonRadialMenu b) {

				b.RenderTransformOrigin = new Point(0.5, 0.5);
				// Children[0] is the ScaleTransform that ButtonAnimation grows from 0.4 to 1.
				b.RenderTransform = new TransformGroup {
					Children = {
						new ScaleTransform(0.4, 0.4),
						new RotateTransform(b.RotationAngle)
					}
				};

				var startAngle = b.RotationAngle;
				var controlAngle = b.RotationAngle + ControlPointDeltaAngle;
				var endAngle = b.RotationAngle + EndPointDeltaAngle;

				var bezierStart = _menu._innerCircle.GetPointOnCircumference(startAngle);
				var bezierControl = _menu._middleCircle.GetPointOnCircumference(controlAngle);
				var bezierEnd = _menu._outerCircle.GetPointOnCircumference(endAngle);

				_buttons.Add(b);
				_buttonAnimations.Add(new ButtonAnimation(bezierStart, bezierControl, bezierEnd, b));
			}
		}

		/// <summary>
		/// Fades the ellipse to 0.9 opacity over 800 ms and scales it from 0 to 1 over 400 ms. The
		/// transforms come from CreateBackgroundControl.
		/// </summary>
		private class BackgroundAnimation {

			public Storyboard Animation { get; private set; }

			public BackgroundAnimation(Shape shape) {

				var fade = new DoubleAnimation {
					To = 0.9,
					Duration = TimeSpan.FromMilliseconds(AnimationTime * 2),
					DecelerationRatio = DecelerationRatio
				};

				var scaleX = new DoubleAnimation {
					To = 1,
					Duration = TimeSpan.FromMilliseconds(AnimationTime),
					DecelerationRatio = DecelerationRatio
				};

				var scaleY = new DoubleAnimation {
					To = 1,
					Duration = TimeSpan.FromMilliseconds(AnimationTime),
					DecelerationRatio = DecelerationRatio
				};

				SetStoryboardTargets(fade, shape, "Opacity");
				SetStoryboardTargets(scaleX, shape, "RenderTransform.(ScaleTransform.ScaleX)");
				SetStoryboardTargets(scaleY, shape, "RenderTransform.(ScaleTransform.ScaleY)");

				Animation = new Storyboard {
					Children = { fade, scaleX, scaleY }
				};
			}
		}

		private class ButtonAnimation {

			private ButtonRadialMenu _button;

			public Storyboard Animation { get; protected set; }

			public ButtonAnimation(Point bezierStart, Point bezierControl, Point bezierEnd, ButtonRadialMenu button) {

				_button = button;
				Animation = InitAnimation(bezierStart, bezierControl, bezierEnd);
			}

			private Storyboard InitAnimation(Point bezierStart, Point bezierControl, Point bezierEnd) {

				// animate positions
				PathGeometry geometry = GetPathGeometryOf(bezierStart, bezierControl, bezierEnd);

				Storyboard animation = GetStoryboardOf(geometry);

				return animation;
			}

			private PathGeometry GetPathGeometryOf(Point start, Point control, Point end) {

				// A single quadratic segment, so each button follows one smooth arc from the inner
				// circle to the outer circle.
				var bezierSegment = new QuadraticBezierSegment(control, end, false);
				var figure = new PathFigure { StartPoint = start, Segments = { bezierSegment } };
				var geometry = new PathGeometry { Figures = { figure } };
				return geometry;
			}

			private Storyboard GetStoryboardOf(PathGeometry geometry) {

				// Creates animations for X and Y components
				var animationX = new DoubleAnimationUsingPath {
					PathGeometry = geometry,
					Duration = TimeSpan.FromMilliseconds(AnimationTime),
					Source = PathAnimationSource.X,
					DecelerationRatio = RadialMenu.DecelerationRatio
				};

				// The X and Y path animations read the same geometry, and they drive Canvas.Left
				// and Canvas.Top below.
				var animationY = new DoubleAnimationUsingPath {
					PathGeometry = geometry,
					Duration = TimeSpan.FromMilliseconds(AnimationTime),
					Source = PathAnimationSource.Y,
					DecelerationRatio = RadialMenu.DecelerationRatio
				};

				// Animation for root element: fade from transparent to opaque
				var fade = new DoubleAnimation {
					From = 0,
					To = 1,
					Duration = TimeSpan.FromMilliseconds(AnimationTime),
					DecelerationRatio = RadialMenu.DecelerationRatio
				};

				// Animation for root element: scale ScaleTransform
				var scaleX = new DoubleAnimation {
					To = 1,
					Duration = TimeSpan.FromMilliseconds(AnimationTime),
					DecelerationRatio = RadialMenu.DecelerationRatio
				};

				var scaleY = new DoubleAnimation {
					To = 1,
					Duration = TimeSpan.FromMilliseconds(AnimationTime),
					DecelerationRatio = RadialMenu.DecelerationRatio
				};

				// Animation for path in Button
				var glyphRotate = new DoubleAnimation {
					From = -45,
					To = 45,
					DecelerationRatio = RadialMenu.DecelerationRatio,
					Duration = TimeSpan.FromMilliseconds(AnimationTime)
				};

				// Animation for glyph on Button
				var glyphCounterRotate = new DoubleAnimation {
					From = _button.GlyphRotationAngle - 45,
					To = _button.GlyphRotationAngle,
					DecelerationRatio = RadialMenu.DecelerationRatio,
					Duration = TimeSpan.FromMilliseconds(AnimationTime)
				};

				// Fresh RotateTransforms are assigned and registered by name so the two rotation
				// animations can reach them through TargetName.
				_button.Path.RenderTransform = new RotateTransform(0);
				_button.Glyph.RenderTransform = new RotateTransform(0);

				// Some properties require name scope for TargetName reference
				var pathRotationName = $"pathRotationName";    // Name needs to be unique
				var glyphRotationName = $"glyphRotationName";  // Name needs to be unique, also

				_button.RegisterName(pathRotationName, _button.Path.RenderTransform);
				_button.RegisterName(glyphRotationName, _button.Glyph.RenderTransform);

				// The path turns from −45° to 45°, while the glyph turns to its counter-rotation
				// angle, ending at GlyphRotationAngle.
				Storyboard.SetTargetName(glyphRotate, pathRotationName);
				Storyboard.SetTargetProperty(glyphRotate, new PropertyPath(RotateTransform.AngleProperty));

				Storyboard.SetTargetName(glyphCounterRotate, glyphRotationName);
				Storyboard.SetTargetProperty(glyphCounterRotate, new PropertyPath(RotateTransform.AngleProperty));

				SetStoryboardTargets(animationX, _button, "(Canvas.Left)");
				SetStoryboardTargets(animationY, _button, "(Canvas.Top)");
				SetStoryboardTargets(fade, _button, "Opacity");
				// These paths assume that SetAndCacheAnimationOf already installed a
				// TransformGroup whose first child is a ScaleTransform.
				SetStoryboardTargets(scaleX, _button, "RenderTransform.Children[0].ScaleX");
				SetStoryboardTargets(scaleY, _button, "RenderTransform.Children[0].ScaleY");

				var animation = new Storyboard {
					Children = { glyphRotate, glyphCounterRotate, animationX, animationY, fade, scaleX, scaleY }
				};

				return animation;
			}
		}

		/// <summary>
		/// GetPointOnCircumference takes degrees. For example, a circle with origin (100,100) and
		/// radius 45 gives (145,100) at 0° and (100,145) at 90°.
		/// </summary>
		private struct Circle {

			public Point Origin { get; private set; }
			public double Radius { get; private set; }
			public double Diameter => Radius * 2;




			public Point GetPointOnCircumference(double angle) {

				var radians = ToRadians(angle);

				var x = Origin.X + Radius * Math.Cos(radians);
				var y = Origin.Y + Radius * Math.Sin(radians);

				return new Point(x, y);
			}

			public Circle CloneWith(double ratio) {

				return new Circle(Origin, Radius * ratio);
			}

			/// <summary>
			/// The radius is half the smaller side, and the origin moves up and left by a third of
			/// the radius from the centre of the size.
			/// </summary>
			public static Circle CloneThatFitsInto(Size size) {

				var origin = new Point(size.Width / 2, size.Height / 2);
				var radius = Math.Min(size.Width, size.Height) / 2;

				origin.Offset(-radius / 3, -radius / 3);
				return new Circle(origin, radius);
			}

			public Circle(Point origin, double radius) {

				Origin = origin;
				Radius = radius;
			}

			private static double ToRadians(double degrees) => (Math.PI / 180) * degrees;
		}

		/// <summary>
		/// Fades the caption in over 100 ms and out over 200 ms. Neither storyboard sets From, so
		/// each one starts from the caption's current opacity.
		/// </summary>
		private class TextAnimation {

			private const double FadeOutDuration = 0.2 * 1000;
			private const double FadeInDuration = 0.1 * 1000;

			private readonly FrameworkElement _element;

			public Storyboard FadeIn { get; private set; }

			public Storyboard FadeOut { get; private set; }

			public TextAnimation(TextRadialMenu element) {

				_element = element;
				InitFadeInAnimation();
				InitFadeOutAnimation();
			}

			private void InitFadeInAnimation() {

				var fadeIn = new DoubleAnimation {
					To = 1,
					Duration = TimeSpan.FromMilliseconds(FadeInDuration),
				};

				SetStoryboardTargets(fadeIn, _element, "Opacity");

				FadeIn = new Storyboard {
					Children = { fadeIn }
				};
			}

			private void InitFadeOutAnimation() {

				var fadeOut = new DoubleAnimation {
					To = 0,
					Duration = TimeSpan.FromMilliseconds(FadeOutDuration)
				};

				SetStoryboardTargets(fadeOut, _element, "Opacity");

				FadeOut = new Storyboard {
					Children = { fadeOut }
				};
			}
		}
	}
}
