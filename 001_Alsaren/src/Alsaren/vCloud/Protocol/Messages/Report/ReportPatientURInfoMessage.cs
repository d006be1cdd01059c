/*
 * Holds two optional floats, PPSACoefficient and PSA, as a PatientURInfo report message. The
 * public constructor writes an element only for each non-null argument. The private constructor,
 * reached through Convert, reads each value only when its tag is present, so a missing value
 * round-trips as null.
 */
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Report {
    /// <summary>
    /// ReportPatientURInfoMessage
    /// </summary>
    public class ReportPatientURInfoMessage : DictionaryMessage
    {
        public float? PPSACoefficient { get;  }

        public float? PSA { get;  }


        /// <summary>
        /// Both arguments may be null, which gives a message with the tag and no elements.
        /// </summary>
        public ReportPatientURInfoMessage(float? _PPSACoefficient, float? _PSA)
            : base(ReportTags.PatientURInfo)
        {
            if (_PPSACoefficient != null)
            {
                PPSACoefficient = _PPSACoefficient;
                AddMessage(ReportTags.PPSACoefficient, new FloatElement(_PPSACoefficient.Value));
            }
            if (_PSA != null)
            {
                PSA = _PSA;
                AddMessage(ReportTags.PSA, new FloatElement(_PSA.Value));
            }
        }

        private ReportPatientURInfoMessage(Message message) : base(message)
        {
            if (HasTag(ReportTags.PPSACoefficient))
            {
                PPSACoefficient = GetElement<FloatElement>(ReportTags.PPSACoefficient).Value;
            }
            if (HasTag(ReportTags.PSA))
            {
                PSA = GetElement<FloatElement>(ReportTags.PSA).Value;
            }
        }

        public static ReportPatientURInfoMessage Convert(Message message)
        {
            if (message.Tag == ReportTags.PatientURInfo)
            {
                return new ReportPatientURInfoMessage(message);
            }
            return null;
        }
    }
}
