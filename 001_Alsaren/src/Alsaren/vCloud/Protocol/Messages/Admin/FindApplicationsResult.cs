/*
 * Carries a list of application entries under the Applications key of a message tagged
 * FindApplications. The parameterless constructor starts an empty list for Add to fill. Convert
 * checks the tag and then uses the message constructor to look the list up for ApplicationMessages
 * to decode.
 */
using System.Collections.Generic;
using System.Linq;
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Admin
{
    internal class FindApplicationsResult : DictionaryMessage
    {
        #region Private Fields

        private readonly ListElement _applicationMessages;

        #endregion

        #region Public Properties

        /// <summary>
        /// Each read converts every stored element with ApplicationInfoMessage.Convert into a new
        /// list, so later Add calls appear on the next read.
        /// </summary>
        public IReadOnlyList<ApplicationInfoMessage> ApplicationMessages => _applicationMessages.Value
            .Select(ApplicationInfoMessage.Convert).ToList()
            .ToList();

        #endregion

        #region Constructors

        public FindApplicationsResult() : base(AdminTags.FindApplications)
        {
            _applicationMessages = new ListElement();
            AddMessage(AdminTags.Applications, _applicationMessages);
        }

        public FindApplicationsResult(Message message) : base(message)
        {
            _applicationMessages = GetElement<ListElement>(AdminTags.Applications);
        }

        #endregion

        #region Public Methods

        public void Add(ApplicationInfoMessage application)
        {
            _applicationMessages.AddMessage(application);
        }

        public static FindApplicationsResult Convert(Message message)
        {
            if (message.Tag != AdminTags.FindApplications) return null;
            return new FindApplicationsResult(message);
        }

        #endregion
    }
}
