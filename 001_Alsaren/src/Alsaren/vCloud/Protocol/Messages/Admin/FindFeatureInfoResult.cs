/*
 * Wraps a single nested feature info message in a FindFeatureInfoResult. The sending constructor
 * adds the nested message without an explicit key. The receiving constructor looks it up by
 * AdminTags.FeatureInfo and converts it, so FeatureInfoMessage is set in both directions.
 */
using System;
using System.Text;
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Admin
{
    internal class FindFeatureInfoResult : DictionaryMessage
    {
        #region Public Properties

        public FeatureInfoMessage FeatureInfoMessage { get; }


        #endregion

        #region Constructors

        public FindFeatureInfoResult(FeatureInfoMessage featureInfoMessage) : base(AdminTags.FindFeatureInfoResult)
        {
            FeatureInfoMessage = featureInfoMessage;
            AddMessage(featureInfoMessage);
        }

        #endregion

        #region Private Constructors

        public FindFeatureInfoResult(Message message) : base(message)
        {
            // The qualified name Admin.FeatureInfoMessage is needed because, inside this class,
            // the bare name would resolve to the property of the same name rather than the type.
            FeatureInfoMessage = Admin.FeatureInfoMessage.Convert(GetMessage(AdminTags.FeatureInfo));
        }

        #endregion

        #region Public Methods

        public static FindFeatureInfoResult Convert(Message message)
        {
            if (message.Tag != AdminTags.FindFeatureInfoResult) return null;
            return new FindFeatureInfoResult(message);
        }

        #endregion
    }
}
