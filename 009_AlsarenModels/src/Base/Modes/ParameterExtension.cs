/*
 * Keeps, for one parameter name, the set of extension names attached to it: AppendExtension adds a
 * name and Contains tests for one, so appending the same name twice leaves a single entry.
 */
using System.Collections.Generic;

namespace Alsaren.Models.Base.Modes
{
    /// <summary>
    /// The extension names a mode meta gives one parameter (ParameterExtension/Extension nodes).
    /// </summary>
    public class ParameterExtension
    {
        /// <summary>
        /// Uses the default string comparer, so "A" and "a" count as two extensions.
        /// </summary>
        private readonly HashSet<string> _extensions = new HashSet<string>();

        public ParameterExtension(string parameter)
        {
            Parameter = parameter;
        }

        public string Parameter { get; private set; }

        public void AppendExtension(string extensionName)
        {
            _extensions.Add(extensionName);
        }

        public bool Contains(string extensionName)
        {
            return _extensions.Contains(extensionName);
        }
    }
}
