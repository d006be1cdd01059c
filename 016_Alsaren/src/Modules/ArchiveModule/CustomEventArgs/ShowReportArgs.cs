using System;
using Alsaren.Modules.ExamInfoModule;

namespace Alsaren.Modules.ArchiveModule.CustomEventArgs
{
    /// <summary>
    /// Written from its callers: what the report window is opened for, the exam whose report it
    /// shows and whether it offers Cancel.
    /// </summary>
    public class ShowReportArgs : EventArgs
    {
        public ShowReportArgs(ExamInfo examInfo, bool isShowCancel = false)
        {
            ExamInfo = examInfo;
            IsShowCancel = isShowCancel;
        }

        public ExamInfo ExamInfo { get; private set; }

        public bool IsShowCancel { get; private set; }
    }
}
