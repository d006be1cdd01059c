/*
 * Builds and parses a request that removes diagnosis packages by id. Each package id is written as
 * a string entry tagged DiagnosisPackageId inside a list under DiagnosisPackageIds. The protected
 * constructor reads that list back into Ids, and Convert returns null unless the tag is
 * RemoveDiagnosisPackages.
 */
using System.Collections.Generic;
using System.Linq;
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Admin.Lorvizo
{
    /// <summary>
    /// 去除诊断包
    /// </summary>
    class RemoveDiagnosisPackagesRequest : DictionaryMessage
    {
        /// <summary>
        /// Id
        /// </summary>
        public IReadOnlyList<string> Ids { get; set; }

        /// <summary>
        /// 构造函数
        /// </summary>
        public RemoveDiagnosisPackagesRequest(string[] packageIds)
            : base(AdminTags.RemoveDiagnosisPackages)
        {
            Ids = new List<string>(packageIds);
            var list = new ListElement();
            foreach (var id in packageIds)
            {
                list.AddMessage(AdminTags.DiagnosisPackageId, new StringElement(id));
            }
            AddMessage(AdminTags.DiagnosisPackageIds, list);
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        protected RemoveDiagnosisPackagesRequest(Message message)
            : base(message)
        {
            // The read side keeps only each entry's string value. The DiagnosisPackageId child
            // tags are not checked, and a non-string entry throws InvalidCastException.
            Ids = new List<string>(GetElement<ListElement>(AdminTags.DiagnosisPackageIds).Value
                .Select(x => ((StringElement)x.Element).Value).ToArray());
        }

        /// <summary>
        /// 转换
        /// </summary>
        public static RemoveDiagnosisPackagesRequest Convert(Message message)
        {
            return message.Tag != AdminTags.RemoveDiagnosisPackages ? null : new RemoveDiagnosisPackagesRequest(message);
        }
    }
}
