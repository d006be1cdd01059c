/*
 * Lets the user put text annotations on an image, either typed freely or picked from preset
 * comments. Presets for the current display channel's probe application are loaded into
 * CommentGroups, three per row, when the channel changes. IsInputText selects the mode: in input
 * mode the Text property edits the current ITextShape, and in preset mode the clicked
 * CustomCommentViewModel's Comment becomes the shape's text. Shapes are handled through the base
 * class's DrawManager, and the CreateShape override builds each TextRectangle. CurrentComment and
 * DrawManager.CurrentShape together decide what the complete, click and start actions do.
 */
namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Lorvizo.ViewModels.Measure
{
    using global::System;
    using global::System.Collections.Generic;
    using global::System.Collections.ObjectModel;
    using global::System.Linq;
    using global::System.Windows.Input;

    using Common.Utilities;

    using Alsaren.vCloud.Common.Client.Shared.Common.Commands;
    using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
    using Alsaren.vCloud.Common.Client.Shared.Managers;
    using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
    using Alsaren.vCloud.Common.Client.Shared.Managers.Lorvizo.Measure;
    using Alsaren.vCloud.Common.Vid2;

    /// <summary>
    /// One display row of up to three presets. SecondComment and ThirdComment are null when the
    /// preset list runs out mid-row.
    /// </summary>
    public class CommentGroupViewModel : ViewModel
    {
        #region Properties

        public CustomCommentViewModel FirstComment { get; }

        public CustomCommentViewModel SecondComment { get; }

        public CustomCommentViewModel ThirdComment { get; }

        #endregion

        #region Methods

        public CommentGroupViewModel(CustomCommentViewModel firstComment, CustomCommentViewModel secondComment, CustomCommentViewModel thirdComment)
        {
            this.FirstComment = firstComment;
            this.SecondComment = secondComment;
            this.ThirdComment = thirdComment;
        }

        #endregion
    }

    public class CommentsViewModel : ImageBaseViewModel<ITextShape>
    {
        #region Fields

        /// <summary>
        /// True while the current shape takes typed text, false while it shows the selected preset.
        /// </summary>
        private bool _isInputText;

        private readonly IDisplayChannelManager _channelManager;

        #endregion

        #region Properties

        public ObservableCollection<CommentGroupViewModel> CommentGroups { get; private set; }

        /// <summary>
        /// The last clicked preset; its IsSelect is cleared whenever another action replaces or
        /// ends the selection.
        /// </summary>
        public CustomCommentViewModel CurrentComment { get; private set; }

        public ICommand UndoCommand { get; }

        public ICommand CompleteCommand { get; }

        public ICommand ClearCommand { get; }

        public bool IsInputText
        {
            get
            {
                return _isInputText;
            }

            set
            {
                if (_isInputText == value)
                {
                    return;
                }

                _isInputText = value;
                OnPropertyChanged(() => IsInputText);
            }
        }

        public string Text
        {
            get
            {
                // Returns empty in preset mode or with no text shape, so a bound text box shows no
                // preset text.
                var textShape = DrawManager.CurrentShape as ITextShape;
                return (IsInputText && textShape != null) ? textShape.Text : string.Empty;
            }

            set
            {
                var textShape = DrawManager.CurrentShape as ITextShape;
                // Writes are ignored outside input mode, without a text shape, or when the value
                // is unchanged. Otherwise the drawing is redrawn before the property notifies.
                if (textShape != null && textShape.Text != value && IsInputText)
                {
                    textShape.Text = value;
                    DrawManager.OnRefresh();
                    OnPropertyChanged(() => Text);
                }
            }
        }

        #endregion

        #region Ctor

        public CommentsViewModel()
        {
            CommentGroups = new ObservableCollection<CommentGroupViewModel>();
            // Loads the preset source once; AssignDefaultComments later reads from it per
            // application.
            LoadImageCommentsHelper.LoadComments();

            _channelManager = AppManager.Instance.GetManager<IDisplayChannelManager>();
            // CommentGroups stays empty until the first channel change, because the constructor
            // does not call AssignDefaultComments itself.
            _channelManager.CurrentDisplayChannelChanged += OnCurrentDisplayChannelChanged;
            UndoCommand = new RelayCommand(OnExecuteUndo);
            CompleteCommand = new RelayCommand(OnExecuteComplete);
            ClearCommand = new RelayCommand(OnExecuteClear);
        }

        #endregion

        #region Implement CommentsViewModel
        
        public void CompleteComment()
        {
            OnExecuteComplete();
        }

        private void OnExecuteUndo()
        {
            // Clear runs first so that the selection is dropped and any typed text is emptied
            // before the last text shape is undone.
            Clear();
            DrawManager.Undo<ITextShape>();
        }

        /// <summary>
        /// With no current shape, this only deselects the preset. In input mode the typed shape is
        /// finished or discarded and the mode switches to presets. Otherwise the preset shape is
        /// released through CompleteSelectComment(false).
        /// </summary>
        private void OnExecuteComplete()
        {
            if (DrawManager.CurrentShape == null)
            {
                if (CurrentComment != null)
                {
                    CurrentComment.IsSelect = false;
                }

                return;
            }

            if (IsInputText)
            {
                CompleteInputComment();
                IsInputText = false;
                return;
            }

            if (CurrentComment != null)
            {
                CurrentComment.IsSelect = false;
            }

            CompleteSelectComment();
        }

        private void OnExecuteClear()
        {
            Clear();
            DrawManager.UndoAll<ITextShape>();
        }

        private void OnCurrentDisplayChannelChanged(object sender, EventArgs e)
        {
            AssignDefaultComments();
        }

        private void AssignDefaultComments()
        {
            // Without a channel or probe, the existing groups are kept.
            var probe = _channelManager.CurrentDisplayChannel?.AlsarenProbe;
            if (probe == null)
            {
                return;
            }

            var application = probe.Application;
            var commentList = LoadImageCommentsHelper.GetItems(application?.ApplicationId, application?.ApplicationCategoryName);
            // An empty preset list also leaves the previous groups in place.
            if (!commentList.Any())
            {
                return;
            }

            // Groups are replaced, so each channel change shows only the rows of its application.
            CommentGroups.Clear();
            CreateCommentGroups(commentList.ToList());
        }

        public void RefreshText()
        {
            OnPropertyChanged(() => Text);
        }

        /// <summary>
        /// With no current shape, this starts a typed shape in input mode. A current shape that is
        /// not text is left alone. In input mode a blank shape is undone and nothing new starts. In
        /// preset mode the preset shape is undone if still at Start, or released otherwise, and a
        /// typed shape replaces it.
        /// </summary>
        public void StartDrawingShape()
        {
            if (DrawManager.CurrentShape == null)
            {
                // if DrawManager.CurrentShape is null, it means there is not any comments being drawn on screen
                if (CurrentComment != null)
                {
                    CurrentComment.IsSelect = false;
                }

                IsInputText = true;
                StartNewDrawingShape(typeof(ITextShape));
                return;
            }

            var textShape = DrawManager.CurrentShape as ITextShape;
            if (textShape == null)
            {
                return;
            }

            if (IsInputText)
            {
                if (string.IsNullOrWhiteSpace(textShape.Text))
                {
                    DrawManager.Undo<ITextShape>();
                }

                return;
            }

            if (textShape.State == TextShapeState.Start)
            {
                DrawManager.Undo<ITextShape>();
            }
            else
            {
                DrawManager.ClearCurrentShape<ITextShape>();
            }

            IsInputText = true;
            CurrentComment.IsSelect = false;
            StartNewDrawingShape(typeof(ITextShape));
        }

        #endregion

        #region Methods

        /// <summary>
        /// Steps in threes. For 7 items the rows hold (0,1,2), (3,4,5) and (6,null,null), with
        /// Clicked wired only on the view models created.
        /// </summary>
        private void CreateCommentGroups(IList<string> items)
        {
            // create all comment group
            for (var index = 0; index < items.Count; index += 3)
            {
                var commentFirstVM = new CustomCommentViewModel(items[index]);
                commentFirstVM.Clicked += OnCommentClicked;
                CustomCommentViewModel commentSecondVM = null;
                CustomCommentViewModel commentThirdVM = null;
                if (index + 1 < items.Count)
                {
                    commentSecondVM = new CustomCommentViewModel(items[index + 1]);
                    commentSecondVM.Clicked += OnCommentClicked;
                }

                if (index + 2 < items.Count)
                {
                    commentThirdVM = new CustomCommentViewModel(items[index + 2]);
                    commentThirdVM.Clicked += OnCommentClicked;
                }

                var commentGroup = new CommentGroupViewModel(commentFirstVM, commentSecondVM, commentThirdVM);
                CommentGroups.Add(commentGroup);
            }
        }

        /// <summary>
        /// Switches the selection to the clicked preset. In input mode any typed shape is completed
        /// first, then the mode changes to presets and a new shape is started with the preset's
        /// text. In preset mode CompleteSelectComment(true) retexts or replaces the shape.
        /// </summary>
        private void OnCommentClicked(object sender, EventArgs e)
        {
            var commentClickedVm = sender as CustomCommentViewModel;
            if (commentClickedVm == null)
            {
                return;
            }

            if (CurrentComment != null)
            {
                CurrentComment.IsSelect = false;
            }

            CurrentComment = commentClickedVm;
            if (IsInputText)
            {
                if (DrawManager.CurrentShape != null)
                {
                    CompleteInputComment();
                }

                IsInputText = false;
                StartNewDrawingShape(typeof(ITextShape));
                return;
            }

            CompleteSelectComment(true);
        }

        private void CompleteInputComment()
        {
            // Reads Text while still in input mode; blank text means the shape is removed instead
            // of finished.
            if (string.IsNullOrWhiteSpace(Text))
            {
                DrawManager.Undo<ITextShape>();
            }
            else
            {
                DrawManager.CurrentShape.Finished();
            }

            DrawManager.ClearCurrentShape<ITextShape>();
            // After the shape is released, Text returns empty, so the binding is refreshed.
            RefreshText();
        }

        /// <summary>
        /// With isCreateNewShape true, a shape still at Start only gets the new preset text, and a
        /// later-state shape is released and a new one started. With false, the current text shape
        /// is released in both states. With no text shape, a new shape is started only when
        /// requested.
        /// </summary>
        private void CompleteSelectComment(bool isCreateNewShape = false)
        {
            var textShape = DrawManager.CurrentShape as ITextShape;
            if (textShape != null)
            {
                if (textShape.State == TextShapeState.Start)
                {
                    if (isCreateNewShape)
                    {
                        textShape.Text = CurrentComment.Comment;
                    }
                    else
                    {
                        DrawManager.ClearCurrentShape<ITextShape>();
                    }
                }
                else
                {
                    DrawManager.ClearCurrentShape<ITextShape>();
                    if (isCreateNewShape)
                    {
                        StartNewDrawingShape(typeof(ITextShape));
                    }
                }
            }
            else if (isCreateNewShape)
            {
                StartNewDrawingShape(typeof(ITextShape));
            }
        }

        private void Clear()
        {
            if (CurrentComment != null && CurrentComment.IsSelect)
            {
                CurrentComment.IsSelect = false;
            }

            // Assigning Text writes into the current shape only in input mode, per the setter's
            // checks.
            if (!string.IsNullOrWhiteSpace(Text))
            {
                Text = string.Empty;
            }
        }

        #endregion

        #region Overrides

        protected override void CreateShape(Type type)
        {
            // The shape spans DrawManager.DrawingRect. In preset mode CurrentComment supplies its
            // text, so a preset must be selected before a preset-mode shape is created.
            var text = new TextRectangle(DrawManager.DrawingRect, IsInputText);
            if (!IsInputText)
            {
                text.Text = CurrentComment.Comment;
            }

            DrawManager.SetCurrentShape(text);
        }

        public override void Dispose()
        {
            // Unsubscribes before base disposal so channel changes no longer rebuild the groups.
            _channelManager.CurrentDisplayChannelChanged -= OnCurrentDisplayChannelChanged;
            base.Dispose();
        }

        #endregion
    }
}
