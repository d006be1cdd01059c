using System;
using Alsaren.Models.Base.ImageStorage;

namespace Alsaren.Models.Base.Visuals
{
    /// <summary>
    /// The <see cref="ScanBlockedEventArgs"/> contains exam information.
    /// </summary>
    public class ScanBlockedEventArgs : EventArgs
    {
        /// <summary>Gets or sets the current exam info.</summary>
        /// <value>The current exam info.</value>
        public IExamInfo CurrentExam { get; set; }

        /// <summary>Gets or sets a value indicating whether the request to start scan has been handled.</summary>
        /// <value><c>true</c> if handled; otherwise, <c>false</c>.</value>
        public bool Handled { get; set; }
    }
}
