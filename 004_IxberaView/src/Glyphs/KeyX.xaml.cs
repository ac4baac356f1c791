using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace Ixbera.View.Glyphs
{
    /// <summary>
    /// <see cref="Abstractions.GlyphHotkey"/> for 'X'
    /// </summary>
    public partial class KeyX : Abstractions.GlyphHotkey
    {
        /// <summary>
        /// ctor
        /// </summary>
        public KeyX() => InitializeComponent();
    }
}
