/*
 * A sealed ButtonBase for radial menus whose look is driven by a wedge-shaped Geometry and by
 * separate rotation angles for the button and its glyph, all held as dependency properties. The
 * static constructor registers the three properties, using a geometry built once by
 * CreateButtonGeometry as the default for ButtonGeometry, and then sets the default style key.
 */
using Ixbera.View.Abstractions;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Ixbera.View.Forms
{
    public sealed class ButtonRadialMenu : ButtonBase
    {
        public static readonly DependencyProperty ButtonGeometryProperty;
        public static readonly DependencyProperty RotationAngleProperty;
        public static readonly DependencyProperty GlyphRotationAngleProperty;

        public const double Dimension = 100d;

        public Geometry ButtonGeometry
        {
            get => (Geometry)GetValue(ButtonGeometryProperty);
            set => SetValue(ButtonGeometryProperty, value);
        }
        /// <summary>
        /// Both template parts are looked up by name. Each is null before the template is applied,
        /// or if the part is missing or is of another type.
        /// </summary>
        public Path Path => GetTemplateChild("Path") as Path;
        public ViewboxGlyph Glyph => GetTemplateChild("Glyph") as ViewboxGlyph;

        public double RotationAngle
        {
            get => (double)GetValue(RotationAngleProperty);
            set => SetValue(RotationAngleProperty, value);
        }
        public double GlyphRotationAngle
        {
            get => (double)GetValue(GlyphRotationAngleProperty);
            set => SetValue(GlyphRotationAngleProperty, value);
        }

        /// <summary>
        /// Traces a line from (60,0) to (100,64), a 150-radius arc to (64,100), a line to (0,60),
        /// and a 150-radius arc back to (60,0). The shape therefore fits the 100 by 100 box set by
        /// Dimension. The figure is not marked closed, but it ends where it starts.
        /// </summary>
        static Geometry CreateButtonGeometry()
        {
            Size size = new Size(150d, 150d);
            Point firstPoint = new Point(60d, 0d);
            LineSegment firstLine = new LineSegment(new Point(Dimension, 64d), true);
            ArcSegment arc = new ArcSegment(new Point(64d, Dimension), size, 0d, false, SweepDirection.Counterclockwise, true);
            LineSegment secondLine = new LineSegment(new Point(0d, 60d), true);
            ArcSegment backArc = new ArcSegment(firstPoint, size, 0d, false, SweepDirection.Clockwise, true);
            PathFigure figure = new PathFigure(firstPoint, new PathSegment[] { firstLine, arc, secondLine, backArc }, false);
            return new PathGeometry(new PathFigure[] { figure });
        }
        static ButtonRadialMenu()
        {
            // The geometry is created once here and serves as the default for every instance that
            // does not set ButtonGeometry.
            ButtonGeometryProperty = DependencyProperty.Register("ButtonGeometry", typeof(Geometry), typeof(ButtonRadialMenu), new PropertyMetadata(CreateButtonGeometry()));
            RotationAngleProperty = DependencyProperty.Register("RotationAngle", typeof(double), typeof(ButtonRadialMenu), new PropertyMetadata(0d));
            GlyphRotationAngleProperty = DependencyProperty.Register("GlyphRotationAngle", typeof(double), typeof(ButtonRadialMenu), new PropertyMetadata(0d));
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ButtonRadialMenu), new FrameworkPropertyMetadata(typeof(ButtonRadialMenu)));
        }
    }
}
