using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;

namespace vCloud.Windows.CartSystem.Network
{
    /// <summary>
    /// RunFile writes the detected startup program here as two lines, its file name and then its
    /// full path. GetExitAppPath reads back only the second line.
    /// </summary>
    internal class AutoStartupConstant
    {
        public const string AutoStartUpFilePath = @"D:\AutoStartUpScript.txt";
    }
    /// <summary>
    /// view model of switching auto start up pages
    /// </summary>
    public class AutoStartUpPageViewModel : BasePageViewModel, IAutoStartUpPageViewModel
    {
        /// <summary>
        /// the data modeling class for auto start up view view
        /// </summary>
        public AutoStartUpViewModel AutoStartupViewModel { get; private set; }

        /// <summary>
        /// Initialize a new instance of the <see cref="AutoStartUpPageViewModel"/> class
        /// </summary>
        public AutoStartUpPageViewModel()
        {
            AutoStartupViewModel = new AutoStartUpViewModel();
            AutoStartupViewModel.AutoStartUpChanged += OnAutoStartUpChanged;
        }

        /// <summary>
        /// when auto start up changed event occured, it will call the handler of auto start up changed event
        /// </summary>
        /// <param name="sender">the sender of the event</param>
        /// <param name="e">Event parameter that passes to the corresponding event</param>
        private void OnAutoStartUpChanged(object sender, System.EventArgs e)
        {
            OnClosedRequest();
        }

        /// <summary>
        /// release the unmanaged resources and clean the managed resources
        /// </summary>
        protected override void DoDispose()
        {
            // Unsubscribes before base disposal so the inner view model no longer references this
            // page through the handler.
            this.AutoStartupViewModel.AutoStartUpChanged -= OnAutoStartUpChanged;
            base.DoDispose();
        }
    }
}
