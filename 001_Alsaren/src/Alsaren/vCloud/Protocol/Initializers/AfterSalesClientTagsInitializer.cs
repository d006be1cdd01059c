/*
 * Prepares the message tags needed by the after-sales client and registers them once. Initialize
 * calls InitializeTags on the after-sales, account, common, login and storage tag classes.
 * RegisterTags then walks the same classes by reflection and hands every non-null property value
 * of type MessageTag, or a subclass, to MessageTag.RegisterTag. The flag is set only after
 * registration, so a call that throws part way leaves it false and the whole sequence runs again
 * on the next call.
 */
using System.Reflection;
using Alsaren.IUS.Common.Transfer;
using Alsaren.vCloud.Protocol.Messages.Client.AfterSales;
using Alsaren.vCloud.Protocol.Messages.Client.Storage;
using Alsaren.vCloud.Protocol.Messages.Common;
using Alsaren.vCloud.Protocol.Messages.Login;

namespace Alsaren.vCloud.Protocol.Initializers
{
    class AfterSalesClientTagsInitializer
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
            AfterSalesTags.InitializeTags();
            AccountTags.InitializeTags();
            CommonTags.InitializeTags();
            LoginTags.InitializeTags();
            StorageTags.InitializeTags();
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
            var classes = new[]
            {
                typeof(AfterSalesTags),
                typeof(AccountTags),
                typeof (CommonTags),
                typeof(LoginTags),
                typeof(StorageTags)
            };
            foreach (var type in classes)
            {
                // 对所有类型中定义的属性进行逐个检查，找到所有的消息字典项，对其进行记录
                var properties = type.GetRuntimeProperties();
                foreach (var property in properties)
                {
                    // 检查是否是消息字典项
                    if (property.PropertyType.GetTypeInfo().IsSubclassOf(typeof(MessageTag)) ||
                        (property.PropertyType == typeof(MessageTag)))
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
