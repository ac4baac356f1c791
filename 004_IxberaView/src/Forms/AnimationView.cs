/*
 * A lookless control whose visuals come only from the default style registered for this type.
 */
using System.Windows;
using System.Windows.Controls;

namespace Ixbera.View.Forms
{
    public class AnimationView : Control
    {
        static AnimationView() => DefaultStyleKeyProperty.OverrideMetadata(typeof(AnimationView), new FrameworkPropertyMetadata(typeof(AnimationView)));
    }

}
