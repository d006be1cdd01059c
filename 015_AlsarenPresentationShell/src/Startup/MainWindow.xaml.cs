using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Alsaren.Controls.Interfaces;
using Alsaren.ExtendVideoOutput;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.DataTypes;
using Alsaren.Infrastructure.Interfaces;
using Alsaren.Models.Base;
using Alsaren.Modules.ClipboardModule;
using Alsaren.Modules.ClipboardModule.View;
using Alsaren.Modules.Common.ViewModels;
using Alsaren.Modules.MeasureModule;
using Alsaren.Modules.MeasureModule.View;
using Alsaren.Modules.RenderModule.View.Containers.Common;
using Alsaren.Modules.SoftKeyboardModule;
using Alsaren.Presentation.Shell.ExtendVideoOutput;
using Alsaren.Presentation.Shell.SoftKeyboardModule;
using Alsaren.Modules.StatusInfoModule.View.ViewModels;

namespace Alsaren.Presentation.Shell.Startup
{
    /// <summary>
    /// The workstation's window: the main monitor (shown after logon) and the touch screen, where
    /// the UI service's windows are shown one at a time, the top of its stack. Windows are
    /// switched at once (no animation).
    /// </summary>
    public partial class MainWindow : IAnimationSupport
    {
        public MainWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Before logon: the status bar over the scan image's layout (it takes the operator's name
        /// from the logon, the patient and exam from the running exam), with the clipboard's
        /// asynchronous store when there is one, and the status line.
        /// </summary>
        public void ShowStatusbar()
        {
            Statusbar.DataContext = new StatusbarViewModel(ServiceManager.Instance.GetService<IProbeManager>().ScanImage.LayoutSchema,
                ClipImageFileOperator.ReplayController);
            GestationalAge.SetBinding(TextBlock.TextProperty, new Binding("CurrentExam.OBInfo.GestationalAge")
            {
                Converter = new RelayoutControl.ObInfoToDisplayConverter(),
                FallbackValue = string.Empty
            });
            StatusText.DataContext = ServiceManager.Instance.GetService<IStatusInfoDisplay>();
        }

        /// <summary>
        /// After logon: the main monitor, its image area and title bar over the scan image, the measure results over the
        /// image, the clipboard's images beside it, the extended video output, which mirrors the bars, the scan image's info groups and the results,
        /// and the clipboard's snapshot templates.
        /// </summary>
        public void ShowWorkstation()
        {
            var probeManager = ServiceManager.Instance.GetService<IProbeManager>();
            var scanImage = probeManager.ScanImage;
            var scanImageViewModel = new ScanImageViewModel(true);
            scanImageViewModel.Initialize(probeManager);
            scanImageViewModel.IsActive = true;
            ScanImage.DataContext = scanImageViewModel;
            var titlebar = new TitlebarViewModel(scanImage);
            Titlebar.DataContext = titlebar;
            var results = new ResultWindowVM(ServiceManager.Instance.GetService<IMeasureService>());
            Results.DataContext = results;
            ClipboardList.DataContext = new ClipboardViewModel();
            MainMonitor.Visibility = Visibility.Visible;
            var statusbar = (StatusbarViewModel)Statusbar.DataContext;
            var infoDisplay = new InfoWindowViewModel(scanImage);
            ExtendVideoOutputManager.Initialize(titlebar, statusbar, infoDisplay, ScanImage, results.Results);
            // The clipboard's snapshots, once the main monitor is laid out (their bitmaps take its sizes): the print
            // template (the main monitor's size), the full-size image template (the scan image's size at each
            // snapshot), both over the bars, info and results shown here, and the image itself.
            UpdateLayout();
            Func<Int32Size, RelayoutControl> template = size =>
            {
                var relayout = new RelayoutControl(probeManager, size, int.MaxValue, int.MaxValue);
                relayout.Initialize(titlebar, statusbar, infoDisplay, results.Results);
                return relayout;
            };
            ServiceManager.Instance.GetService<IClipboardService>().RegisterImageProviderElement(
                template(new Int32Size((int)MainMonitor.ActualWidth, (int)MainMonitor.ActualHeight)), template(Int32Size.Empty), ScanImage, null);
        }

        /// <summary>
        /// The soft keyboard (015 KeyboardWindow): it slides up over this window's bottom when a text
        /// field takes the focus (SoftKeyboard.Show), and down when it is hidden.
        /// </summary>
        public void CreateSoftKeyboard()
        {
            UpdateLayout();
            var area = (FrameworkElement)Content;
            var topLeft = PresentationSource.FromVisual(this).CompositionTarget.TransformFromDevice.Transform(area.PointToScreen(new Point()));
            SoftKeyboard.Instance.SoftKeyboardWindow = new KeyboardWindow(new Rect(topLeft, area.RenderSize), SoftKeyboardRoom);
        }

        #region IAnimationSupport

        public bool EnableAnimation { get; set; }

        public void ShowUiAnimation(FrameworkElement oldUi, FrameworkElement newUi, Action onAnimationDone = null)
        {
            ShowOnTouchScreen(newUi, onAnimationDone);
        }

        /// <summary>
        /// oldUi is the window under the closed one (newUi), now on top.
        /// </summary>
        public void HideUiAnimation(IWindow oldUi, IWindow newUi, Action onAnimationDone)
        {
            ShowOnTouchScreen(oldUi as FrameworkElement, onAnimationDone);
        }

        public void BackToTargetWindow(FrameworkElement target, Action onAnimationDone = null)
        {
            ShowOnTouchScreen(target, onAnimationDone);
        }

        /// <summary>
        /// Scrolls the panel's scroll viewer to the left edge of the target panel.
        /// </summary>
        public void ShowPanelAnimation(IScrollViewer scrollViewer, IWindow targetWindow, Action onAnimationDone)
        {
            var content = ((ScrollViewer)scrollViewer).Content as UIElement;
            var target = targetWindow as UIElement;
            if (content != null && target != null)
            {
                scrollViewer.ScrollToHorizontalOffset(target.TranslatePoint(new Point(), content).X);
            }
            if (onAnimationDone != null)
            {
                onAnimationDone();
            }
        }

        public void AddNewWindow(IWindow newUi)
        {
        }

        public void DeleteWindow(IWindow window)
        {
        }

        private void ShowOnTouchScreen(FrameworkElement window, Action onAnimationDone)
        {
            TouchScreen.Content = window;
            if (onAnimationDone != null)
            {
                onAnimationDone();
            }
        }

        #endregion
    }
}
