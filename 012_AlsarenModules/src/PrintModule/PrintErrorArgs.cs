/*
 * Event arguments pairing a printer name with a PrinterStatusEnum value; both are set once in the
 * constructor and cannot change later.
 */
using System;

namespace Alsaren.Modules.PrintModule
{
    public class PrintErrorArgs : EventArgs
    {
        public PrintErrorArgs(string printName, PrinterStatusEnum status)
        {
            PrintName = printName;
            Status = status;
        }

        public string PrintName
        {
            get;
            private set;
        }

        public PrinterStatusEnum Status
        {
            get;
            private set;
        }
    }
}
