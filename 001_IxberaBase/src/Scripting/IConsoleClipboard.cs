namespace Ixbera.Base.Scripting
{
    /// <summary>
    /// Access to clipboard.
    /// </summary>
    public interface IConsoleClipboard
    {
        /// <summary>
        /// Clears content of clipboard.
        /// </summary>
        void Clear();

        /// <summary>
        /// Checks if clipboard contains text.
        /// </summary>
        bool ContainsText();

        /// <summary>
        /// Retrieves text from clipboard.
        /// </summary>
        string GetText();

        /// <summary>
        /// Changes text of clipboard.
        /// </summary>
        void SetText(string text);
    }
}
