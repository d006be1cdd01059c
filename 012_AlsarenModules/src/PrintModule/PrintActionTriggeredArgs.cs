/*
 * Event data carrying the print job given to its constructor, which other classes can read but not
 * replace.
 */
using System;

namespace Alsaren.Modules.PrintModule
{
    public class PrintActionTriggeredArgs : EventArgs
    {
        public IPrintJob PrintJob { get; private set; }
        public PrintActionTriggeredArgs(IPrintJob printJob)
        {
            PrintJob = printJob;
        }
    }
}
