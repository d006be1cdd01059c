namespace Alsaren.vCloud.Common.Client.Shared.Plugins.System.ViewModels
{
    /// <summary>
    /// One row of a settings group.
    /// </summary>
    public interface ISettingOptionViewModel
    {
    }
}
