using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Training.Interfaces;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Training.ViewModels
{
    /// <summary>
    /// Page promoting a course: its link to copy and its poster (jpg bytes) to save under its name.
    /// </summary>
    internal class PromoteCoursePageViewModel : BasePageViewModel, IPromoteCoursePageViewModel
    {
        public PromoteCoursePageViewModel(string name, string link, byte[] poster)
        {
            Name = name;
            Link = link;
            Poster = poster;
        }

        public string Name { get; }

        public string Link { get; }

        public byte[] Poster { get; }
    }
}
