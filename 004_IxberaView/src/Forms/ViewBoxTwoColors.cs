/*
 * Declares a templated control that carries two brush properties, FirstTint and SecondTint, for
 * its template to draw with. The static constructor registers both properties and points
 * default-style lookup at this type.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Ixbera.View.Forms
{
    public class ViewBoxTwoColors : Control
    {
        /// <summary>
        /// Both properties are registered once, in the static constructor. Each defaults to one
        /// SolidColorBrush instance, cyan for the first and magenta for the second, which every
        /// control without its own value shares.
        /// </summary>
        public static readonly DependencyProperty FirstTintProperty;
        public static readonly DependencyProperty SecondTintProperty;

        public Brush FirstTint
        {
            get { return (Brush)GetValue(FirstTintProperty); }
            set { SetValue(FirstTintProperty, value); }
        }

        public Brush SecondTint
        {
            get { return (Brush)GetValue(SecondTintProperty); }
            set { SetValue(SecondTintProperty, value); }
        }

        static ViewBoxTwoColors()
        {
            // Inherits lets a value set on an ancestor flow down to descendants that set none.
            // AffectsRender makes WPF re-render when the value changes.
            FirstTintProperty = DependencyProperty.Register("FirstTint", typeof(Brush), typeof(ViewBoxTwoColors), new FrameworkPropertyMetadata(new SolidColorBrush(Colors.Cyan), FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.Inherits));
            SecondTintProperty = DependencyProperty.Register("SecondTint", typeof(Brush), typeof(ViewBoxTwoColors), new FrameworkPropertyMetadata(new SolidColorBrush(Colors.Magenta), FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.Inherits));

            DefaultStyleKeyProperty.OverrideMetadata(typeof(ViewBoxTwoColors), new FrameworkPropertyMetadata(typeof(ViewBoxTwoColors)));
        }
    }
}
