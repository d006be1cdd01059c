/*
 * Backs the comment menu of the 3D carotid view: it offers preset comment texts and four arrow
 * icons, routes mouse gestures to the drag adorner and the annotation area, and switches the
 * carotid measure manager between annotating, deleting and paused. The constructor pauses
 * measuring so annotations can be placed, then prepares the icons and commands. LoadComments fills
 * the preset texts at most once per instance. Activation unpauses annotation and hands the manager
 * a fresh input item, while deactivation leaves delete mode first and then pauses annotation.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;
using Alsaren.Infrastructure.DataTypes;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.Modules.CommentModule;
using Alsaren.Modules.CommentModule.View;
using vCloud.Windows.Displayers.CarotidDisplayer.ViewModels.Shapes;
using vCloud.Windows.Displayers.AlsarenDisplayer.ViewModels.Measure;
using Alsaren.vCloud.Common.Client.Shared.Common.Utilities;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Carotid.CarotidMeasure;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Vid2;
using DependencyObject = System.Windows.DependencyObject;
using MouseEventArgs = System.Windows.Input.MouseEventArgs;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;

namespace vCloud.Windows.Displayers.CarotidDisplayer.ViewModels.Comment
{
    public class Carotid3DCommentMenuViewModel : MenuItemViewModel
    {
        /// <summary>
        /// 颈动脉3D测量的管理器
        /// </summary>
        private readonly ICarotidMeasureManager _carotidMeasureManager;

        /// <summary>
        /// 注释集合
        /// </summary>
        private readonly AnnotationCarotidAreaViewModel _annotationsViewModel;

        /// <summary>
        /// 获取图片评论文字集合.
        /// </summary>
        public ObservableCollection<PresetAnnotation> Comments { get; }

        /// <summary>
        /// 获取图片评论 Icon 的集合
        /// </summary>
        public ReadOnlyObservableCollection<Arrow> IconComments { get; private set; }

        #region Command

        /// <summary>
        /// 鼠标移动的命令.
        /// </summary>
        public ButtonCommand PreviewMouseMoveCommand { get; }

        /// <summary>
        /// 鼠标离开.
        /// </summary>
        public ButtonCommand MouseLeaveCommand { get; }

        /// <summary>
        /// 鼠标抬起.
        /// </summary>
        public ButtonCommand PreviewMouseUpCommand { get; }

        /// <summary>
        /// 删除的命令.
        /// </summary>
        public ButtonCommand DeleteAnnotation { get; }

        /// <summary>
        /// 删除模式.
        /// </summary>
        public ToggleCommand DeleteMode { get; }
        #endregion

        /// <summary>
        /// 获取图片图形化评论拖动时的样式.
        /// </summary>
        public DraggedAdorner DraggedAdorner { get; set; }

        /// <summary>
        /// 构造函数.
        /// </summary>
        public Carotid3DCommentMenuViewModel(AnnotationCarotidAreaViewModel annotationsViewModel)
        {
            _annotationsViewModel = annotationsViewModel;

            _carotidMeasureManager = AppManager.Instance.GetManager<ICarotidMeasureManager>();

            /*使扫轨迹暂停才能标注*/
            _carotidMeasureManager.IsMeasurePause = true;

            Description = "Comment";

            Comments = new ObservableCollection<PresetAnnotation>();

            LoadImageCommentsHelper.LoadComments();

            // The four arrow icons are fixed, and wrapping them read-only keeps the bound list
            // from being changed through IconComments.
            var temp = new ObservableCollection<Arrow>
                           {
                               new Arrow(ArrowOrientation.Up),
                               new Arrow(ArrowOrientation.Top),
                               new Arrow(ArrowOrientation.Left),
                               new Arrow(ArrowOrientation.Right)
                           };
            IconComments = new ReadOnlyObservableCollection<Arrow>(temp);

            MouseLeaveCommand = new ButtonCommand(OnMouseLeaveCommandExecute, "MouseLeave");
            PreviewMouseMoveCommand = new ButtonCommand(OnPreviewMouseMoveCommandExecute, "PreviewMouseMove");
            PreviewMouseUpCommand = new ButtonCommand(OnPreviewMouseUpCommandExecute, "PreviewMouseUp");
            DeleteAnnotation = new ButtonCommand(OnDeleteAnnotationCommandExecute, "DeleteAnnotation");
            DeleteMode = new ToggleCommand(OnDeleteModeExecuted, "Delete")
            {
                Description = "Delete",
                IsChecked = false
            };
        }

        /// <summary>
        /// 点击删除页面的Checkbox触发命令.
        /// </summary>
        private void OnDeleteModeExecuted(object arg)
        {
            // The handler flips IsChecked itself and mirrors it into IsAnnotationPause, so
            // annotation input is paused exactly while delete mode is on.
            DeleteMode.IsChecked = !DeleteMode.IsChecked;
            _carotidMeasureManager.IsAnnotationPause = DeleteMode.IsChecked;

            // A fresh input item is installed on every toggle, so both entering and leaving delete
            // mode start from a new annotation item.
            var inputItem = new InputAnnotationItem();
            _carotidMeasureManager.CurrentAnnotationItem = inputItem;
        }

        /// <summary>
        /// 点击图解触发命令
        /// </summary>
        private void OnDeleteAnnotationCommandExecute(object arg)
        {
            // The argument is the clicked element and its DataContext is the shape view model; a
            // null element makes the lookup null, so no removal is requested.
            var annotationShapeBaseViewModel = (AnnotationShapeBaseViewModel)((FrameworkElement)arg)?.DataContext;
            if (annotationShapeBaseViewModel != null)
            {
                _carotidMeasureManager.RemoveFeatureAction(annotationShapeBaseViewModel.AnnotationFeature);
            }

            // When no annotation features remain, the delete-mode command is run again, which
            // toggles the mode and the annotation pause flag with it.
            if (_carotidMeasureManager.AnnotationFeaturesCount <= 0)
            {
                DeleteMode.Execute(null);
            }
        }

        /// <summary>
        /// 鼠标离开事件触发.
        /// </summary>
        /// <param name="obj">无.</param>
        private void OnMouseLeaveCommandExecute(object obj)
        {
            // Leaving the area marks the last annotation shape finished; a missing annotation area
            // view model is tolerated.
            _annotationsViewModel?.SetLastOneFinished();
        }

        /// <summary>
        /// 鼠标抬起事件触发.
        /// </summary>
        /// <param name="obj">无.</param>
        private void OnPreviewMouseUpCommandExecute(object obj)
        {
            // Releasing the mouse detaches the drag adorner, ending the drag visual.
            DraggedAdorner?.Detach();
        }

        /// <summary>
        /// 鼠标移动事件.
        /// </summary>
        /// <param name="args">事件参数.</param>
        private void OnPreviewMouseMoveCommandExecute(object args)
        {
            var mouseEventArgs = (MouseEventArgs)args;

            if (DraggedAdorner != null)
            {
                // The position is taken relative to the adorned element, so the dragged image
                // follows the pointer in that element's coordinates.
                var newPos = mouseEventArgs.GetPosition(DraggedAdorner.AdornedElement);
                DraggedAdorner.SetPosition(newPos.X, newPos.Y);
            }
        }

        /// <summary>
        /// 加载预设注释字
        /// </summary>
        /// <param name="physicalData">3D物理数据</param>
        public void LoadComments(AlsarenCarotid3DPhysicalData physicalData)
        {
            // Presets load only once, and later calls return as soon as the collection has
            // entries.
            if (Comments.Count > 0)
            {
                return;
            }

            // Without a probe application no presets are loaded, which leaves Comments empty so a
            // later call can try again.
            var application = physicalData.AlsarenProbe.Application;
            if (application != null)
            {
                var commentList =
                    LoadImageCommentsHelper.GetItems(application.ApplicationId, application.ApplicationCategoryName);
                // Items are added through the main dispatcher's synchronous Invoke, so this method
                // can run off the UI thread while the bound collection is changed only on it.
                AppManager.Instance.GetManager<IPlatformManager>().MainDispatcher.Invoke(() =>
                    {
                        foreach (var item in commentList)
                        {
                            this.Comments.Add(new PresetAnnotation() { Text = item });
                        }
                    });
            }
        }

        protected override void OnIsActiveChanged()
        {
            if (IsActive)
                OnActive();
            else
                OnDeActive();
            base.OnIsActiveChanged();
        }

        private void OnActive()
        {
            // Activation always unpauses annotation and installs a new input item, whatever state
            // the previous deactivation left.
            IsVisible = true;
            _carotidMeasureManager.IsAnnotationPause = false;
            var inputItem = new InputAnnotationItem();
            _carotidMeasureManager.CurrentAnnotationItem = inputItem;
        }

        private void OnDeActive()
        {
            // Delete mode is left first because its handler clears IsAnnotationPause; setting the
            // pause afterwards keeps annotation paused once the menu is inactive.
            if (DeleteMode.IsChecked)
            {
                DeleteMode.Execute(null);
            }
            _carotidMeasureManager.IsAnnotationPause = true;
        }
    }
}
