using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Plugins.FrontPage.Interfaces;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.FrontPage.ViewModels.LectureContest
{
    /// <summary>
    /// A lecture contest entry: its video plays in the detail window, which lets the viewer score once
    /// the video has played for a while (CanScore). No server message gives contest entries or takes
    /// scores, so the states are local only.
    /// </summary>
    public class LectureContestEntryDetailViewModel : BasePageViewModel, ILectureContestDetailViewModel
    {
        private bool _canScore;

        public bool IsContestFinished { get; set; }

        public bool IsScoreCompleted { get; set; }

        public bool CanScore
        {
            get { return _canScore; }
            set
            {
                if (_canScore == value) return;
                _canScore = value;
                OnPropertyChanged(() => CanScore);
            }
        }
    }
}
