/*
 * Event arguments carrying a single PrintDialogStatusEnum value, set in the constructor and
 * read-only to handlers.
 */
using System;

namespace Alsaren.Modules.PrintModule
{
    public class PrintDialogStatusChangedArgs : EventArgs
    {
        public PrintDialogStatusEnum PrintDialogStatus
        {
            get;
            private set;
        }

        public PrintDialogStatusChangedArgs(PrintDialogStatusEnum status)
        {
            PrintDialogStatus = status;
        }
    }
}
