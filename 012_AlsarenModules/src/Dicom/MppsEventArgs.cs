/*
 * Event data carrying an optional exception, null by default, settable only through the
 * constructor.
 */
using System;

namespace Alsaren.Modules.Dicom
{
    public class MppsEventArgs : EventArgs
    {
        public Exception Exception
        {
            get;
            private set;
        }
        public MppsEventArgs(Exception exception=null)
        {
            Exception = exception;
        }
    }
}
