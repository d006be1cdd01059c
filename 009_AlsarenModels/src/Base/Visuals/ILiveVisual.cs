/*
 * Live imaging visual on top of IVisual. It holds freeze, moving and related flags, a TGC string
 * parameter and the bootup scan mode, and exposes events around freezing, state changes and probe
 * setting. Freeze state can be locked at a BaseState level, and a new state can be forced.
 */
using System;
using Alsaren.Models.Base.Parameters;

namespace Alsaren.Models.Base.Visuals
{
	public interface ILiveVisual : IVisual
	{
		bool IQbfEnable { get; set; }
		bool Freezed { get; set; }
		StringParameter TGC { get; }
		SystemBootupScanMode BootupScanMode { get; set; }
		bool Hormed { get; set; }
		bool Moving { get; set; }
		bool FlowRoiQuickMove { get; set; }
		bool IsLockFreezeState { get; }
		void TryUpdateLockFreezeState(bool doLock, BaseState level);
		event EventHandler FreezeStateLockChanged;
		event EventHandler FreezedChanged;
		event EventHandler<CancelNotifyEventArgs<bool>> PreNotifyIsFreezeChanging;
		event EventHandler<FreezingEventArgs> UnFreezing;
		event EventHandler ProbeSet;
		event EventHandler<Infrastructure.CustomEventArgs.NotifyEventArgs<BaseState>> PreStateChanging;
		event EventHandler<Infrastructure.CustomEventArgs.NotifyEventArgs<BaseState>> StateChanging;
		event EventHandler FEControllerStateChanged;
		void ForceChangeState(BaseState newState);
		/// <summary>
		/// Returns an IDisposable, so the upload transaction lasts until the caller disposes it.
		/// </summary>
		IDisposable StartACQParamUploadTransaction();
        void SetLiveProbe();
    }
}
