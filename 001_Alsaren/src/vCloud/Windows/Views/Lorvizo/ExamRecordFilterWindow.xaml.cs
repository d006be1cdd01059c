namespace vCloud.Windows.Views.Lorvizo
{
    /// <summary>
    /// Page shown for IFilterPageViewModel: the exam records' filter (ExamRecordFilterView) in a window of its own.
    /// </summary>
    public partial class ExamRecordFilterWindow : ModalWindow
    {
        public ExamRecordFilterWindow() : base(true)
        {
            InitializeComponent();
        }
    }
}
