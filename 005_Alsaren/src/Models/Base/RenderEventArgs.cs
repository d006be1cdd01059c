using System;
using Alsaren.DataManager.Infrastructure.Interfaces;

namespace Alsaren.Models.Base
{
    /// <summary>
    /// Render event args.
    /// 
    /// </summary>
    public class RenderEventArgs
         : EventArgs
    {

        /// <summary>
        /// Initializes a new instance of the <see cref="RenderEventArgs"/> class.
        /// </summary>
        /// <param name="processManager">Process manager.</param>
        public RenderEventArgs(IProcessManager processManager)
        {
            this.ProcessManager = processManager;
        }

        /// <summary>
        /// Gets the process manager.
        /// </summary>
        /// <value>The process manager.</value>
        public IProcessManager       ProcessManager           { get; private set; }
    }
}
