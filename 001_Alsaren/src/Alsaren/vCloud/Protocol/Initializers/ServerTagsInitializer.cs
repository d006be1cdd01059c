/*
 * Prepares the message tags used on the server side and records them in the global tag table once
 * per process. The set of tag classes includes every class that the other initializers register.
 * Initialize first calls InitializeTags on each class. RegisterTags then reflects over its array
 * of classes and passes each non-null property value whose type is MessageTag, or derives from it,
 * to MessageTag.RegisterTag. The static _initialized flag is set only after registration
 * completes, so later calls return at once. If any step throws, the flag stays false and the next
 * call repeats the whole sequence.
 */
using System.Reflection;
using Alsaren.IUS.Common.Transfer;
using Alsaren.vCloud.Protocol.Messages.Client.AddressBook;
using Alsaren.vCloud.Protocol.Messages.API;
using Alsaren.vCloud.Protocol.Messages.Client.AfterSales;
using Alsaren.vCloud.Protocol.Messages.Client.Chat;
using Alsaren.vCloud.Protocol.Messages.Common;
using Alsaren.vCloud.Protocol.Messages.Login;
using Alsaren.vCloud.Protocol.Messages.Client.Live;
using Alsaren.vCloud.Protocol.Messages.Client.Lorvizo;
using Alsaren.vCloud.Protocol.Messages.Upgrade;
using Alsaren.vCloud.Protocol.Messages.Client.AssignTerminal;
using Alsaren.vCloud.Protocol.Messages.Client.Storage;
using Alsaren.vCloud.Protocol.Messages.Client.Account;
using Alsaren.vCloud.Protocol.Messages.Admin;
using Alsaren.vCloud.Protocol.Messages.Client.Display;
using Alsaren.vCloud.Protocol.Messages.Report;
using Alsaren.vCloud.Protocol.Messages.Terminal;
using Alsaren.vCloud.Protocol.Messages.Time;
using Alsaren.vCloud.Protocol.Messages.Client.Training;
using Alsaren.vCloud.Protocol.Messages.Client.WorkOrder;

namespace Alsaren.vCloud.Protocol.Initializers
{
    class ServerTagsInitializer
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
            AccountTags.InitializeTags();
            CommonTags.InitializeTags();
            LoginTags.InitializeTags();
            AccountTags.InitializeTags();
            StorageTags.InitializeTags();
            ChatTags.InitializeTags();
            AddressBookTags.InitializeTags();
            AdminTags.InitializeTags();
            LiveVideoTags.InitializeTags();
            AssignTerminalTags.InitializeTags();
            TerminalVideoTags.InitializeTags();
            UpgradeTags.InitializeTags();
            LorvizoTags.InitializeTags();
            TerminalTags.InitializeTags();
            DisplayTags.InitializeTags();
            WorkOrderTags.InitializeTags();
            ReportTags.InitializeTags();
            AfterSalesTags.InitializeTags();
            RegisterAccountTags.InitializeTags();
            TrainingTags.InitializeTags();
            TimeTags.InitializeTags();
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
            // This array, not the calls above, decides which classes are registered. A tag class
            // must appear here for its properties to reach MessageTag.RegisterTag.
            var classes = new[]
            {
                typeof(UpgradeTags),
                typeof (CommonTags),
                typeof(LoginTags),
                typeof (AccountTags),
                typeof(StorageTags),
                typeof(ChatTags),
                typeof(AddressBookTags),
                typeof(AdminTags),
                typeof(TerminalVideoTags),
                typeof(AssignTerminalTags),
                typeof(LiveVideoTags),
                typeof(AccountTags),
                typeof(LorvizoTags),
                typeof(TerminalTags),
                typeof(DisplayTags),
                typeof(WorkOrderTags),
                typeof(ReportTags),
                typeof(AfterSalesTags),
                typeof(RegisterAccountTags),
                typeof(TrainingTags),
                typeof(TimeTags),
                typeof(APITags)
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
                        // GetValue with a null target reads the property as a static member.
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
