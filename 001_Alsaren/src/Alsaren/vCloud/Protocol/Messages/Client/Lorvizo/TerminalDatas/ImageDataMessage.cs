/*
 * Describes one terminal data item, with its files, comments and optional patient details, as a
 * tagged dictionary. The public constructor writes every field and packs the file and comment
 * sequences into list elements. It then rebuilds Files and Comments from those lists so they match
 * what a receiver parses. The private constructor does the reverse and is reachable only through
 * Convert, which checks for the TerminalData tag first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Alsaren.IUS.Common.Transfer;
using Alsaren.vCloud.Protocol.Infrastructures;
using Alsaren.vCloud.Protocol.Messages.Report;

namespace Alsaren.vCloud.Protocol.Messages.Client.Lorvizo.TerminalDatas
{
    internal class ImageDataMessage : DictionaryMessage
    {
        public string Id { get; }
        public VidType DataType { get; }
        public string Application { get; }
        public string PreviewFileToken { get; }
        public DateTime CreateTime { get; set; }
        public ReportPatientInfoMessage PatientInfo { get; }
        public IReadOnlyList<ImageFileMessage> Files { get; }
        public IReadOnlyList<ImageCommentMessage> Comments { get; }

        public ImageDataMessage(string id, VidType dataType, string application, string previewFileToken, ReportPatientInfoMessage patientInfo, IEnumerable<ImageFileMessage> files, IEnumerable<ImageCommentMessage> comments)
            : base(LorvizoTags.TerminalData)
        {
            Id = id;
            AddMessage(LorvizoTags.TerminalDataId, new StringElement(id));
            DataType = dataType;
            // The enum is stored as its int value and cast back on reading, so both sides must
            // share the same VidType numbering.
            AddMessage(LorvizoTags.DataType, new IntegerElement((int)dataType));
            Application = application;
            AddMessage(LorvizoTags.TerminalDataDesc, new StringElement(application));
            PreviewFileToken = previewFileToken;
            AddMessage(LorvizoTags.PreviewImageFileToken, new StringElement(previewFileToken));
            PatientInfo = patientInfo;
            // Patient info is optional: a null value is left out, and the reader checks for
            // ReportTags.PatientInfo before converting it.
            if (patientInfo != null)
            {
                AddMessage(patientInfo);
            }
            var fileProperty = new ListElement();
            // files and comments are walked with foreach, so passing null for either throws; an
            // empty sequence gives an empty list.
            foreach (var imageFileMessage in files)
            {
                fileProperty.AddMessage(imageFileMessage);
            }
            AddMessage(LorvizoTags.TerminalDataFiles, fileProperty);
            Files = new List<ImageFileMessage>(fileProperty.Value.Select(ImageFileMessage.Convert).ToList());
            var commentProperty = new ListElement();
            foreach (var imageCommentMessage in comments)
            {
                commentProperty.AddMessage(imageCommentMessage);
            }
            AddMessage(LorvizoTags.TerminalDataComments, commentProperty);
            Comments = new List<ImageCommentMessage>(commentProperty.Value.Select(ImageCommentMessage.Convert).ToList());
        }

        private ImageDataMessage(Message message)
            : base(message)
        {
            Id = GetElement<StringElement>(LorvizoTags.TerminalDataId).Value;
            DataType = (VidType)GetElement<IntegerElement>(LorvizoTags.DataType).Value;
            Application = GetElement<StringElement>(LorvizoTags.TerminalDataDesc).Value;
            PreviewFileToken = GetElement<StringElement>(LorvizoTags.PreviewImageFileToken).Value;
            // The patient info was added without an explicit key but is looked up under
            // ReportTags.PatientInfo; if it is absent, PatientInfo stays null.
            if (HasTag(ReportTags.PatientInfo))
            {
                PatientInfo = ReportPatientInfoMessage.Convert(GetMessage(ReportTags.PatientInfo));
            }
            // Unlike patient info, the file and comment lists are read without a HasTag check.
            Files = new List<ImageFileMessage>(GetElement<ListElement>(LorvizoTags.TerminalDataFiles).Value.Select(ImageFileMessage.Convert).ToList());
            Comments = new List<ImageCommentMessage>(GetElement<ListElement>(LorvizoTags.TerminalDataComments).Value.Select(ImageCommentMessage.Convert).ToList());
        }

        public static new ImageDataMessage Convert(Message message)
        {
            if (message.Tag == LorvizoTags.TerminalData)
            {
                return new ImageDataMessage(message);
            }
            return null;
        }
    }
}
