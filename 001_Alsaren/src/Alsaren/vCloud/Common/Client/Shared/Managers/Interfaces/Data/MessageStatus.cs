namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data
{
    /// <summary>
    /// Send and receive states of a chat message; ChatTableNotExisting covers chats that are gone.
    /// </summary>
    public enum MessageStatus
    {
        Sending,// 正在发送
        SendSuccess,// 发送成功
        SendFail,// 发送失败
        Receiving,// 正在接收
        ReceiveSuccess,// 接收成功
        ReceiveFail, // 接收失败
        ChatTableNotExisting//创建者已经下线
    }
}
