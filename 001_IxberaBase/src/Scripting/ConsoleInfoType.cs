namespace Ixbera.Base.Scripting
{
    /// <summary>
    /// Types of console message.
    /// </summary>
    public enum ConsoleInfoType : int
    {
        /// <summary>
        /// Default is zero; values follow declaration order, so append only.
        /// </summary>
        Default,
        LogReport,
        LogWarning,
        LogFailure,
        ScriptInput,
        ScriptOutput,
        ScriptError
    }
}
