/*
 * Carries the empty reply for a NewDiagnosisItem request; only its tag is set here.
 */
using System;
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Admin.Lorvizo
{
    class NewDiagnosisItemResult : DictionaryMessage
    {
        public NewDiagnosisItemResult()
            : base(AdminTags.NewDiagnosisItemResult)
        {
        }

        /// <summary>
        /// Public, so this constructor wraps any Message without Convert's tag check.
        /// </summary>
        public NewDiagnosisItemResult(Message message) : base(message)
        {
        }

        public static NewDiagnosisItemResult Convert(Message message)
        {
            if (message.Tag != AdminTags.NewDiagnosisItemResult)
            {
                return null;
            }

            return new NewDiagnosisItemResult(message);
        }
    }
}
