using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Teaching.ViewModels
{
    /// <summary>
    /// Role panel of the teaching page for an expert account: the teacher of its courses.
    /// </summary>
    public class ExpertViewModel : ViewModel
    {
    }
}
