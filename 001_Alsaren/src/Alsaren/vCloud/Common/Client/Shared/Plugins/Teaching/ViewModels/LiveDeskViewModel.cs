/*
 * Live video view model that carries an upload URL and a Started event raised on demand through
 * RaiseStarted; its RetryPlay override does nothing.
 */
using System;
namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Teaching.ViewModels
{
    public class LiveDeskViewModel : LiveVideoViewModelBase
    {  
        public override void  RetryPlay()
        {
         
        }

        public string UploadUrl { get; set; }
        public event EventHandler Started; 
        public void RaiseStarted()
        {
            Started?.Invoke(this,EventArgs.Empty);
        }
    }
}
