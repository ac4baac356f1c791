using System;
using System.Reflection;
using System.Text;
using Microsoft.Scripting;
using Microsoft.Scripting.Hosting;

namespace Ixbera.Base.Scripting.Python
{
    /// <summary>
    /// Interactive Python console on IronPython. Code runs in one scope that keeps its names
    /// between calls; the engine's output and errors, and with ShowLogs the log, go to the buffer.
    /// </summary>
    public sealed class ConsoleBackend : IConsoleBackend, ILogWriter
    {
        private bool _ShowLogs;

        private ScriptEngine Engine { get; }

        private ScriptScope Scope { get; }

        public IConsoleCompleter Completer { get; }

        public IConsoleHistory History { get; }

        public IConsoleBuffer Buffer { get; }

        /// <summary>
        /// When set, log records are written to the buffer as well.
        /// </summary>
        public bool ShowLogs
        {
            get { return _ShowLogs; }
            set
            {
                if (value != _ShowLogs)
                {
                    if (value)
                        Log.RegisterWriter(this);
                    else
                        Log.UnregisterWriter(this);
                    _ShowLogs = value;
                }
            }
        }

        /// <summary>
        /// Makes the namespaces of the assembly importable by scripts.
        /// </summary>
        public void LoadAssembly(Assembly instance) => Engine.Runtime.LoadAssembly(instance);

        /// <summary>
        /// Binds the object to the name in the console scope.
        /// </summary>
        public void LoadObject(Object instance, string name) => Scope.SetVariable(name, instance);

        public Object ExecuteScript(string code, bool silent = false) => Execute(code, SourceCodeKind.File, silent);

        /// <summary>
        /// Runs the code as interactive input, which prints the value of an expression.
        /// </summary>
        public Object ExecuteCommand(string code, bool silent = false) => Execute(code, SourceCodeKind.InteractiveCode, silent);

        public Object ExecuteStatement(string code, bool silent = false) => Execute(code, SourceCodeKind.Statements, silent);

        /// <summary>
        /// Returns the value of the expression; unless silent, its representation is written too.
        /// </summary>
        public Object ExecuteExpression(string code, bool silent = false) => Execute(code, SourceCodeKind.Expression, silent);

        public void Write(LogRecord record)
        {
            var type = record.Category == LogCategory.Warning ? ConsoleInfoType.LogWarning
                : record.Category == LogCategory.Failure || record.Category == LogCategory.Exception ? ConsoleInfoType.LogFailure
                : ConsoleInfoType.LogReport;
            Buffer.Write(new ConsoleBufferItem(type, record.Content));
        }

        /// <summary>
        /// Unless silent, the code is echoed to the buffer and added to the history. An error is
        /// written to the buffer as a traceback and gives null.
        /// </summary>
        private Object Execute(string code, SourceCodeKind kind, bool silent)
        {
            if (!silent)
            {
                History.Append(code);
                Buffer.Write(new ConsoleBufferItem(ConsoleInfoType.ScriptInput, code));
            }
            try
            {
                var result = Engine.CreateScriptSourceFromString(code, kind).Execute<Object>(Scope);
                if (!silent && kind == SourceCodeKind.Expression)
                {
                    Buffer.Write(new ConsoleBufferItem(ConsoleInfoType.ScriptOutput, Engine.Operations.Format(result)));
                }
                return result;
            }
            catch (Exception exception)
            {
                Buffer.Write(new ConsoleBufferItem(ConsoleInfoType.ScriptError, Engine.GetService<ExceptionOperations>().FormatException(exception)));
                return null;
            }
            finally
            {
                Engine.Runtime.IO.OutputStream.Flush();
                Engine.Runtime.IO.ErrorStream.Flush();
            }
        }

        public ConsoleBackend()
        {
            Buffer = new ConsoleBuffer();
            History = new ConsoleHistory();
            Engine = IronPython.Hosting.Python.CreateEngine();
            Scope = Engine.CreateScope();
            Engine.Runtime.IO.SetOutput(new ConsoleOutputStream(Buffer, ConsoleInfoType.ScriptOutput), Encoding.UTF8);
            Engine.Runtime.IO.SetErrorOutput(new ConsoleOutputStream(Buffer, ConsoleInfoType.ScriptError), Encoding.UTF8);
            Completer = new ConsoleCompleter(Engine, Scope);
        }
    }
}
