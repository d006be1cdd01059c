/*
 * Prepares the message tags used by the admin protocol and registers them once per process.
 * Initialize first calls InitializeTags on each tag class. RegisterTags then reflects over the
 * same classes, reads every property whose type is MessageTag or derives from it, fetching the
 * value with a null target as a static property, and passes each non-null value to
 * MessageTag.RegisterTag. The static _initialized flag is set only after both steps finish, so
 * later calls return at once. If a step throws, the flag stays false and the next call runs
 * everything again.
 */
using System.Reflection;
using Alsaren.IUS.Common.Transfer;
using Alsaren.vCloud.Protocol.Messages.Client.Account;
using Alsaren.vCloud.Protocol.Messages.Admin;
using Alsaren.vCloud.Protocol.Messages.API;
using Alsaren.vCloud.Protocol.Messages.Client.AssignTerminal;
using Alsaren.vCloud.Protocol.Messages.Common;
using Alsaren.vCloud.Protocol.Messages.Login;
using Alsaren.vCloud.Protocol.Messages.Client.Lorvizo;
using Alsaren.vCloud.Protocol.Messages.Report;
using Alsaren.vCloud.Protocol.Messages.Client.Storage;
using Alsaren.vCloud.Protocol.Messages.Client.Training;
using Alsaren.vCloud.Protocol.Messages.Client.WorkOrder;

namespace Alsaren.vCloud.Protocol.Initializers
{
    class AdminTagsInitializer
    {
        // 标记是否已经进行初始化
        private static bool _initialized;

        /// <summary>
        /// 初始化消息字典项
        /// </summary>
        internal static void Initialize()
        {
            // 如果已经初始化过，不再重复初始化
            if (_initialized)
            {
                return;
            }
            // 初始化各类需要使用的的消息字典项
            CommonTags.InitializeTags();
            LoginTags.InitializeTags();
            AdminTags.InitializeTags();
            AccountTags.InitializeTags();
            LorvizoTags.InitializeTags();
            ReportTags.InitializeTags();
            TrainingTags.InitializeTags();
            AssignTerminalTags.InitializeTags();
            StorageTags.InitializeTags();
            APITags.InitializeTags();
            // 将这些类型中的消息字典项记录到全局字典中
            RegisterTags();
            // 记录是否已经初始化。
            _initialized = true;
        }

        /// <summary>
        /// 将指定类型中的消息字典项记录到全局字典中
        /// </summary>
        private static void RegisterTags()
        {
            // Only classes in this array have their properties registered, so a tag class
            // initialized above but left out here would not have its tags recorded.
            var classes = new[]
            {
                typeof (CommonTags),
                typeof(LoginTags),
                typeof(AdminTags),
                typeof(AccountTags),
                typeof(LorvizoTags),
                typeof(ReportTags),
                typeof(TrainingTags),
                typeof(AssignTerminalTags),
                typeof(StorageTags),
                typeof(APITags),       
            };
            foreach (var type in classes)
            {
                // 对所有类型中定义的属性进行逐个检查，找到所有的消息字典项，对其进行记录
                var properties = type.GetRuntimeProperties();
                foreach (var property in properties)
                {
                    // 检查是否是消息字典项
                    if (property.PropertyType.GetTypeInfo().IsSubclassOf(typeof(MessageTag)) || property.PropertyType == typeof(MessageTag))
                    {
                        var messageTag = property.GetValue(null) as MessageTag;
                        if (messageTag != null) // 检查消息字典项对象是否为空
                        {
                            // 记录该消息项
                            MessageTag.RegisterTag(messageTag);
                        }
                    }
                }
            }
        }
    }
}
