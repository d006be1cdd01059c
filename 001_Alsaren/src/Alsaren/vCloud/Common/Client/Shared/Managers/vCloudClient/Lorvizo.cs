/*
 * Gives one account client-side access to exam records, their data items, comments and stored
 * files over a ClientLeaf connection, plus an in-process store of quality control reviews.
 * Initialize must run first: it stores the leaf and account id that the record, data and comment
 * requests use, and tries to cache the storage and display server URLs in static fields shared by
 * every instance. Record, data and comment calls send a request on that leaf with a timeout
 * argument of 10 * 1000, convert the reply and map it into client types, turning times into local
 * time. File downloads and display channels instead connect to the cached server URLs. Quality
 * control reviews are never sent anywhere; they live in a locked dictionary keyed by image or
 * report id.
 */
namespace Alsaren.vCloud.Common.Client.Shared.Managers.vCloudClient
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Threading;
    using System.Threading.Tasks;
    using Alsaren.IUS.Common.Log;
    using Alsaren.IUS.Common.Network.Leaf;
    using Alsaren.IUS.Common.Network.Tcp;
    using Alsaren.IUS.Common.Transfer;
    using Alsaren.IUS.Common.Utilities;
    using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
    using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data;
    using Alsaren.vCloud.Protocol.Messages.Client;
    using Alsaren.vCloud.Protocol.Messages.Client.Lorvizo.TerminalDataComments;
    using Alsaren.vCloud.Protocol.Messages.Client.Lorvizo.TerminalDatas;
    using Alsaren.vCloud.Protocol.Messages.Client.Lorvizo.TerminialReords;
    using Alsaren.vCloud.Protocol.Messages.Client.Storage;
    using Alsaren.vCloud.Protocol.Messages.Common;
    using Alsaren.vCloud.Protocol.Messages.Terminal.Lorvizo;

    public class Lorvizo : ILorvizo, IFeature, IDisposable
    {
        /// <summary>
        /// Both URLs are static, so every Lorvizo instance and every account shares them. Once
        /// one is set, Initialize never asks the server again, because the null-or-empty checks
        /// skip the request.
        /// </summary>
        private static string _storageServerUrl;    // 注意，_storageServerUrl是静态的，第一次访问时赋值，用户切换时由于是通用Folder，所以不变
        private static string _displayServerUrl; // 注意，_displayServerUrl是静态的，第一次访问时赋值，用户切换时由于是通用Folder，所以不变
        /// <summary>
        /// Set by Initialize and used by every request in this class except GetFiles; methods
        /// called before Initialize, or after Dispose, work on a null leaf.
        /// </summary>
        private ClientLeaf _clientLeaf;
        /// <summary>
        /// Sent with record, finish and comment requests, and stamped as ExpertId on every
        /// ExamRecord built here.
        /// </summary>
        private string _accountId;

        /// <summary>
        /// Must be called before any other member. Only the stored fields change here; the static
        /// URLs are fetched only when still null or empty.
        /// </summary>
        public void Initialize(string accountId, ClientLeaf clientLeaf)
        {
            _clientLeaf = clientLeaf;
            _accountId = accountId;

            // 获取StorageServerUrl、DisplayServerUrl，以便后续可以直接Offline访问
            try
            {
                if (string.IsNullOrEmpty(_storageServerUrl))
                {
                    _storageServerUrl = this.GetStorageServerUrl();
                }
                if (string.IsNullOrEmpty(_displayServerUrl))
                {
                    _displayServerUrl = this.GetDisplayServerUrl();
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLineWarn(string.Format("Lorvizo initalize warning:{0}", ex));
            }
        }

        /// <summary>
        /// Expects "host:port". The text before the first colon becomes the host and the next part
        /// the port, so "name:8080" gives port 8080. With no colon, items[1] throws
        /// IndexOutOfRangeException; a non-numeric port throws FormatException from
        /// Convert.ToInt32.
        /// </summary>
        private ClientLeaf LeafCreator(string url)
        {
            var items = url.Split(new[] { ':' });
            var strIp = items[0];
            var port = Convert.ToInt32(items[1]);
            var ep = new TcpCreator(strIp, port);
            var leafIdContext = new LeafIdContext();

            // Each call gets a new ClientLeaf with its own LeafIdContext in Single mode; the
            // caller owns it and must close it.
            return new ClientLeaf(leafIdContext, LeafMode.Single, ep);
        }

        #region Storage

        /// <summary>
        /// Lazily resolves the static URL through the main leaf. A failure throws
        /// InvalidOperationException from GetStorageServerUrl to the caller, unlike in Initialize.
        /// Whitespace-only values are also fetched again here, which the IsNullOrEmpty check in
        /// Initialize does not do.
        /// </summary>
        public string StorageServerUrl()
        {
            if (string.IsNullOrWhiteSpace(_storageServerUrl))
            {
                _storageServerUrl = GetStorageServerUrl();
            }

            return _storageServerUrl;
        }

        #endregion

        #region Display

        /// <summary>
        /// Same lazy pattern as StorageServerUrl, for the display server; a failed request throws
        /// to the caller.
        /// </summary>
        public string DisplayServerUrl()
        {
            if (string.IsNullOrWhiteSpace(_displayServerUrl))
            {
                _displayServerUrl = GetDisplayServerUrl();
            }

            return _displayServerUrl;
        }

        #endregion

        #region Record

        /// <summary>
        /// Synchronous twin of GetExamRecordsAsync with the same mapping. A reply that does not
        /// convert to GetRecordsSuccess gives an empty list, not an exception.
        /// </summary>
        public IEnumerable<ExamRecord> GetExamRecords(IExamRecordFilter examRecordFilter)
        {
            var records = new List<ExamRecord>();

            var startTime = examRecordFilter.StartTime;
            var endTime = examRecordFilter.EndTime;
            var keyword = examRecordFilter.Keyword;
            var organizationIds = examRecordFilter.OrganizationIds;
            var terminalIds = examRecordFilter.TerminalIds;
            var assignedToMe = examRecordFilter.AssignedToMe;
            var recordState = examRecordFilter.ExamRecordState;
            var startIndex = examRecordFilter.StartIndex;
            var count = examRecordFilter.Count;
            // Turns a start offset into a page number by rounding up: startIndex 20 with count 10
            // gives page 2, and startIndex 25 with count 10 gives page 3. A Count of 0 throws
            // DivideByZeroException at the modulo.
            var pageIndex = startIndex % count == 0 ? startIndex / count : startIndex / count + 1;

            var recordFilter = new RecordFilterMessage(startTime, endTime, organizationIds, terminalIds, assignedToMe, keyword,
                recordState);
            var request = new GetRecordsRequest(_accountId, recordFilter, pageIndex, count);
            var receivedMessage = _clientLeaf.Send(request, 10 * 1000);
            var success = GetRecordsSuccess.Convert(receivedMessage);
            if (success != null)
            {
                foreach (var terminalRecord in success.TerminalRecords)
                {
                    var recordId = terminalRecord.Id;
                    // Record times are converted to local time; the other fields are copied
                    // unchanged.
                    var createTime = terminalRecord.CreateTime.ToLocalTime();
                    var patientId = terminalRecord.PatientId;
                    var patientFirstName = terminalRecord.PatientFirstName;
                    var patientLastName = terminalRecord.PatientLastName;
                    var examId = terminalRecord.ExamId;
                    var accessionNumber = terminalRecord.AccessionNumber;
                    var organizationDescription = terminalRecord.OrganizationDesc;
                    var terminalDescription = terminalRecord.TerminalDesc;

                    records.Add(new ExamRecord()
                    {
                        PatientId = patientId,
                        PatientFirstName = patientFirstName,
                        PatientLastName = patientLastName,
                        OrgnizationDescription = organizationDescription,
                        TerminalDescription = terminalDescription,
                        CreateTime = createTime,
                        ExamId = examId,
                        AccessionNumber = accessionNumber,
                        Id = recordId,
                        ExpertId = _accountId
                    });
                }
            }

            return records;
        }

        /// <summary>
        /// Same filter-to-page translation and mapping as GetExamRecords, but the send is awaited;
        /// the same rounding-up page rule and the same divide-by-zero case on Count 0 apply.
        /// </summary>
        public async Task<IEnumerable<ExamRecord>> GetExamRecordsAsync(IExamRecordFilter examRecordFilter)
        {
            var examrecords = new List<ExamRecord>();

            var startTime = examRecordFilter.StartTime;
            var endTime = examRecordFilter.EndTime;
            var keyword = examRecordFilter.Keyword;
            var organizationIds = examRecordFilter.OrganizationIds;
            var terminalIds = examRecordFilter.TerminalIds;
            var assignedToMe = examRecordFilter.AssignedToMe;
            var recordState = examRecordFilter.ExamRecordState;
            var startIndex = examRecordFilter.StartIndex;
            var count = examRecordFilter.Count;
            var pageIndex = startIndex % count == 0 ? startIndex / count : startIndex / count + 1;

            var recordFilter = new RecordFilterMessage(startTime, endTime, organizationIds, terminalIds, assignedToMe, keyword,
                recordState);
            var request = new GetRecordsRequest(_accountId, recordFilter, pageIndex, count);
            var receivedMessage = await _clientLeaf.SendAsync(request, 10 * 1000);
            var success = GetRecordsSuccess.Convert(receivedMessage);
            if (success != null)
            {
                foreach (var terminalRecord in success.TerminalRecords)
                {
                    var recordId = terminalRecord.Id;
                    var createTime = terminalRecord.CreateTime.ToLocalTime();
                    var patientId = terminalRecord.PatientId;
                    var patientFirstName = terminalRecord.PatientFirstName;
                    var patientLastName = terminalRecord.PatientLastName;
                    var examId = terminalRecord.ExamId;
                    var accessionNumber = terminalRecord.AccessionNumber;
                    var organizationDescription = terminalRecord.OrganizationDesc;
                    var terminalDescription = terminalRecord.TerminalDesc;

                    examrecords.Add(new ExamRecord()
                    {
                        PatientId = patientId,
                        PatientFirstName = patientFirstName,
                        PatientLastName = patientLastName,
                        OrgnizationDescription = organizationDescription,
                        TerminalDescription = terminalDescription,
                        CreateTime = createTime,
                        ExamId = examId,
                        AccessionNumber = accessionNumber,
                        Id = recordId,
                        ExpertId = _accountId
                    });
                }
            }

            return examrecords;
        }

        /// <summary>
        /// Uses the terminal-side request and result types. Id comes from the argument, not the
        /// reply, and a reply that does not convert throws InvalidOperationException instead of
        /// returning null.
        /// </summary>
        public ExamRecord GetExamRecord(string examRecordId)
        {
            var request = new Alsaren.vCloud.Protocol.Messages.Terminal.Lorvizo.TerminialReords.GetExamRecordRequest(examRecordId);
            var receivedMessage = _clientLeaf.Send(request, 10 * 1000);
            var result = Alsaren.vCloud.Protocol.Messages.Terminal.Lorvizo.TerminialReords.GetExamRecordResult.Convert(receivedMessage);
            if (result != null)
            {
                var recordId = examRecordId;
                var createTime = result.CreateTime.ToLocalTime();
                var patientId = result.PatientId;
                var patientFirstName = result.PatientFirstName;
                var patientLastName = result.PatientLastName;
                var examId = result.ExamId;
                var accessionNumber = result.AccessionNumber;
                var organizationDescription = result.OrganizationDesc;
                var terminalDescription = result.TerminalDesc;
                return new ExamRecord()
                {
                    PatientId = patientId,
                    PatientFirstName = patientFirstName,
                    PatientLastName = patientLastName,
                    OrgnizationDescription = organizationDescription,
                    TerminalDescription = terminalDescription,
                    CreateTime = createTime,
                    ExamId = examId,
                    AccessionNumber = accessionNumber,
                    Id = recordId,
                    ExpertId = _accountId
                };
            }

            throw new InvalidOperationException("GetExamRecord");
        }

        /// <summary>
        /// Awaited twin of GetExamRecord with the same mapping; it throws
        /// InvalidOperationException("GetExamRecordAsync") when the reply does not convert.
        /// </summary>
        public async Task<ExamRecord> GetExamRecordAsync(string examRecordId)
        {
            var request = new Alsaren.vCloud.Protocol.Messages.Terminal.Lorvizo.TerminialReords.GetExamRecordRequest(examRecordId);
            var receivedMessage = await _clientLeaf.SendAsync(request, 10 * 1000);
            var result = Alsaren.vCloud.Protocol.Messages.Terminal.Lorvizo.TerminialReords.GetExamRecordResult.Convert(receivedMessage);
            if (result != null)
            {
                var recordId = examRecordId;
                var createTime = result.CreateTime.ToLocalTime();
                var patientId = result.PatientId;
                var patientFirstName = result.PatientFirstName;
                var patientLastName = result.PatientLastName;
                var examId = result.ExamId;
                var accessionNumber = result.AccessionNumber;
                var organizationDescription = result.OrganizationDesc;
                var terminalDescription = result.TerminalDesc;
                return new ExamRecord()
                {
                    PatientId = patientId,
                    PatientFirstName = patientFirstName,
                    PatientLastName = patientLastName,
                    OrgnizationDescription = organizationDescription,
                    TerminalDescription = terminalDescription,
                    CreateTime = createTime,
                    ExamId = examId,
                    AccessionNumber = accessionNumber,
                    Id = recordId,
                    ExpertId = _accountId
                };
            }

            throw new InvalidOperationException("GetExamRecordAsync");
        }
        #endregion

        #region Data

        /// <summary>
        /// Index numbering starts at 1 in reply order, so the third data item gets Index 3.
        /// ExamRecordId is set from the argument because the converter does not know it.
        /// </summary>
        public IEnumerable<ExamData> GetExamDatas(string examRecordId)
        {
            var examDatas = new List<ExamData>();

            var request = new GetRecordDatasRequest(examRecordId, false);
            // With a null leaf, no request is sent and null is handed to Convert.
            var receivedMessage = _clientLeaf?.Send(request, 10 * 1000);
            var success = GetRecordDatasSuccess.Convert(receivedMessage);
            if (success != null)
            {
                var index = 1;
                foreach (var dataMessage in success.Datas)
                {
                    var examData = ConvertExamDataMessageToExam(dataMessage, index++);
                    examData.ExamRecordId = examRecordId;
                    examDatas.Add(examData);
                }
            }

            return examDatas;
        }

        /// <summary>
        /// Unlike GetExamDatas, this returns an empty list without sending anything when the leaf
        /// is null or not Online.
        /// </summary>
        public async Task<IEnumerable<ExamData>> GetExamDatasAsync(string examRecordId)
        {
            var examDatas = new List<ExamData>();
            if (null != _clientLeaf && _clientLeaf.Online)
            {
                var request = new GetRecordDatasRequest(examRecordId, false);
                var receivedMessage = await _clientLeaf.SendAsync(request, 10 * 1000);
                var success = GetRecordDatasSuccess.Convert(receivedMessage);
                if (success != null)
                {
                    var index = 1;
                    foreach (var dataMessage in success.Datas)
                    {
                        var examData = ConvertExamDataMessageToExam(dataMessage, index++);
                        examData.ExamRecordId = examRecordId;
                        examDatas.Add(examData);
                    }
                }
            }

            return examDatas;
        }

        #endregion

        #region Server Url
        /// <summary>
        /// Returns the server's ServerUrl and throws InvalidOperationException when the reply does
        /// not convert; callers decide whether that is logged or propagated.
        /// </summary>
        private string GetStorageServerUrl()
        {
            var requestMessage = new GetTerminalDataTargetUrlRequest();
            var result = GetTerminalDataTargetUrlResult.Convert(_clientLeaf.Send(requestMessage, 10 * 1000));
            if (result != null)
            {
                return result.ServerUrl;
            }

            throw new InvalidOperationException("GetStorageServerUrl failed");
        }

        /// <summary>
        /// Display counterpart of GetStorageServerUrl; the request variable holds the outgoing
        /// request despite its name.
        /// </summary>
        private string GetDisplayServerUrl()
        {
            var receiveMessage = new GetDisplayServerUrlRequest();
            var result = GetDisplayServerUrlResult.Convert(_clientLeaf.Send(receiveMessage, 10 * 1000));
            if (result != null)
            {
                return result.ServerUrl;
            }

            throw new InvalidOperationException("GetDisplayServerUrl failed");
        }

        #endregion

        /// <summary>
        /// Downloads the named files in one request and returns their bytes in reply order.
        /// Cancellation is checked before connecting and twice per file, so a cancelled call
        /// returns only the files finished so far, with no exception. The timeout is passed to Send
        /// unchanged.
        /// </summary>
        public IEnumerable<byte[]> GetFiles(IEnumerable<string> fileNames, CancellationTokenSource cancelTokenSource = null, int timeout = 0)
        {
            var fileDatas = new List<byte[]>();
            if (cancelTokenSource != null && cancelTokenSource.IsCancellationRequested)
            {
                return fileDatas;
            }

            // A separate leaf goes to the storage server for each call and is closed when the call
            // ends. The main _clientLeaf is used only once, to resolve the URL if it is still empty.
            var leaf = LeafCreator(StorageServerUrl());
            try
            {
                // The token obtained from this leaf is sent with the request.
                var token = leaf.ApplyToken();
                var receivedMessage = leaf.Send(token, new GetFilesRequest(fileNames), timeout);
                var success = GetFilesSuccess.Convert(receivedMessage);
                if (success != null)
                {
                    foreach (var fileData in success.FileDatas)
                    {
                        if (cancelTokenSource != null && cancelTokenSource.IsCancellationRequested)
                        {
                            break;
                        }

                        using (var ms = new MemoryStream())
                        {
                            // 这里本来是按块读取，现在改为块一次性读取，失去了取消操作，因为块数据少，此处应该没有问题
                            BufferSaver.Save(fileData, ms);
                            if (cancelTokenSource != null && cancelTokenSource.IsCancellationRequested)
                            {
                                break;
                            }

                            fileDatas.Add(ms.ToArray());
                        }
                    }
                }
                else
                {
                    // On failure, the most specific message available is thrown: the error
                    // description, else the result code, else the reply's tag.
                    var result = ResultMessage.Convert(receivedMessage);
                    if (null != result)
                    {
                        var errorResult = ErrorResult.From(result);
                        if (null != errorResult)
                        {
                            throw new InvalidOperationException(errorResult.Description);
                        }

                        throw new InvalidOperationException(string.Format("Get files Failed, code: {0}", result.ResultCode));
                    }

                    throw new InvalidOperationException(string.Format("Get files Failed, tag: {0}", receivedMessage.Tag));
                }
            }
            finally
            {
                // The leaf is closed on every path, including thrown errors and cancellation.
                leaf.Close();
            }

            return fileDatas;
        }

        #region private method

        /// <summary>
        /// Maps one data message into ExamData together with its patient details, files and
        /// comments. The PatientUrInfo, PatientGynInfo, PatientObInfo, Files, Comments and User
        /// members are read without null checks. Every nullable date is converted to local time
        /// only when it has a value.
        /// </summary>
        private static ExamData ConvertExamDataMessageToExam(ImageDataMessage dataMessage, int index)
        {
            var patientInfoMessage = dataMessage.PatientInfo;
            var patientInfo = new PatientInfo
            {
                Id = patientInfoMessage.Id,
                PatientId = patientInfoMessage.PatientId,
                FirstName = patientInfoMessage.FirstName,
                LastName = patientInfoMessage.LastName,
                // 设置其他值
                Birthday = patientInfoMessage.Birthday.HasValue ? patientInfoMessage.Birthday.Value.ToLocalTime() : (DateTime?)null,
                IsMale = patientInfoMessage.IsMale,
                Height = patientInfoMessage.Height,
                Weight = patientInfoMessage.Weight
            };

            // 设置PatientUrInfo
            var patientUrInfoMessage = patientInfoMessage.PatientUrInfo;
            patientInfo.PatientUrInfo = new PatientURInfo
            {
                PPSACoefficient = patientUrInfoMessage.PPSACoefficient,
                PSA = patientUrInfoMessage.PSA
            };

            // 设置PatientGYNInfo
            var patientGYNInfoMessage = patientInfoMessage.PatientGynInfo;
            patientInfo.PatientGynInfo = new PatientGYNInfo
            {
                AB = patientGYNInfoMessage.AB,
                Ectopic = patientGYNInfoMessage.Ectopic,
                Gravida = patientGYNInfoMessage.Gravida,
                LMP = patientGYNInfoMessage.LMP.HasValue ? patientGYNInfoMessage.LMP.Value.ToLocalTime() : (DateTime?)null,
                Para = patientGYNInfoMessage.Para,
            };

            // 设置PatientObInfo
            var patientObInfoMessage = patientInfoMessage.PatientObInfo;
            patientInfo.PatientObInfo = new PatientOBInfo
            {
                AB = patientObInfoMessage.AB,
                Ectopic = patientObInfoMessage.Ectopic,
                Gravida = patientObInfoMessage.Gravida,
                LMP = patientObInfoMessage.LMP.HasValue ? patientObInfoMessage.LMP.Value.ToLocalTime() : (DateTime?)null,
                Para = patientObInfoMessage.Para,
                // 设置其他值
                BBT = patientObInfoMessage.BBT.HasValue ? patientObInfoMessage.BBT.Value.ToLocalTime() : (DateTime?)null,
                EstimateDueDate = patientObInfoMessage.EstimateDueDate.HasValue ? patientObInfoMessage.EstimateDueDate.Value.ToLocalTime() : (DateTime?)null,
                FetusNumber = patientObInfoMessage.FetusNumber,
                GestationalAge = patientObInfoMessage.GestationalAge,
                GestationalAgeOrigin = patientObInfoMessage.GestationalAgeOrigin
            };

            var examData = new ExamData
            {
                Id = dataMessage.Id,
                Index = index,
                DataType = dataMessage.DataType,
                Application = dataMessage.Application == "From agent" ? TranslateHelper.Translate("FromAgent") : dataMessage.Application,
                PreviewFileTokenString = dataMessage.PreviewFileToken,
                PatientInfo = patientInfo
            };

            foreach (var fileMessage in dataMessage.Files)
            {
                // FileTokenString takes the file message's FileName, and ImageQuality is copied
                // with it.
                examData.Files.Add(new ExamDataFileInfo
                {
                    Id = fileMessage.Id,
                    FileTokenString = fileMessage.FileName,
                    ImageQuality = fileMessage.ImageQuality
                });
            }

            foreach (var comment in dataMessage.Comments)
            {
                examData.Comments.Add(new ExamDataComment
                {
                    Id = comment.Id,
                    Content = comment.Description,
                    CreateTime = comment.CreateTime.ToLocalTime(),
                    Score = null != comment.Score ? comment.Score.GetValueOrDefault() : 0,
                    ModifyTime = comment.ModifyTime.ToLocalTime(),
                    CreatorId = comment.User.Id,
                    ExamDataId = examData.Id
                });
            }

            return examData;
        }
        #endregion

        /// <summary>
        /// The channel gets the main leaf plus a TcpCreator built from the display URL, which may
        /// first trigger a blocking request through DisplayServerUrl.
        /// </summary>
        public IDisplayChannel CreateDisplayChannel(ExamData examData, Protocol.Infrastructures.ImageQuality imageQuality, string cacheFolder)
        {
            return new DisplayChannel(_clientLeaf, cacheFolder, examData, imageQuality, new TcpCreator(DisplayServerUrl()));
        }

        /// <summary>
        /// Builds the channel on a thread-pool task, so the possibly blocking URL lookup and
        /// constructor do not run on the caller's thread. Exceptions from them surface when the
        /// task is awaited.
        /// </summary>
        public async Task<IDisplayChannel> CreateDisplayChannelAsync(ExamData examData, Protocol.Infrastructures.ImageQuality imageQuality, string cacheFolder)
        {
            IDisplayChannel channel = null;
            await Task.Run(() =>
            {
                channel = new DisplayChannel(_clientLeaf, cacheFolder, examData, imageQuality, new TcpCreator(DisplayServerUrl()));
            });
            return channel;
        }

        /// <summary>
        /// Clears the static storage URL, so the next storage access by any instance asks the
        /// server again, while the static display URL is kept. The leaf reference is only dropped;
        /// nothing here closes it.
        /// </summary>
        public void Dispose()
        {
            _storageServerUrl = string.Empty;
            _clientLeaf = null;
            _accountId = string.Empty;
            
        }

        /// <summary>
        /// Returns true only when the reply equals CCR.OK; any other reply gives false rather than
        /// an exception.
        /// </summary>
        public async Task<bool> CheckRecordFinishedOrNotAsync(string examRecordId)
        {
            var request = new Alsaren.vCloud.Protocol.Messages.Client.Lorvizo.TerminialReords.CheckFinishedRecordRequest(_accountId, examRecordId);
            var result = ResultMessage.Convert(await _clientLeaf.SendAsync(request, 10 * 1000));
            return CCR.OK == result;
        }

        /// <summary>
        /// Throws InvalidOperationException unless the server answers CCR.OK.
        /// </summary>
        public async Task FinishExamRecordAsync(string examRecordId)
        {
            var request = new Alsaren.vCloud.Protocol.Messages.Client.Lorvizo.TerminialReords.FinishRecordRequest(_accountId, examRecordId);
            var result = ResultMessage.Convert(await _clientLeaf.SendAsync(request, 10 * 1000));
            if (CCR.OK != result)
            {
                throw new InvalidOperationException("FinishExamRecordAsync");
            }
        }

        /// <summary>
        /// Sends a delete of the finished mark for this account and record; any reply other than
        /// CCR.OK throws.
        /// </summary>
        public async Task RecoverFinishedExamRecordAsync(string examRecordId)
        {
            var request =
                new Alsaren.vCloud.Protocol.Messages.Client.Lorvizo.TerminialReords.DeleteFinishedRecordRequest(
                    _accountId, examRecordId);
            var result = ResultMessage.Convert(await _clientLeaf.SendAsync(request, 10 * 1000));
            if (CCR.OK != result)
            {
                throw new InvalidOperationException("RecoverFinishedExamRecord");
            }
        }
        
        /// <summary>
        /// A reply that does not convert throws. Here the create and modify times are kept as
        /// received, without the ToLocalTime used in ConvertExamDataMessageToExam, and ExamDataId
        /// is not filled in.
        /// </summary>
        public async Task<ExamDataComment> AddExamDataCommentAsync(string examDataId, double score, string comment)
        {
            var request = new AddRecordDataCommentRequest(_accountId, examDataId, score, comment);
            var returnResult = AddRecordDataCommentSuccess.Convert(await _clientLeaf.SendAsync(request, 10 * 1000));
            if (returnResult == null)
            {
                throw new InvalidOperationException("AddExamDataComment");
            }

            var commentMessage = returnResult.TerminalDataComment;
            return new ExamDataComment()
            {
                Id = commentMessage.Id,
                Score = null != commentMessage.Score ? commentMessage.Score.GetValueOrDefault() : 0,
                Content = commentMessage.Description,
                CreateTime = commentMessage.CreateTime,
                ModifyTime = commentMessage.ModifyTime,
                CreatorId = commentMessage.User.Id
            };
        }

        /// <summary>
        /// Returns the modify time chosen by the server, not a local clock, and throws when the
        /// reply does not convert.
        /// </summary>
        public async Task<DateTime> UpdateExamDataCommentAsync(string examDataCommentId, double score, string comment)
        {
            var request = new UpdateRecordDataCommentRequest(examDataCommentId, score, comment);
            var result = UpdateRecordDataCommentSuccess.Convert(await _clientLeaf.SendAsync(request, 10 * 1000));
            if (null == result)
            {
                throw new InvalidOperationException("UpdateExamDataComment.");
            }

            return result.ModifyTime;
        }

        public async Task DeleteExamDataCommentAsync(string examDataCommentId)
        {
            var request = new DeleteRecordDataCommentRequest(examDataCommentId);
            var result = ResultMessage.Convert(await _clientLeaf.SendAsync(request, 10 * 1000));
            // Only CCR.OK counts as success. Any other result, including a reply that does not
            // convert, is treated as failure.
            if (CCR.OK != result)
            {
                throw new InvalidOperationException("DeleteExamDataComment");
            }
        }

        #region Quality control (kept by the client: no protocol message for it)

        /// <summary>
        /// Holds the reviews for each image or report id, with at most one entry per account in
        /// each list as SetQC keeps. All reads and writes lock this dictionary.
        /// </summary>
        private readonly Dictionary<string, List<QualityControlMessage2>> _qualityControlDatas = new Dictionary<string, List<QualityControlMessage2>>();
        private string _ifShowTextBox;

        public event EventHandler IfShowTextBoxHandler;

        public event EventHandler LoadOpinionIntoTextboxHandler;

        public event EventHandler OnDeleteQC;

        /// <summary>
        /// The setter raises IfShowTextBoxHandler on every assignment, even when the value does not
        /// change.
        /// </summary>
        public string IfShowTextBox
        {
            get { return _ifShowTextBox; }
            set
            {
                _ifShowTextBox = value;
                IfShowTextBoxHandler?.Invoke(this, EventArgs.Empty);
            }
        }

        public bool LoadOpinionIntoTextbox { get; set; }

        public string SelectedImgId { get; set; }

        /// <summary>
        /// A null id gives null, but an unknown id gives an empty list. The list returned is a
        /// copy, so callers can change it without touching the store, while the entries inside it
        /// are shared.
        /// </summary>
        public GetQCDataByIdResult GetQualityControlDatasById(string imageId)
        {
            if (imageId == null)
            {
                return null;
            }
            lock (_qualityControlDatas)
            {
                List<QualityControlMessage2> datas;
                _qualityControlDatas.TryGetValue(imageId, out datas);
                return new GetQCDataByIdResult { QualityControlDatas = datas == null ? new List<QualityControlMessage2>() : new List<QualityControlMessage2>(datas) };
            }
        }

        /// <summary>
        /// Report ids use the same dictionary as image ids, so a review stored under a report id is
        /// read back here.
        /// </summary>
        public Task<GetQCDataByIdResult> ReportGetQualityControlDatasById(string reportId)
        {
            return Task.FromResult(GetQualityControlDatasById(reportId));
        }

        /// <summary>
        /// Lists only the reports of the record that have at least one stored review; each group
        /// carries just the ReportId. A null recordId, or a null report list, gives an empty
        /// result.
        /// </summary>
        public GetAllQCInfosOfReportResult GetAllQCInfosOfReportByRecordId(string recordId)
        {
            var result = new GetAllQCInfosOfReportResult { QualityControlGroupDatas = new List<QualityControlGroupData>() };
            if (recordId == null)
            {
                return result;
            }
            // Reports come from the Report manager of the application-wide IvCloudClientManager,
            // not from this class.
            var reports = AppManager.Instance.GetManager<IvCloudClientManager>().Report.GetReports(recordId);
            foreach (var report in reports ?? new List<Interfaces.Data.Report.ReportInfo>())
            {
                // The null-conditional makes a null result compare as false, so such reports are
                // skipped.
                if (GetQualityControlDatasById(report.Id)?.QualityControlDatas.Count > 0)
                {
                    result.QualityControlGroupDatas.Add(new QualityControlGroupData { ReportId = report.Id });
                }
            }
            return result;
        }

        /// <summary>
        /// Completes at once with SetQC's result; nothing is sent over the network.
        /// </summary>
        public Task<bool> AddQC(string imageId, string accountId, string opinion, List<QualityControlScoreItemClientMessage> scoreItems)
        {
            return Task.FromResult(SetQC(imageId, accountId, opinion, scoreItems, false));
        }

        /// <summary>
        /// Same as AddQC but replaces the account's existing review, returning false when there is
        /// none.
        /// </summary>
        public Task<bool> EditQC(string imageId, string accountId, string opinion, List<QualityControlScoreItemClientMessage> scoreItems)
        {
            return Task.FromResult(SetQC(imageId, accountId, opinion, scoreItems, true));
        }

        /// <summary>
        /// Adds the account's review of the image (refused when it has one) or replaces it (refused when it has none).
        /// The review's score is the sum of its item scores.
        /// </summary>
        private bool SetQC(string imageId, string accountId, string opinion, List<QualityControlScoreItemClientMessage> scoreItems, bool edit)
        {
            // Opinion may be null; only the ids and the score items are required.
            if (imageId == null || accountId == null || scoreItems == null)
            {
                return false;
            }
            lock (_qualityControlDatas)
            {
                List<QualityControlMessage2> datas;
                if (!_qualityControlDatas.TryGetValue(imageId, out datas))
                {
                    // The empty list is stored before the add or edit check, so a refused edit
                    // still leaves an empty entry, which reads back as no reviews.
                    datas = new List<QualityControlMessage2>();
                    _qualityControlDatas[imageId] = datas;
                }
                var index = datas.FindIndex(x => x.ControlPersonId == accountId);
                // Add needs index -1 and edit needs index 0 or more. Adding for an account that
                // already has a review, or editing one that has none, returns false and changes no
                // review.
                if (edit != (index >= 0))
                {
                    return false;
                }
                // The caller's list is copied and then sorted by Sort, so the caller's order is
                // left alone.
                var items = new List<QualityControlScoreItemClientMessage>(scoreItems);
                items.Sort((a, b) => a.Sort.CompareTo(b.Sort));
                double score = 0;
                foreach (var item in items)
                {
                    // Score is the plain sum of the item scores: items of 3.5 and 4 give 7.5, and
                    // an empty list gives 0.
                    score += item.Score;
                }
                var data = new QualityControlMessage2
                {
                    ControlPersonId = accountId,
                    ControlPersonName = accountId,
                    Opinion = opinion,
                    Score = score,
                    ControlTime = DateTime.UtcNow,
                    ScoreItems = items
                };
                if (edit)
                {
                    // Replacing in place keeps the account's position in the list.
                    datas[index] = data;
                }
                else
                {
                    datas.Add(data);
                }
                return true;
            }
        }

        /// <summary>
        /// No account data grants the quality control jurisdiction (no server message for it).
        /// </summary>
        public bool IfCurrenntAccountHasQualityControlJurisdiction()
        {
            return false;
        }

        #endregion
    }
}
