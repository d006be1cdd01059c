namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.VBoxNetWork
{
    /// <summary>
    /// How the cart system looks for its VBox, as stored for the account: the search mode and, for
    /// a fixed address, that address.
    /// </summary>
    public class VBoxNetWorkData : LocalDbModelBase
    {
        public VBoxSearchMode VBoxSearchMode { get; set; }

        public string VBoxIpAddress { get; set; }
    }
}
