/*
 * Contract for one probe slot. It reports the connected probe, its identity and state, and the
 * chosen application.
 */
using System;
using System.Collections.Generic;
using Alsaren.Acq;

namespace Alsaren.Models.Base.ProbeAndApplications
{
	public interface IProbeSlot
	{
		ApplicationInfo Application { get; set; }
		List<ApplicationCategoryInfo> CategoryInfos { get; }
		IProbe ConnectedProbe { get; }
		int ConnectionId { get; }
		string Icon { get; }
		bool IsActive { get; }
		bool IsEmpty { get; }
		string ProbeName { get; }
		string PhysicalDisplayName { get; }
		string ProbeIpn { get; }
		PhysicalProbeId ProbeTTCode { get; }
		bool IsUnknown { get; }

		ProbeStates ProbeState { get; }
		event EventHandler ProbeStateChanged;
		event EventHandler<ProbeStatesEventArgs> ProbeStateChanging;
		void ForceActive();
		void SynchToHardWare();

		void PreSetNextProbeVoltage();
    }

	/// <summary>
	/// A flags enum. Active combines Connected (0x2) and Current (0x10), so Active is 0x12, and
	/// HasFlag(Active) is true only when both bits are set; DisConnected is 0, with no bits set.
	/// </summary>
	[Flags]
	public enum ProbeStates
	{
		DisConnected = 0,
		Connected = 0x2,
		Current = 0x10,
		Active = Connected | Current
	}
}
