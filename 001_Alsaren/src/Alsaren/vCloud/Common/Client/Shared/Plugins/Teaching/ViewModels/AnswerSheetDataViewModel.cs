using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Teaching.ViewModels
{
    /// <summary>
    /// One student's answer sheet of an exam, as the score list shows and exports it.
    /// </summary>
    public class AnswerSheetDataViewModel : ViewModel
    {
        public string ClassName { get; set; }

        public string StudentName { get; set; }

        public string ExamName { get; set; }

        public string Score { get; set; }
    }
}
