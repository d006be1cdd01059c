// Stand-in for the cloud server's exam data, storage, display and report services (the server is not in the sources):
// the record's data and its files, the storage, display and report servers (this server itself), the display channel
// over an image data file, finishing a record, and the reports written on records, all from the data folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Alsaren.IUS.Common.IO;
using Alsaren.IUS.Common.Transfer;
using Alsaren.vCloud.Common.Vid2;
using Alsaren.vCloud.Protocol.Infrastructures;
using Alsaren.vCloud.Protocol.Messages.Client;
using Alsaren.vCloud.Protocol.Messages.Client.AssignTermianl;
using Alsaren.vCloud.Protocol.Messages.Client.Display;
using Alsaren.vCloud.Protocol.Messages.Client.Lorvizo;
using Alsaren.vCloud.Protocol.Messages.Client.Lorvizo.Reports;
using Alsaren.vCloud.Protocol.Messages.Client.Lorvizo.TerminalDatas;
using Alsaren.vCloud.Protocol.Messages.Client.Lorvizo.TerminialReords;
using Alsaren.vCloud.Protocol.Messages.Client.Storage;
using Alsaren.vCloud.Protocol.Messages.Common;
using Alsaren.vCloud.Protocol.Messages.Report;
using Alsaren.vCloud.Protocol.Messages.Terminal.Lorvizo;

namespace vCloud.Server
{
    /// <summary>
    /// This server is also the storage server (a token is "host:port/id" of a file in files/) and the display server.
    /// A display channel opens an image data file (the VID file the terminal stored: its probe is the channel's basic
    /// data, its frames the images); its id is the file's id, so the display connection, which does not log on, reads
    /// the images by it.
    /// </summary>
    internal partial class CloudServerLeaf
    {
        /// <summary>
        /// What the storage and display connections ask, which log on to nothing; null for any other request.
        /// </summary>
        private IEnumerable<Message> AnswerStorageAndDisplay(Message m)
        {
            if (GetFilesRequest.Convert(m) is GetFilesRequest files) return One(Files(files));
            if (GetImageRequest.Convert(m) is GetImageRequest image) return Images(image.ChannelId, new[] { image }).Select(x => ((SequenceMessage)x).Data);
            if (GetImagesRequest.Convert(m) is GetImagesRequest images) return Images(images.ChannelId, images.Requests);
            return null;
        }

        /// <summary>
        /// A logged-on account's requests on exam data, records and reports; null for any other request.
        /// </summary>
        private Message AnswerRecordsAndReports(Message m)
        {
            if (GetTerminalDataTargetUrlRequest.Convert(m) != null) return new GetTerminalDataTargetUrlResult(Address);
            if (GetStorageURLRequest.Convert(m) != null) return new GetStorageURLResult(Address);
            if (GetDisplayServerUrlRequest.Convert(m) != null) return new GetDisplayServerUrlResult(Address);
            if (GetRecordDatasRequest.Convert(m) is GetRecordDatasRequest datas) return RecordDatas(datas.TerminalRecordId);
            if (CreateDisplayChannelRequest.Convert(m) is CreateDisplayChannelRequest channel) return CreateDisplayChannel(channel);
            if (CloseDisplayChannelRequest.Convert(m) != null) return CCR.OK;
            if (FinishRecordRequest.Convert(m) is FinishRecordRequest finish) return Finish(finish.TerminalRecordId, true);
            if (DeleteFinishedRecordRequest.Convert(m) is DeleteFinishedRecordRequest reopen) return Finish(reopen.TerminalRecordId, false);
            if (CheckFinishedRecordRequest.Convert(m) is CheckFinishedRecordRequest finished)
            {
                return Data.Records.Any(r => r.Id == finished.TerminalRecordId && r.Finished) ? CCR.OK : new ErrorResult(1, "Not finished.");
            }
            if (GetReportServersRequest.Convert(m) is GetReportServersRequest servers) return ReportServers(servers);
            if (AddReportRequest.Convert(m) is AddReportRequest add) return StoreReport(add.TerminalRecordId, add.ReportInfo, false);
            if (UpdateReportRequest.Convert(m) is UpdateReportRequest update) return StoreReport(update.TerminalRecordId, update.ReportInfo, true);
            if (GetReportsRequest.Convert(m) is GetReportsRequest reports)
            {
                return new GetReportsSuccess(Data.Reports.Where(r => r.RecordId == reports.TerminalRecordId).Select(ReportOf).ToList());
            }
            if (GetReportRequest.Convert(m) is GetReportRequest report) return Report(r => r.Id == report.DiagnosisResultId);
            if (GetReportByCodeRequest.Convert(m) is GetReportByCodeRequest code) return Report(r => r.Code == code.ReportCode);
            return null;
        }

        private Message Files(GetFilesRequest request)
        {
            return new GetFilesSuccess(request.FileTokens.Select(t => (IBuffer)new ByteBuffer(Data.ReadFile(t.Split('/').Last())
                ?? throw new FileNotFoundException("File not found.", t))).ToList());
        }

        private Message RecordDatas(string recordId)
        {
            var r = Data.Records.FirstOrDefault(x => x.Id == recordId);
            if (r == null) return new ErrorResult(1, "Record not found.");
            var patient = new ReportPatientInfoMessage(r.Id, r.PatientId, r.FirstName, r.LastName, null, null, null, null,
                new ReportPatientOBInfoMessage(null, null, null, null, null, null, null, null, null, null),
                new ReportPatientGYNInfoMessage(null, null, null, null, null), new ReportPatientURInfoMessage(null, null));
            return new GetRecordDatasSuccess(r.Datas.Select(d => new ImageDataMessage(d.Id, d.DataType, d.Application, $"{Address}/{d.Preview}", patient,
                d.Files.Select(f => new ImageFileMessage(f.Name, $"{Address}/{f.Name}", f.Quality, r.CreateTime)), d.Comments.Select(CommentOf))), !r.Finished);
        }

        private Message CreateDisplayChannel(CreateDisplayChannelRequest request)
        {
            var id = request.FileToken.Split('/').Last();
            using (var file = OpenImageData(id))
            {
                return new CreateDisplayChannelSuccess(id, new ByteBuffer(file.Probe.ToBytes()), file.ImageCount);
            }
        }

        /// <summary>
        /// Each image asked for comes back as a part of a sequence, as the display channel reads them.
        /// </summary>
        private IEnumerable<Message> Images(string channelId, IReadOnlyList<GetImageRequest> requests)
        {
            using (var file = OpenImageData(channelId))
            {
                return requests.Select((r, i) => (Message)new SequenceMessage(i, requests.Count,
                    new GetImageSuccess(r.ImageIndex, file.GetImage(r.ImageIndex).ToBytes()))).ToList();
            }
        }

        private AlsarenImageData OpenImageData(string id)
        {
            return new AlsarenImageData(Data.FindFile(id) ?? throw new FileNotFoundException("File not found.", id));
        }

        private Message Finish(string recordId, bool finished)
        {
            var r = Data.Records.FirstOrDefault(x => x.Id == recordId);
            if (r == null) return new ErrorResult(1, "Record not found.");
            r.Finished = finished;
            Data.SaveRecords();
            return CCR.OK;
        }

        #region Reports

        /// <summary>
        /// A new report gets an id and a six-digit code; the account's report on the record is replaced by an update.
        /// </summary>
        private Message StoreReport(string recordId, ReportInfoMessage report, bool update)
        {
            if (Data.Records.All(r => r.Id != recordId)) return new ErrorResult(1, "Record not found.");
            var stored = Data.Reports.FirstOrDefault(r => r.RecordId == recordId && r.CreateUserId == AccountId);
            if (update != (stored != null)) return new ErrorResult(1, update ? "No report to update." : "Report exists.");
            if (stored == null)
            {
                stored = new StoredReport { Id = Guid.NewGuid().ToString("N"), RecordId = recordId, CreateUserId = AccountId, Code = Codes.Next(100000, 1000000).ToString() };
                Data.Reports.Add(stored);
            }
            using (var content = new MemoryStream())
            {
                new AsyncBufferWriter(content).WriteBufferAsync(new ReportInfoMessage(stored.Id, report.CreateTime, report.TerminalName, report.ExamId, report.AccessionNumber,
                    report.TemplateName, report.Title, report.Age, report.ExamDate, report.UpdateTime, report.Descriptions, report.Summaries, report.OperatorPhysician, report.PerformingPhysician,
                    report.ReferringPhysician, report.PatientInfo, report.Images, AccountId, report.DigitalSignature).GetBuffer()).GetAwaiter().GetResult();
                stored.Content = Convert.ToBase64String(content.ToArray());
            }
            Data.SaveReports();
            return update ? new UpdateReportSuccess(stored.Code) : new AddReportSuccess(stored.Code);
        }

        private static ReportInfoMessage ReportOf(StoredReport stored)
        {
            using (var content = new MemoryStream(Convert.FromBase64String(stored.Content)))
            {
                return ReportInfoMessage.Convert(Message.FromBuffer(new AsyncBufferReader(content).ReadBufferAsync().GetAwaiter().GetResult()));
            }
        }

        private Message Report(Func<StoredReport, bool> which)
        {
            var stored = Data.Reports.FirstOrDefault(which);
            return stored == null ? new ErrorResult(1, "Report not found.") : new GetReportSuccess(ReportOf(stored));
        }

        /// <summary>
        /// Each server asked for is this server: the report images' storage and the reports' address (ReportUrl, which
        /// the client's report QR codes name with the report's id after it).
        /// </summary>
        private Message ReportServers(GetReportServersRequest request)
        {
            var result = new GetReportServersResult();
            foreach (var type in request.ServerTypes)
            {
                result.Add(new ServerInfoMessage(type, Address));
            }
            return result;
        }

        #endregion
    }
}
