using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace Ixbera.View.Glyphs
{
    /// <summary>
    /// <see cref="Abstractions.GlyphHotkey"/> for 'U'
    /// </summary>
    public partial class KeyU : Abstractions.GlyphHotkey
    {
        /// <summary>
        /// ctor
        /// </summary>
        public KeyU() => InitializeComponent();
    }
}
