/*
 * Event data carrying a progress value and a message, both fixed at construction.
 */
using System;

namespace Alsaren.Infrastructure.Interfaces {

    public class ProgressEventArgs : EventArgs {

        public ProgressEventArgs(double progress, string message) {
            this.Progress = progress;
            this.Message = message;
        }

        public Double Progress { get; private set; }

        public String Message { get; private set; }
    }
}
