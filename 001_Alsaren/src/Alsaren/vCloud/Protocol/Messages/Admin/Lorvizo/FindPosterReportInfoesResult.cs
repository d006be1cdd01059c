/*
 * Builds and reads a page of poster report entries. The entries go into one ListElement under
 * AdminTags.PosterReportInfoes, and a total count goes under AdminTags.TotalCount. A sender
 * creates the result with the count and calls Add for each report. A receiver uses Convert, which
 * wraps the existing list and reads the count.
 */
using System.Collections.Generic;
using System.Linq;
using Alsaren.IUS.Common.Transfer;
using Alsaren.vCloud.Protocol;

namespace Alsaren.vCloud.Protocol.Messages.Admin.Lorvizo
{
    class FindPosterReportInfoesResult : DictionaryMessage
    {
        private readonly ListElement _infoes;

        /// <summary>
        /// Converts all stored items into a new list on each read, so the returned list is a
        /// snapshot and edits to it do not reach the message.
        /// </summary>
        public IReadOnlyList<PosterReportInfoMessage> PosterReportInfoes => new List<PosterReportInfoMessage>(_infoes.Value.Select(PosterReportInfoMessage.Convert).ToList());

        public int TotalCount { get; }

        public FindPosterReportInfoesResult(int totalCount) : base(AdminTags.FindPosterReportInfoResult)
        {
            _infoes = new ListElement();
            AddMessage(AdminTags.PosterReportInfoes, _infoes);
            TotalCount = totalCount;
            // The count is fixed by the argument and is never updated by Add. A result built with
            // 30 that receives five entries still reports 30.
            AddMessage(AdminTags.TotalCount, new IntegerElement(totalCount));
        }

        private FindPosterReportInfoesResult(Message message)
            : base(message)
        {
            _infoes = GetElement<ListElement>(AdminTags.PosterReportInfoes);
            TotalCount = GetElement<IntegerElement>(AdminTags.TotalCount).Value;
        }

        public void Add(PosterReportInfoMessage message)
        {
            _infoes.AddMessage(message);
        }

        public new static FindPosterReportInfoesResult Convert(Message message)
        {
            // Decodes only messages whose tag matches the one the public constructor writes, and
            // gives null otherwise.
            if (message.Tag == AdminTags.FindPosterReportInfoResult)
            {
                return new FindPosterReportInfoesResult(message);
            }

            return null;
        }
    }
}
