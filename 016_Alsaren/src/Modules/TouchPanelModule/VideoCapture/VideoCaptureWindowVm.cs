/*
 * Backs the touch-panel video capture window: its size, whether the picture is shown, and the
 * label of the show/hide button. Size changes only through the zoom commands, which scale both
 * sides by 1.2 or 0.8 and clamp each side on its own to fixed limits. Visibility and enabled state
 * follow the system setting "VideoInput". That setting is read when the object is built and again
 * each time its BoolParameter raises ValueChanged, and each refresh also brings a hidden picture
 * back. The show/hide command toggles IsPictureShow and switches the button text between the
 * translated "VideoHide" and "VideoShow" keys.
 */
using Alsaren.Infrastructure.Commands;
using Alsaren.Infrastructure.ViewModels;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Services.SystemServices;
using Alsaren.Models.Base;
using Alsaren.Models.Base.Parameters;
using Alsaren.Models.Base.Utilities;
using Alsaren.Infrastructure;
using System;

namespace Alsaren.Modules.TouchPanelModule.VideoCapture
{
    public class VideoCaptureWindowVm : ViewModel
    {
        #region 成员变量

        /// <summary>
        /// Starting size; the zoom commands compute from these backing fields.
        /// </summary>
        private double _width = 420; 
        private double _height = 300;

        /// <summary>
        /// Bounds used only by the zoom commands; assigning Width or Height directly is not
        /// clamped.
        /// </summary>
        private const double MaxWidth = 768, MaxHeight = 576, MinWidth = 100, MinHeight = 80;
        private  bool _isPictureShow;
        private string _buttonText;
        #endregion

        #region 属性

        public double Width
        {
            get { return _width; }

            set
            {
                // Changes within 1e-6 count as equal and raise no notification, so repeating a
                // clamp at a limit stays silent.
                if (!NumericTools.AlmostEquals(_width, value, 1e-6))
                {
                    _width = value;
                    RaisePropertyChanged("Width");
                }
            }
        }
        public double Height
        {
            get { return _height; }
            set
            {
                if (!NumericTools.AlmostEquals(_height, value, 1e-6))
                {
                    _height = value;
                    RaisePropertyChanged("Height");
                }
            }
        }

        public bool IsPictureShow
        {
            get
            {
                return  _isPictureShow;
            }
            set
            {
                if (_isPictureShow == value) return;
                _isPictureShow = value;
                RaisePropertyChanged("IsPictureShow");
            }
        }
        public string ButtonText
        {
            get
            {
                return _buttonText;
            }
            set
            {
                if (_buttonText == value) return;
                _buttonText = value;
                RaisePropertyChanged("ButtonText");
            }
        }
        public ButtonCommand ShowHideCommand { get; private set; }
        public ButtonCommand ZoomInCommand { get; private set; }
        public ButtonCommand ZoomOutCommand { get; private set; }

        #endregion

        #region 构造函数

        public VideoCaptureWindowVm()
        {
            // Fields are set directly here: the picture starts shown, so the button offers to hide
            // it.
            _buttonText = TranslateHelper.Translate("VideoHide", true, false);
            _isPictureShow = true;
            ShowHideCommand = new ButtonCommand("ShowHideCommand", OnShowHidePicture);
            ZoomInCommand = new ButtonCommand("ZoomInCommand", OnZoomIn);
            ZoomOutCommand = new ButtonCommand("ZoomOutCommand", OnZoomOut);
            var manager = ServiceManager.Instance.GetService<ISystemSettingManager>();
            var parameter = manager.Parameters["VideoInput"] as BoolParameter;
            // Subscribes only when the setting exists as a BoolParameter; otherwise the state is
            // just set once below.
            if (parameter != null) parameter.ValueChanged += OnUpdateState;
            // Initial sync with the setting; null sender and empty args, since the handler ignores
            // both.
            OnUpdateState(null, EventArgs.Empty);
        }

        #endregion

        #region 方法

        private void OnZoomOut(object obj)
        {
            // Each side is clamped separately. For example, from 420x300 six zoom-outs give
            // 110.1x80, because height reaches 78.6 and is raised to 80 first, so the aspect ratio
            // can drift at the limits.
            Width = _width * 0.8 < MinWidth ? MinWidth : _width * 0.8;
            Height = _height * 0.8 < MinHeight ? MinHeight : _height * 0.8;
        }

        private void OnZoomIn(object obj)
        {
            // From 420x300 the steps are 504x360, 604.8x432, 725.76x518.4, then 768x576, because
            // 870.9 and 622.1 exceed the maximums.
            Width = _width * 1.2 > MaxWidth ? MaxWidth : _width * 1.2;
            Height = _height * 1.2 > MaxHeight ? MaxHeight : _height * 1.2;
        }
        /// <summary>
        /// 参数发生改变
        /// </summary>
        private void OnUpdateState(object sender, EventArgs e)
        {
            var manager = ServiceManager.Instance.GetService<ISystemSettingManager>();
            var parameter = manager.Parameters["VideoInput"] as BoolParameter;
            // A missing or non-bool setting hides and disables the window.
            IsVisible = IsEnabled = parameter != null && parameter.Value;
            // Whenever the setting is re-read, a hidden picture is shown again and the label is
            // reset to match.
            if (IsPictureShow) return;
            IsPictureShow = true;
            ButtonText = TranslateHelper.Translate("VideoHide", true, false);
        }
        /// <summary>
        /// 按下Hide按键触发事件
        /// </summary>
        private void OnShowHidePicture(object obj)
        {
            if (IsPictureShow)
            {
                IsPictureShow = false;
                ButtonText = TranslateHelper.Translate("VideoShow", true, false); 
            }else
            {
                IsPictureShow = true;
                ButtonText = TranslateHelper.Translate("VideoHide", true, false); 
            }
        }

        #endregion
    }
}
