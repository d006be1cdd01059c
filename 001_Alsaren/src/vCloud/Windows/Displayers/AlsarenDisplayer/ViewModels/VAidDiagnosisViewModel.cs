// Written: the AI diagnosis side panel's view model (declared by no version); the display panel opens it
// (220 wide, "<<" on its button) when a frame's AI results are shown. Only the members its callers use.
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;

namespace vCloud.Windows.Displayers.AlsarenDisplayer.ViewModels
{
    public class VAidDiagnosisViewModel : ViewModel
    {
        private static readonly VAidDiagnosisViewModel _instance = new VAidDiagnosisViewModel();
        private string _vAidDiagWidth;
        private string _vAidDiagHeight;

        private VAidDiagnosisViewModel()
        {
            PutAwayCommand = new ButtonCommand(OnPutAway, "<<");
        }

        public static VAidDiagnosisViewModel GetInstance()
        {
            return _instance;
        }

        public string VAidDiagWidth
        {
            get { return _vAidDiagWidth; }
            set
            {
                _vAidDiagWidth = value;
                OnPropertyChanged(() => VAidDiagWidth);
            }
        }

        public string VAidDiagHeight
        {
            get { return _vAidDiagHeight; }
            set
            {
                _vAidDiagHeight = value;
                OnPropertyChanged(() => VAidDiagHeight);
            }
        }

        /// <summary>
        /// "<<" puts the panel away to its button; ">>" opens it again.
        /// </summary>
        public ButtonCommand PutAwayCommand { get; }

        private void OnPutAway(object obj)
        {
            if (PutAwayCommand.Description == "<<")
            {
                VAidDiagWidth = "Auto";
                PutAwayCommand.Description = ">>";
            }
            else
            {
                VAidDiagWidth = "220";
                PutAwayCommand.Description = "<<";
            }
        }
    }
}
