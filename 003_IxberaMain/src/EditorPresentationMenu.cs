/*
 * Builds a command menu with three commands for single, double and triple viewport layouts, each
 * with a fixed English caption and its own glyph. This class assigns no Action to any of them;
 * they are exposed through public properties so other code can wire their behaviour.
 */
using Ixbera.Base.Binding;

namespace Ixbera.Main
{
    public sealed class EditorPresentationMenu : CommandMenu
    {
        public Command ShowSingleViewportCommand { get; }
        public Command ShowDoubleViewportCommand { get; }
        public Command ShowTripleViewportCommand { get; }

        /// <summary>
        /// Each command is stored in its property and then added through AddCommand, in the order
        /// single, double, triple.
        /// </summary>
        public EditorPresentationMenu()
        {
            var showSingleViewportCommand = new Command
            {
                Caption = "Single Viewport",
                Glyph = GlyphType.EditorViewportSingle
            };
            ShowSingleViewportCommand = showSingleViewportCommand;
            this.AddCommand(showSingleViewportCommand);

            var showDoubleViewportCommand = new Command
            {
                Caption = "Double Viewport",
                Glyph = GlyphType.EditorViewportDouble
            };
            ShowDoubleViewportCommand = showDoubleViewportCommand;
            this.AddCommand(showDoubleViewportCommand);

            var showTripleViewportCommand = new Command
            {
                Caption = "Triple Viewport",
                Glyph = GlyphType.EditorViewportTriple
            };
            ShowTripleViewportCommand = showTripleViewportCommand;
            this.AddCommand(showTripleViewportCommand);
        }
    }
}
