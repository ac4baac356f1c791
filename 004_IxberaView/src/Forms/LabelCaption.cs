/*
 * Makes this TextBlock subtype look up a theme style keyed by its own type instead of TextBlock's.
 */
using System.Windows;
using System.Windows.Controls;

namespace Ixbera.View.Forms
{
    public class LabelCaption : TextBlock
    {
        static LabelCaption()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(LabelCaption), new FrameworkPropertyMetadata(typeof(LabelCaption)));
        }
    }
}
