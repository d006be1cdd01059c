/*
 * Runs one fire-and-forget upgrade check on a background task, so Upgrade itself returns
 * immediately. The task reads the default server address from the client configuration manager and
 * asks UpgradeClient for update files. When any are returned, it applies them, handles the special
 * files and then creates a vCloudSuccess marker file in the application base directory. Any
 * exception in these steps is logged at info level and the task ends.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Alsaren.IUS.Common.Log;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Upgrade;

namespace vCloud.Windows.Helpers
{
    public class UpgradeHelper
    {
        public static void Upgrade()
        {
            Task.Run(() =>
            {
                try
                {
                    Logger.WriteLineInfo("Cart system ready to auto upgrade");
                    // 先读取默认服务器地址
                    var clientService = AppManager.Instance.GetManager<IClientServerConfigManager>();
                    var serverAddress = clientService.ServerConfig.DedaultServerUrl.ServerAddress;

                    var updateFileInfos = UpgradeClient.Instance.CheckVersion(serverAddress);
                    // An empty list means there is no update, and then no marker file is created.
                    if (updateFileInfos.Count > 0)
                    {
                        // 后台静默更新
                        UpgradeClient.Instance.RunUpgrade(updateFileInfos);
                        // 处理需要特殊处理的文件
                        UpgradeClient.Instance.RestoreFileList(updateFileInfos);

                        // 通知升级程序升级成功
                        File.Create(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "vCloudSuccess"));
                        Logger.WriteLineInfo("Cart system upgrade program download success");
                    }
                }
                catch (Exception ex)
                {
                    Logger.WriteLineInfo($@"Cart system upgrade exception：{ex}");
                }
            });
        }
    }
}
