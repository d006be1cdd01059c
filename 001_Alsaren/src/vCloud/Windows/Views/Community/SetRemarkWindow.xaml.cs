namespace vCloud.Windows.Views.Community
{
    /// <summary>
    /// Page shown for ISetRemarkPageViewModel: the remark name of a contact, applied with the page's command.
    /// </summary>
    public partial class SetRemarkWindow : ModalWindow
    {
        public SetRemarkWindow() : base(true)
        {
            InitializeComponent();
        }
    }
}
