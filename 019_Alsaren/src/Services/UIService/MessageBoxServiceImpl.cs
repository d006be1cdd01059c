/*
 * Shows four kinds of modal box: plain message boxes, boxes with custom content, single-choice
 * pick lists, and controller-driven action boxes. Each kind is built by a factory delegate passed
 * to the constructor. Every Show method creates the window, appends it to MessageWindows, hooks
 * the Loaded and Closed logging handlers and picks a cursor from configuration. It then runs the
 * window's ShowDialogExtension through DoModalAction, which blocks until the box closes.
 * MessageWindows acts as a stack of open boxes that MessageBoxClosed trims, so the CloseMessageBox
 * methods can close a box from code. DoModalAction counts nesting in _modalActionCount, so focus
 * is restored only when the outermost modal call ends.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.DataTypes;
using Alsaren.Infrastructure.Enums;
using Alsaren.Infrastructure.Interfaces;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Infrastructure.ViewModels.RedefineViewModels;
using Alsaren.Services.MessageService;
using Alsaren.Services.UIService.Templates;
using Alsaren.Services.UIService.ViewModels;

namespace Alsaren.Services.UIService
{
    using Utilities = Alsaren.Infrastructure.Utilities;

    public class MessageBoxServiceImpl : IMessageBoxService , IPostInitialize
    {
        /// <summary>
        /// Each factory is called once per Show call; a null return from any of them makes that
        /// Show method throw InvalidOperationException.
        /// </summary>
        private readonly Func<string, string, MessageBoxButtonEnum, Window, Window> _createMessageBoxWindow;
        private readonly Func<string, string, ChoicesViewModel<SelectionItem>, bool, Window> _createMultiChoiceWindow;
        /// <summary>
        /// The arguments are, in order: title, content, content template name, command template
        /// name, background, button type and owner.
        /// </summary>
        private readonly Func<string, Object, string, string, Brush, MessageBoxButtonEnum, Window, Window> _createMessageBoxWindowEx;
        private readonly Func<IActionMessageBoxController, Window, Window> _createActionMessageBoxWindow;
     
        /// <summary>
        /// Static, so it is shared by every instance. When it implements IStartupProgressCheck,
        /// ShowMessageBox stops that check for the length of the dialog and restarts it afterwards.
        /// </summary>
        public static Window SplashWindow { get; set; }
        /// <summary>
        /// Open boxes in the order they were shown, so the last entry is the newest and is the one
        /// the index-based close methods act on.
        /// </summary>
        public List<Window> MessageWindows { get; set; }

        /// <summary>
        /// Nesting depth of DoModalAction. It is raised before the action runs and lowered in a
        /// finally block, so it returns to its earlier value even when the action throws.
        /// </summary>
        private int _modalActionCount = 0;
        /// <summary>
        /// Read once in the constructor, so changing the setting later has no effect on an existing
        /// instance.
        /// </summary>
        private readonly DoModalEnum _doModalEnum;
        
        /// <summary>
        /// Result slot for ShowMultiChoiceMessageBox. It is cleared before the dialog, written by
        /// MultiChoicePropertyChanged and returned after the dialog closes.
        /// </summary>
        private SelectionItem _selectedItem;

        public MessageBoxServiceImpl(Func<string, string, MessageBoxButtonEnum, Window, Window> createMessageBoxWindow,
            Func<string, string, ChoicesViewModel<SelectionItem>, bool, Window> createMultiChoiceWindow,
            Func<string, Object, string, string, Brush, MessageBoxButtonEnum, Window, Window> createMessageBoxWindowEx,
            Func<IActionMessageBoxController, Window,Window> createActionMessageBoxWindow)
        {
            // Each factory is checked here, so a missing delegate fails at construction rather
            // than at the first Show call.
            if(createMessageBoxWindow == null)
                throw new ArgumentNullException("createMessageBoxWindow");
            if(createMultiChoiceWindow == null)
                throw new ArgumentNullException("createMultiChoiceWindow");
			if (createMessageBoxWindowEx == null)
				throw new ArgumentNullException("createMessageBoxWindowEx");
            if (createActionMessageBoxWindow == null)
                throw new ArgumentNullException("createActionMessageBoxWindow");
            
            _createMessageBoxWindow = createMessageBoxWindow;
            _createMultiChoiceWindow = createMultiChoiceWindow;
			_createMessageBoxWindowEx = createMessageBoxWindowEx;
            _createActionMessageBoxWindow = createActionMessageBoxWindow;
            MessageWindows = new List<Window>();

            // Reads DoModalType from the FactoryDebug group, passing InputManagerFilter as the
            // fallback. The integer is cast straight to the enum: 0, 1 and 2 map to Directly,
            // ShowModalDialog and InputManagerFilter in declaration order.
            _doModalEnum = (DoModalEnum)ResourceManager.GetValue("FactoryDebug", "DoModalType", (int)DoModalEnum.InputManagerFilter);
        }

        /// <summary>
        /// Explicit interface implementation; it only writes a verbose log line.
        /// </summary>
        void IPostInitialize.PostInitialize()
        {
            Logger.WriteLineVerbose("initialized");
        }

        public enum DoModalEnum
        {
            Directly,               // without modal. or e.g. with DispatcherFrame
            /// <summary>
            /// Wraps the outermost call in a ModalActionWindow; nested calls run the action inline.
            /// </summary>
            ShowModalDialog,
            /// <summary>
            /// Marshals the action onto the main dispatcher, either synchronously at Send priority
            /// or through a DispatcherMonitor at Background priority, depending on
            /// DoEventsAllowTimeout.
            /// </summary>
            InputManagerFilter,
        }

        /// <summary>
        /// The action is usually a window's ShowDialogExtension, so this call does not return until
        /// that window closes.
        /// </summary>
        public void DoModalAction(Action action)
        {
            // The null check comes before the counter changes, so a rejected call leaves
            // IsInModalAction unchanged.
            if(action == null) throw new ArgumentNullException("action");
            // Logs the depth before the increment: the outermost call logs 0 and the first nested
            // call logs 1.
            Logger.ForceWriteLine("Do modal action[runMode:{0}] starts({1})", _doModalEnum, _modalActionCount);
            _modalActionCount++;
            // Fetched before the try block because the finally block needs it to restore focus.
            IUiService uiService = Alsaren.Infrastructure.ServiceManager.Instance.GetService<IUiService>();
            try
            {
                if(_doModalEnum == DoModalEnum.Directly)
                {
                    action();
                    // After the action, DoEvents runs at ApplicationIdle priority so that work
                    // queued by the action is processed before returning.
                    Utilities.IdleHelper.DoEvents(DispatcherPriority.ApplicationIdle);
                } else if (_doModalEnum == DoModalEnum.ShowModalDialog)
                {
                    // The counter was already incremented, so 1 means this is the outermost call.
                    // At 2 or more, a ModalActionWindow is already up and the action runs inline
                    // instead of opening another one.
                    if (_modalActionCount > 1)
                    {
                        action();
                        Utilities.IdleHelper.DoEvents(DispatcherPriority.ApplicationIdle);
                    }
                    else
                    {
                        var modalDialogs = new ModalActionWindow();
                        if (uiService.OwnerWindow != null)
                        {
                            // The helper window is owned by the UI service's owner window when
                            // there is one; otherwise it is shown unowned.
                            modalDialogs.Owner = uiService.OwnerWindow;
                        }
                        ((IModalActionWindow)modalDialogs).DoModal(action);
                    }
                }
                else if (_doModalEnum == DoModalEnum.InputManagerFilter)
                {
                    // note DoEvents(ApplicationIdle) will not run if Window.ShowDialog() (WPF version <=4.0)
                    if (ResourceManager.GetValue("DispatcherMonitor", "DoEventsAllowTimeout", false))
                    {
                        // TFS 3634: Secondary message window (ChatWindow) will open and close at the same time randomly
                        ServiceManager.MainDispatcher.Invoke(DispatcherPriority.Send, new Action<Action>(DoOnMain), action);
                    }
                    else
                    {
                        // DoAction disposes this monitor as soon as the queued Background
                        // operation starts, before the action itself runs.
                        var monitor = new Utilities.IdleHelper.DispatcherMonitor("DoModal");
                        // Invoke blocks until the Background-priority operation has run on the
                        // main dispatcher. The object array feeds the action and the monitor to
                        // the MonitorPerformanceAction delegate in parameter order.
                        ServiceManager.MainDispatcher.Invoke(new MonitorPerformanceAction(DoAction),
                            DispatcherPriority.Background, new object[] { action, monitor });
                        Logger.ForceWriteLine("Do modal action DoEvents");
                        Utilities.IdleHelper.DoEvents(DispatcherPriority.ApplicationIdle);
                    }
                }
            }
            finally
            {
                // Decrementing in finally keeps the depth correct when a dialog throws, so
                // IsInModalAction cannot stay stuck at true.
                _modalActionCount--;

                // Focus returns to the touch default element only when the outermost modal call
                // has ended, so closing a nested box leaves focus with the box beneath it.
                if (_modalActionCount == 0 && uiService.DefaultFocusElementOnTouch != null)
                    uiService.DefaultFocusElementOnTouch.Focus();

                Logger.ForceWriteLine("Do modal exit({0})", _modalActionCount);
            }
        }

        /// <summary>
        /// Called through Invoke at Send priority on the main dispatcher when DoEventsAllowTimeout
        /// is set. It wraps the action between two DoEvents calls at Input priority.
        /// </summary>
        private void DoOnMain(Action action)
        {
            Logger.ForceWriteLine("Do modal action PreRun");
            Utilities.IdleHelper.DoEvents(DispatcherPriority.Input);    // wait the Dispatcher loop return

            Logger.ForceWriteLine("Do modal action runs");
            action();
            Logger.ForceWriteLine("Do modal action DoEvents");
            Utilities.IdleHelper.DoEvents(DispatcherPriority.Input);    // ensure operation complete
        }

        /// <summary>
        /// Matches MonitorPerformanceAction. Both arguments are null-checked because they arrive
        /// through an untyped object array.
        /// </summary>
        private void DoAction(Action action, Utilities.IdleHelper.DispatcherMonitor dispatcherMonitor)
        {
            if (dispatcherMonitor != null)
            {
                dispatcherMonitor.Dispose();
            }
            Logger.ForceWriteLine("Do modal action runs");
            if (action != null)
            {
                action();
            }
        }

        public bool IsInModalAction
        {
            // True while any DoModalAction call is still on the stack, including nested ones.
            get { return _modalActionCount > 0; }
        }

        #region IMessageBoxService 成员

        /// <summary>
        ///     关闭最后打开窗口的指定按钮方法
        /// </summary>
        public bool CloseMessageBox(MessageBoxResultExtend messageBoxResult)
        {
            // Only the newest box can be closed this way. The method returns false when no box is
            // open, when that box has no MessageBoxViewModel, when the result is Cancel, or when
            // the result is not allowed for the box's buttons.
            if (MessageWindows.Count < 1) return false;
            var lastWindow = MessageWindows[MessageWindows.Count - 1];

            if (lastWindow.DataContext != null && lastWindow.DataContext is MessageBoxViewModel)
            {
                // Cancel is refused here for every button type, and
                // CheckMessageBoxResultInMessageBoxType never accepts it either.
                if (messageBoxResult != MessageBoxResultExtend.Cancel)
                {
                    var viewModel = lastWindow.DataContext as MessageBoxViewModel;
                    if (CheckMessageBoxResultInMessageBoxType(viewModel, messageBoxResult))
                    {
                        // The result is written before Close so that ShowMessageBox finds it on
                        // the view model once its modal call returns.
                        viewModel.MessageBoxResult = messageBoxResult;
                        lastWindow.Close();
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// 通过标题关闭窗口
        /// </summary>
        /// <param name="title"></param>
        /// <returns></returns>
        public bool CloseMessageBox(string title)
        {
            // Takes the oldest open box whose title is exactly equal (ordinal, case-sensitive).
            // Unlike the result overload, it does not require the newest box and sets no result.
            var win = MessageWindows.FirstOrDefault(x => x.Title == title);
            if (win != null)
            {
                win.Close();
                return true;
            }
            return false;
        }

        public bool CloseMultiChoiceMessageBox(int index)
        {
            if (MessageWindows.Count < 1) return false;
            var lastWindow = MessageWindows[MessageWindows.Count - 1];

            if (lastWindow.DataContext != null && lastWindow.DataContext is ChoiceMessageBoxViewModel)
            {
                //只允许设置选中的单项
                var viewModel = lastWindow.DataContext as ChoiceMessageBoxViewModel;
                // The index must lie in 0..Items.Count-1: with three items, 2 selects and closes,
                // while -1 or 3 return false and leave the box open.
                if (index > -1 && index < viewModel.ChoicesViewModel.Items.Count)
                {
                    // SelectedIndex is set before Close so the selection is in place when the
                    // dialog returns.
                    viewModel.ChoicesViewModel.SelectedIndex = index;
                    lastWindow.Close();
                    return true;
                }
            }

            return false;
        }
        /// <summary>
        ///     显示信息框
        /// </summary>
        /// <param name="title">信息标题</param>
        /// <param name="info">信息内容</param>
        /// <returns>返回操作结果</returns>
        public MessageBoxResultExtend ShowMessageBox(string title, string info,
            MessageBoxButtonEnum buttonType = MessageBoxButtonEnum.OkCancel,
            bool localization = true, Window ownerWindow = null)
        {
            var splash = SplashWindow as IStartupProgressCheck;
            if (splash != null)
            {
                // Pauses the splash progress check while the dialog blocks; Restart near the end
                // resumes it. A plain or null splash skips both calls.
                splash.Stop();
            }
            var uiService = ServiceManager.Instance.GetService<IUiService>();
            // A caller-supplied owner wins over the UI service's owner. A null result only logs a
            // warning and the box is still shown.
            ownerWindow = ownerWindow ?? uiService.OwnerWindow;
            if (ownerWindow == null)
            {
                Logger.WriteLineWarning("OwnerWindow is null.");
            }
            // localization
            if (localization)
            { // 13-8-8 暂时将国际化的Localization放回调用Service的地方进行，统一过来应改接口
                // Both strings are translated only when localization is true, so pass false for
                // text that is already localized.
                title = title.Translate();
                info = info.Translate();
            }

            Window messageBox = _createMessageBoxWindow(title, info, buttonType, ownerWindow);
            if (messageBox == null)
            {
                throw new InvalidOperationException("Create message window failed!");
            }
            // Added before showing so CloseMessageBox can find the box while it is open. The
            // Closed handler removes it again; Loaded only logs.
            MessageWindows.Add(messageBox);
            messageBox.Closed += MessageBoxClosed;
            messageBox.Loaded += MessageBoxLoaded;

            // Cursor rules, first match wins. If the owner is the application main window, the
            // box, the owner and the splash all get Hand, with the old owner and splash cursors
            // saved in oldCursors[0] and [1]. Otherwise OpenCursorOnTouch gives Hand on the box
            // only, and otherwise a debugShowCursor of "1" gives No.
            bool cursorChanged = false;
            Cursor[] oldCursors = null;
            if (ownerWindow != null && ownerWindow.Equals(Application.Current.MainWindow))
            {
                messageBox.Cursor = Cursors.Hand;
                cursorChanged = true;

                oldCursors = new[] {ownerWindow.Cursor, null};
                ownerWindow.Cursor = Cursors.Hand;

                if (SplashWindow != null)
                {
                    // The splash cursor is read and set through the splash window's own
                    // dispatcher, because a WPF window may only be touched on that dispatcher's
                    // thread. Invoke is synchronous, so oldCursors[1] is filled before the dialog
                    // opens.
                    SplashWindow.Dispatcher.Invoke(new Action(() =>
                    {
                        oldCursors[1] = SplashWindow.Cursor;
                        SplashWindow.Cursor = Cursors.Hand;
                    }));
                }
            }
            else if (ResourceManager.GetRuntimeResource("OpenCursorOnTouch", false))
            {
                messageBox.Cursor = Cursors.Hand;
            }
            else if (ResourceManager.AppSettings("FactoryDebug", "debugShowCursor","0") == "1")
            {
                messageBox.Cursor = Cursors.No;
            }

            // Blocks until the box closes, so everything below runs after the user or
            // CloseMessageBox has produced a result.
            DoModalAction(messageBox.ShowDialogExtension);   // AW33467 deny to show cursor by DoEvents

            if (cursorChanged)
            {
                // Restores only when the main-window branch changed cursors, using the values
                // saved before the dialog.
                ownerWindow.Cursor = oldCursors[0];
                // #3699
                if (SplashWindow != null)
                {
                    SplashWindow.Dispatcher.Invoke(new Action(() =>
                    {// notes: SplashWindow should not be closed for there is StartUpProgress checking
                        SplashWindow.Cursor = oldCursors[1];
                    }));
                }
            }

            if (splash != null)
            {
                splash.Restart();
            }
            // The cast requires the factory to give the window a MessageBoxViewModel; any other
            // DataContext throws InvalidCastException here.
            var messageBoxViewModel = (MessageBoxViewModel)messageBox.DataContext;
            return messageBoxViewModel.MessageBoxResult;
        }

        /// <summary>
        ///     显示信息框 扩展框，允许自定义内容
        /// </summary>
        /// <param name="title">标题</param>
        /// <param name="content">自定义内容</param>
        /// <param name="contentTemplate">模板</param>
        /// <param name="commandTemplate">命令模板</param>
        /// <param name="background">背景色</param>
        /// <param name="buttonType">按钮类型</param>
        /// <returns></returns>
        public MessageBoxResultExtend ShowMessageBoxEx(string title, Object content, string contentTemplate,
            string commandTemplate, Brush background,
            MessageBoxButtonEnum buttonType = MessageBoxButtonEnum.OkCancel, Window ownerWindow = null)
        {
            var uiService = ServiceManager.Instance.GetService<IUiService>();
            // The fallback owner goes only to the factory. ownerWindow itself stays null, so the
            // main-window cursor rule below tests only an owner the caller passed. This method
            // does no localization and no splash handling.
            if (ownerWindow == null && uiService.OwnerWindow == null)
            {
                Logger.WriteLineWarning("OwnerWindow is null.");
            }
            Window messageBox = _createMessageBoxWindowEx(title, content, contentTemplate, commandTemplate, background,
                buttonType, ownerWindow ?? uiService.OwnerWindow);
            if (messageBox == null)
            {
                throw new InvalidOperationException("Create message window failed!");
            }
            MessageWindows.Add(messageBox);
            messageBox.Closed += MessageBoxClosed;
            messageBox.Loaded += MessageBoxLoaded;

            // Set cursor to Hand(arrow)
            // FT33 cheat solution to show cursor for unfinished views from legacy project
            if (ResourceManager.GetRuntimeResource("OpenCursorOnTouch", false)
                || (ownerWindow != null && ownerWindow.Equals(Application.Current.MainWindow)))
            {
                // Unlike ShowMessageBox, only the box's cursor changes here, and the debug setting
                // selects Arrow rather than No.
                messageBox.Cursor = Cursors.Hand;
            }
            // FT 3.2.3 need to force arrow cursor
            else if (ResourceManager.AppSettings("FactoryDebug", "debugShowCursor", "0") == "1")
            {
                messageBox.Cursor = Cursors.Arrow;
            }
            DoModalAction(messageBox.ShowDialogExtension);

            // Same cast rule as ShowMessageBox: the factory must supply a MessageBoxViewModel.
            var messageBoxViewModel = (MessageBoxViewModel) messageBox.DataContext;

            return messageBoxViewModel.MessageBoxResult;
        }

        /// <summary>
        /// 带选中的选项的消息框
        /// 使用模式对话框.
        /// </summary>     			
        /// <param name="multiChoice">单选Item</param>
        /// <param name="cancelVisible">true:显示取消按钮; false:不显示取消按钮</param>
        /// <returns>选中的Item</returns>
        public SelectionItem ShowMultiChoiceMessageBox(string title, string info, ChoicesViewModel<SelectionItem> multiChoice,
            bool cancelVisible = false)
        {
            // A null multiChoice throws a plain Exception rather than ArgumentNullException.
            if (multiChoice == null) throw new Exception( "ChoicesViewModel obj multiChoice is null.");

            Window messageBox = _createMultiChoiceWindow(title, info, multiChoice, cancelVisible);
            if (messageBox == null)
            {
                throw new InvalidOperationException("Create MultiChoiceWindow failed!");
            }

            MessageWindows.Add(messageBox);
            messageBox.Closed += MessageBoxClosed;
            messageBox.Loaded += MessageBoxLoaded;

            // The first SelectItemChanged event records the selection and closes the box. The
            // subscription is removed after the modal call, so a reused ChoicesViewModel cannot
            // close this window again.
            var handler = new MultiChoiceChangedHandler(messageBox, MultiChoicePropertyChanged);
            multiChoice.SelectItemChanged += handler.MultiChoiceChanged;

            if (ResourceManager.GetRuntimeResource<bool>("OpenCursorOnTouch", false))
            {
                messageBox.Cursor = Cursors.Hand;
            }
            else if (ResourceManager.AppSettings("FactoryDebug", "debugShowCursor", "0") == "1")
            {
                messageBox.Cursor = Cursors.No;
            }

            var uiService = ServiceManager.Instance.GetService<IUiService>();
            // Unlike the other Show methods, the owner is assigned after creation instead of being
            // passed to the factory, and only when the UI service has one.
            if (uiService.OwnerWindow != null)
            {
                messageBox.Owner = uiService.OwnerWindow;
            }

            // Cleared first, so a box closed without a selection change returns null instead of an
            // earlier pick.
            _selectedItem = null;
            DoModalAction(messageBox.ShowDialogExtension);
            multiChoice.SelectItemChanged -= handler.MultiChoiceChanged;
            
            return _selectedItem;
        }

        public void ShowActionMessageBox(IActionMessageBoxController controller)
        {
            var uiService = ServiceManager.Instance.GetService<IUiService>();
            if (uiService.OwnerWindow == null)
            {
                Logger.WriteLineWarning("OwnerWindow is null.");
            }
            // Always uses the UI service's owner, which may be null; the method returns nothing,
            // so any outcome has to come through the controller.
            Window messageBox = _createActionMessageBoxWindow(controller, uiService.OwnerWindow);
            if (messageBox == null)
            {
                throw new InvalidOperationException("Create message window failed!");
            }

            MessageWindows.Add(messageBox);
            messageBox.Closed += MessageBoxClosed;
            messageBox.Loaded += MessageBoxLoaded;

            if (ResourceManager.GetRuntimeResource<bool>("OpenCursorOnTouch", false))
            {
                messageBox.Cursor = Cursors.Hand;
            }
            else if (ResourceManager.AppSettings("FactoryDebug", "debugShowCursor", "0") == "1")
            {
                messageBox.Cursor = Cursors.No;
            }

            DoModalAction(messageBox.ShowDialogExtension);
        }
        #endregion

        /// <summary>
        /// Unhooks itself so each window logs its load only once. Info comes from a
        /// MessageBoxViewModelBase and is empty for any other DataContext.
        /// </summary>
        private void MessageBoxLoaded(object sender, RoutedEventArgs e)
        {
            Window window = sender as Window;
            if (window != null)
            {
                window.Loaded -= MessageBoxLoaded;
                var dataContext = window.DataContext as MessageBoxViewModelBase;
                string info = string.Empty;
                if (dataContext != null)
                {
                    info = dataContext.Info;
                }
                Logger.ForceWriteLine("MessageBox :'{0}' has loaded.info: '{1}'", window.Title, info);
            }
        }

        /// <summary>
        /// Unhooks itself, logs, then removes the window from MessageWindows so the close methods
        /// no longer see it.
        /// </summary>
        private void MessageBoxClosed(object sender, EventArgs e)
        {
            Window window = sender as Window;
            if (window != null)
            {
                window.Closed -= MessageBoxClosed;
                var dataContext = window.DataContext as MessageBoxViewModelBase;
                string info = string.Empty;
                if (dataContext != null)
                {
                    info = dataContext.Info;
                }
                Logger.ForceWriteLine("MessageBox :'{0}' has closed. info: '{1}'", window.Title, info);
            }
            // Runs even when sender is not a Window: List.Remove simply returns false for a null
            // or absent item.
            MessageWindows.Remove(sender as Window);
        }

        private void MultiChoicePropertyChanged(ChoicesViewModel<SelectionItem> choicesViewModel)
        {
            // Only non-null selections are stored, so a change back to no selection keeps the
            // earlier pick.
            if (choicesViewModel != null && choicesViewModel.SelectedItem != null)
            {
                _selectedItem = choicesViewModel.SelectedItem as SelectionItem;
            }
        }

        /// <summary>
        /// 检查操作结果是否在消息框类型内
        /// </summary>
        /// <param name="messageBoxViewModel"></param>
        /// <param name="result"></param>
        /// <returns></returns>
        private bool CheckMessageBoxResultInMessageBoxType(MessageBoxViewModel messageBoxViewModel,
            MessageBoxResultExtend result)
        {
            var resultbool = false;
            // Allowed results per button type: OkCancel takes Ok or Close, SaveCancel adds Save,
            // YesNo takes Yes or No, and YesNoCancel takes Yes, No or Close. Any other button type
            // allows nothing, so YesNo with Close returns false.
            switch (messageBoxViewModel.MessageBoxButtonType)
            {
                case MessageBoxButtonEnum.OkCancel:
                    if (result == MessageBoxResultExtend.Ok || result == MessageBoxResultExtend.Close)
                        resultbool = true;
                    break;
                case MessageBoxButtonEnum.SaveCancel:
                    if (result == MessageBoxResultExtend.Ok || result == MessageBoxResultExtend.Close ||
                        result == MessageBoxResultExtend.Save)
                        resultbool = true;
                    break;
                case MessageBoxButtonEnum.YesNo:
                    if (result == MessageBoxResultExtend.Yes || result == MessageBoxResultExtend.No)
                        resultbool = true;
                    break;
                case MessageBoxButtonEnum.YesNoCancel:
                    if (result == MessageBoxResultExtend.Yes || result == MessageBoxResultExtend.No ||
                        result == MessageBoxResultExtend.Close)
                        resultbool = true;
                    break;
            }
            return resultbool;
        }


        #region Nested type: MultiChoiceChangedHandler

        /// <summary>
        /// Binds one window to the selection callback so the shared event handler knows which box
        /// to close.
        /// </summary>
        private class MultiChoiceChangedHandler
        {
            private readonly Action<ChoicesViewModel<SelectionItem>> _handler;
            private readonly Window _messageWindow;

            public MultiChoiceChangedHandler(Window message, Action<ChoicesViewModel<SelectionItem>> handler)
            {
                _messageWindow = message;
                _handler = handler;
            }

            public void MultiChoiceChanged(object sender, EventArgs e)
            {
                // Records the selection before closing, so _selectedItem is set by the time
                // ShowMultiChoiceMessageBox resumes after its modal call.
                _handler((ChoicesViewModel<SelectionItem>) sender);
                _messageWindow.Close();
            }
        }

        #endregion

        /// <summary>
        /// Gives DoAction a concrete delegate type, which the untyped Dispatcher.Invoke overload
        /// needs along with its object array of arguments.
        /// </summary>
        private delegate void MonitorPerformanceAction(Action action, Alsaren.Infrastructure.Utilities.IdleHelper.DispatcherMonitor monitor);
    }
}
