/*
 * Immutable pair of a label's text and its 2D position, both set once through the constructor.
 */
#region Using Directives

using Ixbera.Base.Math;

#endregion Using Directives

namespace Ixbera.Main.Plotting
{
    public struct SplinePlotLabel
    {
        public string Text { get; }
        public Real2 Position { get; }

        public SplinePlotLabel(string text, Real2 position)
        {
            this.Text = text;
            this.Position = position;
        }
    }
}
