// Stand-in for the cloud server's store of exam data and reports (the server is not in the sources): each record of
// records.json lists its data, whose files are kept in files/; reports.json keeps the reports written on records.
using System;
using System.Collections.Generic;
using System.IO;
using Alsaren.vCloud.Protocol.Infrastructures;

namespace vCloud.Server
{
    public partial class CloudData
    {
        private List<StoredReport> _reports;

        public List<StoredReport> Reports => _reports ?? (_reports = Load<List<StoredReport>>("reports.json"));

        public void SaveRecords() => Save("records.json", Records);

        public void SaveReports() => Save("reports.json", Reports);

        /// <summary>
        /// The path of the file kept under the id, or null.
        /// </summary>
        public string FindFile(string id) => id.IndexOfAny(Path.GetInvalidFileNameChars()) < 0 && File.Exists(FilePath(id)) ? FilePath(id) : null;
    }

    public partial class Record
    {
        /// <summary>
        /// The exam data the terminal sent with the record.
        /// </summary>
        public List<RecordData> Datas { get; set; } = new List<RecordData>();
    }

    /// <summary>
    /// One exam data of a record: its kind, its application, the id in files/ of its preview picture, its files
    /// (an image data file as the terminal stores it, e.g. a VID file, or a carotid exam's surface and model files)
    /// and the grades and comments the accounts gave it.
    /// </summary>
    public class RecordData
    {
        public string Id { get; set; }
        public VidType DataType { get; set; }
        public string Application { get; set; } = string.Empty;
        public string Preview { get; set; }
        public List<RecordFile> Files { get; set; } = new List<RecordFile>();
        public List<DataComment> Comments { get; set; } = new List<DataComment>();
    }

    /// <summary>
    /// An account's grade and comment on an exam data (times in UTC).
    /// </summary>
    public class DataComment
    {
        public string Id { get; set; }
        public string CreatorId { get; set; }
        public double Score { get; set; }
        public string Description { get; set; } = string.Empty;
        public DateTime CreateTime { get; set; }
        public DateTime ModifyTime { get; set; }
    }

    /// <summary>
    /// A file of an exam data: its id in files/ and the image quality it holds.
    /// </summary>
    public class RecordFile
    {
        public string Name { get; set; }
        public ImageQuality Quality { get; set; }
    }

    /// <summary>
    /// A report on a record by an account, with the code it is shared by; Content is the report as the protocol
    /// carries it (its buffer as the connection writes it, base64), with the id the server gave it.
    /// </summary>
    public class StoredReport
    {
        public string Id { get; set; }
        public string RecordId { get; set; }
        public string CreateUserId { get; set; }
        public string Code { get; set; }
        public string Content { get; set; }
    }
}
