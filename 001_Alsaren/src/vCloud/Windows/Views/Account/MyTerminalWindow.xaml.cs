namespace vCloud.Windows.Views.Account
{
    /// <summary>
    /// Page shown for IMyTerminalPageViewModel: the account's terminals, each opening its info or removed from the
    /// account, and the add-terminal command.
    /// </summary>
    public partial class MyTerminalWindow : ModalWindow
    {
        public MyTerminalWindow() : base(true)
        {
            InitializeComponent();
        }
    }
}
