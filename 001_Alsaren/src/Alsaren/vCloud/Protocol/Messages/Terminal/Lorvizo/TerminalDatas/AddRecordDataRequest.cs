/*
 * Request that adds one piece of terminal data to a terminal record. The public constructor writes
 * the record id, data type, application, optional patient info and image file token as tagged
 * elements, and the protected constructor reads the same tags back. Convert returns null unless
 * the message tag is AddTerminalData.
 */
using Alsaren.IUS.Common.Transfer;
using Alsaren.vCloud.Protocol.Infrastructures;
using Alsaren.vCloud.Protocol.Messages.Report;

namespace Alsaren.vCloud.Protocol.Messages.Terminal.Lorvizo.TerminalDatas
{
    class AddRecordDataRequest : DictionaryMessage
    {
        public string TerminalRecordId { get; }

        public VidType DataType { get;  }

        public string Application { get; }

        public ReportPatientInfoMessage PatientInfo { get; }

        public string ImageFileToken { get; }

        public AddRecordDataRequest(string terminalRecordId, VidType dataType, string application, string imageFileToken,
            ReportPatientInfoMessage patientInfo) :base(TerminalTags.AddTerminalData)
        {
            TerminalRecordId = terminalRecordId;
            DataType = dataType;
            Application = application;
            AddMessage(TerminalTags.TerminalRecordId, new StringElement(terminalRecordId));
            // The VidType enum is sent as its int value and cast back when read, so both ends must
            // agree on the enum's numeric values.
            AddMessage(TerminalTags.DataType, new IntegerElement((int)dataType));
            AddMessage(TerminalTags.Application, new StringElement(application));
            // Patient info is nested only when it is supplied. When the message is read, it is
            // fetched under ReportTags.PatientInfo and passed to ReportPatientInfoMessage.Convert.
            if (patientInfo!=null)
            {
                AddMessage(patientInfo);
            }

            ImageFileToken = imageFileToken;
            AddMessage(TerminalTags.ImageFileToken, new StringElement(imageFileToken));
        }
        protected AddRecordDataRequest(Message message): base(message)
        {
            TerminalRecordId = GetElement<StringElement>(TerminalTags.TerminalRecordId).Value;
            DataType = (VidType)GetElement<IntegerElement>(TerminalTags.DataType).Value;
            Application = GetElement<StringElement>(TerminalTags.Application).Value;
            PatientInfo = ReportPatientInfoMessage.Convert(GetMessage(ReportTags.PatientInfo));
            ImageFileToken = GetElement<StringElement>(TerminalTags.ImageFileToken).Value;
        }
    
        public new static AddRecordDataRequest Convert(Message message)
        {
            if (message.Tag != TerminalTags.AddTerminalData)
            {
                return null;
            }
            return new AddRecordDataRequest(message);
        }
    }
}
