/*
 * Metadata contract for a mode. It lists acquisition parameters, processor metas, properties and
 * UI parameter metas, and builds the mode's parameter lists from them. LoadMeta reads metas from a
 * parameter metas manager for a given probe, and UpdateParameterMetas takes new sections
 * afterwards. Lookup helpers answer which parameter names belong to a scope and which extensions a
 * parameter carries.
 */
using System;
using System.Collections.Generic;
using Alsaren.DataManager.Infrastructure;
using Alsaren.Infrastructure.Collections;
using Alsaren.Models.Base.ParamMetas;
using Alsaren.Models.Base.Parameters;

namespace Alsaren.Models.Base.Modes
{
	public interface IModeMeta
	{
		IReadableList<RecordParams> AcqParameters { get; }

		MetaModeEnum MetaMode { get; }

		string Name { get; }

		string DisplayName { get; set; }

		IReadableList<ProcessorMeta> ProcessorMetas { get; }

		IReadableList<string> Properties { get; }

		INamedList<UIParamMeta> UiParamMetas { get; }

		bool Is3D { get; }

		string[] ModeSections { get; }

		event EventHandler MetaUpdated;

		bool IsAcqParameter(RecordParams parameterName);

		void LoadMeta(IParameterMetasManager parameterMetasManager, IProbe probe);

		void UpdateParameterMetas(List<ParamMetaSection> parameterMetaSections);

		ParamMetaSection GetSection(string sectionName);

		/// <summary>
		/// The full info list needs the probe as well as the source list, while the simple variant
		/// below needs only the source.
		/// </summary>
		IRecordParamList<ParameterBase> CreateInfoWindowParameters(IProbe probe, IRecordParamList<ParameterBase> source);

		IRecordParamList<ParameterBase> CreateSimpleInfoWindowParameters(IRecordParamList<ParameterBase> source);

		IRecordParamList<ParameterBase> CreateParameters();

		ParameterMeta GetParameterMeta(RecordParams parameterName);

		IReadableList<RecordParams> GetParameterNames(ParameterScopeEnum parameterScope);

		bool ContainsExtension(ParameterBase parameter, string extensionName);

		/// <summary>
		/// Both the any and all checks take a params array, so callers can pass any number of
		/// extension names.
		/// </summary>
		bool ContainsAnyExtension(ParameterBase parameter, params string[] extensionNames);

		bool ContainsAllExtension(ParameterBase parameter, params string[] extensionNames);
	}
}
