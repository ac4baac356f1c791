using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace Ixbera.View.Glyphs
{
    /// <summary>
    /// <see cref="Abstractions.GlyphHotkey"/> for 'W'
    /// </summary>
    public partial class KeyW : Abstractions.GlyphHotkey
    {
        /// <summary>
        /// ctor
        /// </summary>
        public KeyW() => InitializeComponent();
    }
}
