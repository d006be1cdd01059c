using System;
using System.Reflection;
using System.Text;

namespace Alsaren.Infrastructure.Utilities
{
    /// <summary>
    /// Debug dumps: which handlers are attached to an object's events.
    /// </summary>
    public class DebugHelper
    {
        /// <summary>
        /// One line per event with handlers, "Event: Type.Method, ..."; events without a delegate
        /// field of their own name (custom add/remove) are skipped.
        /// </summary>
        public string DumpAllEventHandlers(object target)
        {
            var sb = new StringBuilder();
            for (var type = target.GetType(); type != null; type = type.BaseType)
            {
                foreach (var eventInfo in type.GetEvents(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    var field = type.GetField(eventInfo.Name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
                    var handlers = field == null ? null : field.GetValue(target) as Delegate;
                    if (handlers == null)
                    {
                        continue;
                    }
                    sb.AppendFormat("{0}:", eventInfo.Name);
                    foreach (var handler in handlers.GetInvocationList())
                    {
                        sb.AppendFormat(" {0}.{1}", handler.Method.DeclaringType == null ? string.Empty : handler.Method.DeclaringType.Name, handler.Method.Name);
                    }
                    sb.AppendLine();
                }
            }
            return sb.ToString();
        }
    }
}
