using System;
using Alsaren.Models.Base.ImageStorage;

namespace Alsaren.Models.Base.Visuals
{
    /// <summary>
    /// the scan was blocked because the last exam was not saved to db
    /// </summary>
    public class ScanBlockedEventArgs : EventArgs
    {
        /// <summary>
        /// Handlers set Handled to show the blocked scan has been dealt with.
        /// </summary>
        public IExamInfo CurrentExam { get; set; }

        public bool Handled { get; set; }
    }
}
