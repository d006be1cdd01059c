using System;
using System.Collections.Generic;

namespace Alsaren.Models.Base.ProbeAndApplications
{
    /// <summary>
    /// Flags: Active means both Connected and Current are set, so test it with HasFlag or a mask,
    /// not by equality.
    /// </summary>
    [Flags]
    public enum ProbeStates
    {
        /// <summary>
        /// Zero, so it cannot be tested as a flag; compare with it directly.
        /// </summary>
        DisConnected = 0,
        /// <summary>
        /// Connected and Current are separate bits.
        /// </summary>
        Connected = 0x00000002,
        Current = 0x00000010,
        /// <summary>
        /// Both bits set.
        /// </summary>
        Active = Connected | Current,
    }
    
    /// <summary>
    /// 负责一路的探头调度及信息维护
    /// </summary>
    public interface IProbeSlot
    {
        #region Properties (8)

        /// <summary>
        /// 当前
        /// </summary>
        /// <value>The application.</value>
        ApplicationInfo Application { get; set; }

        /// <summary>
        /// Gets the category infos.
        /// </summary>
        /// <value>The category infos.</value>
        List<ApplicationCategoryInfo> CategoryInfos { get; }

        /// <summary>
        /// Gets or sets the connected probe.
        /// </summary>
        /// <value>The connected probe.</value>
        IProbe ConnectedProbe { get; }

        /// <summary>
        /// Gets the connection id.
        /// </summary>
        /// <value>The connection id.</value>
        Int32 ConnectionId { get; }

        /// <summary>
        /// Gets the icon.
        /// </summary>
        /// <value>The icon.</value>
        String Icon { get; }

        /// <summary>
        /// Gets a value indicating whether this instance is active.
        /// </summary>
        /// <value><c>true</c> if this instance is active; otherwise, <c>false</c>.</value>
        Boolean IsActive { get; }

        /// <summary>
        /// Gets a value indicating whether this instance is empty.
        /// </summary>
        /// <value><c>true</c> if this instance is empty; otherwise, <c>false</c>.</value>
        Boolean IsEmpty { get; }

        /// <summary>
        /// 获取探头的门类名称
        /// </summary>
        /// <value>The name.</value>
        String ProbeName { get; }

        /// <summary>
        /// IPN of the probe.
        /// </summary>
        String ProbeIpn { get; }

        /// <summary>
        /// 获取探头的状态
        /// </summary>
        /// <value>The probe state.</value>
        ProbeStates ProbeState { get; }

        #endregion Properties  

        #region Events (2)

        /// <summary>
        /// ProbeStateChanging is raised before the state changes and ProbeStateChanged after.
        /// </summary>
        event EventHandler ProbeStateChanged;
        event EventHandler<ProbeStatesEventArgs> ProbeStateChanging;

        #endregion Events

        #region Methods (3)

        // Public Methods (3) 

        /// <summary>
        /// Forces the active.
        /// </summary>
        void ForceActive();

        /// <summary>
        /// Synches to Hardware.
        /// </summary>
        void SynchToHardWare();

        /// <summary>
        /// Updates the probe slot for the horm state.
        /// </summary>
        void HormUpdateProbeSlot();

        #endregion Methods
    }
}
