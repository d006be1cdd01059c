using System;
using System.Collections.Generic;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.CustomEventArgs;
using Alsaren.DataManager;
using Alsaren.DataManager.Infrastructure;
using Alsaren.DataManager.Infrastructure.Records;
using Alsaren.Models.Base.Parameters;
using Alsaren.Models.Base.ParamMetas;
using Alsaren.Models.Base.Visuals;
using Alsaren.Models.Base.Utilities;

namespace Alsaren.Models.Base.Modes
{
    /// <summary>
    /// Stages of a VOCAL task, from none to done.
    /// </summary>
    public enum VocalStatus
    {
        None,
        Define,
        Edit,
        Done
    }

    /// <summary>
    /// Kinds of imaging mode.
    /// </summary>
    public enum ModeTypeEnum
    {
        Undefined,
        Tissue,
        Flow,
        Doppler,
        TissueTM
    }

    #region Classes (1) 

    /// <summary>
    /// 统一模式上下文.
    /// 提供与模式及参数相关的API接口.
    /// </summary>
    public interface IMode
    {
        #region Properties (3)

        /// <summary>
        /// Gets a value indicating whether this <see cref="IMode"/> is active.
        /// </summary>
        /// <value><c>true</c> if active; otherwise, <c>false</c>.</value>
        Boolean Active { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="IMode"/> is visible.
        /// </summary>
        /// <value><c>true</c> if visible; otherwise, <c>false</c>.</value>
        Boolean Visible { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="IMode"/> is enabled.
        /// </summary>
        /// <value><c>true</c> if enabled; otherwise, <c>false</c>.</value>
        Boolean Enabled { get; set; }

        /// <summary>
        /// Gets the info parameters.
        /// </summary>
        /// <value>The info parameters.</value>
        INamedList<RecordParams, ParameterBase> InfoParameters { get; }

        /// <summary>
        /// Gets the meta.
        /// </summary>
        /// <value>The meta.</value>
        IModeMeta Meta { get; }

        /// <summary>
        /// Gets the name.
        /// </summary>
        /// <value>The name.</value>
        String Name { get; }

        /// <summary>
        /// Gets the parameters.
        /// </summary>
        /// <value>The parameters.</value>
        INamedList<RecordParams, ParameterBase> Parameters { get; }

        /// <summary>
        /// Gets the probe.
        /// </summary>
        /// <value>The probe.</value>
        IProbe Probe { get; }

        /// <summary>
        /// 获取当前模式的状态.
        /// </summary>
        /// <value>The state.</value>
        BaseState State { get; }

        /// <summary>
        /// Gets the visual.
        /// </summary>
        /// <value>The visual.</value>
        IVisual Visual { get; }

        /// <summary>
        /// The kind of this mode, one of the values of ModeTypeEnum.
        /// </summary>
        ModeTypeEnum ModeType { get; }

        /// <summary>
        /// Processors for each parameter, keyed by parameter name.
        /// </summary>
        IDictionary<RecordParams, ParameterProcessor> Processors { get; }

        #endregion Properties

        #region Events (6)

        /// <summary>
        /// 重置当前模式的模式值触发
        /// </summary>
        event EventHandler ResetValues;
        /// <summary>
        /// Occurs when visibles changed.
        /// </summary>
        event EventHandler VisibleChanged;

        /// <summary>
        /// Occurs when [enable changed].
        /// </summary>
        event EventHandler EnabledChanged;

        /// <summary>
        /// Occurs when [state changed].
        /// </summary>
        event EventHandler<NotifyEventArgs<BaseState>> StateChanged;

        /// <summary>
        /// Occurs when [meta changed].
        /// </summary>
        event EventHandler MetaChanged;

        /// <summary>
        /// Occurs when [active changed].
        /// </summary> 
        event EventHandler ActiveChanged;

        #endregion Events

        #region Methods (7)

        // Public Methods (6) 

        IDisposable CreateSyncBreaker();

        /// <summary>
        /// 订阅参数上传事件.
        /// 该事件订阅通过Download API触发.
        /// </summary>
        /// <param name="parameterName">The parameter name.</param>
        /// <param name="handler">The handler.</param>
        void SubcribeOnUpload(RecordParams parameterName, EventHandler<ParameterEventArgs> handler, Boolean subscribe);

        /// <summary>
        /// 参数下载API.
        /// 仅由该API初始化参数.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        void DownloadValue(ParameterBase parameter);

        /// <summary>
        /// 参数上传API,<see cref="ParameterBase.ValueChanged"/>
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        void UploadValue(ParameterBase parameter);

        /// <summary>
        /// Each of these overloads gives back defaultValue when the parameter cannot be read as
        /// that type.
        /// </summary>
        Single GetParameterValue(RecordParams name, Single defaultValue);
        Boolean GetParameterValue(RecordParams name, Boolean defaultValue);
        String GetParameterValue(RecordParams name, String defaultValue);
        #endregion Methods
    }
    #endregion Classes

    #region Interfaces (7) 

    /// <summary>
    /// 参数上下文接口.
    /// 用于用户修改参数时, 弹出给用户的列表值修正.
    /// </summary>
    public interface IValueChangeHandler
    {
        #region Methods (2) 

        // Public Methods (2) 

        /// <summary>
        /// 当参数的值改变时响应此API, 目前用于Combo的列表内容调整.
        /// </summary>
        /// <param name="parameter">目标参数</param>
        Boolean ValueChanging(ParameterBase parameter);

        /// <summary>
        /// Called after a parameter value has changed; ValueChanging is called before.
        /// </summary>
        void ValueChanged(ParameterBase parameter);
        #endregion Methods
    }
    #endregion Interfaces
}
