using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Plugins.FrontPage.Interfaces;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.FrontPage.ViewModels.LectureContest
{
    /// <summary>
    /// The lecture contest page: the entries list (ShowMoreCommand when scrolled to its end) and, once
    /// the contest has ended, the address of its results, which the page's browser shows.
    /// No server message lists contest entries or results, so these are local state only and
    /// ShowMoreCommand has no further page to ask for.
    /// </summary>
    public class LectureContestPageViewModel : BasePageViewModel, ILectureContestPageViewModel
    {
        private string _contestResult;
        private bool _isEnd;

        public LectureContestPageViewModel()
        {
            ShowMoreCommand = new ButtonCommand(o => { }, "ShowMore");
        }

        public ButtonCommand ShowMoreCommand { get; }

        public bool IsEnd
        {
            get { return _isEnd; }
            set
            {
                if (_isEnd == value) return;
                _isEnd = value;
                OnPropertyChanged(() => IsEnd);
            }
        }

        public string ContestResult
        {
            get { return _contestResult; }
            set
            {
                if (_contestResult == value) return;
                _contestResult = value;
                OnPropertyChanged(() => ContestResult);
            }
        }
    }
}
