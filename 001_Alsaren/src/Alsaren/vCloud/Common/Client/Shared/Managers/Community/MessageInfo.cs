/*
 * Holds a message's summary text and the time it last changed.
 */
namespace Alsaren.vCloud.Common.Client.Shared.Managers.Community
{
   public  class MessageInfo
    {
        public string Summary { get; set; }
        public System.DateTime LastUpdateTime { get; set; }
    }
}
