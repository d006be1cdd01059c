using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Training.Interfaces;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Training.ViewModels
{
    /// <summary>
    /// Page of a course's recording; closing its window closes the page.
    /// </summary>
    internal class RecordCoursePageViewModel : BasePageViewModel, IRecordCoursePageViewModel
    {
    }
}
