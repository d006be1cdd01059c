/*
 * Wraps an XPS report file on disk as a report document whose fixed pages can be loaded for
 * display and later released. The path-based constructor takes a temporary file plus a thumbnail
 * snapshot. The clipboard constructor resolves the stored file path from a clip image of the
 * report type. Both constructors check their input against ReportDocumentImageType's extension or
 * id. Load opens the XPS package once and publishes its document sequence through the
 * change-notifying Document property, and Close clears that property and closes the package, so
 * Load can be called again afterwards.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Documents;
using System.Windows.Media.Imaging;
using System.Windows.Xps.Packaging;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.Enums;
using Alsaren.Infrastructure.ViewModels;
using Alsaren.Modules.ClipboardModule;

namespace Alsaren.Modules.ExamInfoModule
{    
    public class FixedReportDocument : ReportDocument
    {
        private readonly BitmapSource _snapshot;
        private readonly bool _isTemporary;
        /// <summary>
        /// Opened lazily by Load and kept until Close, so repeated Load calls reuse the same
        /// package.
        /// </summary>
        private XpsDocument _xps;
        private FixedDocumentSequence _document;

        public FixedDocumentSequence Document
        {
            get
            {
                return _document;
            }
            private set
            {
                _document = value;
                RaisePropertyChanged(() => Document);
            }
        }

        public string FilePath { get; private set; }

        public bool IsTemporary { get { return _isTemporary; } }

        public BitmapSource SnapShot
        {
            get { return _snapshot; }
        }        

        /// <summary>
        /// Create a temporarily document to show on Report UI
        /// </summary>
        /// <param name="filePath">Temporary xps file path</param>
        /// <param name="snapshot">Snapshot for show thumbnail</param>
        /// <param name="isTemporary">If <c>true</c> true, it'll dleete file when closed</param>
        public FixedReportDocument(string filePath, BitmapSource snapshot, bool isTemporary)
        {            
            // The extension comparison is ordinal and case-sensitive, so only an exact ".xps"
            // suffix passes; a missing file or any other extension throws before any field is set.
            if (!File.Exists(filePath) || 
                !String.Equals(Path.GetExtension(filePath), ReportDocumentImageType.Instance.FileExtension))
            {
                throw new FileNotFoundException(String.Format("ReportDocument path {0} is invalid", filePath));
            }
                        
            _snapshot = snapshot;
            _isTemporary = isTemporary;
            // Each temporary document gets a fresh GUID name, while the stored case reuses the
            // clip image id.
            Name = Guid.NewGuid().ToString();
            FilePath = filePath;
        }

        /// <summary>
        /// Create a stored doucument from image
        /// </summary>
        /// <param name="clipImage">ClipImage</param>
        public FixedReportDocument(ClipImage clipImage)
        {
            if (clipImage == null || !String.Equals(clipImage.ImageType, ReportDocumentImageType.Instance.Id))
            {
                throw new InvalidOperationException("Can't load report document from clip image");
            }           

            _isTemporary = false;
            Name = clipImage.ImageId;
            FilePath = clipImage.GetVisualDataFilePath(ReferenceAreaEnum.A, ReportDocumentImageType.Instance.FileExtension, null);
        }        

        public void Close()
        {
            // The document sequence is cleared, notifying listeners, before the package it was
            // read from is closed.
            Document = null;
            if (_xps != null)
            {
                _xps.Close();
                _xps = null;
            }
        }        

        public void Load()
        {
            if (File.Exists(FilePath))
            {
                if (_xps == null)
                {
                    _xps = new XpsDocument(FilePath, FileAccess.Read);
                }

                Document = _xps.GetFixedDocumentSequence();
            }
            else
            {                
                // A missing file is only logged; Document keeps whatever value it already had.
                Logger.WriteLineError("Failed load report from not exsits file:{0}", FilePath);
            }
        }
    }
}
