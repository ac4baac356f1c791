using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace Ixbera.View.Glyphs
{
    /// <summary>
    /// <see cref="Abstractions.GlyphHotkey"/> for 'V'
    /// </summary>
    public partial class KeyV : Abstractions.GlyphHotkey
    {
        /// <summary>
        /// ctor
        /// </summary>
        public KeyV() => InitializeComponent();
    }
}
