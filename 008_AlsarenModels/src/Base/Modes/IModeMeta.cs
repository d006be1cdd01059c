using System;
using System.Collections.Generic;
using Alsaren.Infrastructure.Collections;
using Alsaren.DataManager.Infrastructure;
using Alsaren.DataManager.Infrastructure.Records;
using Alsaren.Models.Base.Parameters;
using Alsaren.Models.Base.ParamMetas;

namespace Alsaren.Models.Base.Modes
{

    /// <summary>
    /// Parameter metadata for a mode: which parameters exist, their ranges and extensions.
    /// </summary>
    public interface IModeMeta
    {
        #region Properties (8)

        /// <summary>
        /// 针对该模式采集的参数.
        /// </summary>
        /// <value>The acq parameters.</value>
        IReadableList<RecordParams> AcqParameters { get; }

        /// <summary>
        /// Gets the meta mode enum.
        /// </summary>
        /// <value>The meta mode enum.</value>
        MetaModeEnum MetaMode { get; }

        /// <summary>
        /// Gets the name.
        /// </summary>
        /// <value>The name.</value>
        String Name { get; }

        /// <summary>
        /// Settable display name, apart from Name.
        /// </summary>
        String DisplayName { get; set; }

        /// <summary>
        /// Gets the processor metas.
        /// </summary>
        /// <value>The processor metas.</value>
        IReadableList<ProcessorMeta> ProcessorMetas { get; }

        /// <summary>
        /// Gets the properties.
        /// </summary>
        /// <value>The properties.</value>
        IReadableList<String> Properties { get; }

        /// <summary>
        /// Gets the UI param metas.
        /// </summary>
        /// <value>The UI param metas.</value>
        INamedList<UIParamMeta> UiParamMetas { get; }

        /// <summary>
        /// True when the mode is a 3D mode.
        /// </summary>
        Boolean Is3D { get; }

        /// <summary>
        /// Names of the meta sections that this mode reads.
        /// </summary>
        String[] ModeSections { get; }

        #endregion Properties

        #region Events

        /// <summary>
        /// Raised when the meta changes, such as after LoadMeta or UpdateParameterMetas.
        /// </summary>
        event EventHandler MetaUpdated;

        #endregion

        #region Methods (13)

        /// <summary>
        /// Determines whether [is acq parameter] [the specified parameter name].
        /// </summary>
        /// <param name="parameterName">Name of the parameter.</param>
        /// <returns>
        /// 	<c>true</c> if [is acq parameter] [the specified parameter name]; otherwise, <c>false</c>.
        /// </returns>
        Boolean IsAcqParameter(RecordParams parameterName);

        /// <summary>
        /// Loads the meta.
        /// </summary>
        /// <param name="parameterMetasManager">The parameter metas manager.</param>
        /// <param name="probe">The probe.</param>
        void LoadMeta(IParameterMetasManager parameterMetasManager, IProbe probe);

        /// <summary>
        /// Updates the parameter metas.
        /// </summary>
        /// <param name="parameterMetaSections">The parameter meta sections.</param>
        void UpdateParameterMetas(List<ParamMetaSection> parameterMetaSections);

        /// <summary>
        /// Gets the section.
        /// </summary>
        /// <param name="sectionName">Name of the section.</param>
        /// <returns></returns>
        ParamMetaSection GetSection(string sectionName);

        /// <summary>
        /// Creates the info window parameters.
        /// </summary>
        /// <param name="source">The source.</param>
        /// <returns></returns>
        INamedList<RecordParams, ParameterBase> CreateInfoWindowParameters(INamedList<RecordParams, ParameterBase> source);

        /// <summary>
        /// Creates the parameters.
        /// </summary>
        /// <returns></returns>
        INamedList<RecordParams, ParameterBase> CreateParameters();

        /// <summary>
        /// Gets the parameter meta.
        /// </summary>
        /// <param name="parameterName">Name of the parameter.</param>
        /// <returns></returns>
        ParameterMeta GetParameterMeta(RecordParams parameterName);

        /// <summary>
        /// Names of the parameters in the given scope.
        /// </summary>
        IReadableList<RecordParams> GetParameterNames(ParameterScopeEnum parameterScope);

        /// <summary>
        /// ContainsExtension checks one extension name; ContainsAnyExtension needs at least one of
        /// the names and ContainsAllExtension needs every one of them.
        /// </summary>
        Boolean ContainsExtension(ParameterBase parameter, String extensionName);

        /// <summary>
        /// With no names given, whether it counts as a match depends on the implementation.
        /// </summary>
        Boolean ContainsAnyExtension(ParameterBase parameter, params String[] extensionNames);

        /// <summary>
        /// Since it uses params, it can be called with any number of names.
        /// </summary>
        Boolean ContainsAllExtension(ParameterBase parameter, params String[] extensionNames);

        #endregion Methods
    }
}
