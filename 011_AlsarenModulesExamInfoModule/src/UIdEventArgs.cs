/*
 * Event data carrying a UId string that starts empty rather than null.
 */
using System;

namespace Alsaren.Modules.ExamInfoModule
{
    public class UIdEventArgs : EventArgs
    {
        public UIdEventArgs()
        {
            UId = string.Empty;
        }

        public string UId
        {
            get;set;
        }
    }
}
