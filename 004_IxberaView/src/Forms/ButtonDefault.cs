/*
 * A ButtonBase variant that exists only to pick up its own default style by type.
 */
using Ixbera.View.Abstractions;
using System.Windows;

namespace Ixbera.View.Forms
{
    public class ButtonDefault : ButtonBase
    {
        static ButtonDefault() => DefaultStyleKeyProperty.OverrideMetadata(typeof(ButtonDefault), new FrameworkPropertyMetadata(typeof(ButtonDefault)));
    }
}
