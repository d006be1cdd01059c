/*
 * Holds the optional fields AB, Ectopic, Gravida, LMP and Para as a report sub-message. Both
 * building constructors set a property and add its element only when a value is present, so an
 * absent value leaves no element and the property stays null. The parsing constructor mirrors this
 * by checking HasTag before each read. The protected tag-taking constructor lets a derived type
 * write the same fields under its own tag, while the public one uses PatientGYNInfo.
 */
using System;
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Report {
    internal class ReportPatientGYNInfoMessage : DictionaryMessage
    {
        public int? AB { get;  }

        public string Ectopic { get; }

        public int? Gravida { get;  }

        public DateTime? LMP { get;  }

        public int? Para { get;  }

        /// <summary>
        /// ReportPatientOBInfoMessage calls this with PatientOBInfo, so the five shared elements
        /// are written into the OB message itself.
        /// </summary>
        protected ReportPatientGYNInfoMessage(int? ab, string ectopic, int? gravida, DateTime? lmp, int? para,
            MessageTag tag)
            : base(tag)
        {
            if (ab != null)
            {
                AB = ab;
                AddMessage(ReportTags.AB, new IntegerElement(ab.Value));
            }
            // An empty string is treated like null. No element is written and Ectopic stays null,
            // so reading the message back yields null rather than an empty string.
            if (!string.IsNullOrEmpty(ectopic))
            {
                Ectopic = ectopic;
                AddMessage(ReportTags.Ectopic, new StringElement(ectopic));
            }
            if (gravida != null)
            {
                Gravida = gravida;
                AddMessage(ReportTags.Gravida, new IntegerElement(gravida.Value));
            }
            if (lmp != null)
            {
                LMP = lmp;
                AddMessage(ReportTags.LMP, new DateTimeElement(lmp.Value));
            }
            if (para != null)
            {
                Para = para;
                AddMessage(ReportTags.Para, new IntegerElement(para.Value));
            }
        }

        public ReportPatientGYNInfoMessage(int? ab, string ectopic, int? gravida, DateTime? lmp, int? para)
            : base(ReportTags.PatientGYNInfo)
        {
            if (ab != null)
            {
                AB = ab;
                AddMessage(ReportTags.AB, new IntegerElement(ab.Value));
            }
            if (!string.IsNullOrEmpty(ectopic))
            {
                Ectopic = ectopic;
                AddMessage(ReportTags.Ectopic, new StringElement(ectopic));
            }
            if (gravida != null)
            {
                Gravida = gravida;
                AddMessage(ReportTags.Gravida, new IntegerElement(gravida.Value));
            }
            if (lmp != null)
            {
                LMP = lmp;
                AddMessage(ReportTags.LMP, new DateTimeElement(lmp.Value));
            }
            if (para != null)
            {
                Para = para;
                AddMessage(ReportTags.Para, new IntegerElement(para.Value));
            }
        }

        /// <summary>
        /// Protected so the derived OB message can run these reads first. Each field is looked up
        /// by its own tag, so the order of the checks does not matter.
        /// </summary>
        protected ReportPatientGYNInfoMessage(Message message)
            : base(message)
        {
            if (HasTag(ReportTags.Ectopic))
            {
                Ectopic = GetElement<StringElement>(ReportTags.Ectopic).Value;
            }
            if (HasTag(ReportTags.AB))
            {
                AB = GetElement<IntegerElement>(ReportTags.AB).Value;
            }
            if (HasTag(ReportTags.Gravida))
            {
                Gravida = GetElement<IntegerElement>(ReportTags.Gravida).Value;
            }
            if (HasTag(ReportTags.LMP))
            {
                LMP = GetElement<DateTimeElement>(ReportTags.LMP).Value;
            }
            if (HasTag(ReportTags.Para))
            {
                Para = GetElement<IntegerElement>(ReportTags.Para).Value;
            }
        }

        /// <summary>
        /// A message tagged PatientOBInfo returns null here even though it carries these fields.
        /// ReportPatientOBInfoMessage.Convert parses those.
        /// </summary>
        public static new ReportPatientGYNInfoMessage Convert(Message message)
        {
            if (message.Tag == ReportTags.PatientGYNInfo)
            {
                return new ReportPatientGYNInfoMessage(message);
            }
            return null;
        }
    }
}
