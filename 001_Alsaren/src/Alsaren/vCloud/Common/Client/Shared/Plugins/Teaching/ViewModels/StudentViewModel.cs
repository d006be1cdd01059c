using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Teaching.ViewModels
{
    /// <summary>
    /// Role panel of the teaching page for any other account: a student of the courses it applies for.
    /// </summary>
    public class StudentViewModel : ViewModel
    {
    }
}
