/*
 * Holds the measure and comment menus of the replay view and keeps them mutually exclusive. Both
 * menus start inactive and hidden and are placed in OperationMenus, measure first. When either
 * menu's IsActive changes, its handler deactivates the other, makes itself active and hides the
 * other. _isChangingMenu stops the other menu's handler from starting its own switch in response.
 */
using System.Collections.ObjectModel;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.ViewModels;
using vCloud.Windows.Displayers.AlsarenDisplayer.ViewModels.Comment;
using vCloud.Windows.Displayers.AlsarenDisplayer.ViewModels.Measure;

namespace vCloud.Windows.Displayers.AlsarenDisplayer.ViewModels.Replay
{
    /// <summary>
    /// 菜单集合
    /// </summary>
    public class MenusViewModel : ViewModel
    {
        /// <summary>
        /// Set while a handler switches the menus, so the IsActiveChanged that this raises on the
        /// other menu falls through to the reset below instead of switching back.
        /// </summary>
        private bool _isChangingMenu;

        /// <summary>
        /// Service弹出菜单集合
        /// </summary>
        public ObservableCollection<ActivableViewModel> OperationMenus { get; private set; }

        /// <summary>
        /// 测量ViewModel
        /// </summary>
        public MeasureViewModel MeasureMenu { get; private set; }

        /// <summary>
        /// 批注ViewModel
        /// </summary>
        public CommentViewModel CommentMenu { get; private set; }

        private bool _clickRightImageToPlayShow;
        public bool ClickRightImageToPlayShow
        {
            get
            { return _clickRightImageToPlayShow;}
            set
            {
                if (_clickRightImageToPlayShow != value)
                {
                    _clickRightImageToPlayShow = value;
                    // Turning this on hides both menus; turning it off does not show them again.
                    if (_clickRightImageToPlayShow)
                    {
                        MeasureMenu.IsVisible = false;
                        CommentMenu.IsVisible = false;
                    }

                    RaisePropertyChanged(() => ClickRightImageToPlayShow);
                }
            }
        }

        /// <summary>
        /// 菜单集合
        /// </summary>
        public MenusViewModel(ViewModel parent)
        {
            // The collection starts disabled, and the menus below start inactive and hidden.
            IsEnabled = false;
            OperationMenus = new ObservableCollection<ActivableViewModel>();

            MeasureMenu = new MeasureViewModel(parent)
            {
                IsActive = false,
                IsVisible = false,
            };

            MeasureMenu.IsActiveChanged += OnMeasureMenuIsActiveChanged;

            CommentMenu = new CommentViewModel
            {
                IsActive = false,
                IsVisible = false,
            };

            CommentMenu.IsActiveChanged += OnIsActiveCommentMenuChanged;

            OperationMenus.Add(MeasureMenu);

            OperationMenus.Add(CommentMenu);
        }

        private void OnIsActiveCommentMenuChanged(object sender, System.EventArgs eventArgs)
        {
            // The handler does not look at the new value. Any change of the comment menu's
            // IsActive outside a switch in progress ends with the comment menu active and the
            // measure menu inactive and hidden.
            if (!_isChangingMenu)
            {
                _isChangingMenu = true;
                MeasureMenu.IsActive = false;
                CommentMenu.IsActive = true;
                MeasureMenu.IsVisible = false;
            }

            _isChangingMenu = false;
        }

        private void OnMeasureMenuIsActiveChanged(object sender, System.EventArgs eventArgs)
        {
            // Same switch in the other direction: the comment menu is deactivated and hidden,
            // while the measure menu is set active.
            if (!_isChangingMenu)
            {
                _isChangingMenu = true;
                CommentMenu.IsActive = false;
                MeasureMenu.IsActive = true;
                
                CommentMenu.IsVisible = false;
            }

            _isChangingMenu = false;
        }
    }
}
