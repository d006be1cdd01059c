/*
 * Asks for reports to be sent again for a list of history ids, carried as a ResendReports message.
 * The public constructor copies the ids into Ids and into a list element. The protected
 * constructor, used by Convert, reads that list back.
 */
using System.Collections.Generic;
using System.Linq;
using Alsaren.IUS.Common.Transfer;
using Alsaren.vCloud.Protocol.Messages.Admin;

namespace Alsaren.vCloud.Protocol.Messages.Admin.Lorvizo
{
    class ResendReportsRequest : DictionaryMessage
    {
        public IReadOnlyList<string> Ids { get; set; }
        public ResendReportsRequest(IReadOnlyList<string> historyIds)
            : base(AdminTags.ResendReports)
        {
            Ids = new List<string>(historyIds);
            var elements = new ListElement();
            foreach (var historyId in historyIds)
            {
                // Each id becomes one string entry tagged PosterHistoyId inside the
                // PosterHistoyIds list, so historyIds must not be null.
                elements.AddMessage(AdminTags.PosterHistoyId, new StringElement(historyId));
            }
            AddMessage(AdminTags.PosterHistoyIds, elements);
        }

        protected ResendReportsRequest(Message message)
            : base(message)
        {
            var ids = GetElement<ListElement>(AdminTags.PosterHistoyIds).Value.Select(x => ((StringElement)x.Element).Value);
            Ids = new List<string>(ids.ToArray());
        }
        public static ResendReportsRequest Convert(Message message)
        {
            if (message.Tag == AdminTags.ResendReports)
            {
                return new ResendReportsRequest(message);
            }
            return null;
        }
    }
}
