/*
 * Keeps the measure and comment menus of the carotid 3D view. Both menus are shown only while the
 * measure image manager reports measure display mode, and activating one deactivates the other if
 * the other was active. The constructor builds both menus hidden and inactive, lists them in
 * OperationMenus, and subscribes to their IsActiveChanged events and to DisplayModeChanged;
 * DoDispose removes those subscriptions. The two activation handlers share the _isChangingMenu
 * flag, so a handler entered while another is mid-swap skips the swap and only forwards
 * MenuActiveChanged.
 */
using System;
using System.Collections.ObjectModel;
using Alsaren.Infrastructure.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Carotid;
using vCloud.Windows.Displayers.CarotidDisplayer.Manager;
using vCloud.Windows.Displayers.CarotidDisplayer.ViewModels.Comment;
using vCloud.Windows.Displayers.CarotidDisplayer.ViewModels.Measure;

namespace vCloud.Windows.Displayers.CarotidDisplayer.ViewModels
{
    public class Carotid3DMenusViewModel : Alsaren.vCloud.Common.Client.Shared.Common.ViewModels.ViewModel
    {
        /// <summary>
        /// Supplies DisplayModeChanged. It is fetched once from AppManager in the constructor and
        /// unsubscribed in DoDispose.
        /// </summary>
        private readonly IMeasureImageManager _measureImageManager;
        /// <summary>
        /// Set while an activation handler swaps or mirrors the menus; a handler entered while it
        /// is true skips that work.
        /// </summary>
        private bool _isChangingMenu;

        /// <summary>
        /// Holds the measure menu and then the comment menu, in that order.
        /// </summary>
        public ObservableCollection<ActivableViewModel> OperationMenus { get; }

        /// <summary>
        /// 测量操作类菜单
        /// </summary>
        public Carotid3DMeasureMenuViewModel MeasureMenu { get; }

        /// <summary>
        /// 注释操作类菜单
        /// </summary>
        public Carotid3DCommentMenuViewModel CommentMenu { get; }

        public SwitchMeasureViewModel SwitchMenu { get; }

        /// <summary>
        /// 现在显示的菜单选项改变
        /// </summary>
        public event EventHandler MenuActiveChanged;

        public Carotid3DMenusViewModel(AnnotationCarotidAreaViewModel annotationViewModel)
        {
            IsEnabled = false;
            OperationMenus = new ObservableCollection<ActivableViewModel>();
            //测量菜单
            MeasureMenu = new Carotid3DMeasureMenuViewModel
                          {
                              IsActive = false,
                              IsVisible = false,
                          };
            MeasureMenu.IsActiveChanged += OnMeasureMenuIsActiveChanged;

            CommentMenu = new Carotid3DCommentMenuViewModel(annotationViewModel)
                          {
                              IsActive = false,
                              IsVisible = false,
                          };
            CommentMenu.IsActiveChanged += OnIsActiveCommentMenuChanged;


            OperationMenus.Add(MeasureMenu);
            OperationMenus.Add(CommentMenu);
            SwitchMenu = new SwitchMeasureViewModel();
            //调图参数绑定
            _measureImageManager = AppManager.Instance.GetManager<IMeasureImageManager>();
            // From here on, menu visibility follows the display mode; until the first
            // DisplayModeChanged both menus stay hidden.
            _measureImageManager.DisplayModeChanged += OnDisplayModeChanged;
        }


        protected override void DoDispose()
        {
            _measureImageManager.DisplayModeChanged -= OnDisplayModeChanged;
            CommentMenu.IsActiveChanged -= OnIsActiveCommentMenuChanged;
            MeasureMenu.IsActiveChanged -= OnMeasureMenuIsActiveChanged;
        }

        /// <summary>
        /// 当模式切换到测量模式时 显示
        /// </summary>
        private void OnDisplayModeChanged(object sender, DisplayModeArgs e)
        {
            // Any mode other than MeasureMode hides both menus but leaves their IsActive values as
            // they were.
            bool isMeasureMode = (e.DisplayMode == DisplayMode.MeasureMode);
            MeasureMenu.IsVisible = isMeasureMode;
            CommentMenu.IsVisible = isMeasureMode;
            if (isMeasureMode)
            {
                // 默认选择测量菜单
                MeasureMenu.IsActive = true;
                // Entering measure mode always resets the selection to the measure menu, even if
                // the comment menu was active before.
                CommentMenu.IsActive = false;
            }
        }

        private void OnIsActiveCommentMenuChanged(object sender, EventArgs eventArgs)
        {
            if (!_isChangingMenu)
            {
                _isChangingMenu = true;
                // Example: with the measure menu active, the user activates the comment menu, and
                // this branch turns measure off and keeps comment on. If comment is switched off
                // while measure is already inactive, nothing gets activated, so both menus can end
                // up inactive.
                if (MeasureMenu.IsActive)
                {
                    MeasureMenu.IsActive = false;
                    CommentMenu.IsActive = true;
                }
                // Keeps the measure menu visible alongside the comment menu so it can be
                // reselected.
                MeasureMenu.IsVisible = CommentMenu.IsVisible;
            }
            // Raised on every call, including calls that skipped the swap because of the flag, so
            // listeners may see several notifications for one user action.
            OnMenuActiveChanged();
            // Cleared at the end of every call, whether or not this call set it.
            _isChangingMenu = false;
        }

        private void OnMeasureMenuIsActiveChanged(object sender, EventArgs eventArgs)
        {
            if (!_isChangingMenu)
            {
                _isChangingMenu = true;
                // The same swap as the comment handler with the roles reversed: activating measure
                // while comment is active turns comment off.
                if (CommentMenu.IsActive)
                {
                    CommentMenu.IsActive = false;
                    MeasureMenu.IsActive = true;
                }
                // Mirror of the comment handler: the comment menu stays visible alongside the
                // measure menu.
                CommentMenu.IsVisible = MeasureMenu.IsVisible;
            }
            OnMenuActiveChanged();
            _isChangingMenu = false;
        }

        /// <summary>
        /// Passes this view model as sender and EventArgs.Empty, so listeners must read MeasureMenu
        /// and CommentMenu to learn which menu is active.
        /// </summary>
        private void OnMenuActiveChanged()
        {
            MenuActiveChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
