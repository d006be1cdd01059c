/*
 * Acts as the client for report storage. It sends report requests over the account's shared leaf
 * connection, downloads image and signature bytes from a storage server, and uploads files to that
 * server. Initialize must run first: it stores the leaf and account id and fetches a table that
 * maps each ReportServerType to a server address. Every storage call reads that table to find the
 * default storage server. Outbound and inbound reports pass through the two converter methods,
 * which map the report entity to and from its wire message. Each public operation has a sync and
 * an async form that differ only in how they await the send.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Alsaren.IUS.Common.IO;
using Alsaren.IUS.Common.Log;
using Alsaren.IUS.Common.Network.Leaf;
using Alsaren.IUS.Common.Network.Tcp;
using Alsaren.IUS.Common.Transfer;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Report;
using Alsaren.vCloud.Common.Storage;
using Alsaren.vCloud.Protocol;
using Alsaren.vCloud.Protocol.Infrastructures;
using Alsaren.vCloud.Protocol.Messages.Client.Lorvizo.Reports;
using Alsaren.vCloud.Protocol.Messages.Client.Storage;
using Alsaren.vCloud.Protocol.Messages.Report;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.vCloudClient
{
    using ImageInfo = Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Report.ImageInfo;

    /// <summary>
    /// Holds per-account state set in Initialize and cleared in Dispose. The report requests share
    /// one leaf, while each stored file opens and closes its own connection.
    /// </summary>
    public class Report : IReport
    {
        private static string _storageServerUrl;
        /// <summary>
        /// Connection for report and server-lookup requests. It is supplied by the caller in
        /// Initialize and set to null in Dispose.
        /// </summary>
        private ClientLeaf _clientLeaf;
        /// <summary>
        /// Account identifier sent with add, update and list requests. The by-id and by-code
        /// downloads do not send it.
        /// </summary>
        private string _accountId;
        /// <summary>
        /// Maps a ReportServerType name, such as "DefaultStorageServer", to the address string the
        /// server returned for it.
        /// </summary>
        private Dictionary<string, string> _serverDic;

        #region IFeature 成员
        /// <summary>
        /// 业务功能初始化
        /// </summary>
        /// <param name="accountId"></param>
        /// <param name="clientLeaf"></param>
        public void Initialize(string accountId, ClientLeaf clientLeaf)
        {
            // The leaf must be assigned before InitServerDic runs, because that method sends its
            // request through this leaf.
            _clientLeaf = clientLeaf;
            _accountId = accountId;
            // A fresh empty table is created on each Initialize, so addresses from an earlier
            // account never carry over.
            _serverDic = new Dictionary<string, string>();
            try
            {
                // If this lookup fails, the table stays empty and GetServerInfo tries the lookup
                // again on its first use.
                InitServerDic();
            }
            catch (Exception ex)
            {
                // The failure is only logged as a warning, so Initialize itself never throws
                // because of the server lookup.
                Logger.WriteLineWarn(string.Format("Report initalize warning:{0}", ex));
            }
        }

        #endregion

        #region private methods

        private ClientLeaf LeafCreator(string url)
        {
            // Expects "host:port". For "storage:9000", the address is "storage" and the port is
            // 9000. Anything after a second colon is ignored. A string with no colon throws
            // IndexOutOfRangeException, and a non-numeric port throws FormatException.
            var distincts = url.Split(':');
            var address = distincts[0];
            var port = Convert.ToInt32(distincts[1]);
            // Builds a separate single-mode leaf with its own id context, so storage uploads do
            // not travel over the shared report leaf.
            return new ClientLeaf(new LeafIdContext(), LeafMode.Single, new TcpCreator(address, port));
        }

        public string GetServerInfo(ReportServerType type)
        {
            // An empty table means the earlier lookup failed or returned nothing, so the lookup is
            // repeated here, lazily, on first use.
            if (_serverDic.Count <= 0) InitServerDic();
            // Keys are enum names, so a type the server did not return makes the dictionary
            // indexer throw KeyNotFoundException.
            return _serverDic[type.ToString()];
        }

        private void InitServerDic()
        {
            // Builds a list of every value in ReportServerType, so a single request fetches all
            // server addresses at once.
            var list = new List<ReportServerType>();
            foreach (var r in Enum.GetValues(typeof(ReportServerType))) list.Add((ReportServerType)r);
            var request = new Protocol.Messages.Report.GetReportServersRequest(list);
            var token = _clientLeaf.Send(request, 10000);
            var result = Protocol.Messages.Report.GetReportServersResult.Convert(token);
            // A null result means the reply was not a GetReportServersResult. In that case the
            // existing table is left untouched instead of being emptied.
            if (result != null)
            {
                // The table is cleared before it is refilled so that stale addresses are removed.
                // Add throws if the reply repeats a server type.
                _serverDic.Clear();
                foreach (var server in result.EntityMessages) _serverDic.Add(server.ServerType.ToString(), server.ServerUrl);
            }
        }

        #endregion

        #region IReport成员

        /// <summary>
        /// 根据报告ID下载报告及附件
        /// </summary>
        /// <param name="reportId"></param>
        /// <returns></returns>
        public ReportInfo DownloadReportById(string reportId)
        {
            var request = new GetReportRequest(reportId);
            var token = _clientLeaf.Send(request, 10000);
            // Convert yields null when the reply is not a GetReportSuccess, and that case falls
            // through to the exception below.
            var result = GetReportSuccess.Convert(token);
            if (result != null)
            {
                // The converter returns null for any message that is not a ReportInfoMessage.
                // Otherwise the entity is handed on so its images can be downloaded.
                var reportInfo = ConvertReportInfoMessageToEntity(result.ReportInfo);
                return GetReportInfo(reportInfo);
            }
            // Unlike the add and update methods, which return an empty string, the download
            // methods report failure by throwing.
            throw new InvalidOperationException("Can't get report");
        }

        /// <summary>
        /// 根据报告ID下载报告及附件
        /// </summary>
        /// <param name="reportId"></param>
        /// <returns></returns>
        public async Task<ReportInfo> DownloadReportByIdAsync(string reportId)
        {
            var request = new GetReportRequest(reportId);
            // Uses the same request, timeout and conversion as the sync DownloadReportById, with
            // the send and the image downloads awaited.
            var token = await _clientLeaf?.SendAsync(request, 10000);
            var result = GetReportSuccess.Convert(token);
            if (result != null)
            {
                var reportInfo = ConvertReportInfoMessageToEntity(result.ReportInfo);
                return await GetReportInfoAsync(reportInfo);
            }
            throw new InvalidOperationException("Can't get report");
        }

        /// <summary>
        /// 分享码获取报告
        /// </summary>
        /// <param name="downloadCode"></param>
        /// <returns></returns>
        public ReportInfo DownloadReportByCode(string downloadCode)
        {
            // Looks up the report by a download code instead of a report id. The reply is parsed
            // the same way as in DownloadReportById.
            var request = new GetReportByCodeRequest(downloadCode);
            var token = _clientLeaf.Send(request, 10000);
            var result = GetReportSuccess.Convert(token);
            if (result != null)
            {
                var reportInfo = ConvertReportInfoMessageToEntity(result.ReportInfo);
                return GetReportInfo(reportInfo);
            }
            throw new InvalidOperationException("Can't get report by reportcode");
        }

        /// <summary>
        /// 分享码获取报告
        /// </summary>
        /// <param name="downloadCode"></param>
        /// <returns></returns>
        public async Task<ReportInfo> DownloadReportByCodeAsync(string downloadCode)
        {
            var request = new GetReportByCodeRequest(downloadCode);
            // Async form of DownloadReportByCode. It follows the same path, with each send
            // awaited.
            var token = await _clientLeaf.SendAsync(request, 10000);
            var result = GetReportSuccess.Convert(token);
            if (result != null)
            {
                var reportInfo = ConvertReportInfoMessageToEntity(result.ReportInfo);
                return await GetReportInfoAsync(reportInfo);
            }
            throw new InvalidOperationException("Can't get report by reportcode");
        }

        /// <summary>
        /// 获取报告(图片)
        /// </summary>
        /// <param name="reportInfo"></param>
        /// <returns></returns>
        private ReportInfo GetReportInfo(ReportInfo reportInfo)
        {
            // Images are fetched one at a time, one storage request each. A report with 3 images
            // and a signature makes 4 GetFile calls.
            foreach (var imageInfo in reportInfo.Images)
            {
                var imageBytes = GetFile(imageInfo.Name);
                // Fills the buffer in place on the entity returned by the converter. The caller
                // receives that same object with the buffers added.
                imageInfo.ImageBuffer = new ByteBuffer(imageBytes);
            }

            // The signature is optional, so it is downloaded only when the converter built one
            // from the message.
            if (reportInfo.DigitalSignature != null)
            {
                var imageBytes = GetFile(reportInfo.DigitalSignature.Name);
                reportInfo.DigitalSignature.ImageBuffer = new ByteBuffer(imageBytes);
            }

            return reportInfo;
        }

        /// <summary>
        /// 获取报告(图片)
        /// </summary>
        /// <param name="reportInfo"></param>
        /// <returns></returns>
        private async Task<ReportInfo> GetReportInfoAsync(ReportInfo reportInfo)
        {
            // Awaits each image before starting the next, so downloads run one after another, not
            // in parallel.
            foreach (var imageInfo in reportInfo.Images)
            {
                var imageBytes = await GetFileAsync(imageInfo.Name);
                imageInfo.ImageBuffer = new ByteBuffer(imageBytes);
            }

            if (reportInfo.DigitalSignature != null)
            {
                // Fetches the signature by name from the same storage server as the report images.
                var imageBytes = await GetFileAsync(reportInfo.DigitalSignature.Name);
                reportInfo.DigitalSignature.ImageBuffer = new ByteBuffer(imageBytes);
            }

            return reportInfo;
        }

        public byte[] GetFile(string fileName)
        {
            // Looks up the default storage server address on every call. A fresh TcpCreator is
            // built from it and passed, with the file name, to StorageHelper.
            return StorageHelper.GetFile(new TcpCreator(GetServerInfo(ReportServerType.DefaultStorageServer)), fileName);
        }

        public async Task<byte[]> GetFileAsync(string fileName)
        {
            // Async form of GetFile. It resolves the storage server the same way on each call.
            return await StorageHelper.GetFileAsync(new TcpCreator(GetServerInfo(ReportServerType.DefaultStorageServer)), fileName);
        }

        public string StoreFile(byte[] imageBytes)
        {
            try
            {
                // Opens a dedicated storage connection from the "host:port" address. A malformed
                // address throws, and the outer catch handles it.
                var storageConnector = LeafCreator(GetServerInfo(ReportServerType.DefaultStorageServer));
                try
                {
                    // A null imageBytes makes the MemoryStream constructor throw. The outer catch
                    // logs that and the method returns null.
                    using (var imageStream = new MemoryStream(imageBytes))
                    {
                        // Copies the whole input into a new array of the same length, which
                        // becomes the ByteBuffer payload.
                        var count = (int)imageStream.Length;
                        var buffer = new byte[count];
                        imageStream.Read(buffer, 0, count);
                        var byteBuffer = new ByteBuffer(buffer);
                        // A token is requested from the storage leaf first and then passed to Send
                        // together with the StoreFileRequest.
                        var token = storageConnector.ApplyToken();
                        var storeFileResult = StoreFileSuccess.Convert(storageConnector.Send(token, new StoreFileRequest(byteBuffer, 0, 1), 10000));
                        // Returns the server-issued file token. The result is null when the reply
                        // is not a StoreFileSuccess.
                        return storeFileResult?.FileToken;
                    }
                }
                finally
                {
                    // Runs whether the send succeeds or throws, so each upload closes the
                    // connection it opened.
                    storageConnector.Close();
                }
            }
            catch (Exception ex)
            {
                // Every failure, including an address lookup failure, is logged here. The caller
                // sees only a null return and never an exception.
                Logger.WriteLineError(string.Format("Store file failed: error:{0}", ex));
            }
            return null;
        }

        public async Task<string> StoreFileAsync(byte[] imageBytes)
        {
            try
            {
                // Async form of StoreFile. It also opens its own connection, which is closed in
                // the finally block.
                var storageConnector = LeafCreator(GetServerInfo(ReportServerType.DefaultStorageServer));
                try
                {
                    using (var imageStream = new MemoryStream(imageBytes))
                    {
                        var count = (int)imageStream.Length;
                        var buffer = new byte[count];
                        imageStream.Read(buffer, 0, count);
                        var byteBuffer = new ByteBuffer(buffer);
                        var token = storageConnector.ApplyToken();
                        // The send is awaited here, and the finally block still closes the
                        // connector after the awaited send completes or fails.
                        var storeFileResult = StoreFileSuccess.Convert(await storageConnector.SendAsync(token, new StoreFileRequest(byteBuffer, 0, 1), 10000));
                        return storeFileResult?.FileToken;
                    }
                }
                finally
                {
                    storageConnector.Close();
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLineError(string.Format("Store file failed: error:{0}", ex));
            }
            return null;
        }

        /// <summary>
        /// 存储报告
        /// </summary>
        /// <param name="terminalRecordId"></param>
        /// <param name="reportInfo"></param>
        /// <returns></returns>
        public string AddReport(string terminalRecordId, ReportInfo reportInfo)
        {
            try
            {
                // The converter reads reportInfo.PatientInfo directly, so the entity must have
                // patient information set before it is added.
                var reportInfoMessage = ConvertEntityToReportInfoMessage(reportInfo);
                // Pairs the report with the stored account id and the terminal record it belongs
                // to.
                var request = new AddReportRequest(_accountId, terminalRecordId, reportInfoMessage);
                var token = _clientLeaf.Send(request, 10000);
                var result = AddReportSuccess.Convert(token);
                if (result != null)
                {
                    // The report code returned here is the one accepted by DownloadReportByCode.
                    return result.ReportCode;
                }

            }
            catch (Exception ex)
            {
                // Exceptions are logged and swallowed. Failure and a non-success reply both end in
                // an empty string.
                Logger.WriteLineError(string.Format("StoreReport exception: {0}", ex));
            }
            return string.Empty;
        }

        /// <summary>
        /// 存储报告
        /// </summary>
        /// <param name="terminalRecordId"></param>
        /// <param name="reportInfo"></param>
        /// <returns></returns>
        public async Task<string> AddReportAsync(string terminalRecordId, ReportInfo reportInfo)
        {
            try
            {
                var reportInfoMessage = ConvertEntityToReportInfoMessage(reportInfo);
                var request = new AddReportRequest(_accountId, terminalRecordId, reportInfoMessage);
                // Async form of AddReport. It has the same conversion, request and empty-string
                // failure result.
                var token = await _clientLeaf.SendAsync(request, 10000);
                var result = AddReportSuccess.Convert(token);
                if (result != null)
                {
                    return result.ReportCode;
                }

            }
            catch (Exception ex)
            {
                Logger.WriteLineError(string.Format("StoreReport exception: {0}", ex));
            }
            return string.Empty;
        }

        /// <summary>
        /// 更新报告
        /// </summary>
        /// <param name="terminalRecordId"></param>
        /// <param name="reportInfo"></param>
        /// <returns></returns>
        public string UpdateReport(string terminalRecordId, ReportInfo reportInfo)
        {
            try
            {
                var reportInfoMessage = ConvertEntityToReportInfoMessage(reportInfo);
                // Uses the same conversion as AddReport. The message is built with an empty id,
                // and the request carries the account and terminal record ids.
                var request = new UpdateReportRequest(_accountId, terminalRecordId, reportInfoMessage);
                var token = _clientLeaf.Send(request, 10000);
                var result = UpdateReportSuccess.Convert(token);
                if (result != null)
                {
                    // A successful update also returns a report code.
                    return result.ReportCode;
                }

            }
            catch (Exception ex)
            {
                // As in AddReport, errors are logged, and the method returns an empty string
                // instead of throwing.
                Logger.WriteLineError(string.Format("UpdateReport exception: {0}", ex));
            }
            return string.Empty;
        }

        /// <summary>
        /// 更新报告
        /// </summary>
        /// <param name="terminalRecordId"></param>
        /// <param name="reportInfo"></param>
        /// <returns></returns>
        public async Task<string> UpdateReportAsync(string terminalRecordId, ReportInfo reportInfo)
        {
            try
            {
                var reportInfoMessage = ConvertEntityToReportInfoMessage(reportInfo);
                var request = new UpdateReportRequest(_accountId, terminalRecordId, reportInfoMessage);
                // Async form of UpdateReport, with the same logging and empty-string result.
                var token = await _clientLeaf.SendAsync(request, 10000);
                var result = UpdateReportSuccess.Convert(token);
                if (result != null)
                {
                    return result.ReportCode;
                }

            }
            catch (Exception ex)
            {
                Logger.WriteLineError(string.Format("UpdateReport exception: {0}", ex));
            }
            return string.Empty;
        }

        /// <summary>
        /// 获取报告
        /// </summary>
        /// <param name="terminalRecordId"></param>
        /// <returns></returns>
        public IEnumerable<ReportInfo> GetReports(string terminalRecordId)
        {
            // Lists the reports for one terminal record under the current account. Only the
            // metadata is converted, and no images are downloaded.
            var request = new GetReportsRequest(_accountId, terminalRecordId);
            var token = _clientLeaf.Send(request, 10000);
            var result = GetReportsSuccess.Convert(token);
            if (result != null)
            {
                var reportInfos = new List<ReportInfo>();

                // Each message goes through the converter. An entry that is not a
                // ReportInfoMessage therefore becomes a null element in the list.
                foreach (var reportInfoMessage in result.Reports)
                {
                    var reportInfo = ConvertReportInfoMessageToEntity(reportInfoMessage);
                    reportInfos.Add(reportInfo);
                }

                return reportInfos;
            }
            // As with the downloads, a reply that is not a GetReportsSuccess throws instead of
            // returning an empty list.
            throw new InvalidOperationException("GetReports fail.");
        }

        /// <summary>
        /// 获取报告
        /// </summary>
        /// <param name="terminalRecordId"></param>
        /// <returns></returns>
        public async Task<IEnumerable<ReportInfo>> GetReportsAsync(string terminalRecordId)
        {
            var request = new GetReportsRequest(_accountId, terminalRecordId);
            var token = await _clientLeaf.SendAsync(request, 10000);
            var result = GetReportsSuccess.Convert(token);
            if (result != null)
            {
                var reportInfos = new List<ReportInfo>();

                foreach (var reportInfoMessage in result.Reports)
                {
                    var reportInfo = ConvertReportInfoMessageToEntity(reportInfoMessage);
                    // Here each converted report also has its RecordId set to the terminal record
                    // id that was requested.
                    reportInfo.RecordId = terminalRecordId;
                    reportInfos.Add(reportInfo);
                }

                return reportInfos;
            }
            throw new InvalidOperationException("GetReports fail.");
        }

        /// <summary>
        /// 将网络传输对象转换成靠村对象
        /// </summary>
        private ReportInfo ConvertReportInfoMessageToEntity(DictionaryMessage message)
        {
            // Only a ReportInfoMessage is converted. Any other DictionaryMessage makes the method
            // return null.
            if (message is ReportInfoMessage reportInfoMessage)
            {
                var reportInfo = new ReportInfo
                {
                    Id = reportInfoMessage.Id,
                    Age = reportInfoMessage.Age,
                    TerminalName = reportInfoMessage.TerminalName,
                    ExamId = reportInfoMessage.ExamId,
                    AccessionNumber = reportInfoMessage.AccessionNumber,
                    Template = reportInfoMessage.TemplateName,
                    Title = reportInfoMessage.Title,
                    ExamDate = reportInfoMessage.ExamDate,
                    UpdateTime = reportInfoMessage.UpdateTime,
                    CreateTime = reportInfoMessage.CreateTime,
                    Descriptions = reportInfoMessage.Descriptions,
                    Summaries = reportInfoMessage.Summaries,
                    OperatorPhysician = reportInfoMessage.OperatorPhysician,
                    PerformingPhysician = reportInfoMessage.PerformingPhysician,
                    ReferringPhysician = reportInfoMessage.ReferringPhysician,
                    CreateUserId = reportInfoMessage.CreateUserId,
                };

                // Copies only the image metadata. The image bytes are filled in later by
                // GetReportInfo or GetReportInfoAsync.
                foreach (var imageInfoMessage in reportInfoMessage.Images)
                {
                    reportInfo.Images.Add(new ImageInfo
                    {
                        Name = imageInfoMessage.Name,
                        Type = imageInfoMessage.Type,
                        ExamDataId = imageInfoMessage.ExamDataId
                    });
                }
                // Takes only the signature's name and type, which is enough for the later download
                // by name.
                if (reportInfoMessage.DigitalSignature != null)
                {
                    reportInfo.DigitalSignature = new ImageInfo
                    {
                        Name = reportInfoMessage.DigitalSignature.Name,
                        Type = reportInfoMessage.DigitalSignature.Type
                    };
                }

                //设置病人信息
                if (reportInfoMessage.PatientInfo != null)
                {
                    // The patient's Id, Height and Weight are not copied from the message. Only
                    // the fields listed below are mapped.
                    var patInfoMessage = reportInfoMessage.PatientInfo;
                    var patInfo = new PatientInfo
                    {
                        PatientId = patInfoMessage.PatientId,
                        FirstName = patInfoMessage.FirstName,
                        LastName = patInfoMessage.LastName,
                        Birthday = patInfoMessage.Birthday,
                        IsMale = patInfoMessage.IsMale,
                    };

                    // Each clinical sub-section is created only when present in the message, so an
                    // absent section stays null on the entity.
                    if (patInfoMessage.PatientObInfo != null)
                    {
                        var patObInfo = new PatientOBInfo
                        {
                            AB = patInfoMessage.PatientObInfo.AB,
                            BBT = patInfoMessage.PatientObInfo.BBT,
                            Ectopic = patInfoMessage.PatientObInfo.Ectopic,
                            EstimateDueDate = patInfoMessage.PatientObInfo.EstimateDueDate,
                            FetusNumber = patInfoMessage.PatientObInfo.FetusNumber,
                            GestationalAge = patInfoMessage.PatientObInfo.GestationalAge,
                            GestationalAgeOrigin = patInfoMessage.PatientObInfo.GestationalAgeOrigin,
                            Gravida = patInfoMessage.PatientObInfo.Gravida,
                            LMP = patInfoMessage.PatientObInfo.LMP,
                            Para = patInfoMessage.PatientObInfo.Para,
                        };
                        patInfo.PatientObInfo = patObInfo;
                    }

                    // The GYN section carries a subset of the OB fields: AB, Ectopic, Gravida, LMP
                    // and Para.
                    if (patInfoMessage.PatientGynInfo != null)
                    {
                        var patGynInfo = new PatientGYNInfo
                        {
                            AB = patInfoMessage.PatientGynInfo.AB,
                            Ectopic = patInfoMessage.PatientGynInfo.Ectopic,
                            Gravida = patInfoMessage.PatientGynInfo.Gravida,
                            LMP = patInfoMessage.PatientGynInfo.LMP,
                            Para = patInfoMessage.PatientGynInfo.Para,
                        };
                        patInfo.PatientGynInfo = patGynInfo;
                    }

                    // The UR section holds only PPSACoefficient and PSA.
                    if (patInfoMessage.PatientUrInfo != null)
                    {
                        var patUrInfo = new PatientURInfo
                        {
                            PPSACoefficient = patInfoMessage.PatientUrInfo.PPSACoefficient,
                            PSA = patInfoMessage.PatientUrInfo.PSA,
                        };

                        patInfo.PatientUrInfo = patUrInfo;
                    }

                    reportInfo.PatientInfo = patInfo;
                }

                return reportInfo;
            }

            // Callers that pass this value on to GetReportInfo will fail when they access Images.
            return null;
        }

        /// <summary>
        /// 将靠村对象转换成网络传输对象
        /// </summary>
        private ReportInfoMessage ConvertEntityToReportInfoMessage(ReportInfo reportInfo)
        {
            // Patient information is required. The three sub-sections below are optional on the
            // entity.
            var patInfo = reportInfo.PatientInfo;
            // A missing OB section is replaced by a default instance, so the message always
            // carries all three sub-messages, filled with default values when absent.
            var patObInfo = patInfo.PatientObInfo ?? new PatientOBInfo();
            var patMobInfoMessage = new ReportPatientOBInfoMessage(patObInfo.AB, patObInfo.Ectopic, patObInfo.Gravida, patObInfo.LMP, patObInfo.Para,
                patObInfo.FetusNumber, patObInfo.BBT, patObInfo.EstimateDueDate, patObInfo.GestationalAge, patObInfo.GestationalAgeOrigin);

            var patGynInfo = patInfo.PatientGynInfo ?? new PatientGYNInfo();
            var patGynInfoMessage = new ReportPatientGYNInfoMessage(patGynInfo.AB, patGynInfo.Ectopic, patGynInfo.Gravida, patGynInfo.LMP, patGynInfo.Para);

            var patURInfo = patInfo.PatientUrInfo ?? new PatientURInfo();
            var patURInfoMessage = new ReportPatientURInfoMessage(patURInfo.PPSACoefficient, patURInfo.PSA);

            // Unlike the inbound conversion, this sends the patient's Id, Height and Weight.
            var patInfoMessage = new ReportPatientInfoMessage(patInfo.Id, patInfo.PatientId, patInfo.FirstName, patInfo.LastName, patInfo.Birthday, patInfo.IsMale,
                patInfo.Height, patInfo.Weight, patMobInfoMessage, patGynInfoMessage, patURInfoMessage);

            // A null image list is treated as empty, so the message gets an empty list instead of
            // null.
            var images = reportInfo.Images ?? new List<ImageInfo>();
            var imageInfoMessages = new List<ReportImageInfoMessage>();

            foreach (var image in images)
            {
                // The image type is sent as its integer value.
                var imageInfoMessage = new ReportImageInfoMessage(image.Name, (int)image.Type, image.ExamDataId);
                imageInfoMessages.Add(imageInfoMessage);
            }

            // The signature is marked with ReportTags.DigitalSignature, which tells it apart from
            // the ordinary images. It stays null when the report has none.
            var digitalSignatureImageInfoMessage = reportInfo.DigitalSignature == null ? null :
                new ReportImageInfoMessage(reportInfo.DigitalSignature.Name, (int)reportInfo.DigitalSignature.Type, reportInfo.DigitalSignature.ExamDataId, ReportTags.DigitalSignature);

            // The report id is always sent as an empty string. Add and update name the report by
            // account and terminal record ids instead.
            return new ReportInfoMessage(string.Empty, reportInfo.CreateTime, reportInfo.TerminalName, reportInfo.ExamId, reportInfo.AccessionNumber, reportInfo.Template,
                reportInfo.Title, reportInfo.Age, reportInfo.ExamDate, reportInfo.UpdateTime, reportInfo.Descriptions, reportInfo.Summaries, reportInfo.OperatorPhysician,
                   reportInfo.PerformingPhysician, reportInfo.ReferringPhysician, patInfoMessage, imageInfoMessages, reportInfo.CreateUserId, digitalSignatureImageInfoMessage);
        }

        #endregion

        public string GetReportUrl()
        {
            // Reads the ReportUrl entry from the same server table, so it triggers the lazy lookup
            // if the table is empty.
            return GetServerInfo(ReportServerType.ReportUrl);
        }

        public void Dispose()
        {
            // Clears the account and drops the leaf. Operations that send through the leaf cannot
            // be used until Initialize runs again.
            _accountId = string.Empty;
            // The leaf is only dropped and not closed, so whoever passed it to Initialize keeps
            // ownership of its connection.
            _clientLeaf = null;
        }
    }
}
