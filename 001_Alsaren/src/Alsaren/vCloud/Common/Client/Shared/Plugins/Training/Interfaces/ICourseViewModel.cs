/*
 * View model contract exposing a LocalCourse through a read-only property.
 */
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Training;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Training.Interfaces
{
    public interface ICourseViewModel
    {
        LocalCourse Course { get; }
    }
}
