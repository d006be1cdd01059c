namespace Alsaren.vCloud.Common.Client.Shared.Common.ViewModels
{
    /// <summary>
    /// One tab of a TabControlViewModel; the description is the tab's title.
    /// </summary>
    public abstract class TabItemViewModel : ViewModel
    {
        protected TabItemViewModel(string description)
        {
            Description = description;
        }
    }
}
