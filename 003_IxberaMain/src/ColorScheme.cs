/*
 * Returns an array of shades Color entries, each left at its default value.
 */
using Ixbera.Base;

namespace Ixbera.Main
{
    public class ColorScheme
    {
        public Color[] CreatePalette(ulong shades)
        {
            return new Color[shades];
        }
    }
}
