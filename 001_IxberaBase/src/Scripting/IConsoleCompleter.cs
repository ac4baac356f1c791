using System.Collections.Generic;

namespace Ixbera.Base.Scripting
{
    /// <summary>
    /// Input completer.
    /// </summary>
    public interface IConsoleCompleter
    {
        /// <summary>
        /// Use global scope.
        /// </summary>
        bool GlobalScope { get; }

        /// <summary>
        /// Retrieves code fragment from multi-line input.
        /// </summary>
        string GetInputFragment(string inputLine);

        /// <summary>
        /// Filters all known token for a match.
        /// </summary>
        IEnumerable<string> Filter(string expression);

        /// <summary>
        /// Browse directory tree, for simple completion module.
        /// </summary>
        string Browse(string expression, int increment = 0);

        /// <summary>
        /// Remove internal scope and adjust backend if last element has resolved.
        /// </summary>
        void Update(string expression);


        /// <summary>
        /// Clears internal state of completer.
        /// </summary>
        void Clear();
    }
}
