/*
 * Defines the report message, which carries exam, physician and timing fields as flat elements
 * under ReportTags keys, plus a nested patient message, a list of image messages and an optional
 * digital-signature message. The value constructor stores the scalar fields as properties and
 * elements, then appends the nested messages. The protected Message constructor reads the scalars
 * back and converts each list entry with ReportImageInfoMessage.Convert. It converts the patient
 * and signature messages only when their tags are present, and Convert builds the type only for a
 * ReportTags.ReportInfo message, returning null otherwise.
 */
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.vCloud.Protocol.Messages.Report
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    internal class ReportInfoMessage : DictionaryMessage
    {
        /// <summary>
        /// The parameters summary, operater, performer and referrer feed the Summaries,
        /// OperatorPhysician, PerformingPhysician and ReferringPhysician properties and are written
        /// under the Summary, OperatorPhysician, PerformingPhysician and ReferringPhysician tags.
        /// </summary>
        public ReportInfoMessage(string id, DateTime createTime, string terminalName, string examId, string accessionNumber, string templateName,
            string title, int age, DateTime examDate, DateTime updateTime, string descriptions, string summary, string operater, string performer, string referrer,
            ReportPatientInfoMessage patientInfo, IEnumerable<ReportImageInfoMessage> images, string createUserId, ReportImageInfoMessage digitalSignature = null)
            : base(ReportTags.ReportInfo)
        {
            Id = id;
            AddMessage(ReportTags.ReportId, new StringElement(id));
            CreateTime = createTime;
            TerminalName = terminalName;
            ExamId = examId;
            AccessionNumber = accessionNumber;
            TemplateName = templateName;
            Title = title;
            Age = age;
            Descriptions = descriptions;
            Summaries = summary;
            OperatorPhysician = operater;
            PerformingPhysician = performer;
            ReferringPhysician = referrer;
            ExamDate = examDate;
            UpdateTime = updateTime;
            PatientInfo = patientInfo;
            DigitalSignature = digitalSignature;
            CreateUserId = createUserId;
            AddMessage(ReportTags.CreateTime, new DateTimeElement(createTime));
            AddMessage(ReportTags.TerminalName, new StringElement(terminalName));
            AddMessage(ReportTags.ExamId, new StringElement(examId));
            AddMessage(ReportTags.AccessionNumber, new StringElement(accessionNumber));
            AddMessage(ReportTags.TemplateName, new StringElement(templateName));
            AddMessage(ReportTags.Title, new StringElement(title));
            // Age is sent as a plain integer with no range check, so zero or negative values pass
            // through unchanged.
            AddMessage(ReportTags.Age, new IntegerElement(age));
            AddMessage(ReportTags.ExamDate, new DateTimeElement(examDate));
            AddMessage(ReportTags.UpdateTime, new DateTimeElement(updateTime));
            AddMessage(ReportTags.Descriptions, new StringElement(descriptions));
            AddMessage(ReportTags.Summary, new StringElement(summary));
            AddMessage(ReportTags.OperatorPhysician, new StringElement(operater));
            AddMessage(ReportTags.PerformingPhysician, new StringElement(performer));
            AddMessage(ReportTags.ReferringPhysician, new StringElement(referrer));
            // The patient message is added through the single-argument overload, with no tag given
            // here; the reader later looks for it under ReportTags.PatientInfo.
            AddMessage(PatientInfo);
            AddMessage(ReportTags.CreateUserId, new StringElement(createUserId));
            // Images are wrapped in one ListElement under ReportTags.Images, in the enumeration
            // order of images. An empty sequence still writes an empty list, and a null images
            // argument throws at the foreach.
            var imageList = new ListElement();
            foreach (var image in images)
            {
                imageList.AddMessage(image);
            }
            AddMessage(ReportTags.Images, imageList);
            // The signature is optional and is left out entirely when null, which is why the
            // reading constructor checks HasTag before converting it.
            if (DigitalSignature != null)
            {
                AddMessage(DigitalSignature);
            }
        }

        protected ReportInfoMessage(Message message)
            : base(message)
        {
            Id = GetElement<StringElement>(ReportTags.ReportId).Value;
            CreateTime = GetElement<DateTimeElement>(ReportTags.CreateTime).Value;
            TerminalName = GetElement<StringElement>(ReportTags.TerminalName).Value;
            ExamId = GetElement<StringElement>(ReportTags.ExamId).Value;
            AccessionNumber = GetElement<StringElement>(ReportTags.AccessionNumber).Value;
            TemplateName = GetElement<StringElement>(ReportTags.TemplateName).Value;
            Title = GetElement<StringElement>(ReportTags.Title).Value;
            Age = GetElement<IntegerElement>(ReportTags.Age).Value;
            Descriptions = GetElement<StringElement>(ReportTags.Descriptions).Value;
            Summaries = GetElement<StringElement>(ReportTags.Summary).Value;
            OperatorPhysician = GetElement<StringElement>(ReportTags.OperatorPhysician).Value;
            PerformingPhysician = GetElement<StringElement>(ReportTags.PerformingPhysician).Value;
            ReferringPhysician = GetElement<StringElement>(ReportTags.ReferringPhysician).Value;
            ExamDate = GetElement<DateTimeElement>(ReportTags.ExamDate).Value;
            UpdateTime = GetElement<DateTimeElement>(ReportTags.UpdateTime).Value;
            CreateUserId = GetElement<StringElement>(ReportTags.CreateUserId).Value;
            // Each list entry is passed to ReportImageInfoMessage.Convert, and the results are
            // copied into a new list exposed as read-only; a list of three entries yields three
            // Images in the same order.
            Images = (new List<ReportImageInfoMessage>(GetElement<ListElement>(ReportTags.Images).Value
                .Select(ReportImageInfoMessage.Convert).ToList()));
            // Patient info and signature are each guarded by HasTag, so a message without them
            // leaves PatientInfo or DigitalSignature null.
            if (HasTag(ReportTags.PatientInfo))
            {
                PatientInfo = ReportPatientInfoMessage.Convert(GetMessage(ReportTags.PatientInfo));
            }
            if (HasTag(ReportTags.DigitalSignature))
            {
                DigitalSignature = ReportImageInfoMessage.Convert((GetMessage(ReportTags.DigitalSignature)));
            }
        }

        public string Id { get; }

        public DateTime CreateTime { get; }

        public string TerminalName { get; }

        public string ExamId { get; }

        public string AccessionNumber { get; }

        public string TemplateName { get; }

        public string Title { get; }

        public int Age { get; }

        public string Descriptions { get; }

        public string Summaries { get; }

        public string OperatorPhysician { get; }

        public string PerformingPhysician { get; }

        public string ReferringPhysician { get; }

        public DateTime ExamDate { get; }

        public DateTime UpdateTime { get; }

        public IReadOnlyList<ReportImageInfoMessage> Images { get; }

        public ReportPatientInfoMessage PatientInfo { get; }

        public ReportImageInfoMessage DigitalSignature { get; }

        public string CreateUserId { get; }

        /// <summary>
        /// Returns null unless the tag is ReportTags.ReportInfo.
        /// </summary>
        public static new ReportInfoMessage Convert(Message message)
        {
            return message.Tag == ReportTags.ReportInfo ? new ReportInfoMessage(message) : null;
        }
    }
}
