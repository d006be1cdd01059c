/*
 * Converts a captured image or clip into a video file of one of two types and uploads it, with a
 * preview image and patient data, to a terminal record obtained from an SDK terminal. A caller
 * constructs the uploader with an exam id and a terminal record id, then assigns Terminal, which
 * looks the record up by that id; SetTerminalRecord can supply a record directly instead. Upload
 * works only while both the terminal and the record are present, converts through the matching
 * entry in the converter list, and deletes the converted file afterwards whether or not the upload
 * succeeded.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using Alsaren.Infrastructure;
using Alsaren.vCloud.SDK.Lorvizo.Entities;
using Alsaren.vCloud.SDK.Lorvizo.Terminal;

namespace Alsaren.Modules.RemoteDiagnosis
{
    class RdUploader
    {
        public string ExamId { get; private set; }
        public string TerminalRecordId { get; private set; }

        /// <summary>
        /// ConvertToVidFile picks from this list by DestType, so each of the two type strings
        /// chosen in Upload must be matched by an entry here; an unmatched type makes the
        /// conversion report failure.
        /// </summary>
        private readonly List<IDataConverter> _converters = new List<IDataConverter>
            {
                new VidConverter("VINNODICOM", "ALSAREN_VID_S"),
                new VidConverter("VINNODICOMMOVIE", "ALSAREN_VID_M")
            };

        private SDKTerminal _terminal;
        public SDKTerminal Terminal
        {
            get { return _terminal; }
            set
            {
                // Assigning the same terminal again does nothing, so the record is not fetched
                // twice. Switching or clearing the terminal drops the old record; a new non-null
                // terminal fetches the record for TerminalRecordId, and a failed lookup is logged
                // and leaves the record null, which makes Upload refuse.
                if (_terminal != value)
                {
                    if (_terminal != null)
                    {
                        _terminalRecord = null;
                    }

                    _terminal = value;
                    if (_terminal != null)
                    {
                        try
                        {
                            _terminalRecord = _terminal.GetTerminalRecord(TerminalRecordId);
                        }
                        catch (Exception ex)
                        {
                            _terminalRecord = null;
                            Logger.WriteLineError("RdUploader SetTerminal exception: {0}", ex);
                        }
                    }
                }
            }
        }

        private ISDKTerminalRecord _terminalRecord;
        public ISDKTerminalRecord TerminalRecord
        {
            get { return _terminalRecord; }
        }

        public RdUploader(string examId, string terminalRecordId)
        {
            this.ExamId = examId;
            this.TerminalRecordId = terminalRecordId;
        }

        /// <summary>
        /// Returns true only when conversion, reading the preview, creating the terminal data and
        /// uploading all succeed; each failure is logged and yields false instead of an exception.
        /// </summary>
        public bool Upload(string previewImagePath, Uri uri, string application, PatientInfo patient, bool movie)
        {
            if (_terminal != null && _terminalRecord != null)
            {
                string destType = movie ? "ALSAREN_VID_M" : "ALSAREN_VID_S";
                string destFile;
                if (!ConvertToVidFile(uri, destType, out destFile))
                {
                    Logger.WriteLineError("ConvertToVidFile error");
                    return false;
                }

                try
                {
                    byte[] previewData = File.ReadAllBytes(previewImagePath);
                    var dataFile = _terminalRecord.CreateTerminalData(destType, application, previewData, patient);
                    Uri destUri = new Uri(destFile);
                    dataFile.UploadDataFile(destUri);
                    return true;
                }
                catch (Exception ex)
                {
                    Logger.WriteLineError("Upload file to RDServer error: {0}", ex);
                }
                finally
                {
                    // The converted file is a temporary copy beside the source and is removed on
                    // success and failure alike; resetting the attributes lets a read-only file be
                    // deleted, and a failed delete is only logged.
                    if (File.Exists(destFile))
                    {
                        try
                        {
                            File.SetAttributes(destFile, FileAttributes.Normal);
                            File.Delete(destFile);
                        }
                        catch (Exception ex)
                        {
                            Logger.WriteLineError("Delete file failed {0}", ex);
                        };
                    }
                }
            }
            else
            {
                Logger.ForceWriteLine("Terminal and TerminalRecord are null.");
            }

            return false;
        }

        private bool ConvertToVidFile(Uri uri, string destType, out string destFile)
        {
            // The output sits next to the source with its extension replaced, so a capture "a.dcm"
            // of a movie becomes "a.ALSAREN_VID_M".
            destFile = Path.ChangeExtension(uri.LocalPath, destType);
            try
            {
                // When no converter handles destType the method returns false, but destFile has
                // already been set.
                var converter = _converters.FirstOrDefault(x => x.DestType == destType);
                if (converter != null)
                {
                    var destUri = new Uri(destFile);
                    converter.Convert(uri, destUri);
                    return true;
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLineError("ConvertToVidFile {0}", ex);
            }

            return false;
        }

        /// <summary>
        /// Replaces the record without touching Terminal; Upload still needs Terminal to be
        /// non-null as well.
        /// </summary>
        public void SetTerminalRecord(ISDKTerminalRecord terminalRecord)
        {
            this._terminalRecord = terminalRecord;
        }
    }
}
