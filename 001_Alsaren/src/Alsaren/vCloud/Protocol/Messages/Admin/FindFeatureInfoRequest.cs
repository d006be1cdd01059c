/*
 * Carries one feature id under the ID key of a FindFeatureInfoRequest message. The public
 * constructor sets both the property and the payload from the same argument; the private
 * constructor, reached through Convert after a tag check, reads it back.
 */
using System;
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Admin
{
    internal class FindFeatureInfoRequest : DictionaryMessage
    {
        #region Public Properties

        public string FeatureId { get; }

        #endregion

        #region Constructors

        public FindFeatureInfoRequest(string id) : base(AdminTags.FindFeatureInfoRequest)
        {
            FeatureId = id;
            AddMessage(AdminTags.ID, new StringElement(id));
        }

        #endregion

        #region Private Constructors


        private FindFeatureInfoRequest(Message message) : base(message)
        {
            FeatureId = GetElement<StringElement>(AdminTags.ID).Value;
        }

        #endregion

        #region Public Methods

        public static FindFeatureInfoRequest Convert(Message message)
        {
            // Null means the message is some other type.
            if (message.Tag != AdminTags.FindFeatureInfoRequest) return null;
            return new FindFeatureInfoRequest(message);
        }

        #endregion


    }
}
