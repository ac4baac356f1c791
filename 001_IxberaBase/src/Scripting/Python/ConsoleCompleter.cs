using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using IronPython.Hosting;
using Microsoft.Scripting.Hosting;

namespace Ixbera.Base.Scripting.Python
{
    /// <summary>
    /// Completes names from the backend's scope: the global names and builtins, or the members of
    /// the object that the dotted name before the typed fragment resolves to.
    /// </summary>
    internal sealed class ConsoleCompleter : IConsoleCompleter
    {
        private ScriptEngine Engine { get; }

        private ScriptScope Scope { get; }

        private List<string> Names { get; set; } = new List<string>();

        private int Index { get; set; }

        public bool GlobalScope { get; private set; } = true;

        /// <summary>
        /// The identifier being typed at the end of the input, "" after a dot or an operator.
        /// </summary>
        public string GetInputFragment(string inputLine)
        {
            return Regex.Match(inputLine ?? string.Empty, @"[A-Za-z_][A-Za-z0-9_]*$").Value;
        }

        /// <summary>
        /// The names of the last update that start with the input fragment, case-sensitive.
        /// </summary>
        public IEnumerable<string> Filter(string expression)
        {
            var fragment = GetInputFragment(expression);
            return Names.Where(name => name.StartsWith(fragment, StringComparison.Ordinal));
        }

        /// <summary>
        /// Replaces the fragment by the next match, moving by increment through the matches.
        /// </summary>
        public string Browse(string expression, int increment = 0)
        {
            var matches = Filter(expression).ToList();
            if (matches.Count == 0)
            {
                return expression;
            }
            Index = ((Index + increment) % matches.Count + matches.Count) % matches.Count;
            return expression.Substring(0, expression.Length - GetInputFragment(expression).Length) + matches[Index];
        }

        /// <summary>
        /// Reads the names for the input: the members of "a.b" for "a.b.c", the global names when
        /// no dotted name precedes the fragment. A name that does not resolve gives no names.
        /// </summary>
        public void Update(string expression)
        {
            var owner = Regex.Match(expression ?? string.Empty, @"([A-Za-z_][A-Za-z0-9_\.]*)\.[A-Za-z0-9_]*$").Groups[1].Value;
            GlobalScope = owner.Length == 0;
            Index = 0;
            try
            {
                var names = GlobalScope
                    ? Scope.GetVariableNames().Concat(Engine.GetBuiltinModule().GetVariableNames())
                    : Engine.Operations.GetMemberNames(Engine.Execute<object>(owner, Scope));
                Names = names.Distinct().OrderBy(name => name, StringComparer.Ordinal).ToList();
            }
            catch (Exception)
            {
                Names = new List<string>();
            }
        }

        public void Clear()
        {
            Names = new List<string>();
            Index = 0;
            GlobalScope = true;
        }

        public ConsoleCompleter(ScriptEngine engine, ScriptScope scope)
        {
            Engine = engine;
            Scope = scope;
        }
    }
}
