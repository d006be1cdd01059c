/*
 * Carries a page of feature info entries under FeatureInfoes together with a TotalCount integer in
 * a FindFeatureInfoesResult message. The sender fixes the total at construction and then calls Add
 * per entry. The receiver, after Convert's tag check, reads both the list and the count back from
 * the message.
 */
using System.Collections.Generic;
using System.Linq;
using Alsaren.IUS.Common.Transfer;
using Alsaren.vCloud.Protocol.Messages;

namespace Alsaren.vCloud.Protocol.Messages.Admin
{
    internal class FindFeatureInfoesResult : DictionaryMessage
    {
        #region Private Fields

        private readonly ListElement _featureInfoes;

        #endregion

        #region Public Properties

        /// <summary>
        /// Independent of how many entries are added: with totalCount 120 and 20 Add calls,
        /// TotalCount is 120 while FeatureInfoes.Count is 20.
        /// </summary>
        public int TotalCount { get; }

        /// <summary>
        /// Each read converts every stored element with FeatureInfoMessage.Convert into a new list.
        /// </summary>
        public IReadOnlyList<FeatureInfoMessage> FeatureInfoes => _featureInfoes.Value
            .Select(FeatureInfoMessage.Convert).ToList()
            .ToList();

        #endregion

        #region Constructors

        public FindFeatureInfoesResult(int totalCount) : base(AdminTags.FindFeatureInfoesResult)
        {
            _featureInfoes = new ListElement();
            AddMessage(AdminTags.FeatureInfoes, _featureInfoes);
            TotalCount = totalCount;
            AddMessage(AdminTags.TotalCount, new IntegerElement(totalCount));
        }
       
        #endregion

        #region Private Constructors

        private FindFeatureInfoesResult(Message message) : base(message)
        {
            _featureInfoes = GetElement<ListElement>(AdminTags.FeatureInfoes);
            // Both keys must be present, since the list and the count are read from the same
            // received message.
            TotalCount = GetElement<IntegerElement>(AdminTags.TotalCount).Value;
        }

        #endregion

        #region Public Methods

        public void Add(FeatureInfoMessage featureInfoMessage)
        {
            // Changes only the list; TotalCount keeps the value given to the constructor.
            _featureInfoes.AddMessage(featureInfoMessage);
        }

        public static FindFeatureInfoesResult Convert(Message message)
        {
            if (message.Tag != AdminTags.FindFeatureInfoesResult) return null;
            return new FindFeatureInfoesResult(message);
        }

        #endregion
    }
}
