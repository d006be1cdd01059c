namespace vCloud.Windows.Views.Lorvizo
{
    /// <summary>
    /// Page shown for ICreateNewExamPageViewModel: a new exam.
    /// </summary>
    public partial class CreateNewExamPageView : ModalWindow
    {
        public CreateNewExamPageView() : base(true)
        {
            InitializeComponent();
        }
    }
}
