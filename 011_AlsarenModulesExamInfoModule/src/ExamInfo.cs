/*
 * Keeps one exam of a patient: its physicians, dates, OB, GYN, UR and general info objects, the
 * scans that hold its clip images, and its worksheet nodes. Scans enter through AddScan and leave
 * through DeleteScan, and each of those calls re-sums ImageSize, whose setter then asks the owning
 * patient to refresh. Worksheet nodes sit in three NamedLists: nodes owned by the exam, nodes
 * deserialized from each scan's WorkSheetXml, and a merged list exposed as ScanNodes. The change
 * callbacks of the first two lists copy adds and removes into the merged list, and the merged
 * list's callback switches each node's IsActive flag. WorkSheetsXml writes the exam-owned nodes
 * and the fetal BPS nodes to compressed XML, and it caches the result until either of those lists
 * changes. The static Creating event fires from the private constructor, before any patient or id
 * is assigned.
 */
using System;

namespace Alsaren.Modules.ExamInfoModule
{
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using System.Runtime.Serialization;
    using System.Xml;

    using Alsaren.Models.Base;
    using Alsaren.Models.Base.ImageStorage;
    using Alsaren.Models.Base.Persistence;
    using Alsaren.Models.Base.ProbeAndApplications;
    using Alsaren.Models.Base.Visuals;
    using Alsaren.Infrastructure;
    using Alsaren.Infrastructure.Collections;
    using Alsaren.Infrastructure.DataTypes;
    using Alsaren.Infrastructure.Utilities;
    using Alsaren.Infrastructure.ViewModels;

    /// <summary>
    ///     Event data raised when an exam is being created.
    /// </summary>
    public class ExamInfoCreateEventArgs : EventArgs
    {
        /// <summary>
        /// Handlers get the exam while it is still being built: in the public constructor its
        /// patient, ExamId and info objects are not yet set, and in Clone the copied values are not
        /// yet assigned.
        /// </summary>
        public ExamInfoCreateEventArgs(ExamInfo examInfo)
        {
            this.ExamInfo = examInfo;
        }
        public ExamInfo ExamInfo { get; private set; }  
    }
    public class ExamInfo : NotificationObject, IExamInfo
    {
        #region Private Fields

        /// <summary>
        ///     The exam info data.
        /// </summary>
        private PatientGYNInfo _gynInfo;

        /// <summary>
        /// Holds a back-reference to this exam while assigned; the OBInfo setter keeps that link
        /// and also pushes ExamDate into it.
        /// </summary>
        private PatientOBInfo _obInfo;

        private DateTime _examDate;

        private string _performingPhysician;
        
        private bool _isClosed;
         
        /// <summary>
        /// Backs IsDefault; a default exam is never closed by age in the IsClosed getter.
        /// </summary>
        private bool _isDefalut;

        private string _operator;

        private PatientInfo _patient;

        private string _referringPhysician;

        /// <summary>
        /// The only writable store of scans. ScanInfos is built from it once in the constructor,
        /// and ScanEntities returns it as it is.
        /// </summary>
        private readonly ObservableCollection<ScanInfo> _scans;

        /// <summary>
        /// Sum of the ImageSize of every scan, recomputed by UpdateIndexedProperties.
        /// </summary>
        private long _imageSize;

        /// <summary>
        /// Merged list behind ScanNodes. It is filled only by the change callbacks of the two lists
        /// below, and its own callback sets IsActive on the nodes that enter or leave it.
        /// </summary>
        private readonly NamedList<IScanNode> _workSheets;
        /// <summary>
        /// Nodes deserialized from a scan's WorkSheetXml in AddScan and removed by id in
        /// DeleteScan; they are never written back by WorkSheetsXml.
        /// </summary>
        private readonly NamedList<IScanNode> _workSheetsOnScans;

        /// <summary>
        /// Nodes owned by the exam itself; together with the fetal BPS nodes they are all that
        /// WorkSheetsXml serializes.
        /// </summary>
        private readonly NamedList<IScanNode> _workSheetsOnExam;

        /// <summary>
        /// Keyed by int and kept apart from the merged list; any change here only drops the cached
        /// worksheet XML.
        /// </summary>
        private readonly NamedList<int, IFetalBPSInfoNode> _fetalBPSInfoNodes;

        /// <summary>
        /// Raw data of scan nodes.
        /// </summary>
        private byte[] _worksheetXml;

        #endregion Private Fields

        #region Ctors
        /// <summary>
        /// Static, so it fires for every instance, clones included, and it is raised with a null
        /// sender.
        /// </summary>
        public static event EventHandler<ExamInfoCreateEventArgs> Creating;
        /// <summary>
        /// Shared by the public constructor and Clone, so the defaults set here apply to both
        /// before their own assignments run.
        /// </summary>
        private ExamInfo()
        {
            Description = null;            
            // With AutoClose on, IsClosed can only move from false to true, and an exam more than
            // a day old closes itself.
            AutoClose = true;
            // Template of Info elements; the explicit AccessionNumber reads the AccessionNumber
            // entry from it, so a new exam reports "1" until ExtraInfo is replaced.
            ExtraInfo = "<ExtraInfo><Info name=\"StudyID\" value=\"\"/><Info name=\"AccessionNumber\" value=\"1\"/><Info name=\"Source\" value=\"\"/></ExtraInfo>";
            _scans = new ObservableCollection<ScanInfo>();
            // ScanInfos, which GetScan and IsEmpty search, is built from _scans here and has a
            // private setter.
            ScanInfos = _scans.AsReadOnly();

            // The merged list is created first; the exam and scan lists both forward their changes
            // into it, while the fetal BPS list only clears the cached XML.
            this._workSheets = new NamedList<IScanNode>(OnWorkSheetCollectionChanged);
            _workSheetsOnExam = new NamedList<IScanNode>(this.OnWorksheetsOnExamChanged);
            _workSheetsOnScans = new NamedList<IScanNode>(this.OnWorkSheetsOnScansCollectionChanged);
            _fetalBPSInfoNodes = new NamedList<int, IFetalBPSInfoNode>(OnFetalBPSInfoNodesCollectionChanged);

            // Raised last in this constructor, so handlers see the defaults and collections but
            // nothing set by the caller afterwards.
            OnCreating(new ExamInfoCreateEventArgs(this));
        }

        public ExamInfo(PatientInfo patient, string description = null)
            : this()
        {
            // Runs after this(), which had set Description to null.
            Description = description;

            Validator.CheckArgumentNotNull(patient, "patient");
            // Assigns the field rather than Patient, so AddExam runs only once, at the end of this
            // constructor.
            _patient = patient;
            var exam = ServiceManager.Instance.GetService<IRunningExam>();
            ExamId = exam.GenerateUid();
            GeneralInfo = new PatientGeneralInfo();
            OBInfo = new PatientOBInfo();
            GYNInfo = new PatientGYNInfo();
            URInfo = new PatientURInfo();
            // Set after OBInfo and GYNInfo exist, so the ExamDate setter copies the date into
            // both.
            ExamDate = DateTime.UtcNow;
            // Called last so the patient receives an exam whose id, info objects and date are
            // already filled.
            _patient.AddExam(this);
        }

        private static void OnCreating(ExamInfoCreateEventArgs e)
        {
            // Copied to a local so the handler read for the null check is the one invoked.
            var handler = Creating;
            if(handler != null)
            handler(null, e);
        }
        #endregion Ctors

        #region Proeprties

        /// <summary>
        /// Gets or sets a value indicating whether [automatic close].
        /// </summary>
        /// <value>
        /// <c>true</c> if [automatic close]; otherwise, <c>false</c>.
        /// </value>
        public bool AutoClose { get; set; }

        /// <summary>
        /// Gets or sets the source.
        /// </summary>
        public string Source { get; set; }

        /// <summary>
        ///     Gets or sets the comment.
        /// </summary>
        public string Comment { get; set; }

        /// <summary>
        /// Gets or sets the extra info.
        /// </summary>
        public string ExtraInfo { get; set; }

        #region Virtual properties
        /// <summary>
        /// Gets or sets the description.
        /// </summary>
        /// <value>
        /// The description.
        /// </value>
        [System.Xml.Serialization.XmlIgnore]
        [IgnoreDataMember]
        public string Description { get; set; }
        #endregion Virtual proeprties

        /// <summary>
        ///     Gets or sets the exam date.
        /// </summary>
        /// <value> The exam date. </value>
        public DateTime ExamDate
        {
            get
            {
                return _examDate;
            }

            set
            {
                // ExamDate raises no change notification of its own; it only keeps the OB and GYN
                // copies in step.
                _examDate = value;
                if (OBInfo != null)
                {
                    OBInfo.ExamDate = value;
                }

                if (GYNInfo != null)
                {
                    GYNInfo.ExamDate = value;
                }

                // Reading IsClosed under AutoClose can latch closure: a date set to 30 hours ago
                // gives TotalDays 1.25, greater than 1, so the getter stores true and the change
                // is then raised.
                if (IsClosed)
                {
                    RaisePropertyChanged(() => IsClosed);
                }
            }
        }

        /// <summary>
        ///     Gets or sets the unique id of the exam.
        /// </summary>
        /// <value> The exam id. </value>
        public string ExamId { get; set; }

        /// <summary>
        /// Gets or sets the performing physician. it must immutable.
        /// </summary>
        /// <value> The performing physician. </value>
        public string PerformingPhysician
        {
            get
            {
                return _performingPhysician;
            }

            set
            {
                // Trimmed before comparing, so " Smith " over "Smith" raises nothing; null stays
                // null, while whitespace becomes an empty string, which differs from null and is
                // raised.
                string newValue = value == null ? null : value.Trim();
                if (newValue != _performingPhysician)
                {
                    _performingPhysician = newValue;
                    RaisePropertyChanged(() => PerformingPhysician);
                }
            }
        }

        /// <summary>
        ///     Gets or sets the exam's general information object.
        /// </summary>
        /// <value> The general info. </value>
        public PatientGeneralInfo GeneralInfo { get; set; }

        /// <summary>
        /// Gets or sets the GYN information.
        /// </summary>
        public PatientGYNInfo GYNInfo
        {
            get
            {
                return _gynInfo;
            }

            set
            {
                // Unlike OBInfo, no back-reference is set on the GYN object; only the current
                // ExamDate is pushed into it.
                if (_gynInfo != value)
                {
                    _gynInfo = value;
                    if (_gynInfo != null)
                    {
                        _gynInfo.ExamDate = ExamDate;
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the size of the image.
        /// </summary>
        /// <value> The size of the image. </value>
        public long ImageSize
        {
            get
            {
                return _imageSize;
            }

            set
            {
                // An equal value does nothing, so the patient is refreshed only when the total
                // really changes.
                if (_imageSize != value)
                {
                    _imageSize = value;
                    // In Clone the patient is still null at this point, so the copied size reaches
                    // no patient.
                    if (_patient != null)
                    {
                        _patient.UpdateIndexedProperties();
                    }

                    RaisePropertyChanged(() => ImageSize);
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is closed.
        /// </summary>
        public bool IsClosed
        {
            get
            {
                // The latch writes the field inside the getter and never clears it. An exam 20
                // hours old gives TotalDays of about 0.83 and stays open unless it was already
                // closed; default exams never close by age.
                if (this.AutoClose)
                {
                    _isClosed = _isClosed || (!IsDefault && (DateTime.UtcNow - ExamDate).TotalDays > 1);
                }

                return _isClosed;
            }

            set
            {
                // With AutoClose on, only false to true is accepted and a request to reopen is
                // ignored; with it off, any value is stored.
                if (this.AutoClose)
                {
                    if (!_isClosed && value)
                    {
                        _isClosed = true;
                    }

                    // else keep unchanged
                }
                else
                {
                    _isClosed = value;
                }

                // Raised on every set, even when the stored value did not change.
                RaisePropertyChanged(() => IsClosed);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is default.
        /// </summary>
        public bool IsDefault
        {
            get
            {
                return _isDefalut;
            }

            set
            {
                if (_isDefalut != value)
                {
                    _isDefalut = value;
                    RaisePropertyChanged(() => IsDefault);
                }
            }
        }

        /// <summary>
        /// Gets or sets the OB information.
        /// </summary>
        public PatientOBInfo OBInfo
        {
            get
            {
                return _obInfo;
            }

            set
            {
                if (_obInfo != value)
                {
                    // The replaced info object gets its back-reference cleared before the new one
                    // is linked, so the old object no longer points at this exam.
                    if (_obInfo != null)
                    {
                        _obInfo.ExamInfo = null;
                    }

                    _obInfo = value;
                    if (_obInfo != null)
                    {
                        // The newly assigned info gets this exam as its back-reference and
                        // receives the current ExamDate.
                        _obInfo.ExamInfo = this;
                        _obInfo.ExamDate = ExamDate;
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the operator, usually the person who play scaning probe in exam.
        /// </summary>
        public string Operator
        {
            get
            {
                return _operator;
            }

            set
            {
                // Same trimming rule as PerformingPhysician: trimmed before comparing, null kept
                // as null.
                string newvalue = value == null ? null : value.Trim();
                if (newvalue != _operator)
                {
                    _operator = newvalue;
                    RaisePropertyChanged(() => Operator);
                }
            }
        }

        /// <summary>
        ///     Gets the patient info instance which current exam belong to.
        /// </summary>
        /// <value> The patient. </value>
        public virtual PatientInfo Patient
        {
            get
            {
                return _patient;
            }

            set
            {
                // Setting the same patient again does nothing; a different non-null patient gets
                // this exam through AddExam.
                if (_patient != value)
                {
                    _patient = value;
                    if (_patient != null)
                    {
                        _patient.AddExam(this);
                    }
                }
            }
        }

        /// <summary>
        /// Exposes Patient under the models' interface type.
        /// </summary>
        IPatientInfo IExamInfo.Patient
        {
            get
            {
                return Patient;
            }
        }

        // Members of the models' IExamInfo that this exam keeps in other forms: the accession number
        // is an Info node of ExtraInfo, worksheets load at once in WorkSheetsXml's setter, no DICOM
        // study UID is kept, and no change tracking marks the exam dirty.
        string IExamInfo.AccessionNumber
        {
            get
            {
                // ExtraInfo is parsed on every read, and the first Info element named
                // AccessionNumber is taken; text that is not valid XML makes XElement.Parse throw.
                var info = string.IsNullOrEmpty(ExtraInfo) ? null : System.Xml.Linq.XElement.Parse(ExtraInfo).Elements("Info")
                    .FirstOrDefault(e => (string)e.Attribute("name") == "AccessionNumber");
                // An empty ExtraInfo or a missing element gives an empty string; an element
                // without a value attribute gives null, because a null XAttribute cast to string
                // is null.
                return info == null ? string.Empty : (string)info.Attribute("value");
            }
        }

        bool IExamInfo.IsLoadingWorksheet { get { return false; } }

        string IExamInfo.DicomStudyInstanceUid { get { return null; } }

        // This exam tells its changes through PropertyChanged; the models' per-property events are not raised.
        event EventHandler IExamInfo.AccessionNumberChanged { add { } remove { } }

        event EventHandler IExamInfo.CommentChanged { add { } remove { } }

        event EventHandler IExamInfo.PerformingPhysicianChanged { add { } remove { } }

        event EventHandler IExamInfo.LoadWorksheetFinished { add { } remove { } }

        void IExamInfo.SetIsDirtyTrue()
        {
        }

        /// <summary>
        ///     Gets or sets the referring physician.
        /// </summary>
        /// <value> The referring physician. </value>
        public string ReferringPhysician
        {
            get
            {
                return _referringPhysician;
            }

            set
            {
                var newValue = value == null ? null : value.Trim();
                if (newValue != _referringPhysician)
                {
                    _referringPhysician = newValue;
                    RaisePropertyChanged(() => ReferringPhysician);
                }
            }
        }

        /// <summary>
        /// scaninfo that created and edited on the exam.
        /// </summary>
        public ICollection<ScanInfo> ScanEntities
        {
            // Adding through this collection skips what AddScan does: the ScanId duplicate check,
            // loading the scan's worksheet nodes and the ImageSize update.
            get
            {
                return _scans;
            }
        }

        public ReadOnlyObservableCollection<ScanInfo> ScanInfos { get; private set; }

        /// <summary>
        ///     Gets or sets the r u info.
        /// </summary>
        /// <value> The u r info. </value>
        public PatientURInfo URInfo { get; set; }

        /// <summary>
        /// Gets or sets the work sheets, a xml string presenting <c>INamedList{IScanNode}</c>.
        /// </summary>
        /// <value> The work sheets xml. </value>
        public byte[] WorkSheetsXml
        {
            get
            {
                // Returns null whenever both lists are empty, even if bytes were cached earlier;
                // nodes taken from scans never count here.
                if (_workSheetsOnExam.Count == 0 && _fetalBPSInfoNodes.Count == 0)
                {
                    return null;
                }
                if (_worksheetXml == null)
                {
                    // Builds an ExamInfo element stamped with the serializer version, then adds
                    // the exam nodes followed by the fetal BPS nodes; a node that serializes to
                    // null is skipped.
                    var doc = new XmlDocument();
                    
                    var node = doc.CreateElement("ExamInfo");
                    node.Attributes.Append(SerializeHelper.CreateAttribute(doc, SerializeHelper.VersionKey,
                                                                           SerializeHelper.CurrentVersion.ToString(4)));
                    foreach (var scanNode in _workSheetsOnExam)
                    {
                        var scanNodeEle = SerializeHelper.Serialize(scanNode, doc);
                        if (scanNodeEle != null)
                        {
                            node.AppendChild(scanNodeEle);
                        }
                    }

                    foreach (var fetalBPSInfoNode in _fetalBPSInfoNodes)
                    {
                        var scanNodeEle = SerializeHelper.Serialize(fetalBPSInfoNode, doc);
                        if (scanNodeEle != null)
                        {
                            node.AppendChild(scanNodeEle);
                        }
                    }

                    doc.AppendChild(node);
                    // The compressed bytes are cached and returned unchanged until
                    // InvalidateWorksheetXml clears them.
                    _worksheetXml = SerializeHelper.Compress(doc.InnerXml);
                }

                return _worksheetXml;
            }

            set
            {
                // The lists are replaced inside their LockOnCollectionChanged scopes, the same
                // pattern OnWorkSheetsOnScansCollectionChanged uses around the merged list.
                using (_workSheetsOnExam.LockOnCollectionChanged())
                {
                    using (_fetalBPSInfoNodes.LockOnCollectionChanged())
                    {
                        // Old contents are cleared first, so a null or empty value leaves the exam
                        // with no exam nodes and no BPS nodes, and the getter then returns null.
                        _fetalBPSInfoNodes.Clear();
                        _workSheetsOnExam.Clear();
                        try
                        {
                            if (value != null && value.Length > 0)
                            {
                                // The context carries this exam and no scan; AddScan instead
                                // passes the scan whose XML it reads.
                                var context = new ScanNodeContext(this, null);
                                IList<IFetalBPSInfoNode> fetalBps;
                                // The out overload returns the fetal BPS nodes from the same
                                // document as the scan nodes.
                                _workSheetsOnExam.AddRange(DeSerializeScanNodes(value, context, out fetalBps));
                                _fetalBPSInfoNodes.AddRange(fetalBps);
                            }
                        }
                        catch (Exception e)
                        {
                            // DeSerializeScanNodes logs and swallows its own parse errors, so this
                            // catch handles failures while the results are added; after any such
                            // failure both lists end empty.
                            _workSheetsOnExam.Clear();
                            _fetalBPSInfoNodes.Clear();
                            Logger.WriteLineError("Failed to parse WorkSheetXml value, details:{0}.", e);
                        }
                    }
                }
                
            }
        }


        /// <summary>
        /// Gets the work sheets.
        /// </summary>
        /// <value>
        /// The work sheets.
        /// </value>
        public INamedList<IScanNode> ScanNodes
        {
            get
            {
                // The merged list of exam-owned and scan-derived nodes, not only the exam's own.
                return _workSheets;
            }
        }

        /// <summary>
        /// gets a value indicates whether the exam info is empty.
        /// </summary>
        public bool IsEmpty
        {
            get
            {
                // All returns true on an empty sequence, so an exam with no nodes and no scans is
                // empty; a single non-empty node or a scan with at least one clip image makes it
                // non-empty.
                return _workSheets.All(x => x.IsEmpty) && ScanInfos.All(scanInfo => scanInfo == null || (scanInfo.ClipboardImages.Count <= 0));
            }
        }

        /// <summary>
        /// Gets the fetal BPS nodes.
        /// </summary>
        /// <value>
        /// The fetal BPS nodes.
        /// </value>
        public NamedList<int, IFetalBPSInfoNode> FetalBPSInfoNodes
        {
            get
            {
                // The live list is returned, so edits made through it also go through its callback
                // and drop the cached XML.
                return _fetalBPSInfoNodes;
            }
        }
        #endregion Proeprties

        #region Public Methods and Operators

        /// <summary>
        ///     delete a scan in the exam info.
        /// </summary>
        /// <param name="scan">delete mode. </param>
        /// <exception cref="ArgumentNullException">scan is empty.  </exception>
        public void DeleteScan(ScanInfo scan)
        {
            Validator.CheckArgumentNotNull(scan, "scan");
            for (var i = 0; i < _scans.Count; ++i)
            {
                // Scans match by ScanId, not by reference. Only the first match is removed, and an
                // unknown scan changes nothing, not even ImageSize.
                if (_scans[i].ScanId == scan.ScanId)
                {
                    _scans.RemoveAt(i);
                    // The passed scan's own WorkSheetXml decides whether a scan-derived node must
                    // go, and its id is rebuilt from this exam and that scan.
                    if (scan.WorkSheetXml != null && scan.WorkSheetXml.Length > 0)
                    {
                        var nodeId = ScanNodeContext.GenerateScanNodeId(this, scan);
                        var onScanNode = this._workSheetsOnScans.TryGetItem(nodeId);
                        if (onScanNode != null)
                        {
                            // Removal reaches the merged list through the scan-list callback,
                            // where the node's IsActive is set to false.
                            this._workSheetsOnScans.Remove(onScanNode);
                        }
                    }

                    // Re-sums ImageSize without the removed scan.
                    UpdateIndexedProperties();
                    return;
                }
            }
        }

        /// <summary>
        /// Gets the clip image.
        /// </summary>
        /// <param name="imageType">Type of the image.</param>
        /// <returns></returns>
        public ClipImage GetClipImage(string imageType = null)
        {
            // Picks or creates the scan for the current probe and application. The ClipImage
            // constructor registers the image with that scan and gives it an Index one past the
            // highest Index in any exam of the patient, so a maximum of 7 gives 8.
            var scan = GetScan();
            return new ClipImage(scan, imageType);
        }
        #endregion Public Methods and Operators

        /// <summary>
        /// Exam info clone
        /// </summary>
        /// <returns></returns>
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity",
            Justification = "Reviewed. Suppression is OK.")]
        public ExamInfo Clone(PatientInfo patient)
        {
            // The private constructor runs first and raises Creating. Initializer assignments then
            // run in the listed order: AutoClose is set before IsClosed so the copy follows the
            // source's rule, and ExamDate before GYNInfo and OBInfo so their setters push the
            // copied date.
            var ret = new ExamInfo
            {
                AutoClose = AutoClose,
                IsDefault = IsDefault,
                Comment = Comment,
                ExamId = ExamId,
                ExamDate = ExamDate,
                PerformingPhysician = PerformingPhysician,
                GYNInfo = GYNInfo,
                GeneralInfo = GeneralInfo,
                ImageSize = ImageSize,
                IsClosed = IsClosed,
                OBInfo = OBInfo,
                Operator = Operator,
                ReferringPhysician = ReferringPhysician,
                URInfo = URInfo,
                WorkSheetsXml = WorkSheetsXml,
                ExtraInfo = ExtraInfo
            };
            // Assigned after the initializer so AddExam sees a filled clone; its ImageSize keeps
            // the source's total until scans are added and the sum is recomputed.
            ret.Patient = patient;
            return ret;
        }

        #region Hide Methods

        public void UpdatePropertyValues(ExamInfo sourceExam )
        {
            // Copies the editable values into this exam. AutoClose, IsDefault, ExamId and
            // ExtraInfo are left as they are, and a null sourceExam fails on this first line.
            Comment = sourceExam.Comment;
            ExamDate = sourceExam.ExamDate;
            PerformingPhysician = sourceExam.PerformingPhysician;
            GYNInfo = sourceExam.GYNInfo;
            GeneralInfo = sourceExam.GeneralInfo;
            // Here the patient is set, so a changed size also refreshes the patient.
            ImageSize = sourceExam.ImageSize;
            // This exam's own AutoClose rule applies, so under AutoClose a closed exam stays
            // closed even if the source is open.
            IsClosed = sourceExam.IsClosed;
            OBInfo = sourceExam.OBInfo;
            Operator = sourceExam.Operator;
            ReferringPhysician = sourceExam.ReferringPhysician;
            URInfo = sourceExam.URInfo;
            WorkSheetsXml = sourceExam.WorkSheetsXml;
        }

        /// <summary>
        /// Gets the scan.
        /// </summary>
        /// <param name="clipImage">A clip image.</param>
        /// <returns>
        ///     the ScanInfo matching the scan mode provided by arguments, if not any, create one for you.
        /// </returns>
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity",
            Justification = "Reviewed. Suppression is OK.")]
        public ScanInfo GetScan(ClipImage clipImage = null)
        {
            #region variables init

            string probeName;
            ApplicationInfo application;
            var probeManager = ServiceManager.Instance.GetService<IProbeManager>();
            // Without a clip image, the probe and application come from the active visual; with no
            // visual or no probe they fall back to an empty name and a new ApplicationInfo.
            if (clipImage == null)
            {
                probeName = string.Empty;
                application = new ApplicationInfo();
                var activeVisual = probeManager.ScanImage.ActiveVisual;
                if (activeVisual != null)
                {
                    var curProbe = activeVisual.Probe;
                    if (curProbe != null)
                    {
                        probeName = curProbe.Name;
                        application = curProbe.Application;
                    }
                }
            }
            else
            {
                // With a clip image, the probe and application are taken from the scan that image
                // belongs to.
                probeName = clipImage.Scan.ProbeName;
                application = clipImage.Scan.ApplicationInfo;
            }

            ScanInfo scan = null;

            #endregion variables init

            if (ScanInfos != null && ScanInfos.Count > 0)
            {
                // A scan matches on probe name and on application Name and Id together.
                scan = ScanInfos.FirstOrDefault(i => i.ProbeName == probeName && ApplicationEquals(i.ApplicationInfo, application));

                //if match all, check if first image maybe not integrity because of some reason.
                var replayVisual = probeManager.ScanImage.ActiveVisual as IReplayVisual;
                if (scan == null && replayVisual != null)
                {
                    // Searches only incomplete scans, meaning an empty probe name or an Unknown
                    // application, for the clip being replayed; when found, that scan takes the
                    // current probe and application.
                    foreach (var image in ScanInfos.Where(s => !IsIntegrity(s)).SelectMany(s => s.ClipboardImages))
                    {
                        if (image.ImageId == replayVisual.ClipImageId)
                        {
                            // replay mode, try get suitable.     
                            scan = image.Scan;
                            scan.ProbeName = probeName;
                            scan.ApplicationInfo = application;
                            break;
                        }
                    }
                }
            }

            // otherweise, create a new one.
            return scan ?? new ScanInfo(this) { ApplicationInfo = application, ProbeName = probeName };
        }

        public bool AddScanNode(IScanNode scanNode)
        {
            // Rejects null and any name already in the exam list; names in the scan-derived list
            // are not checked.
            if (scanNode == null || this._workSheetsOnExam.ContainsKey(scanNode.Name))
            {
                return false;
            }

            // The exam-list callback then drops the cached XML and copies the node into the merged
            // list, where it becomes active.
            this._workSheetsOnExam.Add(scanNode);
            return true;
        }

        /// <summary>
        /// Update indexed properties.
        /// </summary>
        public void UpdateIndexedProperties()
        {
            // Each scan's ImageSize is summed: scans of 100 and 250 give 350. No scans give 0.
            ImageSize = _scans.Aggregate(0L, (sum, next) => sum + next.ImageSize);
        }

        /// <summary>
        /// Adds a new scan.
        /// </summary>
        /// <param name="scan">The scan.</param>
        internal void AddScan(ScanInfo scan)
        {
            // A scan whose ScanId is already present is ignored entirely, so its worksheet nodes
            // are not loaded a second time.
            if (_scans.Contains(scan, new PropertyDeterminedEqualityComparer<ScanInfo, string>(scanInfo => scanInfo.ScanId)))
            {
                return;
            }

            _scans.Add(scan);
            if (scan.WorkSheetXml != null && scan.WorkSheetXml.Length > 0)
            {
                var context = new ScanNodeContext(this, scan);
                // The two-argument overload discards any fetal BPS nodes found in a scan's XML.
                _workSheetsOnScans.AddRange(DeSerializeScanNodes(scan.WorkSheetXml, context));
            }

            UpdateIndexedProperties();
        }

        private static bool IsIntegrity(ScanInfo scanInfo)
        {
            // A scan is complete when it has a probe name and an application other than Unknown;
            // GetScan searches only incomplete scans while replaying.
            return !String.IsNullOrEmpty(scanInfo.ProbeName)
                && !ApplicationEquals(scanInfo.ApplicationInfo, ApplicationInfo.Unknown);
        }

        /// <summary>
        /// Applications the is equal to.
        /// </summary>
        /// <param name="application">The application.</param>
        /// <param name="compareTo">The compare to.</param>
        /// <returns></returns>
        private static bool ApplicationEquals(ApplicationInfo application, ApplicationInfo compareTo)
        {
            // Both arguments must be non-null; equality needs Name and Id to match.
            Validator.CheckArgumentNotNull(application, "application");
            Validator.CheckArgumentNotNull(compareTo, "compareTo");
            return application.Name == compareTo.Name && application.Id == compareTo.Id;
        }

        private void OnWorksheetsOnExamChanged(object sender, CollectionChangedArgs<IScanNode> e)
        {
            // Changes to the exam-owned list invalidate the XML because only those nodes are
            // serialized, then reuse the scan-list handler to update the merged list.
            InvalidateWorksheetXml();
            this.OnWorkSheetsOnScansCollectionChanged(sender,e);
        }

        public void InvalidateWorksheetXml()
        {
            // Only clears the cached bytes. The getter does not look at the nodes otherwise, so
            // whatever changes inside them, the old bytes are returned until this runs.
            _worksheetXml = null;
        }

        /// <summary>
        /// Called when [work sheets2 collection changed].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="CollectionChangedArgs{IScanNode}" /> instance containing the event data.</param>
        private void OnWorkSheetsOnScansCollectionChanged(object sender, CollectionChangedArgs<IScanNode> e)
        {
            using (_workSheets.LockOnCollectionChanged())
            {
                // Removals run before additions, so a node both removed and added in one change
                // ends up in the merged list.
                foreach (var node in e.RemovedItems)
                {
                    this._workSheets.Remove(node);
                }

                foreach (var node in e.AddedItems)
                {
                    this._workSheets.Add(node);
                }
            }
        }

        /// <summary>
        /// Called when [work sheet collection changed].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="CollectionChangedArgs{IScanNode}" /> instance containing the event data.</param>
        private void OnWorkSheetCollectionChanged(object sender, CollectionChangedArgs<IScanNode> e)
        {
            foreach (var node in e.RemovedItems)
            {
                // A node that appears in both the removed and added sets is a replacement and
                // keeps its IsActive value; removed-only nodes are deactivated and added-only
                // nodes activated.
                if (!e.AddedItems.Contains(node))
                {
                    node.IsActive = false;
                }
            }

            foreach (var node in e.AddedItems)
            {
                if (!e.RemovedItems.Contains(node))
                {
                    node.IsActive = true;
                }
            }
        }

        private static IList<IScanNode> DeSerializeScanNodes(byte[] bytes, ScanNodeContext context, out IList<IFetalBPSInfoNode> bpsInfoNodes)
        {
            var nodes = new List<IScanNode>();
            // The out list is always non-null; null or empty bytes give two empty lists.
            bpsInfoNodes = new List<IFetalBPSInfoNode>();
            try
            {
                if (bytes != null && bytes.Length > 0)
                {
                    var xml = SerializeHelper.Decompress(bytes);
                    if (!String.IsNullOrEmpty(xml))
                    {
                        var doc = new XmlDocument();
                        // With no resolver, loading the XML fetches no external resources.
                        doc.XmlResolver = null;
                        doc.LoadXml(xml);

                        // ScanNode elements are picked at any depth; nodes that deserialize to
                        // null or report IsEmpty are dropped.
                        var nodeElements = doc.SelectNodes(".//ScanNode");
                        if (nodeElements != null)
                        {
                            foreach (XmlElement nodeElement in nodeElements)
                            {
                                try
                                {
                                    var node = SerializeHelper.DeSerialize(context, nodeElement) as IScanNode;
                                    if (node != null && !node.IsEmpty)
                                    {
                                        nodes.Add(node);
                                    }
                                }
                                catch (Exception ex)
                                {
                                    // A failing element is logged and skipped, so the other
                                    // elements still load.
                                    Logger.WriteLineError("Failed DeSerialize ScanNode from XmlElement:{0}.ex:{1}",
                                        nodeElement, ex);
                                }
                            }
                        }
                        var bpsElements = doc.SelectNodes(".//FetalBPS");
                        if (bpsElements != null)
                        {
                            foreach (XmlElement nodeElement in bpsElements)
                            {
                                try
                                {
                                    var node = SerializeHelper.DeSerialize(context, nodeElement) as IFetalBPSInfoNode;
                                    if (node != null)
                                    {
                                        bpsInfoNodes.Add(node);
                                    }
                                }
                                catch (Exception ex)
                                {
                                    Logger.WriteLineError("Failed DeSerialize FetalBPSInfoNode  from XmlElement:{0}.ex:{1}",
                                        nodeElement, ex);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // On a failure of the whole input, whatever was collected before it is still
                // returned.
                Logger.WriteLineError("Failed DeSerialize ScanNodes from Bytes.ex:{0}", ex);
            }

            return nodes;
        }

        /// <summary>
        /// Used by AddScan, so scan XML never adds fetal BPS nodes.
        /// </summary>
        private static IList<IScanNode> DeSerializeScanNodes(byte[] bytes, ScanNodeContext context)
        {
            IList<IFetalBPSInfoNode> _;
            return DeSerializeScanNodes(bytes, context, out _);
        }

        #endregion

        internal void OnPropertyChanged(string gestationalage)
        {
            // The given string goes to every node in the merged list, both exam-owned and
            // scan-derived.
            foreach (var node in this._workSheets)
            {
                node.OnExamInfoPropertyChanged(gestationalage);
            }
        }

        /// <summary>
        /// Called when [bpsind anges].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="args">The <see cref="CollectionChangedArgs{IFetalBPSInfoNode}"/> instance containing the event data.</param>
        private void OnFetalBPSInfoNodesCollectionChanged(object sender, CollectionChangedArgs<IFetalBPSInfoNode> args)
        {
            // BPS nodes never enter the merged list, so clearing the cached XML is the only
            // effect.
            InvalidateWorksheetXml();
        }
    }
}
