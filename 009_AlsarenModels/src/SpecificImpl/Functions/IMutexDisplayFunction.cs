using System;
using System.ComponentModel;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.CustomEventArgs;
using Alsaren.Models.Base;
using Alsaren.Models.Base.Parameters;

namespace Alsaren.Models.SpecificImpl.Functions
{
    /// <summary>
    /// 显示功能,展示的功能显示
    /// </summary>
    public interface IMutexDisplayFunction : IFunction, INamedObject<string>
    {
        /// <summary>
        /// 显示标志改变事件
        /// </summary>
        event EventHandler<NotifyEventArgs<BoolParameter>> FunctionParameterValueChanged;

        /// <summary>
        /// 运行标志改变事件
        /// </summary>
        event CancelEventHandler PreRunningChanged;

        /// <summary>
        /// 是否正在运行
        /// </summary>
        bool Running { get; set; }

        /// <summary>
        /// 是否可以关闭
        /// </summary>
        bool CanBeClosed { get; }
    }
}
