/*
 * Keeps at most one uploader per exam id in a shared list, guarded by one lock so that adds,
 * lookups and clears from different threads do not interleave. Detaching an uploader means setting
 * its Terminal to null, which also drops its terminal record.
 */
using System.Linq;
using System.Collections.Generic;

namespace Alsaren.Modules.RemoteDiagnosis
{
    class RdUploaderManager
    {
        private readonly object _uploadersLocker = new object();
        private readonly IList<RdUploader> _uploaders = new List<RdUploader>();
        private const int MaxUploaderCount = 50;

        public void AddUploader(RdUploader uploader)
        {
            lock (_uploadersLocker)
            {
                // The check is strictly greater, so the list can reach 51 entries; the add after
                // that detaches and removes every uploader before adding the new one.
                if (_uploaders.Count > MaxUploaderCount)
                {
                    foreach (var item in _uploaders)
                    {
                        item.Terminal = null;
                    }
                    _uploaders.Clear();
                }
                // An uploader for an exam already present is ignored, so the first one registered
                // stays in use.
                if (_uploaders.All(x => x.ExamId != uploader.ExamId))
                {
                    _uploaders.Add(uploader);
                }
            }
        }

        public RdUploader GetUploader(string examId)
        {
            RdUploader uploader;
            lock (_uploadersLocker)
            {
                uploader = _uploaders.FirstOrDefault(x => x.ExamId == examId); 
            }
            return uploader;
        }

        /// <summary>
        /// Unlike ClearAllUploader, the uploaders stay registered and can be given a terminal
        /// again.
        /// </summary>
        public void DisableAllUploaders()
        {
            lock (_uploadersLocker)
            {
                foreach (var item in _uploaders)
                {
                    item.Terminal = null;
                }
            }
        }

        public void ClearAllUploader()
        {
            lock (_uploadersLocker)
            {
                foreach (var item in _uploaders)
                {
                    item.Terminal = null;
                }
                _uploaders.Clear();
            }
        }
    }
}
