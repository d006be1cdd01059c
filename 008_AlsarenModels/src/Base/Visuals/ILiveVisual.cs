/*
 * Extends IVisual for acquisition and is reachable as IScanImage.LiveVisual. It holds freeze
 * state, a TGC string parameter, the boot-up scan mode, and Hormed and Moving flags. Its events
 * cover freeze changes, unfreezing, probe set, and state changes through PreStateChanging and
 * StateChanging, both carrying NotifyEventArgs of BaseState. ForceChangeState takes a new
 * BaseState.
 */
using System;
using Alsaren.Infrastructure.CustomEventArgs;
using Alsaren.DataManager.Infrastructure.Records;
using Alsaren.Infrastructure.Enums;
using Alsaren.Models.Base.Parameters;
using Alsaren.Infrastructure.DataTypes;

namespace Alsaren.Models.Base.Visuals
{
    /// <summary>
    /// 采集Visual
    /// </summary>
    public interface ILiveVisual : IVisual
    {
        #region Properties (3)
        Boolean Freezed { get; set; }
        StringParameter TGC { get; }

        SystemBootupScanMode BootupScanMode { get; set; }
        Boolean Hormed { get; set; }
        Boolean Moving { get; set; }
        #endregion Properties

        #region Events (5)

        /// <summary>
        /// Occurs when [freezed changed].
        /// </summary>
        event EventHandler FreezedChanged;

        /// <summary>
        /// Occurs when [freezing].
        /// </summary>
        event EventHandler<FreezingEventArgs> UnFreezing;

        /// <summary>
        /// Occurs when [probe set].
        /// </summary>
        event EventHandler ProbeSet;

        event EventHandler<NotifyEventArgs<BaseState>> PreStateChanging;

        /// <summary>
        /// Occurs when [state changing].
        /// </summary>
        event EventHandler<NotifyEventArgs<BaseState>> StateChanging;

        #endregion Events

        #region Methods (2)

        void ForceChangeState(BaseState newState);

        /// <summary>
        /// Returns an IDisposable, so a batch of acquisition parameter uploads can be scoped with a
        /// using block.
        /// </summary>
        IDisposable StartACQParamUploadTransaction();

        #endregion Methods
    }
}
