namespace vCloud.Windows.Views
{
    /// <summary>
    /// Page shown for ILoginPageViewModel: the log-on window of builds that are no cart system; the log-on form is the LoginView it holds.
    /// </summary>
    public partial class LoginWindow : ModalWindow
    {
        public LoginWindow() : base(true)
        {
            InitializeComponent();
        }
    }
}
