/*
 * Core contract for an imaging mode. A mode owns a parameter list, info and simple info lists,
 * metadata, a probe and a visual. It reports changes of state, visibility, enablement, activity
 * and metadata through events. Parameter values move between parameter objects and the mode
 * through UploadValue and DownloadValue, with processors and upload subscriptions keyed by
 * RecordParams.
 */
using System;
using System.Collections.Generic;
using Alsaren.DataManager.Infrastructure;
using Alsaren.Infrastructure.CustomEventArgs;
using Alsaren.Models.Base.Parameters;
using Alsaren.Models.Base.Visuals;

namespace Alsaren.Models.Base.Modes
{
	public interface IMode
	{
		bool Active { get; set; }

		bool Visible { get; set; }

		bool Enabled { get; set; }

		IRecordParamList<ParameterBase> InfoParameters { get; }

		IRecordParamList<ParameterBase> SimpleInfoParameters { get; }

		IModeMeta Meta { get; }

		string Name { get; }

		IRecordParamList<ParameterBase> Parameters { get; }

		IProbe Probe { get; }

		BaseState State { get; }

		IVisual Visual { get; }

		event EventHandler ResetValues;

		event EventHandler VisibleChanged;

		event EventHandler EnabledChanged;

		event EventHandler<NotifyEventArgs<BaseState>> StateChanged;

		event EventHandler MetaChanged;

		event EventHandler ActiveChanged;

		ModeTypeEnum ModeType { get; }

		/// <summary>
		/// Returns an IDisposable, so whatever this call starts lasts until the caller disposes it.
		/// </summary>
		IDisposable CreateSyncBreaker();

		void SubcribeOnUpload(RecordParams parameterName, EventHandler<ParameterEventArgs> handler, bool subscribe);

		IDictionary<RecordParams, ParameterProcessor> Processors { get; }

		void UploadValue(ParameterBase parameter);

		void DownloadValue(ParameterBase parameter);

		/// <summary>
		/// Three overloads, and the type of defaultValue picks which one runs: float, bool or
		/// string.
		/// </summary>
		float GetParameterValue(RecordParams name, float defaultValue);

		bool GetParameterValue(RecordParams name, bool defaultValue);

		string GetParameterValue(RecordParams name, string defaultValue);
	}
}
