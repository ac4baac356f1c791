using System.Collections.Generic;

namespace Ixbera.Base.Scripting
{
    /// <summary>
    /// Lines entered so far, oldest first; browsing moves a cursor that rests after the newest
    /// line, where the browsed text is empty.
    /// </summary>
    public sealed class ConsoleHistory : IConsoleHistory
    {
        private List<string> Lines { get; } = new List<string>();

        private int Cursor { get; set; }

        public int Count => Lines.Count;

        /// <summary>
        /// Blank lines and a repeat of the newest line are not added. The view is reset.
        /// </summary>
        public void Append(string line)
        {
            if (!string.IsNullOrWhiteSpace(line) && (Lines.Count == 0 || Lines[Lines.Count - 1] != line))
            {
                Lines.Add(line);
            }
            Reset();
        }

        /// <summary>
        /// A negative increment goes to older lines, a positive one to newer; the cursor stops at
        /// either end.
        /// </summary>
        public string Browse(int increment = 0)
        {
            Cursor = System.Math.Max(0, System.Math.Min(Lines.Count, Cursor + increment));
            return Cursor < Lines.Count ? Lines[Cursor] : string.Empty;
        }

        public void Reset()
        {
            Cursor = Lines.Count;
        }

        public void Clear()
        {
            Lines.Clear();
            Cursor = 0;
        }
    }
}
