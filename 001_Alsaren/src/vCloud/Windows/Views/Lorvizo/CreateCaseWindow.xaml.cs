namespace vCloud.Windows.Views.Lorvizo
{
    /// <summary>
    /// Page shown for ICreateCaseViewModel: a new case.
    /// </summary>
    public partial class CreateCaseWindow : ModalWindow
    {
        public CreateCaseWindow() : base(true)
        {
            InitializeComponent();
        }
    }
}
