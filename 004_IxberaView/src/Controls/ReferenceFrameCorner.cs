using System.Windows;
using System.Windows.Controls;

namespace Ixbera.View.Controls
{
    /// <summary>
    /// One corner mark of a <see cref="ReferenceFrame"/>; its look comes from the default style
    /// keyed to this type.
    /// </summary>
    public class ReferenceFrameCorner : Control
    {
        static ReferenceFrameCorner() => DefaultStyleKeyProperty.OverrideMetadata(typeof(ReferenceFrameCorner), new FrameworkPropertyMetadata(typeof(ReferenceFrameCorner)));
    }
}
