using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace Ixbera.View.Glyphs
{
    /// <summary>
    /// <see cref="Abstractions.GlyphHotkey"/> for 'Tab'
    /// </summary>
    public partial class KeyTab : Abstractions.GlyphHotkey
    {
        /// <summary>
        /// ctor
        /// </summary>
        public KeyTab() => InitializeComponent();
    }
}
