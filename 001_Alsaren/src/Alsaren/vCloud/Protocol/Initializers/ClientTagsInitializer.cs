/*
 * Prepares the message tags used by the client application and registers them in the global tag
 * table once. Initialize calls InitializeTags on every tag class the client uses. RegisterTags
 * then reflects over a list of classes and passes each non-null property value typed as
 * MessageTag, or a subclass, to MessageTag.RegisterTag. The static _initialized flag is set last,
 * so repeated calls return immediately. A call that throws before the end leaves the flag false
 * and is retried in full next time.
 */
using System.Reflection;
using Alsaren.IUS.Common.Transfer;
using Alsaren.vCloud.Protocol.Messages.Client.AddressBook;
using Alsaren.vCloud.Protocol.Messages.Client.AssignTerminal;
using Alsaren.vCloud.Protocol.Messages.Client.Chat;
using Alsaren.vCloud.Protocol.Messages.Common;
using Alsaren.vCloud.Protocol.Messages.Client.Display;
using Alsaren.vCloud.Protocol.Messages.Client.Live;
using Alsaren.vCloud.Protocol.Messages.Login;
using Alsaren.vCloud.Protocol.Messages.Client.Lorvizo;
using Alsaren.vCloud.Protocol.Messages.Report;
using Alsaren.vCloud.Protocol.Messages.Client.Storage;
using Alsaren.vCloud.Protocol.Messages.Time;
using Alsaren.vCloud.Protocol.Messages.Client.Training;
using Alsaren.vCloud.Protocol.Messages.Upgrade;
using Alsaren.vCloud.Protocol.Messages.Client.WorkOrder;
using Alsaren.vCloud.Protocol.Messages.Client.Account;
using Alsaren.vCloud.Protocol.Messages.Terminal;

namespace Alsaren.vCloud.Protocol.Initializers
{
    class ClientTagsInitializer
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
            LorvizoTags.InitializeTags();
            TerminalTags.InitializeTags();
            ReportTags.InitializeTags();
            WorkOrderTags.InitializeTags();
            CommonTags.InitializeTags();
            LoginTags.InitializeTags();
            DisplayTags.InitializeTags();
            StorageTags.InitializeTags();
            ChatTags.InitializeTags();
            AddressBookTags.InitializeTags();
            LiveVideoTags.InitializeTags();
            AssignTerminalTags.InitializeTags();
            UpgradeTags.InitializeTags();
            RegisterAccountTags.InitializeTags();
            TrainingTags.InitializeTags();
            TimeTags.InitializeTags();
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
            // This array, not the calls above, decides which classes are registered, so a new tag
            // class needs both an InitializeTags call above and an entry here.
            var classes = new[]
            {
                typeof(AccountTags),
                typeof(LorvizoTags),
                typeof(TerminalTags),
                typeof(CommonTags),
                typeof(LoginTags),
                typeof(DisplayTags),
                typeof(StorageTags),
                typeof(ChatTags),
                typeof(AddressBookTags),
                typeof(LiveVideoTags),
                typeof(UpgradeTags),
                typeof(DisplayTags),
                typeof(WorkOrderTags),              
                typeof(ReportTags),
                typeof(RegisterAccountTags),               
                typeof(AssignTerminalTags),
                typeof(TrainingTags),
                typeof(TimeTags)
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
