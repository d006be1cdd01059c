/*
 * Extends ReportPatientGYNInfoMessage with the optional fields FetusNumber, BBT, EstimateDueDate,
 * GestationalAge and GestationalAgeOrigin under the PatientOBInfo tag. The building constructor
 * passes the shared fields to the base's tag-taking constructor, which writes them first. This
 * constructor then adds each of its own fields only when it has a value. Parsing runs the base's
 * HasTag reads before its own, so one message carries both sets of fields.
 */
using System;
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Report {
    internal class ReportPatientOBInfoMessage : ReportPatientGYNInfoMessage
    {
        public int? FetusNumber { get;  }

        public DateTime? BBT { get;  }

        public DateTime? EstimateDueDate { get;  }

        public int? GestationalAge { get;  }

        public int? GestationalAgeOrigin { get;  }

        public ReportPatientOBInfoMessage(int? ab, string ectopic, int? gravida, DateTime? lmp, int? para,
            int? fetusNumber, DateTime? bbt, DateTime? estimateDueDate, int? gestationalAge,
            int? gestationalAgeOrigin) : base(ab, ectopic, gravida, lmp, para, ReportTags.PatientOBInfo)
        {
            if (fetusNumber != null)
            {
                FetusNumber = fetusNumber;
                AddMessage(ReportTags.FetusNumber, new IntegerElement(fetusNumber.Value));
            }
            // Elements are added in a different order from the parameter list. Readers fetch each
            // element by tag, so the order does not affect parsing.
            if (gestationalAge != null)
            {
                GestationalAge = gestationalAge;
                AddMessage(ReportTags.GestationalAge, new IntegerElement(gestationalAge.Value));
            }
            if (gestationalAgeOrigin != null)
            {
                GestationalAgeOrigin = gestationalAgeOrigin;
                AddMessage(ReportTags.GestationalAgeOrigin,
                    new IntegerElement(gestationalAgeOrigin.Value));
            }
            if (bbt != null)
            {
                BBT = bbt;
                AddMessage(ReportTags.BBT, new DateTimeElement(bbt.Value));
            }
            if (estimateDueDate != null)
            {
                EstimateDueDate = estimateDueDate;
                AddMessage(ReportTags.EstimateDueDate, new DateTimeElement(estimateDueDate.Value));
            }
        }

        protected ReportPatientOBInfoMessage(Message message)
            : base(message)
        {
            if (HasTag(ReportTags.FetusNumber))
            {
                FetusNumber = GetElement<IntegerElement>(ReportTags.FetusNumber).Value;
            }
            if (HasTag(ReportTags.BBT))
            {
                BBT = GetElement<DateTimeElement>(ReportTags.BBT).Value;
            }
            if (HasTag(ReportTags.EstimateDueDate))
            {
                EstimateDueDate = GetElement<DateTimeElement>(ReportTags.EstimateDueDate).Value;
            }
            if (HasTag(ReportTags.GestationalAge))
            {
                GestationalAge = GetElement<IntegerElement>(ReportTags.GestationalAge).Value;
            }
            if (HasTag(ReportTags.GestationalAgeOrigin))
            {
                GestationalAgeOrigin = GetElement<IntegerElement>(ReportTags.GestationalAgeOrigin).Value;
            }
        }

        /// <summary>
        /// Returns null for anything but PatientOBInfo. The result can be held as a
        /// ReportPatientGYNInfoMessage, which is how the shared fields are reached.
        /// </summary>
        public new static ReportPatientOBInfoMessage Convert(Message message)
        {
            if (message.Tag == ReportTags.PatientOBInfo)
            {
                return new ReportPatientOBInfoMessage(message);
            }
            return null;
        }
    }
}
