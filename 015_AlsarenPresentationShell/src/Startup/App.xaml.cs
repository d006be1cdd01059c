using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using Alsaren.Controls.Interfaces;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.DataTypes;
using Alsaren.Infrastructure.Enums;
using Alsaren.Infrastructure.Interfaces;
using Alsaren.Infrastructure.Services;
using Alsaren.Infrastructure.ViewModels.RedefineViewModels;
using Alsaren.Modules.BodyPatternModule;
using Alsaren.Modules.ClipboardModule;
using Alsaren.Modules.Dicom;
using Alsaren.Modules.ExamInfoModule.ExtraRunExam;
using Alsaren.Modules.PrintModule;
using Alsaren.Modules.SimpleUIModule.View;
using Alsaren.Models.Base;
using Alsaren.Presentation.Shell.Logon;
using Alsaren.Presentation.Shell.TouchPanelModule;
using Alsaren.Presentation.ViewModels.TouchPanel.Zoom;
using Alsaren.Services.InputServices;
using Alsaren.Services.MessageService;
using Alsaren.Services.StorageVolumeService;
using Alsaren.Services.SystemServices;
using Alsaren.Services.UIService;
using Alsaren.Services.UIService.ViewModels;
using UtilityService;

namespace Alsaren.Presentation.Shell.Startup
{
    /// <summary>
    /// The workstation program: starts the services (Bootstrapper), holds a refused licence,
    /// shows the touch panel (the touch screen's root), logs on (the window of key "LoginWindow"
    /// over it) and, once a user is logged on, shows the main window's workstation.
    /// </summary>
    public partial class App
    {
        private Bootstrapper _bootstrapper;
        private MainWindow _mainWindow;

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            ServiceManager.AssignMainDispatcher();
            ServiceManager.AssignMainThreadId(Thread.CurrentThread.ManagedThreadId);

            _bootstrapper = new Bootstrapper(AppDomain.CurrentDomain.BaseDirectory);
            _bootstrapper.Start(WpfServices());
            _bootstrapper.ImageStorage.CaptureSource = new MainMonitorSnapshot(_mainWindow.MainMonitor);

            // A refused licence goes to the licence window before anything is started; the program
            // ends unless the licence then holds (a machine trial started or continued there).
            if (!_bootstrapper.LicenceValid)
            {
                Logger.WriteLineError("The product's licence is refused.");
                new LicenseWindow().ShowDialog();
                if (!_bootstrapper.LicenceValid)
                {
                    Shutdown();
                    return;
                }
            }

            _bootstrapper.PostInitialize();
            var uiService = ServiceManager.Instance.GetService<IUiService>();
            uiService.CacheWindows();

            MainWindow = _mainWindow;
            _mainWindow.ShowStatusbar();
            _mainWindow.Show();
            _mainWindow.CreateSoftKeyboard();
            WatchInput();

            uiService.ShowUi(CreateTouchPanel());
            uiService.UserLogon += OnUserLogon;
            uiService.ShowUi(uiService.CreateWindow("LoginWindow"));
        }

        protected override void OnExit(ExitEventArgs e)
        {
            var printService = ServiceManager.Instance == null ? null : ServiceManager.Instance.GetService<IPrintService>();
            if (printService != null)
            {
                printService.Terminate();
            }
            base.OnExit(e);
        }

        private void OnUserLogon(object sender, EventArgs e)
        {
            ((IUiService)sender).UserLogon -= OnUserLogon;
            _mainWindow.ShowWorkstation();
        }

        /// <summary>
        /// The user's input on the program's windows: a key, a click or a touch restarts the idle time
        /// after which a live image freezes, and the text typed outside a text field goes to the bar
        /// code reader's input (the reader types the code it scans, then Enter).
        /// </summary>
        private static void WatchInput()
        {
            var powerSaving = (PowerSavingImpl)ServiceManager.Instance.GetService<IPowerSaving>();
            InputManager.Current.PreProcessInput += (sender, e) =>
            {
                var input = e.StagingItem.Input;
                if (input is KeyEventArgs || input is MouseButtonEventArgs || input is TouchEventArgs)
                {
                    powerSaving.RestartAutoFreezeTime();
                }
            };
            var barCode = new BarCodeTypedInput();
            EventManager.RegisterClassHandler(typeof(Window), UIElement.PreviewTextInputEvent, new TextCompositionEventHandler((sender, e) =>
            {
                if (!(e.OriginalSource is TextBoxBase) && !(e.OriginalSource is PasswordBox))
                {
                    barCode.Type(e.Text);
                }
            }));
        }

        /// <summary>
        /// The touch panel (the first window shown, the one the UI service falls back to): its view
        /// models with the 3D/4D pages (the 4D factory's), the zoom page (over every mode), the replayed
        /// 3D/4D volume's page (its tab from the 4D replay tab generator) and the simple UI's pages, over
        /// the probe manager, active from the start.
        /// </summary>
        private static IWindow CreateTouchPanel()
        {
            var touchPanelFactory = new FourD.SimpleUiFourDTouchPanelFactory();
            var touchPanelViewModels = touchPanelFactory.CreateTouchPanelViewModel();
            touchPanelViewModels.RegisterModeViewModelProvider(new ZoomPanelViewModelProvider());
            touchPanelViewModels.RegisterModeViewModelProvider(new Alsaren.Modules.FourD.View.Replay.D3D4ViewModelProvider());
            foreach (var provider in SimpleUiHelper.GenerateModeViewModelProviders())
            {
                touchPanelViewModels.RegisterModeViewModelProvider(provider);
            }
            touchPanelViewModels.Initialize(ServiceManager.Instance.GetService<IProbeManager>());
            touchPanelViewModels.OnPostInitialized();
            touchPanelViewModels.IsActive = true;

            var touchPanel = touchPanelFactory.CreateTouchPanel();
            touchPanel.RegisterTabGenerator(new FourD.Replay.D3D4TabGenerator());
            touchPanel.DataContext = touchPanelViewModels;
            return touchPanel;
        }

        /// <summary>
        /// The services whose classes hold WPF or printing types: the windows' services (019),
        /// the main window as the touch screen's host (and its maximized state), and the devices' and modules' services that
        /// keep a window, a WPF timer, a print queue or the hard keyboard's HID link, and the host
        /// (which shuts the application down).
        /// </summary>
        private IEnumerable<ServiceRegistration> WpfServices()
        {
            return new List<ServiceRegistration>
            {
                new ServiceRegistration(() => new UiServiceImpl(), typeof(IUiService)),
                new ServiceRegistration(() => new MessageBoxServiceImpl(CreateMessageBoxWindow, CreateMultiChoiceWindow,
                    CreateMessageBoxWindowEx, CreateActionMessageBoxWindow), typeof(IMessageBoxService)),
                new ServiceRegistration(() => new WizardServiceImpl(CreateWizardWindow), typeof(IWizardManager)),
                new ServiceRegistration(() => new VTissueWindowServiceImpl(CreateVTissueWindow), typeof(IVTissueWindowService)),
                new ServiceRegistration(() => _mainWindow = new MainWindow(), typeof(IAnimationSupport)),
                new ServiceRegistration(() => new MainWindowManager(_mainWindow), typeof(IMainWindowManager)),
                new ServiceRegistration(() => new HostManager(), typeof(IHostManager)),
                new ServiceRegistration(() => new PowerManagerImpl(), typeof(IPowerManager)),
                new ServiceRegistration(() => new HardkeyboardServiceImpl(), typeof(IHardkeyboardService), typeof(ICursorService)),
                new ServiceRegistration(() => new DeviceManagerImpl(), typeof(IDeviceManager)),
                new ServiceRegistration(() => new ClipboardServiceImpl(), typeof(IClipboardService)),
                new ServiceRegistration(() => new DicomServiceImpl(), typeof(IDicomService)),
                new ServiceRegistration(() => new BodyPatternServiceImpl(), typeof(IBodyPatternService)),
            };
        }

        #region The services' dialogs

        private static Window CreateServiceWindow(Window owner, Func<Window, object> createViewModel)
        {
            var window = new Window
            {
                SizeToContent = SizeToContent.WidthAndHeight,
                ResizeMode = ResizeMode.NoResize,
                WindowStartupLocation = owner != null ? WindowStartupLocation.CenterOwner : WindowStartupLocation.CenterScreen,
                ShowInTaskbar = false
            };
            if (owner != null && owner.IsVisible)
            {
                window.Owner = owner;
            }
            var viewModel = createViewModel(window);
            window.DataContext = viewModel;
            window.Content = viewModel;
            window.SetBinding(Window.TitleProperty, "Title");
            return window;
        }

        private static Window CreateMessageBoxWindow(string title, string info, MessageBoxButtonEnum buttonType, Window owner)
        {
            return CreateServiceWindow(owner, window => new MessageBoxViewModel(title, info, buttonType, window));
        }

        private static Window CreateMultiChoiceWindow(string title, string info, ChoicesViewModel<SelectionItem> choices, bool cancelVisible)
        {
            return CreateServiceWindow(ServiceManager.Instance.GetService<IUiService>().OwnerWindow,
                window => new ChoiceMessageBoxViewModel(title, info, choices, window, cancelVisible));
        }

        /// <summary>
        /// The content is shown with the template of key contentTemplate, the buttons with the
        /// template of key commandTemplate (the plain buttons when there is none).
        /// </summary>
        private static Window CreateMessageBoxWindowEx(string title, object content, string contentTemplate, string commandTemplate,
            Brush background, MessageBoxButtonEnum buttonType, Window owner)
        {
            var window = CreateServiceWindow(owner, w => new MessageBoxViewModel(title, null, buttonType, w));
            var viewModel = (MessageBoxViewModel)window.DataContext;
            var panel = new StackPanel { Margin = new Thickness(16) };
            panel.Children.Add(new ContentPresenter
            {
                Content = content,
                ContentTemplate = contentTemplate == null ? null : Current.TryFindResource(contentTemplate) as DataTemplate
            });
            var commands = new ItemsControl { ItemsSource = viewModel.Commands, Style = (Style)Current.FindResource("CommandBar") };
            var commandItemTemplate = commandTemplate == null ? null : Current.TryFindResource(commandTemplate) as DataTemplate;
            if (commandItemTemplate != null)
            {
                commands.ItemTemplate = commandItemTemplate;
            }
            panel.Children.Add(commands);
            window.Content = panel;
            if (background != null)
            {
                window.Background = background;
            }
            return window;
        }

        private static Window CreateActionMessageBoxWindow(IActionMessageBoxController controller, Window owner)
        {
            return CreateServiceWindow(owner, window => new ActionMessageBoxViewModel(controller, window));
        }

        /// <summary>
        /// The wizard's view model follows the service while its window is open.
        /// </summary>
        private static Window CreateWizardWindow(WizardServiceImpl wizardService)
        {
            var window = CreateServiceWindow(ServiceManager.Instance.GetService<IUiService>().OwnerWindow,
                w => new WizardViewModel(wizardService));
            var viewModel = (WizardViewModel)window.DataContext;
            window.Loaded += (sender, e) => viewModel.IsActive = true;
            window.Closed += (sender, e) => viewModel.IsActive = false;
            return window;
        }

        private static Window CreateVTissueWindow(VTissueWindowServiceImpl vTissueWindowService)
        {
            var window = CreateServiceWindow(null, w => new VTissueViewModel(vTissueWindowService));
            window.Loaded += ((VTissueViewModel)window.DataContext).OnWindowLoaded;
            return window;
        }

        #endregion
    }
}
