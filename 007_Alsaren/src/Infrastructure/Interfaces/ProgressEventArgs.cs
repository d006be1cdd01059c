/*
 * Event data carrying a progress value and a message, both fixed at construction because their
 * setters are private.
 */
using System;

namespace Alsaren.Infrastructure.Interfaces
{
    public class ProgressEventArgs : EventArgs
    {
        public ProgressEventArgs(double progress, string message)
        {
            Progress = progress;
            Message = message;
        }

        public double Progress { get; private set; }
        public string Message { get; private set; }
    }
}
