using System.Collections.ObjectModel;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Protocol.Infrastructures;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Training.ViewModels
{
    /// <summary>
    /// A tab of the training page: the courses of one filter (signed up for, or not).
    /// </summary>
    public class CourseTabItemViewModel : TabItemViewModel
    {
        public CourseTabItemViewModel(string description, CourseFilter courseFilter, ObservableCollection<CourseItemCellViewModel> courses)
            : base(description)
        {
            CourseFilter = courseFilter;
            Courses = courses;
        }

        public CourseFilter CourseFilter { get; }

        public ObservableCollection<CourseItemCellViewModel> Courses { get; }
    }
}
