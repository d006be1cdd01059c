namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Lorvizo.ViewModels
{
    /// <summary>
    /// The patient values shown masked to users without the admin permission.
    /// </summary>
    public enum ExamInfoProtectPermission
    {
        BedNumber,

        Name,
    }
}
