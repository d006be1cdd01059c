/*
 * Builds and parses the admin request that pairs a resend poster history record id with a patient
 * id. Convert checks the tag before the private constructor reads both string elements back.
 */
using System;
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Admin.Lorvizo
{
    class ModifyResendPosterHistoryRequest : DictionaryMessage
    {
        public string Id { get; }
        public string PatientId { get; }
        public ModifyResendPosterHistoryRequest(string id, string patientId) : base(AdminTags.ModifyResendPosterHistory)
        {
            Id = id;
            PatientId = patientId;
            AddMessage(AdminTags.ID, new StringElement(id));
            AddMessage(AdminTags.PatientId, new StringElement(patientId));
        }

        private ModifyResendPosterHistoryRequest(Message message) : base(message)
        {
            Id = GetElement<StringElement>(AdminTags.ID).Value;
            PatientId = GetElement<StringElement>(AdminTags.PatientId).Value;
        }

        /// <summary>
        /// Any other tag gives null, and only this method can reach the private decoding
        /// constructor.
        /// </summary>
        public static ModifyResendPosterHistoryRequest Convert(Message message)
        {
            if (message.Tag == AdminTags.ModifyResendPosterHistory)
            {
                return new ModifyResendPosterHistoryRequest(message);
            }

            return null;
        }
    }
}
