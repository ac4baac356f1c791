using System;
using System.Reflection;

namespace Ixbera.Base.Scripting
{
    /// <summary>
    /// Command interpreter engine interface.
    /// </summary>
    public interface IConsoleBackend
    {
        /// <summary>
        /// Access to completer.
        /// </summary>
        IConsoleCompleter Completer { get; }

        /// <summary>
        /// Access to command history.
        /// </summary>
        IConsoleHistory History { get; }

        /// <summary>
        /// Access to console buffer.
        /// </summary>
        IConsoleBuffer Buffer { get; }

        /// <summary>
        /// Load assembly containing exported definitions.
        /// </summary>
        void LoadAssembly(Assembly instance);

        /// <summary>
        /// Load object containing exported definitions.
        /// </summary>
        void LoadObject(Object instance, string name);

        /// <summary>
        /// Execute supplied script in the context of backend.
        /// </summary>
        Object ExecuteScript(string code, bool silent = false);

        /// <summary>
        /// Execute supplied command in the context of backend.
        /// </summary>
        Object ExecuteCommand(string code, bool silent = false);

        /// <summary>
        /// Execute supplied code in the context of backend.
        /// </summary>
        Object ExecuteStatement(string code, bool silent = false);

        /// <summary>
        /// Execute supplied expression in the context of backend.
        /// </summary>
        Object ExecuteExpression(string code, bool silent = false);
    }
}
