namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Report.Interfaces
{
    /// <summary>
    /// One row of the patient page's data list: an info line or a row of images.
    /// </summary>
    public interface IShowDataContainer
    {
    }
}
