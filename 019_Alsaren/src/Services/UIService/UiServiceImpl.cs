/*
 * Keeps a stack of popup windows in _popupWindows, whose last entry is the top UI. It builds
 * windows by reflection from an XML type map read in the constructor, and reuses instances marked
 * cacheable. ShowUi pushes a window, and CloseUi or CancelAllWindow pop windows. Each of these
 * runs its view model callbacks and the IAnimationSupport animation inside
 * IMessageBoxService.DoModalAction. A view model's CloseViewRequested event leads back into
 * CloseUi, and animation and callbacks only run once PostInitialize has supplied animation
 * support. The class also tracks the logon state, the owner window, a scroll viewer and a separate
 * list of registered WPF windows.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Runtime.Remoting;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Xml;
using Alsaren.Controls.Interfaces;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Commands;
using Alsaren.Infrastructure.Enums;
using Alsaren.Infrastructure.Interfaces;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Infrastructure.ViewModels;
using Alsaren.Mode.Interfaces;
using Alsaren.Services.MessageService;

namespace Alsaren.Services.UIService
{
    public class UiServiceImpl : NotificationObject, IUiService, IPostInitialize, IDebugDump
    {
        /// <summary>
        /// Remembered even while ScrollViewer is null, but the scroll mode is pushed to a viewer
        /// only inside the CanScrollTouchContent setter.
        /// </summary>
        private bool _canScrollTouchContent;

        /// <summary>
        /// May be null; the offset getters then report 0 and ScrollToVerticalOffset does nothing.
        /// </summary>
        public IScrollViewer ScrollViewer { get; set; }

        public double HorizontalOffset
        {
            get
            {
                if (ScrollViewer != null)
                {
                    return ScrollViewer.HorizontalOffset;
                }

                return 0;
            }
        }

        public double VerticalOffset
        {
            get
            {
                if (ScrollViewer != null)
                {
                    return ScrollViewer.VerticalOffset;
                }
                return 0;
            }
        }

        public bool CanScrollTouchContent
        {
            get
            {
                return _canScrollTouchContent;
            }
            // Turning scrolling off also disables both scrollbars, while turning it on only sets
            // Absolute and leaves scrollbar visibility as it was.
            set
            {
                _canScrollTouchContent = value;
                if(ScrollViewer != null)
                {
                    if (value)
                    {

                        ScrollViewer.ScrollType = ScrollType.Absolute;
                    }
                    else
                    {
                        ScrollViewer.ScrollType = ScrollType.None;
                        ScrollViewer.HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled;
                        ScrollViewer.VerticalScrollBarVisibility = ScrollBarVisibility.Disabled;
                    }
                }

                // Raised on every set, including when the value did not change.
                RaisePropertyChanged(() => CanScrollTouchContent);
            }
        }

        public void ScrollToVerticalOffset(double offset)
        {
            if (ScrollViewer != null)
            {
                ScrollViewer.ScrollToVerticalOffset(offset);
            }
        }

        public event EventHandler UserLogon;

        private bool _isLogon;

        public bool IsLogon
        {
            get { return _isLogon; }
            // UserLogon fires only on a false-to-true change, so setting true twice raises it once
            // and setting false raises nothing.
            set
            {
                if (_isLogon != value)
                {
                    _isLogon = value;
                    if (_isLogon)
                    {
                        // Copying the delegate to a local keeps the null check and the call on the
                        // same handler list.
                        EventHandler handler = UserLogon;
                        if (handler != null) handler(this, EventArgs.Empty);
                    }
                }
            }
        }


        public string LogonUserName { get; set; }
        public event EventHandler OwnerWindowChanged;
        /// <summary>
        /// Keyed by the TypeKey from the configuration; once a key is stored, CreateWindow hands
        /// back that same instance on every later call.
        /// </summary>
        private readonly Dictionary<string, IWindow> _cachedWindows = new Dictionary<string, IWindow>();
        /// <summary>
        /// Ordered from bottom to top, and the first window pushed onto an empty stack becomes
        /// TouchPanelRoot.
        /// </summary>
        private readonly List<FrameworkElement> _popupWindows = new List<FrameworkElement>();
        private IAnimationSupport _animationSupport;
        /// <summary>
        /// True only while CancelAllWindow cancels windows one by one, so CloseUi then removes them
        /// without running their own hide animation.
        /// </summary>
        private bool _cancelAllWindow;
        private Window _ownerWindow;
        private List<WindowTypeMapItem> _windowTypes;

        /// <summary>
        /// Loading the type map here means a missing configuration file throws
        /// FileNotFoundException and the service cannot be constructed.
        /// </summary>
        public UiServiceImpl()
        {
            LoadWindowTypes();
            _windowList = new List<Window>();
        }

        public event EventHandler TopUiChanged;
        public event EventHandler<WindowEventArgs> WindowCreated;
        public event EventHandler<WindowEventArgs> WindowDestroyed;

        #region IPostInitialize

        /// <summary>
        /// Until this runs, _animationSupport is null: ShowUi only pushes, CloseUi only removes,
        /// and no view model callbacks or TopUiChanged are raised.
        /// </summary>
        void IPostInitialize.PostInitialize()
        {
            _animationSupport = ServiceManager.Instance.GetService<IAnimationSupport>();
        }

        #endregion

        #region IUiService Members

        public FrameworkElement DefaultFocusElementOnMainWindow { get; set; }
        public FrameworkElement DefaultFocusElementOnTouch { get; set; }


        public Window OwnerWindow
        {
            // Falls back to the application main window when no explicit owner is set or it is
            // hidden, and returns null when neither is visible.
            get
            {
                if (_ownerWindow != null && _ownerWindow.IsVisible)
                {
                    return _ownerWindow;
                }

                if (Application.Current != null)
                {
                    var mainWindow = Application.Current.MainWindow;
                    if (mainWindow != null && mainWindow.IsVisible)
                    {
                        return mainWindow;
                    }
                }
                return null;
            }
            set
            {
                // Only an explicit assignment of a different value raises OwnerWindowChanged;
                // falling back to the main window raises nothing.
                if (_ownerWindow != value)
                {
                    _ownerWindow = value;
                    if (OwnerWindowChanged != null)
                    {
                        OwnerWindowChanged(this, EventArgs.Empty);
                    }
                }
            }
        }

        public IWindow Top
        {
            get
            {
                // Null when the stack is empty or when the last element does not implement
                // IWindow.
                if (_popupWindows.Count > 0)
                {
                    return _popupWindows[_popupWindows.Count - 1] as IWindow;
                }
                return null;
            }
        }

        public IWindow TouchPanelRoot { get; private set; }

        #endregion

        private void LoadWindowTypes()
        {
            // The configured path, or the default relative one, is resolved against
            // ServiceManager.RootPath.
            string fileName = ResourceManager.AppSettings("PathManager", "WindowTypeConfiguration",
                                  "..\\etc\\themes\\WindowTypeConfiguration.xml");
            var filePath = Path.Combine(ServiceManager.RootPath, fileName);
            if (File.Exists(filePath))
            {
                _windowTypes = Deserialize(filePath);
                Logger.WriteLineInfo("WindowTypeConfiguration:{0} loaded succeed.", filePath);
            }
            else
            {
                Logger.WriteLineError("WindowTypeConfiguration:{0} not found.", filePath);
                throw new FileNotFoundException("WindowTypeConfiguration not found.", fileName);
            }
        }

        /// <summary>
        /// Reads every WindowTypeMapItem child of the root element; if an attribute is missing, its
        /// .Value access throws. Cacheable goes through Convert.ToBoolean, so "True" or "false"
        /// parse and any other text throws FormatException.
        /// </summary>
        private List<WindowTypeMapItem> Deserialize(string fileName)
        {
            var list = new List<WindowTypeMapItem>();
            var xmlOfThemTable = new XmlDocument();
            xmlOfThemTable.Load(fileName);

            var nodeList = xmlOfThemTable.DocumentElement.SelectNodes("./WindowTypeMapItem");
            foreach (XmlNode node in nodeList)
            {
                var assembly = node.Attributes["AssemblyName"].Value;
                var type = node.Attributes["TypeName"].Value;
                var key = node.Attributes["TypeKey"].Value;
                var isCachable = Convert.ToBoolean(node.Attributes["Cacheable"].Value);

                list.Add(new WindowTypeMapItem() { AssemblyName = assembly, IsCacheable = isCachable, Key = key, TypeName = type });
            }
            return list;
        }

        /// <summary>
        /// 创建窗口.
        /// 创建窗口，同时由dataContext来构造viewModel，当指定Data参数时，构造对应参数类型的ViewModel.如果参数类型没有对应的ViewModel，则会异常
        /// 不指定时默认构造无进入参数的ViewModel.
        /// </summary>
        /// <param name="uiTypeName"></param>
        /// <param name="dataContext"></param>
        /// <returns></returns>
        public IWindow CreateWindow(string uiTypeName, object dataContext = null)
        {
            // The key match is ordinal and case-sensitive, and with duplicate keys in the file the
            // first item wins.
            WindowTypeMapItem typeItem = _windowTypes.FirstOrDefault(x => string.Equals(x.Key, uiTypeName));
            if (typeItem == null)
            {
                throw new ArgumentOutOfRangeException(string.Format("Key{0} not found", uiTypeName));
            }
            try
            {
                // For a cached window, creation, WindowCreated and the DataContextChanged
                // subscription are skipped, so handlers are not attached twice.
                IWindow windowObject = GetCachedWindow(typeItem.Key);
                if (windowObject == null)
                {
                    windowObject = GetAlsarenWindow(typeItem);
                    // Raised before the null check below, so handlers can receive a null window
                    // when reflection did not yield an IWindow.
                    EventHandler<WindowEventArgs> handler = WindowCreated;
                    if (handler != null)
                    {
                        handler(this, new WindowEventArgs(windowObject));
                    }
                    if (windowObject != null)
                    {
                        windowObject.DataContextChanged += OnElementDataContextChanged;
                    }
                }
                if (windowObject != null)
                {
                    // Runs on every call, including for cached windows, so each call rebuilds the
                    // view model from the given dataContext.
                    windowObject.GenerateViewModel(dataContext);
                }
                else
                {
                    throw new InvalidOperationException(string.Format("Can't generate the view model for window with key {0} ", uiTypeName));
                }
                //Generate Success
                if (windowObject.ViewModel != null)
                {
                    // Naming the view model after its type key is what CheckWindowIsOpen and
                    // CancelAllWindow's target lookup compare against.
                    windowObject.ViewModel.Name = uiTypeName;
                }
                if (typeItem.IsCacheable)
                {
                    CacheWindow(typeItem.Key, windowObject);
                }
                return windowObject;
            }
            catch (Exception ex)
            {
                Logger.WriteLineError("{0}", ex);
                // A bare throw keeps the original stack trace after logging.
                throw;
            }
        }

        /// <summary>
        /// Moves the CloseViewRequested subscription from the old ModalUiViewModel to the new one,
        /// so only the current view model can close this window.
        /// </summary>
        private void OnElementDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            ModalUiViewModel modalUiViewModel = e.OldValue as ModalUiViewModel;
            if (modalUiViewModel != null)
            {
                modalUiViewModel.CloseViewRequested -= OnCloseViewRequested;
            }

            modalUiViewModel = e.NewValue as ModalUiViewModel;
            if (modalUiViewModel != null)
            {
                modalUiViewModel.CloseViewRequested += OnCloseViewRequested;
            }
            Logger.WriteLineInfo("UI service OnElementDataContextChanged :{0}", sender);
        }

        /// <summary>
        /// Internal and virtual, so a subclass can supply windows without reflection. The unwrapped
        /// object is null when it does not implement IWindow.
        /// </summary>
        internal virtual IWindow GetAlsarenWindow(WindowTypeMapItem typeItem)
        {
            ObjectHandle handle = Activator.CreateInstance(typeItem.AssemblyName, typeItem.TypeName);
            return handle.Unwrap() as IWindow;
        }

        /// <summary>
        /// Pre-creates each cacheable window that is not cached yet. A failing key is logged and
        /// skipped, so the remaining keys are still tried.
        /// </summary>
        public void CacheWindows()
        {
            foreach (WindowTypeMapItem typeItem in _windowTypes)
            {
                if (typeItem.IsCacheable && GetCachedWindow(typeItem.Key) == null)
                {
                    try
                    {
                        CreateWindow(typeItem.Key);
                    }
                    catch (Exception ex)
                    {
                        Logger.WriteLineError("Failed to cache window {0}. {1}", typeItem.Key, ex.Message);
                    }
                }
            }
        }

        private IWindow GetCachedWindow(string windowKey)
        {
            return _cachedWindows.ContainsKey(windowKey) ? _cachedWindows[windowKey] : null;
        }

        private void CacheWindow(string windowKey, IWindow window)
        {
            _cachedWindows[windowKey] = window;
        }

        public void ShowUi(IWindow window)
        {//What window to show.
            var element = window as FrameworkElement;
            if (element != null)
            {
                // The current top is captured before the push so the animation can run from it to
                // the new window.
                FrameworkElement oldWindow = null;
                ModalUiViewModel oldWindowViewModel = null;
                if (_popupWindows.Count != 0)
                {
                    oldWindow = _popupWindows[_popupWindows.Count - 1];
                    var viewModel = oldWindow as IWindow;
                    if (viewModel != null)
                    {
                        oldWindowViewModel = viewModel.ViewModel;
                    }
                }
                else
                {
                    // Set before the duplicate check, so the first window shown onto an empty
                    // stack is always recorded as the root.
                    TouchPanelRoot = window;
                }

                // Only the current top is compared, so showing the top again is a no-op, while a
                // window deeper in the stack is pushed once more.
                if (Top == element)
                {
                    return;
                }

                _popupWindows.Add(element);
                if (_animationSupport != null)
                {
                    // The finally block starts the show animation even if a view model callback
                    // throws. When the animation completes, AfterWindowShow runs first and then
                    // ContinuedAfterWindowShow.
                    Action showUiAction = () =>
                    {
                        try
                        {
                            HandleShowUi(window.ViewModel, oldWindowViewModel);
                        }
                        finally
                        {
                            _animationSupport.ShowUiAnimation(oldWindow, element,
                                () => OnShowUiAnimationDone(window.ViewModel, window));
                        }
                    };

                    var  messageboxService = ServiceManager.Instance.GetService<IMessageBoxService>();
                    messageboxService.DoModalAction(showUiAction);
                }
            }
            else
            {
                throw new InvalidCastException(string.Format("this window is not a FrameworkElement"));
            }
        }

        private void OnShowUiAnimationDone(ModalUiViewModel modalUiViewModel, IWindow window = null)
        {
            if (window != null)
            {
                window.AfterWindowShow();
            }

            if (modalUiViewModel != null)
            {
                modalUiViewModel.ContinuedAfterWindowShow();
            }
        }

        /// <summary>
        /// Finds the stacked window whose DataContext is the requesting view model. Unsubscribing
        /// first means a repeated request does not close again, and CloseUi ignores a null result.
        /// </summary>
        private void OnCloseViewRequested(object sender, EventArgs e)
        {
            var viewModel = sender as ModalUiViewModel;
            if (viewModel != null)
            {
                FrameworkElement targetWindow = _popupWindows.FirstOrDefault(target => target.DataContext == viewModel);
                viewModel.CloseViewRequested -= OnCloseViewRequested;
                CloseUi(targetWindow as IWindow);
            }
        }

        private void CloseUi(IWindow window)
        {
            if (window == null)
            {
                return;
            }

            if (_popupWindows.Count <= 0)
            {
                return;
            }

            // Captured before removal so the code can tell whether the closed window was the one
            // on top.
            IWindow previousTopUi = Top;

            // List.Remove takes out the first matching entry; a window not in the stack removes
            // nothing, but the hide path still runs.
            _popupWindows.Remove(window as FrameworkElement);

            // The new last entry after removal; none when the only entry was closed.
            var prevWindow = _popupWindows.Count > 0 ? _popupWindows[_popupWindows.Count - 1] as IWindow : null;

            // During CancelAllWindow only the removal happens; the single back-to-target animation
            // stands in for the per-window ones.
            if (!_cancelAllWindow && _animationSupport != null)
            {
                bool oldEnableAnimation = _animationSupport.EnableAnimation;

                // The animation is suppressed when the top did not change. With [A,B,C], closing B
                // leaves C on top on both sides, so there is no animation; closing C makes B the
                // top, so it animates.
                if (_animationSupport.EnableAnimation && previousTopUi == prevWindow)
                {
                    _animationSupport.EnableAnimation = false;
                }

                Action hideUiAction = () =>
                    {
                        try
                        {
                            HandleHideUi(window.ViewModel, prevWindow != null ? prevWindow.ViewModel : null);
                        }
                        finally
                        {
                            // The finally block ensures the hide animation starts even if the view
                            // model callbacks throw.
                            _animationSupport.HideUiAnimation(prevWindow, window, () => OnHideUiAnimationDone(window));
                        }
                    };

                var messageboxService = ServiceManager.Instance.GetService<IMessageBoxService>();
                messageboxService.DoModalAction(hideUiAction);

                // Restores the flag that may have been turned off for a window closed from under
                // the top.
                _animationSupport.EnableAnimation = oldEnableAnimation;
            }
        }

        /// <summary>
        /// Looks the type up by the window's runtime class name rather than its configured key, so
        /// WindowDestroyed fires only when a key equals the class name and that item is not
        /// cacheable.
        /// </summary>
        private void OnHideUiAnimationDone(IWindow window)
        {
            //clear window when destroyed
            WindowTypeMapItem typeItem = _windowTypes.FirstOrDefault(x => string.Equals(x.Key, window.GetType().Name));
            if (typeItem != null)
            {
                if (!typeItem.IsCacheable)
                {
                    OnWindowDestroyed(new WindowEventArgs(window));
                }
            }
        }

        /// <summary>
        /// Raises TopUiChanged first, then activates the new view model and hooks its close
        /// request, and only then collapses the view model that was on top before.
        /// </summary>
        private void HandleShowUi(ModalUiViewModel viewModel, ModalUiViewModel oldWindowViewModel)
        {
            OnTopUiChanged();
            if (viewModel != null)
            {
                viewModel.OnActive();
                viewModel.CloseViewRequested += OnCloseViewRequested;
            }

            if (oldWindowViewModel != null)
            {
                oldWindowViewModel.OnCollapsed();
            }
            IdleHelper.DoEvents(DispatcherPriority.Background);
        }

        /// <summary>
        /// The closing view model gets OnCloseViewResponsed before TopUiChanged and OnDeActive
        /// after it, and then the window now on top is reshown.
        /// </summary>
        private void HandleHideUi(ModalUiViewModel viewModel, ModalUiViewModel oldWindowViewModel)
        {
            if (viewModel != null)
            {
                viewModel.OnCloseViewResponsed();
            }
            OnTopUiChanged();
            if (viewModel != null)
            {
                viewModel.OnDeActive();
            }
            if (oldWindowViewModel != null)
            {
                oldWindowViewModel.OnReShow();
            }
            IdleHelper.DoEvents(DispatcherPriority.Background);
        }

        public void CancelAllWindow(Action afterClosed = null, bool forceClose = true, bool isNeedDelayDoAfterClosed= false, string targetWindowName = null)
        {
            // A stack holding only the root has nothing to cancel, so afterClosed runs at once
            // without any animation.
            if (_popupWindows.Count == 1)
            {
                if (afterClosed != null) afterClosed();
                return;
            }

            var viewModels = new List<ModalUiViewModel>();
            // Tells CloseUi to skip per-window animations while the loops below cancel windows.
            _cancelAllWindow = true;

            FrameworkElement targetWindow = null;

            if (!string.IsNullOrEmpty(targetWindowName))
            {
                // The loop never removes entries itself; it depends on Cancel.Execute shrinking
                // _popupWindows. For example, [Root, A, Target, B]: B is cancelled, then Target is
                // on top and matches, so A beneath it is cancelled, which leaves [Root, Target].
                while (_popupWindows.Count > 2)
                {
                    var window = _popupWindows[_popupWindows.Count - 1];
                    var viewModel = window.DataContext as ModalUiViewModel;
                    if (viewModel != null && string.Equals(viewModel.Name, targetWindowName))
                    {
                        window = _popupWindows[_popupWindows.Count - 2];
                        viewModel = window.DataContext as ModalUiViewModel;
                    }

                    if (viewModel != null)
                    {
                        // Without forceClose, a window whose CanBeClosedOnUnfreezed is false stops
                        // the loop and stays open along with everything below it.
                        if (!forceClose && ! (window as IWindow).CanBeClosedOnUnfreezed)
                        {
                            break;
                        }
                        viewModels.Add(viewModel);
                        viewModel.Cancel.Execute(null);
                    }
                }

                targetWindow = _popupWindows[_popupWindows.Count - 1];
            }
            else
            {
                // Cancels from the top down until only the root, or a window that blocks closing,
                // is left; that window becomes the target.
                while (_popupWindows.Count > 1)
                {
                    var viewModel = _popupWindows[_popupWindows.Count - 1].DataContext as ModalUiViewModel;
                    if (viewModel != null)
                    {
                        if (!forceClose && !(_popupWindows[_popupWindows.Count - 1] as IWindow).CanBeClosedOnUnfreezed)
                        {
                            break;
                        }
                        viewModels.Add(viewModel);
                        viewModel.Cancel.Execute(null);
                    }
                }
                targetWindow = _popupWindows[_popupWindows.Count - 1];
            }

            // Cleared before the modal action so later CloseUi calls animate normally again.
            _cancelAllWindow = false;
            if (_animationSupport != null)
            {
                // An empty stack leaves nothing to go back to, and afterClosed is not invoked on
                // this path.
                if (_popupWindows.Count == 0)
                {
                    return;
                }
                // In the delayed branch afterClosed runs only after BackToTargetWindow has been
                // called. Otherwise it runs inside OnBackToTargetWindow, before TopUiChanged is
                // raised.
                Action backToGraphAction = () =>
                    {
                        //add isNeedDelayDoAfterClosed to solve the issue from after using TimeChartO, some of removed will be invoke.
                        if (isNeedDelayDoAfterClosed)
                        {
                            try
                            {
                                OnBackToTargetWindow(viewModels, null);
                            }
                            finally
                            {
                                _animationSupport.BackToTargetWindow(targetWindow, null);
                                if (afterClosed != null) afterClosed();
                            }
                        }
                        else
                        {
                            try
                            {
                                OnBackToTargetWindow(viewModels, afterClosed);
                            }
                            finally
                            {
                                _animationSupport.BackToTargetWindow(targetWindow, null);
                            }
                        }
                       
                        
                    };

                var  messageboxService = ServiceManager.Instance.GetService<IMessageBoxService>();
                messageboxService.DoModalAction(backToGraphAction);
            }
        }

        /// <summary>
        /// Each cancelled view model, in the order it was closed, gets OnCloseViewResponsed and
        /// then OnDeActive. The callback runs next, and TopUiChanged is raised once at the end.
        /// </summary>
        private void OnBackToTargetWindow(IEnumerable<ModalUiViewModel> viewModels, Action afterClosed)
        {
            if (viewModels == null) throw new ArgumentNullException("viewModels");
            foreach (ModalUiViewModel viewModel in viewModels)
            {
                viewModel.OnCloseViewResponsed();
                viewModel.OnDeActive();
            }

            if (afterClosed != null)
            {
                afterClosed();
            }

            OnTopUiChanged();
            Logger.WriteLineInfo("TestInput end CaptureMouse CancelAllWindow");
        }

        /// <summary>
        /// Only cached windows that have a view model are listed, one block per type key.
        /// </summary>
        public string DumpEventHandlers()
        {
            var debugHelper = new DebugHelper();
            var sb = new StringBuilder();
            foreach (var pair in _cachedWindows)
            {
                var viewModel = pair.Value.ViewModel;
                if (viewModel == null)
                {
                    continue;
                }

                string s = debugHelper.DumpAllEventHandlers(viewModel);
                sb.AppendFormat("UI:{0}, ViewModel:{1}\r\nEvents:\r\n{2}\r\n", pair.Key, viewModel.GetType().Name, s);
            }
            return sb.ToString();
        }

        private void OnTopUiChanged()
        {
            EventHandler handler = TopUiChanged;
            if (handler != null) handler(this, EventArgs.Empty);
        }

        private void OnWindowDestroyed(WindowEventArgs e)
        {
            EventHandler<WindowEventArgs> handler = WindowDestroyed;
            if (handler != null) handler(this, e);
        }

        /// <summary>
        /// Only the top window is checked, by the view model name that CreateWindow set to the type
        /// key; a match lower in the stack returns false.
        /// </summary>
        public bool CheckWindowIsOpen(string name)
        {
            //Prevent alarm window from opening repetitively
            if(Top != null && Top.ViewModel != null && string.Equals(Top.ViewModel.Name, name))
                   return true;       

            return false;
        }

        #region registered window list

        /// <summary>
        /// Kept apart from the popup stack; it holds top-level WPF windows, each at most once.
        /// </summary>
        private readonly List<Window> _windowList;
        /// <summary>
        /// A null window or one already present is ignored, so WindowListUpdated fires only when
        /// the list actually changes.
        /// </summary>
        public void RegisterWindow(Window window)
        {
            if (window == null) return;
            if (!_windowList.Contains(window))
            {
                Logger.ForceWriteLine("RegisterWindow  {0}", window.Title);
                _windowList.Add(window);
                OnWindowListUpdated();
            }
        }

        /// <summary>
        /// Null or unknown windows are ignored and raise no WindowListUpdated.
        /// </summary>
        public void UnRegisterWindow(Window window)
        {
            if (window == null) return;
            if (_windowList.Contains(window))
            {
                Logger.ForceWriteLine("UnRegisterWindow  {0}", window.Title);
                _windowList.Remove(window);
                OnWindowListUpdated();
            }
        }

        public ReadOnlyCollection<Window> WindowList
        {
            get
            {
                // AsReadOnly wraps the live list, so a caller holding it sees later registrations
                // without being able to modify the list.
                return _windowList.AsReadOnly();
            }
        }
        public event EventHandler WindowListUpdated;
        /// <summary>
        /// Protected and virtual, so a subclass can react to register and unregister changes before
        /// or instead of the event.
        /// </summary>
        protected virtual void OnWindowListUpdated()
        {
            EventHandler handler = WindowListUpdated;
            if (handler != null) handler(this, EventArgs.Empty);
        }
        #endregion
    }
}
