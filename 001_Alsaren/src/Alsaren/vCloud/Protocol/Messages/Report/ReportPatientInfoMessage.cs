/*
 * Carries a patient's identity and measurements for a report, optionally nesting OB, GYN and UR
 * sub-messages. The building constructor always writes PatientId, FirstName, LastName and
 * Identification. It writes Birthday, IsMale, Height, Weight and each sub-message only when they
 * are non-null. The parsing constructor reads the four strings unconditionally and the rest only
 * when HasTag finds them. Sub-messages are added whole and read back through each sub-type's
 * Convert, looked up by the tag each one was built with. Convert parses only PatientInfo-tagged
 * messages.
 */
using System;
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Report {
    internal class ReportPatientInfoMessage : DictionaryMessage
    {
        public string PatientId { get;  }

        public string FirstName { get;  }

        public string LastName { get;  }

        /// <summary>
        /// Stored under the Identification tag and kept separate from PatientId.
        /// </summary>
        public string Id { get;  }

        public DateTime? Birthday { get;  }

        public bool? IsMale { get;  }

        public float? Height { get;  }

        public float? Weight { get;  }

        public ReportPatientOBInfoMessage PatientObInfo { get; }

        public ReportPatientGYNInfoMessage PatientGynInfo { get; }

        public ReportPatientURInfoMessage PatientUrInfo { get; }
        public ReportPatientInfoMessage(string id, string patientId, string firstName, string lastName,
            DateTime? birthday, bool? isMale, float? height, float? weight,
            ReportPatientOBInfoMessage patientObInfo, ReportPatientGYNInfoMessage patientGynInfo,
            ReportPatientURInfoMessage patientUrInfo)
            : base(ReportTags.PatientInfo)
        {
            PatientId = patientId;
            FirstName = firstName;
            LastName = lastName;
            Id = id;
            // These four strings are written whatever their value, and the parsing constructor
            // reads them without HasTag. A message of this kind therefore always has them.
            AddMessage(ReportTags.PatientId, new StringElement(patientId));
            AddMessage(ReportTags.FirstName, new StringElement(firstName));
            AddMessage(ReportTags.LastName, new StringElement(lastName));
            AddMessage(ReportTags.Identification, new StringElement(id));
            if (birthday != null)
            {
                Birthday = birthday;
                AddMessage(ReportTags.Birthday, new DateTimeElement(birthday.Value));
            }
            if (isMale != null)
            {
                IsMale = isMale;
                AddMessage(ReportTags.IsMale, new BoolElement(isMale.Value));
            }
            if (height != null)
            {
                Height = height;
                AddMessage(ReportTags.Height, new FloatElement(height.Value));
            }
            if (weight != null)
            {
                Weight = weight;
                AddMessage(ReportTags.Weight, new FloatElement(weight.Value));
            }

            // Each sub-message is added as a child message carrying its own tag, which is the tag
            // the parsing constructor looks for.
            if (patientUrInfo != null)
            {
                PatientUrInfo = patientUrInfo;
                AddMessage(patientUrInfo);
            }

            if (patientObInfo != null)
            {
                PatientObInfo = patientObInfo;
                AddMessage(patientObInfo);
            }

            if (patientGynInfo != null)
            {
                PatientGynInfo = patientGynInfo;
                AddMessage(patientGynInfo);
            }
        }

        protected ReportPatientInfoMessage(Message message)
            : base(message)
        {
            PatientId = GetElement<StringElement>(ReportTags.PatientId).Value;
            FirstName = GetElement<StringElement>(ReportTags.FirstName).Value;
            LastName = GetElement<StringElement>(ReportTags.LastName).Value;
            Id = GetElement<StringElement>(ReportTags.Identification).Value;
            if (HasTag(ReportTags.Birthday))
            {
                Birthday = GetElement<DateTimeElement>(ReportTags.Birthday).Value;
            }
            if (HasTag(ReportTags.IsMale))
            {
                IsMale = GetElement<BoolElement>(ReportTags.IsMale).Value;
            }
            if (HasTag(ReportTags.Height))
            {
                Height = GetElement<FloatElement>(ReportTags.Height).Value;
            }
            if (HasTag(ReportTags.Weight))
            {
                Weight = GetElement<FloatElement>(ReportTags.Weight).Value;
            }

            if (HasTag(ReportTags.PatientGYNInfo))
            {
                PatientGynInfo = ReportPatientGYNInfoMessage.Convert(GetMessage(ReportTags.PatientGYNInfo));
            }

            if (HasTag(ReportTags.PatientOBInfo))
            {
                // The OB Convert also fills the inherited GYN fields. An OB sub-message is tagged
                // PatientOBInfo, so the GYN lookup above never sees it.
                PatientObInfo = ReportPatientOBInfoMessage.Convert(GetMessage(ReportTags.PatientOBInfo));
            }

            if (HasTag(ReportTags.PatientURInfo))
            {
                PatientUrInfo = ReportPatientURInfoMessage.Convert(GetMessage(ReportTags.PatientURInfo));
            }
        }

        public static new ReportPatientInfoMessage Convert(Message message)
        {
            if (message.Tag == ReportTags.PatientInfo)
            {
                return new ReportPatientInfoMessage(message);
            }
            return null;
        }
    }
}
