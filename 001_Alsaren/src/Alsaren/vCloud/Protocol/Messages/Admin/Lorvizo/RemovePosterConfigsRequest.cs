/*
 * Builds and parses a request that deletes report push configurations by id. The public
 * constructor writes each id as a string entry tagged AdminId inside a list under PosterConfigIds.
 * The private constructor reads that list back into Ids, and Convert returns null unless the tag
 * is DeletePosterConfig.
 */
using System.Collections.Generic;
using System.Linq;
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Admin.Lorvizo
{
    /// <summary>
    /// 去除报告推送配置
    /// </summary>
    class RemovePosterConfigsRequest : DictionaryMessage
    {
        /// <summary>
        /// Id
        /// </summary>
        public IReadOnlyList<string> Ids { get; }

        /// <summary>
        /// 构造函数
        /// </summary>
        public RemovePosterConfigsRequest(string[] adminIds)
            : base(AdminTags.DeletePosterConfig)
        {
            // A null array throws here; an empty array gives an empty Ids and an empty list
            // element under PosterConfigIds.
            Ids = new List<string>(adminIds);
            var list = new ListElement();
            foreach (var id in adminIds)
            {
                list.AddMessage(AdminTags.AdminId, new StringElement(id));
            }
            AddMessage(AdminTags.PosterConfigIds, list);
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        private RemovePosterConfigsRequest(Message message)
            : base(message)
        {
            Ids = new List<string>(GetElement<ListElement>(AdminTags.PosterConfigIds).Value
                .Select(x => ((StringElement)x.Element).Value).ToArray());
        }

        /// <summary>
        /// 转换
        /// </summary>
        public static RemovePosterConfigsRequest Convert(Message message)
        {
            return message.Tag != AdminTags.DeletePosterConfig ? null : new RemovePosterConfigsRequest(message);
        }
    }
}
