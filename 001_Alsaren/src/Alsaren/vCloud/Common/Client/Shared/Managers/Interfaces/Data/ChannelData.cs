/*
 * Channel id with its download address fixed at construction. The upload address is the only
 * settable part and stays null until assigned.
 */
namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data
{
    public class ChannelData
    {
        public string Id { get; }

        public string DownLoadUrl { get; }

        public string UpLoadUrl { get; set; }

        public ChannelData(string id, string downLoadUrl)
        {
            this.Id = id;
            this.DownLoadUrl = downLoadUrl;
        }
    }
}
