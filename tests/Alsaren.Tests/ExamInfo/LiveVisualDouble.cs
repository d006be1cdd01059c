using System;
using System.Reflection;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using Alsaren.Models.Base.ImageStorage;
using Alsaren.Models.Base.Visuals;

namespace Alsaren.Tests.ExamInfo
{
    /// <summary>
    /// The acquisition engine's live visual as the running exam sees it: an ILiveVisual that is
    /// also the IExamExecutor, holding the exam it was last given. Other members answer defaults.
    /// </summary>
    internal sealed class LiveVisualDouble : RealProxy, IRemotingTypeInfo
    {
        public LiveVisualDouble() : base(typeof(ILiveVisual))
        {
        }

        public IExamInfo Exam { get; private set; }

        public ILiveVisual Object => (ILiveVisual)GetTransparentProxy();

        public string TypeName { get; set; }

        public bool CanCastTo(Type fromType, object o) => fromType == typeof(IExamExecutor) || fromType.IsAssignableFrom(typeof(ILiveVisual));

        public override IMessage Invoke(IMessage msg)
        {
            var call = (IMethodCallMessage)msg;
            var method = (MethodInfo)call.MethodBase;
            object result = null;
            if (method.Name == "SetCurrentExam")
            {
                Exam = (IExamInfo)call.Args[0];
            }
            else if (method.Name == "get_ExamInfo")
            {
                result = Exam;
            }
            else if (method.ReturnType.IsValueType && method.ReturnType != typeof(void))
            {
                result = Activator.CreateInstance(method.ReturnType);
            }
            return new ReturnMessage(result, null, 0, call.LogicalCallContext, call);
        }
    }
}
