using System;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Teaching.ViewModels;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Training.ViewModels
{
    /// <summary>
    /// One video of a live course; a retry is handed to the course page, which fetches the
    /// channels again.
    /// </summary>
    public class LiveCourseViewModel : LiveVideoViewModelBase
    {
        public LiveCourseViewModel(string description)
        {
            Description = description;
        }

        public event EventHandler RetryEvent;

        public override void RetryPlay()
        {
            RetryEvent?.Invoke(this, EventArgs.Empty);
        }
    }
}
