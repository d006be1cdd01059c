using Alsaren.DataManager.Infrastructure;
using Alsaren.Infrastructure.Collections;
using Alsaren.Models.Base.Parameters;
using Alsaren.Models.Base.ParamMetas;
using System;
using System.Collections.Generic;
using System.Linq;
using Alsaren.Models.Base;
using Alsaren.Models.Base.Modes;
using Alsaren.Models.Base.Visuals;

namespace vCloud.Windows.Displayers.AlsarenDisplayer.Models.Modes
{
    /// <summary>
    /// Meta for stored images. Nothing is read from hardware or profiles, so lists start empty and
    /// lookups return empty, null or false.
    /// </summary>
    public class LorvizoModeMeta : IModeMeta
    {
        /// <summary>
        /// 采集用的对象和名称
        /// This contains three major parts: AppValue:process; AcqValue: transfer to the hardware; Property: 
        /// </summary>
        public IReadableList<RecordParams> AcqParameters { get; private set; }

        /// <summary>
        /// 模式类型
        /// </summary>
        public MetaModeEnum MetaMode { get; private set; }

        /// <summary>
        /// Gets the name.<br />
        /// 获取<see cref="ModeBase"/>名称
        /// </summary>
        /// <value>The name.</value>
        public string Name { get; private set; }

        /// <summary>
        /// Gets or sets the display name.<br />
        /// 获取或设置显示名称
        /// </summary>
        /// <value>The display name.</value>
        public string DisplayName { get; set; }

        /// <summary>
        /// Gets the layers.<br />
        /// 获取Meta中层的集合
        /// </summary>
        /// <value>The layers.</value>
        public IReadableList<ProcessorMeta> ProcessorMetas { get; private set; }

        /// <summary>
        /// 获取Meta的属性名称集合.<br />
        /// Gets the meta property collections.
        /// </summary>
        /// <value>The properties.</value>
        public IReadableList<string> Properties { get; private set; }

        /// <summary>
        /// UI Panel width-aware resize property list
        /// </summary>
        public INamedList<UIParamMeta> UiParamMetas { get; private set; }

        /// <summary>
        /// 声明这个mode对应的VinnoImage获取的是3D坐标系
        /// </summary>
        public bool Is3D { get; private set; }

        /// <summary>The mode sections names to fetch relevant sections to make ModeParam from.</summary>
        /// <value> The mode sections.</value>
        public string[] ModeSections { get; private set; }

        /// <summary> Event raised when the Meta instance is updated because of 
        /// Probe parameter change or user profile change.</summary>
        /// <remarks> When hardware reset completes, the modes on the screen will be recreated.</remarks>
        public event EventHandler MetaUpdated;

        /// <summary>
        /// 发布事件
        /// </summary>
        protected virtual void OnMetaUpdated()
        {
            // Nothing in this class raises it.
            this.MetaUpdated?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Every list is created here and never left null, so callers can enumerate without checks.
        /// </summary>
        public LorvizoModeMeta(string name, string displayName, MetaModeEnum metaMode, bool is3D = false)
        {
            AcqParameters = new NotificationList<RecordParams>();
            this.MetaMode = metaMode;
            this.Name = name;
            this.DisplayName = displayName;
            ProcessorMetas = new NotificationList<ProcessorMeta>();
            this.Properties = new NotificationList<string>();
            UiParamMetas = new NamedList<UIParamMeta>();
            Is3D = is3D;
            // An empty array rather than null, so there are no sections to fetch.
            ModeSections = new string[0];
        }

        /// <summary>
        /// Determines whether [is acq parameter] [the specified parameter name].
        /// </summary>
        /// <param name="parameterName">Name of the parameter.</param>
        /// <returns><c>true</c> if [is acq parameter] [the specified parameter name]; otherwise, <c>false</c>.</returns>
        public bool IsAcqParameter(RecordParams parameterName)
        {
            // No parameter counts as an acquisition parameter.
            return false;
        }

        /// <summary>
        /// Loads the meta.
        /// </summary>
        /// <param name="parameterMetasManager">The parameter metas manager.</param>
        /// <param name="probe">The probe.</param>
        public void LoadMeta(IParameterMetasManager parameterMetasManager, IProbe probe)
        {

        }

        /// <summary>
        /// Updates the parameter metas.
        /// 用于参数边界更新 必须在LoadMeta()之后才起作用
        /// </summary>
        /// <param name="parameterMetaSections">The parameter meta sections.</param>
        public void UpdateParameterMetas(List<ParamMetaSection> parameterMetaSections)
        {

        }

        /// <summary>
        /// Gets the <see cref="ParamMetaSection"/> that is associated with the <paramref name="sectionName"/>.
        /// </summary>
        /// <param name="sectionName">Name of the section.</param>
        /// <returns>Lorvizos the mode meta.</returns>
        public ParamMetaSection GetSection(string sectionName)
        {
            // Callers must handle null; this class has no sections.
            return null;
        }

        /// <summary>
        /// Creates the info window parameters.
        /// </summary>
        /// <param name="source">The source.</param>
        /// <returns>INamedList&lt;RecordParams, ParameterBase&gt;.</returns>
        public IRecordParamList<ParameterBase> CreateInfoWindowParameters(IProbe probe, IRecordParamList<ParameterBase> source)
        {
            // A fresh empty list on each call; the source is ignored.
            return new RecordNamedList<ParameterBase>();
        }

        public IRecordParamList<ParameterBase> CreateSimpleInfoWindowParameters(IRecordParamList<ParameterBase> source)
        {
            return new RecordNamedList<ParameterBase>();
        }

        /// <summary> Creates the mode parameters manager.</summary>
        /// <returns>ModeParameterManager.</returns>
        /// <remarks>
        /// Concrete Mode should returns its own mode parameter manager.
        /// </remarks>
        public IRecordParamList<ParameterBase> CreateParameters()
        {
            // A fresh empty list on each call, so parameter sets never share state.
            return new RecordNamedList<ParameterBase>();
        }

        /// <summary>
        /// Sets the default values.
        /// </summary>
        /// <param name="visual">The visual.</param>
        /// <param name="parameters">The parameters.</param>
        /// <param name="parameterMetasManager">Hardware parameter metas</param>
        ///  <param name="probe">当前探头.</param>
        public void SetDefaultValues(IVisual visual, IRecordParamList<ParameterBase> parameters, IParameterMetasManager parameterMetasManager, IProbe probe)
        {

        }

        /// <summary>
        /// Gets the parameter meta.
        /// </summary>
        /// <param name="parameterName">Name of the parameter.</param>
        /// <returns>ParameterMeta.</returns>
        public ParameterMeta GetParameterMeta(RecordParams parameterName)
        {
            // Null for every name, because no parameter metas are loaded.
            return null;
        }

        /// <summary>
        /// 将采集参数转换为存储参数
        /// </summary>
        /// <param name="acqName">采集键名</param>
        /// <returns>存储键名</returns>
        public RecordParams AcqToDM(RecordParams acqName)
        {
            // No acquisition name maps to a stored one; None is always returned.
            return RecordParams.None;
        }

        /// <summary>
        /// 获取特定作用域的参数名称。
        /// </summary>
        /// <param name="parameterScope">参数作用域。</param>
        /// <returns>特定作用域的参数名称。</returns>
        public IReadableList<RecordParams> GetParameterNames(ParameterScopeEnum parameterScope)
        {
            // Empty for every scope.
            return new NotificationList<RecordParams>();
        }

        /// <summary>
        /// 确定当前参数的扩展部分是否包含给定扩展名
        /// </summary>
        /// <param name="parameter">当前参数值</param>
        /// <param name="extensionName">扩展名</param>
        /// <returns>如果参数扩展包含给定扩展名，返回true；否则返回false。</returns>
        public bool ContainsExtension(ParameterBase parameter, string extensionName)
        {
            // False even for an empty extension name.
            return false;
        }

        /// <summary>
        /// 确定当前参数的扩展部分是否包含给定扩展名列表中的任意一个
        /// </summary>
        /// <param name="parameter">当前参数值</param>
        /// <param name="extensionNames">扩展名列表</param>
        /// <returns> 如果参数扩展包含给定扩展名列表中的任意一个，返回true；否则返回false。</returns>
        public bool ContainsAnyExtension(ParameterBase parameter, params string[] extensionNames)
        {
            // False for any list, including an empty one.
            return false;
        }

        /// <summary>
        /// 确定当前参数的扩展部分是否包含给定的所有扩展名。
        /// </summary>
        /// <param name="parameter">当前参数值</param>
        /// <param name="extensionNames">扩展名列表</param>
        /// <returns> 如果参数扩展包含给定的所有扩展名，返回true；否则返回false。</returns>
        public bool ContainsAllExtension(ParameterBase parameter, params string[] extensionNames)
        {
            // False even for an empty list.
            return false;
        }
    }
}
