namespace Alsaren.vCloud.Common.Client.Shared.Common.Interfaces
{
    /// <summary>
    /// Page key the UI manager shows this page under.
    /// </summary>
    public interface IAutoStartUpPageViewModel : IPageViewModel
    {
    }
}
