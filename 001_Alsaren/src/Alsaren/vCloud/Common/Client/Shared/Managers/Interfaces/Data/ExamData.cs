/*
 * Client model of one exam data item: its type, preview token and bytes, files, comments, patient
 * info and download state, plus client-side quality and AI diagnosis fields. Setting the preview
 * bytes, or changing the download state, raises an event so that listeners can refresh. Because
 * delegates are invoked directly, handlers run synchronously inside the setter on the caller's
 * thread.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Alsaren.vCloud.Common.Client.Shared.Common.Args;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Common.Models;
using Alsaren.vCloud.Protocol.Infrastructures;
using Alsaren.vCloud.Protocol.Infrastructures.AIDiagnosis;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data
{
    public class ExamData : ClientModel, IFileStorage
    {
        public event EventHandler PreviewImageChanged;
        public event EventHandler DownloadStateChanged;
        public event EventHandler<CollectionChangedArgs<ExamDataComment>> CommentsChangedArgs;

        [DataMember]
        public string Application { get; set; }

        [DataMember]
        public VidType DataType { get; set; }

        /// <summary>
        /// True for both third-party and Alsaren movies.
        /// </summary>
        [IgnoreDataMember]
        public bool IsMovie
        {
            get
            {
                return DataType == VidType.ThirdVidMovie || DataType == VidType.AlsarenVidMovie;
            }
        }

        [IgnoreDataMember]
        public bool IsAlsarenImage
        {
            get
            {
                // AlsarenVidMovie counts as both a movie and an Alsaren image, so IsMovie and
                // IsAlsarenImage can both be true.
                return DataType == VidType.AlsarenVidMovie || DataType == VidType.AlsarenVidSingle;
            }
        }

        [IgnoreDataMember]
        public FileToken PreviewFileToken
        {
            get
            {
                // Builds a new FileToken from the string on every read, so a change to
                // PreviewFileTokenString shows through at once.
                return new FileToken(PreviewFileTokenString);
            }
        }

        [DataMember]
        public string PreviewFileTokenString { get; set; }
        private byte[] _previewImageBytes;

        [DataMember]
        public byte[] PreviewImageBytes
        {
            get { return _previewImageBytes; }
            // Raises PreviewImageChanged on every set, even when the same array or null is
            // assigned again.
            set
            {
                _previewImageBytes = value;
                OnPreviewImageBytesChanged();
            }
        }

        private DownloadState _downloadState;

        [DataMember]
        public DownloadState DownloadState
        {
            get { return _downloadState; }
            set
            {
                // Only a real change raises DownloadStateChanged, so setting the same state twice
                // notifies once.
                if (_downloadState != value)
                {
                    _downloadState = value;
                    OnDownloadState();
                }

            }
        }

        /// <summary>
        /// Files and Comments are settable, so assigning null replaces the empty lists the
        /// constructor creates.
        /// </summary>
        [DataMember]
        public IList<ExamDataFileInfo> Files { get; set; }

        [DataMember]
        public List<ExamDataComment> Comments { get; set; }

        [DataMember]
        public PatientInfo PatientInfo { get; set; }


        [DataMember]
        public string ExamRecordId { get; set; }

        /// <summary>
        /// Id and Index carry no DataMember attribute, unlike the exam fields above.
        /// </summary>
        public string Id { get; set; }

        public int Index { get; set; }

        /// <summary>
        /// Files and Comments start as empty lists, so callers can add to them without a null
        /// check.
        /// </summary>
        // Quality review and AI diagnosis state of the image, kept by the client (no protocol message carries them).
        [IgnoreDataMember]
        public bool IfShowQCLogo { get; set; }

        [IgnoreDataMember]
        public double CurrentQCScore { get; set; }

        [IgnoreDataMember]
        public int QualityControlCount { get; set; }

        [IgnoreDataMember]
        public int AIDiagnosisStatus { get; set; }

        [IgnoreDataMember]
        public List<AIDiagResultInfo> AIDiagResults { get; set; }

        [IgnoreDataMember]
        public Carotid.CarotidInfo CarotidInfo { get; set; }

        public ExamData()
        {
            Files = new List<ExamDataFileInfo>();
            Comments = new List<ExamDataComment>();
        }

        /// <summary>
        /// Both raisers pass EventArgs.Empty, so listeners read the new value from the sender. The
        /// null-conditional invoke skips the call when nothing is subscribed.
        /// </summary>
        void OnPreviewImageBytesChanged()
        {
            PreviewImageChanged?.Invoke(this, EventArgs.Empty);
        }

        void OnDownloadState()
        {
            DownloadStateChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
