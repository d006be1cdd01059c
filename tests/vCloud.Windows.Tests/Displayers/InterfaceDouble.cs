using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;

namespace vCloud.Windows.Tests.Displayers
{
    /// <summary>
    /// Stands in for an interface whose implementation can't run under Mono (WPF's main dispatcher, the client's
    /// hint window): members answer what the test set, everything else the type's default.
    /// </summary>
    internal sealed class InterfaceDouble<T> : RealProxy where T : class
    {
        private readonly Dictionary<string, Func<object[], object>> _answers = new Dictionary<string, Func<object[], object>>();

        public InterfaceDouble() : base(typeof(T))
        {
        }

        public T Object => (T)GetTransparentProxy();

        public InterfaceDouble<T> Answer(string member, Func<object[], object> answer)
        {
            _answers[member] = answer;
            return this;
        }

        public override IMessage Invoke(IMessage msg)
        {
            var call = (IMethodCallMessage)msg;
            var method = (MethodInfo)call.MethodBase;
            Func<object[], object> answer;
            var name = method.Name.StartsWith("get_") ? method.Name.Substring(4) : method.Name;
            object result = _answers.TryGetValue(name, out answer) ? answer(call.Args)
                : method.ReturnType.IsValueType && method.ReturnType != typeof(void) ? Activator.CreateInstance(method.ReturnType) : null;
            return new ReturnMessage(result, null, 0, call.LogicalCallContext, call);
        }
    }
}
