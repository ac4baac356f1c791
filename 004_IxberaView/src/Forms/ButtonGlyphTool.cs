/*
 * Adds nothing to ButtonBase except a default style looked up by this type.
 */
using Ixbera.View.Abstractions;
using System.Windows;

namespace Ixbera.View.Forms
{
    public class ButtonGlyphTool : ButtonBase
    {
        static ButtonGlyphTool() => DefaultStyleKeyProperty.OverrideMetadata(typeof(ButtonGlyphTool), new FrameworkPropertyMetadata(typeof(ButtonGlyphTool)));
    }
}
