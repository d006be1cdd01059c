/*
 * Clears the client's locally held data in two stages: chat messages first, synchronously, then
 * the report, exam image and display caches in a fire-and-forget async step. Errors in either
 * stage are logged and never reach the caller.
 */
using System;
using Alsaren.IUS.Common.Log;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;

namespace Alsaren.vCloud.Common.Client.Shared.Common.Utilities
{
    class ClearCacheHelper
    {
        public static void ClearCache()
        {
            try
            {
                //清空消息,清空缓存会话缓存,全部会话的消息
                AppManager.Instance.GetManager<IMessageManager>().ClearAllChatTable();
            }
            catch (Exception e)
            {
                Logger.WriteLineError($"Clear local messages ex:{e}");
            }
            // This runs even when clearing messages failed, because that failure is caught above.
            // It is not awaited, so ClearCache can return before these caches are emptied.
            ClearLorvizoCache();     //清理体检端缓存图片
        }

        private static async void ClearLorvizoCache()
        {
            try
            {
                await AppManager.Instance.GetManager<IReportManager>().CleanReportCache();
                await AppManager.Instance.GetManager<ILocalExamImageManager>().ClearAllAsync();
                await AppManager.Instance.GetManager<IDisplayChannelManager>().ClearDisplayCacheAsync();
            }
            catch (Exception ex)
            {
                Logger.WriteLineError($"ClearLorvizoCache ex:{ex}");
            }
        }
    }
}
