/*
 * Carries the empty reply for a NewDiagnosisPackage request; only its tag is set here.
 */
using System;
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Admin.Lorvizo
{
    class NewDiagnosisPackageResult : DictionaryMessage
    {
        public NewDiagnosisPackageResult()
            : base(AdminTags.NewDiagnosisPackageResult)
        {
        }

        /// <summary>
        /// Public, so it wraps any Message without the tag check that Convert applies.
        /// </summary>
        public NewDiagnosisPackageResult(Message message) : base(message)
        {
        }

        public static NewDiagnosisPackageResult Convert(Message message)
        {
            if (message.Tag != AdminTags.NewDiagnosisPackageResult)
            {
                return null;
            }

            return new NewDiagnosisPackageResult(message);
        }
    }
}
