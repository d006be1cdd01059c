/*
 * Composes the carotid 3D panel from child view models and switches between the browser-based 3D
 * view and the embedded model view when the measure image manager reports a display mode change.
 * For the two known modes the handler shows exactly one of the two views. In embedded mode it
 * reloads annotation comments from the parsed surface file and preselects the intima detection
 * tool for AI clips. The subscription made in the constructor is removed in DoDispose.
 */
using System.Linq;
using vCloud.Windows.Displayers.CarotidDisplayer.Manager;
using vCloud.Windows.Displayers.CarotidDisplayer.ViewModels.Measure.Tools;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Carotid;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Page;

namespace vCloud.Windows.Displayers.CarotidDisplayer.ViewModels
{
    /// <summary>
    /// 颈动脉 - 浏览器3D和嵌入模型3D 视图模型
    /// </summary>
    public class Carotid3DDisplayPanelViewModel : ViewModel, ICarotid3DDisplayPanelViewModel
    {
        private readonly IMeasureImageManager _measureImageManager;
        private readonly IParse3DModelManager _parse3DModelManager;

        /// <summary>
        /// 3D菜单模型
        /// </summary>
        public Carotid3DMenusViewModel Menus { get; }

        /// <summary>
        /// 3D操作界面模型
        /// </summary>
        public MeasureOperatorButtonViewModel OperatorButtonViewModel { get; }

        /// <summary>
        /// 颈动脉注释模型
        /// </summary>
        public CarotidAreaViewModel CarotidAreaViewModel { get; }
        /// <summary>
        /// 浏览器展示模型
        /// </summary>
        public Free3DWebDisplayViewModel Free3DWebViewModel { get; }

        public Carotid3DDisplayPanelViewModel()
        {
            // CarotidAreaViewModel is created first because the menus are built from its
            // AnnotationAreaViewModel; the area starts hidden until a Minear mode change arrives.
            CarotidAreaViewModel = new CarotidAreaViewModel();
            Menus = new Carotid3DMenusViewModel(CarotidAreaViewModel.AnnotationAreaViewModel);
            Free3DWebViewModel = new Free3DWebDisplayViewModel();
            OperatorButtonViewModel = new MeasureOperatorButtonViewModel();
            _parse3DModelManager = AppManager.Instance.GetManager<IParse3DModelManager>();
            _measureImageManager = AppManager.Instance.GetManager<IMeasureImageManager>();
            _measureImageManager.DisplayModeChanged += OnMeasureDisplayModeChanged;
            CarotidAreaViewModel.IsVisible = false;
        }

        /// <summary>
        /// 测量显示模式（浏览器3D模式或嵌入模型3D模式）切换
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnMeasureDisplayModeChanged(object sender, DisplayModeArgs e)
        {
            DisplayMode mode = e.DisplayMode;
            // Any mode other than WebMinePrince and Minear hides both views.
            Free3DWebViewModel.IsVisible = mode == DisplayMode.WebMinePrince;
            CarotidAreaViewModel.IsVisible = mode == DisplayMode.Minear;

            if (mode == DisplayMode.Minear)
            {
                // Requires the parse manager to hold a SurfaceFile at this point.
                Menus.CommentMenu.LoadComments(_parse3DModelManager.SurfaceFile.PhysicalData);
                if (e.IsAiClip)
                {
                    // Matches the exact runtime type, so a subclass of
                    // IntimaDetectionItemViewModel would not be picked. If none matches,
                    // FirstOrDefault leaves the selection null, the same as for a non-AI clip.
                    Menus.MeasureMenu.SelectedMeasureItem = Menus.MeasureMenu.MeasureItems.FirstOrDefault(
                        m => m.GetType() == typeof(IntimaDetectionItemViewModel));
                }
                else
                    Menus.MeasureMenu.SelectedMeasureItem = null;
            }
        }
        protected override void DoDispose()
        {
            // Without this, the manager's event would keep a reference to this view model and keep
            // calling the handler after disposal.
            _measureImageManager.DisplayModeChanged -= OnMeasureDisplayModeChanged;
        }
    }
}
