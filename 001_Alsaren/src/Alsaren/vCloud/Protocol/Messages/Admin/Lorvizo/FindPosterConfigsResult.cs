/*
 * Builds and reads a page of poster configs. The entries go into one ListElement under
 * AdminTags.PosterConfigs, and a total count goes under AdminTags.TotalCount. A sender creates the
 * result with the count and then calls Add for each config. A receiver uses Convert, which wraps
 * the existing list element and reads the count.
 */
using System.Collections.Generic;
using System.Linq;
using Alsaren.IUS.Common.Transfer;
using Alsaren.vCloud.Protocol;

namespace Alsaren.vCloud.Protocol.Messages.Admin.Lorvizo
{
    class FindPosterConfigsResult : DictionaryMessage
    {
        private readonly ListElement _infoes;

        /// <summary>
        /// Converts every stored item into a new list on each read, so repeated reads cost a full
        /// conversion, and edits to the returned list are lost.
        /// </summary>
        public IReadOnlyList<PosterConfigMessage> PosterConfigs => new List<PosterConfigMessage>(_infoes.Value.Select(PosterConfigMessage.Convert).ToList());

        public int TotalCount { get; }

        public FindPosterConfigsResult(int totalCount) : base(AdminTags.FindPosterConfigsResult)
        {
            _infoes = new ListElement();
            AddMessage(AdminTags.PosterConfigs, _infoes);
            TotalCount = totalCount;
            // TotalCount is written once from the argument and never follows Add. For example, a
            // result built with 42 that then receives ten Add calls still reports 42, with ten
            // entries.
            AddMessage(AdminTags.TotalCount, new IntegerElement(totalCount));
        }

        private FindPosterConfigsResult(Message message) : base(message)
        {
            _infoes = GetElement<ListElement>(AdminTags.PosterConfigs);
            TotalCount = GetElement<IntegerElement>(AdminTags.TotalCount).Value;
        }

        public void Add(PosterConfigMessage message)
        {
            _infoes.AddMessage(message);
        }

        public new static FindPosterConfigsResult Convert(Message message)
        {
            if (message.Tag != AdminTags.FindPosterConfigsResult) return null;
            return new FindPosterConfigsResult(message);
        }
    }
}
