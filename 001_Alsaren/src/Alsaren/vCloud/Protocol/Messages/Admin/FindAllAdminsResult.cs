/*
 * Carries a list of admin info entries in a FindAllAdminsResult message. The parameterless
 * constructor starts an empty outgoing result that Add fills. Convert checks the tag of an
 * incoming message and wraps it, so that AdminInfoMessages can read the entries back.
 */
using System.Collections.Generic;
using System.Linq;
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Admin
{
    internal class FindAllAdminsResult : DictionaryMessage
    {
        #region Private Fields

        private readonly ListElement _adminMessages;

        #endregion

        #region Public Properties

        /// <summary>
        /// Each read builds a new list by converting every stored element with
        /// AdminInfoMessage.Convert, so entries added later show up on the next read and changes to
        /// the returned list are not kept.
        /// </summary>
        public IReadOnlyList<AdminInfoMessage> AdminInfoMessages => _adminMessages.Value
            .Select(AdminInfoMessage.Convert).ToList()
            .ToList();

        #endregion

        #region Constructors

        public FindAllAdminsResult() : base(AdminTags.FindAllAdminsResult)
        {
            _adminMessages = new ListElement();
            AddMessage(AdminTags.AdminInfoes, _adminMessages);
        }

        public FindAllAdminsResult(Message message) : base(message)
        {
            _adminMessages = GetElement<ListElement>(AdminTags.AdminInfoes);
        }

        #endregion

        #region Public Methods 


        public void Add(AdminInfoMessage adminInfo)
        {
            _adminMessages.AddMessage(adminInfo);
        }

        public static FindAllAdminsResult Convert(Message message)
        {
            if (message.Tag != AdminTags.FindAllAdminsResult) return null;
            return new FindAllAdminsResult(message);
        }

        #endregion
    }
}
