/*
 * Gives the ButtonBaseUnified behavior its own default style, looked up by this type.
 */
using Ixbera.View.Abstractions;
using System.Windows;

namespace Ixbera.View.Forms
{
    public class ButtonContextMenu : ButtonBaseUnified
    {
        static ButtonContextMenu() => DefaultStyleKeyProperty.OverrideMetadata(typeof(ButtonContextMenu), new FrameworkPropertyMetadata(typeof(ButtonContextMenu)));
    }
}
