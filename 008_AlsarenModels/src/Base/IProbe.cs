/*
 * A probe exposes its current application, manager, type info and physical kind. It can be forced
 * onto another application, is notified of connection and disconnection, and builds a physical
 * coordinate for a given mode.
 */
using Alsaren.Models.Base.Modes;
using Alsaren.Models.Base.ProbeAndApplications;
using Alsaren.Models.Base.ViewPorts;

namespace Alsaren.Models.Base
{
    public interface IProbe
    {
        ApplicationInfo Application { get; }

        IProbeManager Manager { get; }

        ProbeTypeInfo TypeInfo { get; }

        string Name { get; }

        ProbePhysicalEnum ProbePhysical { get; }
        bool ForceChangeApplication(ApplicationInfo newApplication);

        void OnConnected(int connectionId);

        void OnDisConnected();

        IPhysicalCoordinate GeneratePhysicalCoordinate(IMode mode);
    }
}
