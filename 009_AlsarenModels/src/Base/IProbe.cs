/*
 * Describes a connected probe: its type, current application, physical identity and the manager it
 * is reached through. It adds connection callbacks, a way to force a new application, and a
 * factory for a mode's physical coordinate mapping.
 */
using Alsaren.Models.Base.ProbeAndApplications;
using Alsaren.Models.Base.ViewPorts;

namespace Alsaren.Models.Base
{

    public interface IProbe
    {
        ApplicationInfo Application { get; }

        ProbeTypeInfo TypeInfo { get; }

        string Name { get; }

        /// <summary>
        /// The probe manager the probe is connected through.
        /// </summary>
        IProbeManager Manager { get; }

        string PhysicalDisplayName { get; }

        ProbePhysicalEnum ProbePhysical { get; }

        Acq.PhysicalProbeId TTCode { get; }

        /// <summary>
        /// 改变当前探头拓扑， 成功返回true
        /// </summary>
        bool ForceChangeApplication(ApplicationInfo newApplication);

        /// <summary>
        /// Receives the connection id when the probe is attached; OnDisConnected takes no id.
        /// </summary>
        void OnConnected(int connectionId);

        void OnDisConnected();

        IPhysicalCoordinate GeneratePhysicalCoordinate(Modes.IMode mode);
    }
}
