using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Teaching.ViewModels
{
    /// <summary>
    /// Role panel of the teaching page for an assistant of the teacher's courses (no account field names one, so the page does not choose it yet).
    /// </summary>
    public class AssistantViewModel : ViewModel
    {
    }
}
