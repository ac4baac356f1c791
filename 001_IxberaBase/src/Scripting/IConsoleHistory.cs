namespace Ixbera.Base.Scripting
{
    /// <summary>
    /// Command history access.
    /// </summary>
    public interface IConsoleHistory
    {
        /// <summary>
        /// Gets number of items.
        /// </summary>
        int Count { get; }
        
        /// <summary>
        /// Add new item on top.
        /// </summary>
        void Append(string line);

        /// <summary>
        /// Browse to next history item.
        /// </summary>
        string Browse(int increment = 0);

        /// <summary>
        /// Resets view.
        /// </summary>
        void Reset();

        /// <summary>
        /// Clears history.
        /// </summary>
        void Clear();
    }
}
