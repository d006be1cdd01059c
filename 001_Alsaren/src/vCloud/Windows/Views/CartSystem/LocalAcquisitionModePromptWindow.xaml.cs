namespace vCloud.Windows.Views.CartSystem
{
    /// <summary>
    /// Page shown for ILocalAcquisitionModePromptViewModel: the cart system's prompt for the local acquisition mode.
    /// </summary>
    public partial class LocalAcquisitionModePromptWindow : ModalWindow
    {
        public LocalAcquisitionModePromptWindow() : base(true)
        {
            InitializeComponent();
        }
    }
}
