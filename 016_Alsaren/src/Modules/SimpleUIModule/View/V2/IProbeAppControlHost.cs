/*
 * Contract for a host that exposes its ProbesPanelViewModel through a read-only ProbesPanel
 * property.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Alsaren.Modules.ProbApplicationModule.View;

using Alsaren.Models.Base.Visuals;

namespace Alsaren.Modules.SimpleUIModule.View.V2
{
    public interface IProbeAppControlHost
    {
        ProbesPanelViewModel ProbesPanel { get; }
    }
}
