/*
 * A ButtonBaseUnified subclass that exists so XAML can give it its own default style by type.
 */
using Ixbera.View.Abstractions;
using System.Windows;

namespace Ixbera.View.Forms
{
    public class ButtonTreeGroupExpand : ButtonBaseUnified
    {
        static ButtonTreeGroupExpand() => DefaultStyleKeyProperty.OverrideMetadata(typeof(ButtonTreeGroupExpand), new FrameworkPropertyMetadata(typeof(ButtonTreeGroupExpand)));
    }
}
