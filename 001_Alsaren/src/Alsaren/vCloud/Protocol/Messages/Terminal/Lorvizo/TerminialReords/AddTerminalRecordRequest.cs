/*
 * Messages for creating and fetching terminal records. AddRecordRequest and RecordInfoMessage
 * carry patient and exam details with an optional birthday. AddRecordSuccess carries the new
 * record's id, its creation time and a nested StoragerInfoMessage. GetRecordRequest and
 * GetRecordSuccess use TerminalTags keys, while GetExamRecordRequest and GetExamRecordResult use
 * LorvizoTags keys. Every type writes its values as tagged elements in a public constructor, reads
 * them back in a second constructor, and has a static Convert that returns null when the message
 * tag does not match.
 */
using System;
using System.Text;
using Alsaren.IUS.Common.Transfer;
using Alsaren.vCloud.Protocol.Infrastructures;
using Alsaren.vCloud.Protocol.Messages.Report;

namespace Alsaren.vCloud.Protocol.Messages.Terminal.Lorvizo.TerminialReords
{
    /// <summary>
    /// Request to add a record for a terminal, identified on the wire by TerminalTags.AddRecord.
    /// After the public constructor, every string property except TerminalId is non-null.
    /// </summary>
    public class AddRecordRequest : DictionaryMessage
    {

        public string TerminalId { get;  }
        

        public string PatientId { get; }
        
        public string FirstName { get; }
        
        public string LastName { get; }
        
        public string ExamId { get; }
        
        public string WorkOrderId { get; }

        public DateTime? Birthday { get; }

        /// <summary>
        /// Setting this after construction changes only the property. The GenderType element that
        /// the constructor wrote keeps its original value.
        /// </summary>
        public GenderType Gender { get; set; }

        public AddRecordRequest(string terminalId, string patientId, string firstName, string lastName, string examId,
            string workOrderId,DateTime? birthday, GenderType genderType) : base(TerminalTags.AddRecord)
        {
            TerminalId = terminalId;
            // TerminalId is written as given, without the null-to-empty substitution applied to
            // the strings below.
            AddMessage(TerminalTags.TerminalId, new StringElement(terminalId));
            // Null patient, exam, work order and name values become empty strings before encoding.
            // For example, a null firstName is sent as "" and is read back as "", not null.
            PatientId = patientId ?? string.Empty;
            ExamId = examId ?? string.Empty;
            WorkOrderId = workOrderId ?? string.Empty;
            Gender = genderType;
            FirstName = firstName ?? string.Empty;
            LastName = lastName ?? string.Empty;
            Birthday = birthday ;


            AddMessage(TerminalTags.PatientId, new StringElement(PatientId));
            AddMessage(TerminalTags.ExamId,new StringElement(ExamId));
            AddMessage(TerminalTags.GenderType,new IntegerElement((int)genderType));
            AddMessage(TerminalTags.FirstName,new StringElement(FirstName));
            AddMessage(TerminalTags.LastName,new StringElement(LastName));
            // Birthday is optional. Its element is written only when a value is present, and the
            // reader checks HasTag before reading it, so a missing birthday comes back as null.
            if (birthday.HasValue)
            {
                AddMessage(TerminalTags.Birthday, new DateTimeElement(birthday.Value));
            }
            
            // The work order id is keyed by WorkOrderTags, not TerminalTags, and both constructors
            // use that same key.
            AddMessage(WorkOrderTags.WorkOrderId, new StringElement(WorkOrderId));
        }


        /// <summary>
        /// Protected so that subclasses can decode from a Message. Every tag except Birthday is
        /// read without a presence check.
        /// </summary>
        protected AddRecordRequest(Message message) : base(message)
        {
            TerminalId = GetElement<StringElement>(TerminalTags.TerminalId).Value;
            PatientId = GetElement<StringElement>(TerminalTags.PatientId).Value;
            ExamId = GetElement<StringElement>(TerminalTags.ExamId).Value;
            Gender = (GenderType)GetElement<IntegerElement>(TerminalTags.GenderType).Value;
            FirstName = GetElement<StringElement>(TerminalTags.FirstName).Value;
            LastName = GetElement<StringElement>(TerminalTags.LastName).Value;
            if (HasTag(TerminalTags.Birthday))
            {
                Birthday = GetElement<DateTimeElement>(TerminalTags.Birthday).Value;
            }
            WorkOrderId = GetElement<StringElement>(WorkOrderTags.WorkOrderId).Value;
        }

        public  static new AddRecordRequest Convert(Message message)
        {
            if (message.Tag != TerminalTags.AddRecord)
            {
                return null;
            }
            return new AddRecordRequest(message);
        }
    }

    /// <summary>
    /// Describes an existing record: the same patient fields as AddRecordRequest plus CreateTime.
    /// Unlike that request, null strings are passed to StringElement as they are and are not
    /// replaced by empty strings.
    /// </summary>
    public class RecordInfoMessage : DictionaryMessage
    {
        public RecordInfoMessage(string patientId, 
            string firstName, 
            string lastName, 
            string examId,
            string workOrderId,
            DateTime? birthday, 
            DateTime createDateTime, 
            GenderType genderType) : base(TerminalTags.RecordInfo)
        {
           
            PatientId = patientId;
            ExamId = examId;
            WorkOrderId = workOrderId;
            CreateTime = createDateTime;
            Gender = genderType;
            FirstName = firstName;
            LastName = lastName;
            Birthday = birthday;
            AddMessage(TerminalTags.PatientId,new StringElement(PatientId));
            AddMessage(TerminalTags.ExamId,new StringElement(ExamId));
            // CreateTime is required, unlike Birthday, so it is written and read without a
            // presence check.
            AddMessage(TerminalTags.CreateTime,new DateTimeElement(CreateTime));
            AddMessage(TerminalTags.GenderType,new IntegerElement((int)genderType));
            AddMessage(TerminalTags.FirstName,new StringElement(FirstName));
            AddMessage(TerminalTags.LastName,new StringElement(LastName));
            if (birthday.HasValue)
            {
                AddMessage(TerminalTags.Birthday,new DateTimeElement(birthday.Value));
            }

            AddMessage(WorkOrderTags.WorkOrderId, new StringElement(WorkOrderId));
        }

        protected RecordInfoMessage(Message message) : base(message)
        {
            PatientId = GetElement<StringElement>(TerminalTags.PatientId).Value;
            ExamId = GetElement<StringElement>(TerminalTags.ExamId).Value;
            CreateTime = GetElement<DateTimeElement>(TerminalTags.CreateTime).Value;
            Gender = (GenderType)GetElement<IntegerElement>(TerminalTags.GenderType).Value;
            FirstName = GetElement<StringElement>(TerminalTags.FirstName).Value;
            LastName = GetElement<StringElement>(TerminalTags.LastName).Value;
            if (HasTag(TerminalTags.Birthday))
            {
                Birthday = GetElement<DateTimeElement>(TerminalTags.Birthday).Value;
            }

            WorkOrderId = GetElement<StringElement>(WorkOrderTags.WorkOrderId).Value;
        }

        public new static RecordInfoMessage Convert(Message message)
        {
            if (message.Tag != TerminalTags.RecordInfo)
            {
                return null;
            }
            return new RecordInfoMessage(message);
        }

        public string PatientId { get; }
        
        public string FirstName { get; }
        
        public string LastName { get; }
        
        public string ExamId { get; }

        public string WorkOrderId { get; }
        
        public DateTime? Birthday { get; }

        public DateTime CreateTime { get; }

        /// <summary>
        /// As with AddRecordRequest.Gender, assigning this later does not change the encoded
        /// GenderType element.
        /// </summary>
        public GenderType Gender { get; set; }
    }

    /// <summary>
    /// Reply to an add: carries the new record's id, its creation time, and a storage server
    /// description nested as a StoragerInfoMessage.
    /// </summary>
    class AddRecordSuccess: DictionaryMessage
    {
        public AddRecordSuccess(string terminalRecordId, DateTime createTime, StoragerInfoMessage storageServer) : base(TerminalTags.AddRecordSuccess)
        {
            TerminalRecordId = terminalRecordId;
            CreateTime = createTime;
            StorageServer = storageServer;
            AddMessage(TerminalTags.TerminalRecordId,new StringElement(terminalRecordId));
            AddMessage(TerminalTags.CreateTime,new DateTimeElement(createTime));
            // The storage server is nested as a whole message. The reading constructor fetches it
            // by TerminalTags.StoragerInfo, which is the tag StoragerInfoMessage is created with,
            // and converts it back.
            AddMessage(StorageServer);
        }


        /// <summary>
        /// Public, so it can be called directly, which skips the tag check that Convert performs.
        /// </summary>
        public AddRecordSuccess(Message message) : base(message)
        {
            TerminalRecordId = GetElement<StringElement>(TerminalTags.TerminalRecordId).Value;
            CreateTime = GetElement<DateTimeElement>(TerminalTags.CreateTime).Value;
            StorageServer = StoragerInfoMessage.Convert(GetMessage(TerminalTags.StoragerInfo));
        }

        public static new AddRecordSuccess Convert(Message message)
        {
            if (message.Tag!=TerminalTags.AddRecordSuccess)
            {
                return null;
            }
            return new AddRecordSuccess(message);
        }
        public string TerminalRecordId { get; }
        public DateTime CreateTime { get; }

        /// <summary>
        /// The private setter is assigned only in the two constructors.
        /// </summary>
        public StoragerInfoMessage StorageServer { get; private set; }
    }

    /// <summary>
    /// Uses LorvizoTags keys, while GetRecordRequest uses TerminalTags keys. The two requests are
    /// not interchangeable on the wire, although both carry a record id.
    /// </summary>
    class GetExamRecordRequest : DictionaryMessage
    {
        public string ExamRecordId { get; }

        public GetExamRecordRequest(string examRecordId) : base(LorvizoTags.GetExamRecord)
        {
            ExamRecordId = examRecordId;
            // The value is written and read under LorvizoTags.TerminalRecordId, so on the wire it
            // looks like a terminal record id.
            AddMessage(LorvizoTags.TerminalRecordId,new StringElement(examRecordId));

        }

        protected GetExamRecordRequest(Message message) : base(message)
        {
            ExamRecordId = GetElement<StringElement>(LorvizoTags.TerminalRecordId).Value;
        }

        public new static GetExamRecordRequest Convert(Message message)
        {
            if (message.Tag!=LorvizoTags.GetExamRecord)
            {
                return null;
            }
            return new GetExamRecordRequest(message);
        }
    }

    /// <summary>
    /// Fetches a terminal record by its id, tagged TerminalTags.GetTerminalRecord. GetRecordSuccess
    /// carries its id under the same TerminalTags.TerminalRecordId key.
    /// </summary>
    class GetRecordRequest : DictionaryMessage
    {
        public string TerminalRecordId { get; }

        public GetRecordRequest(string terminalRecordId) : base(TerminalTags.GetTerminalRecord)
        {
            TerminalRecordId = terminalRecordId;
            AddMessage(TerminalTags.TerminalRecordId, new StringElement(terminalRecordId));
        }

        protected GetRecordRequest(Message message) : base(message)
        {
            TerminalRecordId = GetElement<StringElement>(TerminalTags.TerminalRecordId).Value;
        }

        public new static GetRecordRequest Convert(Message message)
        {
            if (message.Tag!=TerminalTags.GetTerminalRecord)
            {
                return null;
            }
            return new GetRecordRequest(message);
        }
    }

    /// <summary>
    /// Full description of an exam record: id, creation time, terminal and organization
    /// descriptions, patient id and name, exam id and accession number, all under LorvizoTags keys.
    /// Every value is written unconditionally and read back without a presence check.
    /// </summary>
    class GetExamRecordResult : DictionaryMessage
    {
        public string Id { get; }

        public DateTime CreateTime { get; }

        public string TerminalDesc { get; }

        public string OrganizationDesc { get; }

        public string PatientId { get; }
        
        public string PatientFirstName { get; }
        
        public string PatientLastName { get; }
        
        public string ExamId { get; }

        public string AccessionNumber { get; }

        public GetExamRecordResult(string recordId,DateTime createTime, string terminalDesc, string organizationDesc,string patientId,
            string firstName, string lastName, string examId,string accessionNumber) : base(LorvizoTags.GetExamRecordResult)
        {
            // Id is written under LorvizoTags.TerminalRecordId, the same key that
            // GetExamRecordRequest uses for its record id.
            Id = recordId;
            CreateTime = createTime;
            AddMessage(LorvizoTags.TerminalRecordId,new StringElement(recordId));
            AddMessage(LorvizoTags.CreateTime,new DateTimeElement(createTime));
            TerminalDesc = terminalDesc;
            OrganizationDesc = organizationDesc;
            AddMessage(LorvizoTags.TerminalDescription,new StringElement(terminalDesc));
            AddMessage(LorvizoTags.OrganizationDescription,new StringElement(organizationDesc));
            PatientId = patientId;
            PatientFirstName = firstName;
            PatientLastName = lastName;
            ExamId = examId;
            AccessionNumber = accessionNumber;

            AddMessage(LorvizoTags.PatientId,new StringElement(patientId));
            AddMessage(LorvizoTags.FirstName,new StringElement(firstName));
            AddMessage(LorvizoTags.LastName,new StringElement(lastName));
            AddMessage(LorvizoTags.ExamId,new StringElement(examId));
            AddMessage(LorvizoTags.AccessionNumber,new StringElement(accessionNumber));
        }

        /// <summary>
        /// Private, so decoding has to go through Convert and its tag check.
        /// </summary>
        GetExamRecordResult(Message message) :  base(message)
        {
            Id = GetElement<StringElement>(LorvizoTags.TerminalRecordId).Value;
            CreateTime = GetElement<DateTimeElement>(LorvizoTags.CreateTime).Value;
                   TerminalDesc = GetElement<StringElement>(LorvizoTags.TerminalDescription).Value;
            OrganizationDesc = GetElement<StringElement>(LorvizoTags.OrganizationDescription).Value;
            PatientId = GetElement<StringElement>(LorvizoTags.PatientId).Value;
            PatientFirstName = GetElement<StringElement>(LorvizoTags.FirstName).Value;
            PatientLastName = GetElement<StringElement>(LorvizoTags.LastName).Value;
            ExamId = GetElement<StringElement>(LorvizoTags.ExamId).Value;
            AccessionNumber = GetElement<StringElement>(LorvizoTags.AccessionNumber).Value;

        }

        public new static GetExamRecordResult Convert(Message message)
        {
            if (message.Tag != LorvizoTags.GetExamRecordResult)
            {
                return null;
            }
            return new GetExamRecordResult(message);
        }
    }
    /// <summary>
    /// Carries only a terminal record id, tagged TerminalTags.GetTerminalRecordSuccess.
    /// </summary>
    class GetRecordSuccess : DictionaryMessage
    {
        public string TerminalRecordId { get; private set; }

        public GetRecordSuccess(string terminalRecordId) : base(TerminalTags.GetTerminalRecordSuccess)
        {
            TerminalRecordId = terminalRecordId;
            
            AddMessage(TerminalTags.TerminalRecordId,new StringElement(terminalRecordId));
        }
        GetRecordSuccess(Message message) : base(message)
        {
            TerminalRecordId = GetElement<StringElement>(TerminalTags.TerminalRecordId).Value;
        }

        public new static GetRecordSuccess Convert(Message message)
        {
            if (message.Tag!=TerminalTags.GetTerminalRecordSuccess)
            {
                return null;
            }
            return new GetRecordSuccess(message);
        }
    }
}
