/*
 * Edits the current account's grade and comment on one exam data item in a modal page. The
 * constructor reuses that account's existing comment or creates a new one, then loads any saved
 * default text and score into the editable properties. Edits write straight into that comment
 * object. Submit creates or updates the comment through the exam data manager, stores the
 * submitted values as defaults and closes the page.
 */
using System;
using System.Linq;
using Alsaren.IUS.Common.Log;
using Alsaren.IUS.Common.Utilities;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Page;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Lorvizo.ViewModels
{
    public class ImageGradePageViewModel : ModalPageViewModel, IImageGradePageViewModel
    {
        readonly IExamDataManager _examDataManager;

        readonly ExamDataComment _model;
        /// <summary>
        /// True when the account had no comment on this exam data, which makes Submit create the
        /// comment instead of updating it.
        /// </summary>
        readonly bool _isNew;

        public int Score
        {
            get => (int)_model.Score;
            set
            {
                if (_model.Score != value)
                {
                    _model.Score = value;
                    OnPropertyChanged(() => Score);
                }
            }
        }

        public string Comment
        {
            get => _model.Content;
            set
            {
                if (_model.Content != value)
                {
                    _model.Content = value;
                    OnPropertyChanged(() => Comment);

                    // The remaining-character note is rebuilt on every real change of the text.
                    UpdateNote();
                }
            }
        }

        public string Note { get; set; }

        public ImageGradePageViewModel(ExamData examData)
        {
            {
                CloseCommand.Description = "Cancel";

                _examDataManager = AppManager.Instance.GetManager<IExamDataManager>();
                var localDataManager = AppManager.Instance.GetManager<ILocalDataManager>();

                // Matches CreatorId against the logged-in AccountId; a new comment gets only
                // ExamDataId set.
                var model = examData.Comments.FirstOrDefault(x => x.CreatorId == localDataManager.AccountId);
                if (model == null)
                {
                    _isNew = true;
                    model = new ExamDataComment { ExamDataId = examData.Id };
                }

                _model = model;
            }

            // The order matters. The note is first built from the saved content, an empty
            // DefaultContent is seeded from that content, and then Comment takes DefaultContent.
            // That assignment goes through the setter, so it refreshes the note only if the text
            // differs.
            UpdateNote();
            if (string.IsNullOrEmpty(_model.DefaultContent))
            {
                _model.DefaultContent = Comment;
            }
            Comment = _model.DefaultContent;

            // A DefaultScore of zero counts as unset and is seeded from the current score before
            // Score takes it.
            if (Equals(0d, _model.DefaultScore))
            {
                _model.DefaultScore = Score;
            }

            Score = (int)_model.DefaultScore;
        }

        private void UpdateNote()
        {
            if (!string.IsNullOrEmpty(Comment))
            {
                // The remaining count is 120 minus the text length: 30 characters give 90, and an
                // empty or null comment gives 120. The text itself is not trimmed.
                Note = string.Format(TranslateHelper.Translate("RemainingCharactersMessage"), 120 - Comment.Length);
            }
            else
            {
                Note = string.Format(TranslateHelper.Translate("RemainingCharactersMessage"), 120);
            }
            OnPropertyChanged(() => Note);
        }

        protected override void OnExecuteSubmitCommand(object o)
        {
            // An empty comment blocks submission with a hint and leaves the page open.
            if (string.IsNullOrEmpty(Comment))
            {
                AppManager.Instance.GetManager<IUIManager>().ShowHintMessage("ImageCommentRequired");
            }
            else
            {
                Submit();
            }
        }

        async void Submit()
        {
            try
            {
                IsBusy = true;

                if (_isNew)
                {
                    await _examDataManager.CreateCommentAsync(_model);
                }
                else
                {
                    await _examDataManager.UpdateCommentAsync(_model);
                }

                // Defaults are stored only after the save succeeds. On failure the error is
                // logged, IsBusy is cleared and the page stays open.
                Result = ModalPageResult.Submit;

                _model.DefaultContent = Comment;
                _model.DefaultScore = Score;

                OnClosedRequest();

            }
            catch (Exception ex)
            {
                Logger.WriteLineError($"CreateOrUpateWorkOrder ex: {ex}");
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
