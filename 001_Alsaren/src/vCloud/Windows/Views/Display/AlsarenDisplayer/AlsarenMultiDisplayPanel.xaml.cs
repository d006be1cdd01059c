/*
 * Sets up a display panel with measurement, image-adjuster and player areas around a central
 * display area. The constructor runs Initialize first, which registers the services into
 * ServiceManager and merges the theme dictionaries into the application resources. It then builds
 * the view model, sets it as DataContext and loads the XAML. Full-screen mode stretches the
 * display area over the whole grid and hides the side areas. RenderMeasureArea decides from the
 * selected exam's data source whether the measure and adjuster areas show, and does nothing while
 * full screen is on. The score text boxes copy their text into the score page view model.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Alsaren.IUS.Common.Log;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Services;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Infrastructure.ViewModels;
using Alsaren.Mode.Interfaces.ProbeAndApplications;
using Alsaren.Models.Base;
using Alsaren.Modules.ClipboardModule;
using Alsaren.Modules.CommentModule;
using Alsaren.Modules.ExamInfoModule;
using Alsaren.Modules.MeasureModule;
using Alsaren.Modules.RenderModule;
using Alsaren.Modules.SequenceModule;
using Alsaren.Services.MessageService;
using Alsaren.Services.ServiceManagerImpl;
using Alsaren.Services.SystemServices;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using vCloud.Windows.Displayers.AlsarenDisplayer;
using vCloud.Windows.Displayers.AlsarenDisplayer.Services;
using vCloud.Windows.Displayers.AlsarenDisplayer.Services.ImageProcessors;
using vCloud.Windows.Displayers.AlsarenDisplayer.Utilities;
using vCloud.Windows.Displayers.AlsarenDisplayer.ViewModels;
using vCloud.Windows.Helpers;
using vCloud.Windows.Resources.AlsarenDisplayer;
using Alsaren.Infrastructure.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Logger = Alsaren.IUS.Common.Log.Logger;
using AdornerConfiguration = vCloud.Windows.Displayers.AlsarenDisplayer.AdornerConfiguration;

namespace vCloud.Windows.Views.Display.AlsarenDisplayer
{
    /// <summary>
    ///     Interaction logic for AlsarenMultiDisplayPanel.xaml
    /// </summary>
    public partial class AlsarenMultiDisplayPanel : UserControl
    {
        /// <summary>
        /// Created once in the constructor and used as DataContext; IsActive, IsVisible and the
        /// score handlers all read or write through it.
        /// </summary>
        private readonly MultiDisplayPanelViewModel _mainModel;

        public bool IsActive
        {
            get => _mainModel.IsActive;
            set => _mainModel.IsActive = value;
        }

        /// <summary>
        /// Declares its own IsVisible, which hides the inherited UIElement.IsVisible: code that
        /// holds the panel by this type gets the view model's flag through the cast, while code
        /// that holds it as a UIElement gets the WPF value.
        /// </summary>
        public bool IsVisible
        {
            get => ((ViewModel)_mainModel).IsVisible;
            set => ((ViewModel)_mainModel).IsVisible = value;
        }

        public AlsarenMultiDisplayPanel()
        {
            // Runs first, so the services and merged theme dictionaries exist before the view
            // model is built and the XAML is loaded.
            Initialize();

            _mainModel = new MultiDisplayPanelViewModel
            {
                IsActive = true
            };
            // Set before InitializeComponent so the XAML bindings find the model as soon as they
            // are created.
            DataContext = _mainModel;

            InitializeComponent();

            // Read only once, here; later changes to IsShareCommandVisible do not update the
            // button from this class.
            ShareButton.Visibility = _mainModel.IsShareCommandVisible ? Visibility.Visible : Visibility.Collapsed;

            // The registered template shares this panel's view model as its DataContext.
            ImageStorager.Instance.Register(ImageCategories.ScanImage,
                new ImageTemplate
                {
                    DataContext = DataContext
                });

            // In carotid mode the display area takes columns 0 and 1, the same placement
            // ExitFullScreen gives it in that mode.
            if (OemHelper.IsCarotid)
            {
                ShareButton.Visibility = Visibility.Collapsed;
                MeasureGrid.Visibility = Visibility.Collapsed;
                DisplayArea.SetValue(Grid.ColumnProperty, 0);
                DisplayArea.SetValue(Grid.ColumnSpanProperty, 2);
            }
            // Every change of the selected exam record re-evaluates the measure area through
            // RenderMeasureArea.
            AppManager.Instance.GetManager<IExamRecordManager>().SelectedExamRecordChanged += OnSelectExamRecordChanged;
        }

        private void OnSelectExamRecordChanged(object sender, System.EventArgs e)
        {
            RenderMeasureArea();
        }

        /// <summary>
        /// All steps share one try block, so an exception at any step logs and skips every
        /// registration after it; the constructor still goes on.
        /// </summary>
        private void Initialize()
        {
            // Load the assemblies from current directory into the application domain
            // The workstation's shell is built into its one assembly, Alsaren.
            System.Reflection.Assembly.Load("Alsaren");

            try
            {
                // Register ServiceManager
                if (ServiceManager.Instance == null)
                {
                    // An existing manager is kept, and the registrations below are still made on
                    // it.
                    ServiceManager.SetServiceManager(new ServiceManagerImpl());
                }

                // Register ResourceManager
                ResourceManager.Initialize(new LorvizoResourceManager());

                // Get language from settings
                string language = AppManager.Instance.GetManager<ISystemManager>().GetValue("Language", (string)null);
                // Initialize TranslatorHelper
                TranslateHelper.Initialize(language);

                // Add theme resources
                LoadLayoutAndThemesForMeasure();
                // 注册默认的Dispatcher
                ServiceManager.AssignMainDispatcher();
                // Register
                ServiceManager.Instance.RegisterService(typeof(IImageProcessorManager), new ImageProcessorManager());
                // Receives the same language string that was passed to TranslateHelper.
                ServiceManager.Instance.RegisterService(typeof(ISystemSettingManager),
                   new LorvizoSystemSettingManager(language));
                ServiceManager.Instance.RegisterService(typeof(IRunningExam), new LorvizoRunningExam());
                ServiceManager.Instance.RegisterService(typeof(ISequenceManager), new SequenceManagerImpl());
                // The render service's cursor layer takes its task manager from this factory.
                ServiceManager.Instance.RegisterService(typeof(UtilityService.ITaskManagerFactory), UtilityService.TaskManagerFactory.Instance);
                ServiceManager.Instance.RegisterService(typeof(IRenderService), new RdRenderServiceImpl());
                ServiceManager.Instance.RegisterService(typeof(IClipboardService), new LorvizoClipboardService());
                ServiceManager.Instance.RegisterService(typeof(IPathManager), new PathManager());
                ServiceManager.Instance.RegisterService(typeof(ICommentManager), new LorvizoCommentManager());
                // The probe manager is sized with the view model's MaxPageSize constant.
                ServiceManager.Instance.RegisterService(typeof(IProbeManager),
                    new Displayers.AlsarenDisplayer.Models.Probes.LorvizoProbeManager(MultiDisplayPanelViewModel.MaxPageSize));
                ServiceManager.Instance.RegisterService(typeof(IUiService), new LorvizoUiService());
                ServiceManager.Instance.RegisterService(typeof(IMessageBoxService), new LorvizoMessageBoxService());
                ServiceManager.Instance.RegisterService(typeof(ILicenseManager),new LorvizoLicenseManager());

                // Load Configurations
                AdornerConfiguration.LoadConfiguration();

                // 默认显示辅助线，以及允许辅助线移动
                var renderService = ServiceManager.Instance.GetService<IRenderService>();
                // The render service is fetched back from ServiceManager right after its
                // registration; auxiliary lines are shown and made movable in both directions.
                renderService.AuxiliaryLineLayer.IsVisible = true;
                renderService.AuxiliaryLineLayer.AuxiliaryLineHorizontalMoveable = true;
                renderService.AuxiliaryLineLayer.AuxiliaryLineVerticalMoveable = true;
                ((ServiceManagerImpl)ServiceManager.Instance).PostInitialize();

                // Registered after PostInitialize, unlike the services above.
                ServiceManager.Instance.RegisterService(typeof(IMeasureService), new LorvizoMeasureService());
            }
            catch (Exception ex)
            {
                // The exception is logged and swallowed rather than rethrown.
                Logger.WriteLineError(string.Format("Initialize US assemblies exception:{0}", ex));
            }
        }

        private void LoadLayoutAndThemesForMeasure()
        {
            // shortName is the first comma-separated part of the calling assembly's full name, its
            // simple name, which forms the pack-style "/name;component/..." paths below.
            using (new Performance("LoadLayoutAndThemesForMeasure"))
            {
                // Get text name
                string shortName = System.Reflection.Assembly.GetCallingAssembly().FullName.Split(',').First();

                // Fourteen theme names; each becomes one merged dictionary, added in this order.
                string[] themes =
                    {
                        "Common", "Panel", "TextElement", "Button", "ComboBox", "Calendar", "Grouped", "ListBox",
                        "Measure", "Measure.Results", "Measure.WorkSheet", "ToggleButton", "ImageAdjuster",
                        "CinePlayer"
                    };
                foreach (string theme in themes)
                {
                    // For theme "Measure.Results" this gives
                    // "/{shortName};component/Resources/AlsarenDisplayer/Themes.Measure.Results.xaml".
                    string path =
                        $"/{shortName};component/Resources/AlsarenDisplayer/Themes.{theme}.xaml";
                    // A file that fails to load is logged inside AddResourceDictionary and
                    // skipped, so the remaining themes still load.
                    AddResourceDictionary(Application.Current.Resources.MergedDictionaries, path);
                }
                // Added last; WPF searches merged dictionaries from the last added backwards, so
                // on a duplicate key this dictionary wins.
                AddResourceDictionary(Application.Current.Resources.MergedDictionaries,
                    $"/{shortName};component/Resources/AlsarenDisplayer/MeasureAdornerTemplates.xaml");
            }
        }

        /// <summary>
        /// Does nothing when the collection is null or the path is null or empty; uriKind defaults
        /// to Relative, which the pack-style paths built above need.
        /// </summary>
        private static void AddResourceDictionary(System.Collections.ObjectModel.Collection<ResourceDictionary> mergedDictionaries,
            string resourcePath, UriKind uriKind = UriKind.Relative)
        {
            if (mergedDictionaries != null && !string.IsNullOrEmpty(resourcePath))
            {
                try
                {
                    // Setting Source loads the XAML at once, so load errors are thrown here and a
                    // dictionary that fails is never added.
                    var dict = new ResourceDictionary { Source = new Uri(resourcePath, uriKind) };
                    mergedDictionaries.Add(dict);
                }
                catch (System.IO.IOException)
                {
                    // An IOException is logged as info as a missing file; any other exception is
                    // logged as an error with its details.
                    Logger.WriteLineInfo("ResourceDictionary:" + resourcePath + " not found!");
                }
                catch (Exception ex)
                {
                    Logger.WriteLineError(string.Format("Failed load ResourceDictionary from:{0} ,ex:{1}", resourcePath,
                        ex));
                }
            }
        }

        private void FullScreenButton_Click(object sender, RoutedEventArgs e)
        {
            EnterFullScreen();
        }

        private void DisControl_KeyDown(object sender, KeyEventArgs e)
        {
            // Exits when the event's key states equal the current key states of Escape.
            if (e.KeyStates == Keyboard.GetKeyStates(Key.Escape))
            {
                ExitFullScreen();
            }
        }

        /// <summary>
        /// The layout is a 3x3 grid, the QC column beside it. Full screen stretches the display area
        /// over all three rows and columns.
        /// </summary>
        private void EnterFullScreen()
        {
            // Walks the visual tree up to the hosting window, if there is one.
            AlsarenDisplayWindow win = FindParent<AlsarenDisplayWindow>(this);
            if (win != null)
            {
                // Outside a AlsarenDisplayWindow only the panel layout changes.
                win.ToFullScreenMode();
            }

            // Hide measure menu
            ExitFullScreenButton.Visibility = Visibility.Visible;
            // The side areas are hidden and the display area then spans rows 0–2 and columns 0–2.
            MeasureGrid.Visibility = Visibility.Collapsed;
            TopBarGrid.Visibility = Visibility.Collapsed;
            ImageAdjusterArea.Visibility = Visibility.Collapsed;
            PlayerArea.Visibility = Visibility.Collapsed;
            DisplayArea.SetValue(Grid.ColumnProperty, 0);
            DisplayArea.SetValue(Grid.ColumnSpanProperty, 3);
            DisplayArea.SetValue(Grid.RowProperty, 0);
            DisplayArea.SetValue(Grid.RowSpanProperty, 3);

            // Moves keyboard focus into the display area while in full screen.
            DisplayArea.Focus();
        }

        private void ExitFullScreen()
        {
            AlsarenDisplayWindow win = FindParent<AlsarenDisplayWindow>(this);
            if (win != null)
            {
                win.ToNormalScreenMode();
            }

            // Show measure menu
            MeasureGrid.Visibility = OemHelper.IsCarotid ? Visibility.Collapsed : Visibility.Visible;
            TopBarGrid.Visibility = Visibility.Visible;
            ImageAdjusterArea.Visibility = Visibility.Visible;
            PlayerArea.Visibility = Visibility.Visible;
            // Returns the display area to the centre cell (1,1), or to columns 0 and 1 in carotid mode.
            DisplayArea.SetValue(Grid.ColumnProperty, OemHelper.IsCarotid ? 0 : 1);
            DisplayArea.SetValue(Grid.ColumnSpanProperty, OemHelper.IsCarotid ? 2 : 1);
            DisplayArea.SetValue(Grid.RowProperty, 1);
            DisplayArea.SetValue(Grid.RowSpanProperty, 1);

            // Must be collapsed before RenderMeasureArea, which returns early while this button is
            // visible; otherwise the measure layout would not be reapplied.
            ExitFullScreenButton.Visibility = Visibility.Collapsed;
            RenderMeasureArea();
        }

        /// <summary>  
        /// 在可视化树中,找到第一个符合<see cref="T"/> 类型的父元素  
        /// </summary>  
        /// <typeparam name="T">类型参数</typeparam>  
        /// <param name="child">子元素</param>  
        /// <returns></returns>  
        private static T FindParent<T>(DependencyObject child) where T : DependencyObject
        {
            // A null child gives null; the search starts at the parent, so the child itself is
            // never returned, and null comes back if no ancestor is a T.
            if (child == null)
            {
                return null;
            }
            T parent = null;
            DependencyObject tmpParentElement = VisualTreeHelper.GetParent(child);
            do
            {
                if (tmpParentElement is T)
                {
                    parent = (T)tmpParentElement;
                    break;
                }
                tmpParentElement = VisualTreeHelper.GetParent(tmpParentElement);
            } while (tmpParentElement != null);
            return parent;
        }

        private void ExitFullScreenButton_Click(object sender, RoutedEventArgs e)
        {
            ExitFullScreen();
        }

        /// <summary>
        /// Also raised when an ancestor's visibility changes; when the grid is Visible,
        /// RenderMeasureArea runs on the main dispatcher. If that call collapses the grid, the
        /// handler fires again but stops at this check, so it does not loop.
        /// </summary>
        private void MeasureGrid_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (MeasureGrid.Visibility == Visibility.Visible)
            {
                AppManager.Instance.GetManager<IPlatformManager>().MainDispatcher.Invoke(() =>
                {
                    RenderMeasureArea();
                });
            }
        }

        private void RenderMeasureArea()
        {
            // Lower-cased data source: "Local" becomes "local", which gives false and hides the
            // areas. With no selected record both sides are null, which differs from the strings,
            // so the areas are shown.
            var canShowMeasure = AppManager.Instance.GetManager<IExamRecordManager>().SelectedExamRecord?.ExamDatasource.ToString().ToLower() != "local" &&
                                 AppManager.Instance.GetManager<IExamRecordManager>().SelectedExamRecord?.ExamDatasource.ToString().ToLower() != "forward";
            AppManager.Instance.GetManager<IPlatformManager>().MainDispatcher.Invoke(() =>
            {
                // The full-screen layout is left untouched; ExitFullScreen calls this method again
                // afterwards.
                if (ExitFullScreenButton.Visibility == Visibility.Visible)
                {
                    return;
                }
                // In carotid mode the measure grid stays collapsed whatever the data source is.
                if (!OemHelper.IsCarotid)
                {
                    MeasureGrid.Visibility = canShowMeasure ? Visibility.Visible : Visibility.Collapsed;
                }
                ImageAdjusterArea.Visibility = canShowMeasure ? Visibility.Visible : Visibility.Collapsed;
                // When shown, the first column's MinWidth is 250 and its Width is left as it was;
                // when hidden, both become 0, so the column disappears.
                MainGrid.ColumnDefinitions.FirstOrDefault().MinWidth = canShowMeasure ? 250 : 0;
                if (!canShowMeasure)
                {
                    MainGrid.ColumnDefinitions.FirstOrDefault().Width = new GridLength(0);
                }
            });
        }

        private void ImageSharpness_FocusableChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Copies the box's text into the score only when they differ; it runs when the box's
            // Focusable property changes, not on each keystroke.
            if (_mainModel.ScrorePageViewModel.ImageSharpnessScore != ImageSharpness.Text)
            {
                _mainModel.ScrorePageViewModel.ImageSharpnessScore = ImageSharpness.Text;
            }
        }

        private void ImageMarker_FocusableChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Same check-then-copy for the marker score.
            if (_mainModel.ScrorePageViewModel.ImageMarkerScore != ImageMarker.Text)
            {
                _mainModel.ScrorePageViewModel.ImageMarkerScore = ImageMarker.Text;
            }
        }
        private void ImageBodyMark_FocusableChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Same check-then-copy for the body-mark score.
            if (_mainModel.ScrorePageViewModel.ImageBodyMarkScore != ImageBodyMark.Text)
            {
                _mainModel.ScrorePageViewModel.ImageBodyMarkScore = ImageBodyMark.Text;
            }
        }
        private void CenterImage_FocusableChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Same check-then-copy for the centre-image score.
            if (_mainModel.ScrorePageViewModel.CenterImageScore != CenterImage.Text)
            {
                _mainModel.ScrorePageViewModel.CenterImageScore = CenterImage.Text;
            }
        }
        private void PositiveLesionMeasurement_FocusableChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Same check-then-copy for the positive-lesion measurement score.
            if (_mainModel.ScrorePageViewModel.PositiveLesionMeasurementScore != PositiveLesionMeasurement.Text)
            {
                _mainModel.ScrorePageViewModel.PositiveLesionMeasurementScore = PositiveLesionMeasurement.Text;
            }
        }
    }
}
