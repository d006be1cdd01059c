namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Page
{
    /// <summary>
    /// Page key the UI manager shows this page under; the Live plugin's page is a main menu item.
    /// </summary>
    public interface ITerminalsPageViewModel : IMainMenuItemViewModel
    {
    }
}
