/*
 * Course page view model contract that exposes the course id read-only.
 */
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Teaching.Interfaces
{
    public interface IAbstractCoursePageViewModel : IPageViewModel
    {
        string CourseId { get; }
    }
}
