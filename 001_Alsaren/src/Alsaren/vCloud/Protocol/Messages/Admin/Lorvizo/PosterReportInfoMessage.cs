/*
 * Carries the details of one pushed report: its id, the service URL it went to, the patient id and
 * first and last name, the report time, the push time, the push state, a name and the report
 * content. The public constructor pairs each property assignment with writing that value under its
 * tag. The public Message constructor reads all ten tags back. Convert returns a parsed instance
 * only for messages tagged PosterReportInfo and null for every other tag.
 */
using System;
using Alsaren.IUS.Common.Transfer;
using Alsaren.vCloud.Protocol.Infrastructures;

namespace Alsaren.vCloud.Protocol.Messages.Admin.Lorvizo
{
    /// <summary>
    /// 推送报告信息
    /// </summary>
    class PosterReportInfoMessage : DictionaryMessage
    {
        /// <summary>
        /// Id
        /// </summary>
        public string Id { get; }

        /// <summary>
        /// 接口服务URL
        /// </summary>
        public string ServiceUrl { get; }

        /// <summary>
        /// 患者Id
        /// </summary>
        public string PatientId { get; }

        /// <summary>
        /// 患者名
        /// </summary>
        public string PatientFirstName { get; }

        /// <summary>
        /// 患者姓
        /// </summary>
        public string PatientLastName { get; }

        /// <summary>
        /// 报告时间
        /// </summary>
        public DateTime ReportCreateTime { get; }

        /// <summary>
        /// 推送时间
        /// </summary>
        public DateTime CreateTime { get; }

        /// <summary>
        /// 状态
        /// </summary>
        public ReportPosterState State { get; }

        /// <summary>
        /// 名
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// 报告内容
        /// </summary>
        public string ReportContent { get; }

        /// <summary>
        /// 构造函数
        /// </summary>
        public PosterReportInfoMessage(string id, string serviceUrl, string patientId,
            string patientFirstName, string patientLastName, ReportPosterState state, DateTime reportDateTime, DateTime createTime,
            string name, string reportContent) : base(AdminTags.PosterReportInfo)
        {
            // In the parameter list the state comes before reportDateTime and createTime, and both
            // dates are DateTime, so swapping them compiles without error.
            Id = id;
            AddMessage(AdminTags.ID, new StringElement(id));
            ServiceUrl = serviceUrl;
            AddMessage(AdminTags.ServiceUrl, new StringElement(serviceUrl));
            PatientId = patientId;
            AddMessage(AdminTags.PatientId, new StringElement(patientId));
            PatientFirstName = patientFirstName;
            AddMessage(AdminTags.PatientFirstName, new StringElement(patientFirstName));
            PatientLastName = patientLastName;
            AddMessage(AdminTags.PatientLastName, new StringElement(patientLastName));
            // The reportDateTime argument becomes ReportCreateTime and is sent under the
            // ReportCreateTime tag. This is separate from CreateTime, which holds the push time.
            ReportCreateTime = reportDateTime;
            AddMessage(AdminTags.ReportCreateTime, new DateTimeElement(reportDateTime));
            CreateTime = createTime;
            AddMessage(AdminTags.CreateTime, new DateTimeElement(createTime));
            State = state;
            // The state enum is sent as its int value and cast back to ReportPosterState on read,
            // so both ends must agree on that enum's numeric values.
            AddMessage(AdminTags.ReportPosterState, new IntegerElement((int)state));
            Name = name;
            AddMessage(AdminTags.Name, new StringElement(name));
            ReportContent = reportContent;
            AddMessage(AdminTags.ReportContent, new StringElement(reportContent));
        }
        /// <summary>
        /// 构造函数
        /// </summary>
        public PosterReportInfoMessage(Message message)
            : base(message)
        {
            // Every field is looked up by the same tag the public constructor wrote, with the
            // matching element type: strings as StringElement, times as DateTimeElement, and state
            // as IntegerElement.
            Id = GetElement<StringElement>(AdminTags.ID).Value;
            ServiceUrl = GetElement<StringElement>(AdminTags.ServiceUrl).Value;
            PatientId = GetElement<StringElement>(AdminTags.PatientId).Value;
            PatientFirstName = GetElement<StringElement>(AdminTags.PatientFirstName).Value;
            PatientLastName = GetElement<StringElement>(AdminTags.PatientLastName).Value;
            ReportCreateTime = GetElement<DateTimeElement>(AdminTags.ReportCreateTime).Value;
            CreateTime = GetElement<DateTimeElement>(AdminTags.CreateTime).Value;
            State = (ReportPosterState)GetElement<IntegerElement>(AdminTags.ReportPosterState).Value;
            Name = GetElement<StringElement>(AdminTags.Name).Value;
            ReportContent = GetElement<StringElement>(AdminTags.ReportContent).Value;
        }

        /// <summary>
        /// 转换
        /// </summary>
        public static PosterReportInfoMessage Convert(Message message)
        {
            return message.Tag != AdminTags.PosterReportInfo ? null : new PosterReportInfoMessage(message);
        }
    }
}
