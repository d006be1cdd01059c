/*
 * Lets a password-protected settings group start the Windows Explorer shell from inside the
 * application and take it away again. When the entered password matches the configured one, there
 * are two paths. In shutdown mode it asks for confirmation, starts Explorer and shuts the
 * application down. Otherwise it kills any running explorer processes, starts a fresh one (under a
 * fixed account when ReadDongle is set) and polls for it with a timer. The touch-cursor setting is
 * saved when the group becomes active and put back when the group goes inactive or the timer finds
 * no explorer process; going inactive also kills Explorer.
 */
#region

using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Security;
using System.Windows;
using System.Windows.Threading;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Enums;
using Alsaren.Infrastructure.Interfaces;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Services.InputServices;
using Alsaren.Services.MessageService;

#endregion

namespace Alsaren.Modules.SystemSettingModule.ViewModels.Specials
{
    public class OpenExploreGroupViewModel : PasswordCheckerGroupViewModel
    {
        /// <summary>
        /// Touch-cursor state captured when the group becomes active; it is the value restored when
        /// Explorer disappears or the group is left.
        /// </summary>
        private bool _isRunTimeOpenCursorOnTouchBackup;
        /// <summary>
        /// Created only when ReadDongle is set and shutdown-after-open is off, so it stays null in
        /// the other modes and every use checks for null.
        /// </summary>
        private readonly DispatcherTimer _explorerCheckTimer;

        public OpenExploreGroupViewModel(string name) : base(name)
        {
            // The base constructor has already read both flags from configuration, so they can be
            // tested here.
            if (ReadDongle && !ShutDownSoftwareAfterOpenExploror)
            {
                // Background priority keeps polling below input and rendering work; the interval
                // comes from the Explorer configuration section with a default of 100 ms. A new
                // DispatcherTimer is not running, and it is only enabled after a successful
                // unlock.
                _explorerCheckTimer = new DispatcherTimer(DispatcherPriority.Background)
                {
                    Interval = TimeSpan.FromMilliseconds(ResourceManager.GetValue<int>("Explorer", "ExplorerCheckTimerInterval", 100))
                };
                _explorerCheckTimer.Tick += ExplorerCheckTimerOnTick;
            }
        }

        private void ExplorerCheckTimerOnTick(object sender, EventArgs eventArgs)
        {
            try
            {
                // No process named explorer means the shell was closed, so polling stops and the
                // cursor setting saved on activation is put back if it changed.
                var pl = Process.GetProcessesByName("explorer");
                if (pl.Length == 0)
                {
                    if (_explorerCheckTimer != null)
                        _explorerCheckTimer.IsEnabled = false;
                    if (_isRunTimeOpenCursorOnTouchBackup != CursorService.IsRunTimeOpenCursorOnTouch && ReadDongle)
                    {
                        CursorService.RunTimeOpenCursorOnTouch(_isRunTimeOpenCursorOnTouchBackup);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLineError("Error when kill explorer, detail {0}", ex);
            }
        }

        protected override void OnIsActiveChanged()
        {
            // In shutdown mode the application exits after opening Explorer, so there is nothing
            // to save or undo here; without a cursor service nothing is done either.
            if (CursorService != null && !ShutDownSoftwareAfterOpenExploror)
            {
                if (IsActive)
                {
                    if (ReadDongle)
                    {
                        // Saved before any unlock, so the forced switch to true in OnReleaseLock
                        // can be undone later.
                        _isRunTimeOpenCursorOnTouchBackup = CursorService.IsRunTimeOpenCursorOnTouch;
                    }
                }
                else
                {
                    // Leaving the group stops polling first, so the tick handler cannot restore
                    // the cursor again, then restores the cursor and kills Explorer.
                    if (_explorerCheckTimer != null)
                        _explorerCheckTimer.IsEnabled = false;
                    if (_isRunTimeOpenCursorOnTouchBackup != CursorService.IsRunTimeOpenCursorOnTouch && ReadDongle)
                    {
                        CursorService.RunTimeOpenCursorOnTouch(_isRunTimeOpenCursorOnTouchBackup);
                    }
                    KillExplorer();
                }
            }
        }
        
        private void KillExplorer()
        {
            try
            {
                if (ReadDongle)
                {
                    var pl = Process.GetProcessesByName("explorer");
                    // Every explorer process is killed, but because the loop sits inside one try,
                    // a failure on one process is logged and the remaining ones are skipped.
                    foreach (Process p in pl)
                    {
                        p.Kill();
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLineError("Error when kill explorer, detail {0}", ex);
            }
        }

        protected override void OnReleaseLock(object args)
        {
            var messageBoxService = ServiceManager.Instance.GetService<IMessageBoxService>();
            var explorerPassword = ResourceManager.GetValue<string>("Explorer", "ExplorerPassword", "<EXPLORER_PASSWORD>");
            // Case-sensitive comparison against the configured password, with a built-in default
            // when the key is missing; a null LockPassword never matches.
            if (LockPassword != explorerPassword)
            {
                messageBoxService.ShowMessageBox("Error", TranslateHelper.Translate("WrongPassword"),
                    MessageBoxButtonEnum.Ok);
            }
            else
            {
                if (ShutDownSoftwareAfterOpenExploror)
                {
                    var result = messageBoxService.ShowMessageBox("Warning", TranslateHelper.Translate("WillShutDownUltraSoundSystemSoftware"),
                        MessageBoxButtonEnum.YesNo);
                    // Explorer is started before Shutdown so the new shell is already launched
                    // when the application exits; answering No leaves everything unchanged.
                    if (result == MessageBoxResultExtend.Yes)
                    {
                        OnOpenExplorer();
                        Application.Current.Shutdown();
                    }
                }
                else
                {
                    // The touch cursor is forced on while Explorer is open; the value saved on
                    // activation is what OnIsActiveChanged and the timer restore.
                    if (CursorService != null && ReadDongle && !CursorService.IsRunTimeOpenCursorOnTouch)
                    {
                        CursorService.RunTimeOpenCursorOnTouch(true);
                    }
                    // Existing explorer processes are killed before the new one starts, and the
                    // timer is enabled only after the start, so polling begins with Explorer
                    // running.
                    KillExplorer();
                    OnOpenExplorer();
                    if (_explorerCheckTimer != null)
                        _explorerCheckTimer.IsEnabled = true;
                }
            }
        }

        private void OnOpenExplorer()
        {
            var userName = "<EXPLORER_USER>";
            var password = "<EXPLORER_USER_PASSWORD>";
            var windowsPath = @"c:\windows";
            var startFile = "explorer.exe";

            // With ReadDongle set, Explorer runs under the fixed account and password above;
            // otherwise it runs as the current user.
            if(ReadDongle)
                StartSystem(windowsPath, startFile, String.Empty, userName, password);
            else
                StartSystem(windowsPath, startFile, String.Empty);
        }

        /// <summary>
        /// Win32 SetCursorPos moves the mouse pointer to absolute screen coordinates; it is used
        /// right after Explorer starts.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "SetCursorPos")]
        private static extern int
            SetCursorPos(int x, int y);

        private static void StartSystem(string startFolder, string exeName, string argument, string userName = null,
            string password = null)
        {
            // A missing executable makes the method return without starting anything or logging.
            var execFilePath = Path.Combine(startFolder, exeName);
            if (File.Exists(execFilePath))
            {
                var process = new System.Diagnostics.Process();
                //config the start info
                process.StartInfo.FileName = execFilePath;
                process.StartInfo.CreateNoWindow = true;
                process.StartInfo.WorkingDirectory = startFolder;
                // UseShellExecute must be false for Process.Start to apply the UserName and
                // Password set below.
                process.StartInfo.UseShellExecute = false;
                process.StartInfo.WindowStyle = ProcessWindowStyle.Maximized;

                if (!string.IsNullOrEmpty(userName) && !string.IsNullOrEmpty(password))
                {
                    process.StartInfo.UserName = userName;
                    // Credentials are used only when both name and password are non-empty. The
                    // SecureString is built from the pinned char array through the pointer
                    // constructor, which needs the unsafe block, and LoadUserProfile loads that
                    // account's profile for the new process.
                    SecureString sPassword = null;
                    var pswChars = password.ToCharArray();
                    unsafe
                    {
                        fixed (char* p = pswChars)
                        {
                            sPassword = new SecureString(p, pswChars.Length);
                        }
                    }
                    process.StartInfo.Password = sPassword;
                    process.StartInfo.LoadUserProfile = true;
                }

                if (!string.IsNullOrEmpty(argument))
                {
                    process.StartInfo.Arguments = argument;
                }
                // no redirect

                Trace.WriteLine(string.Format("StartSystem: User:{0}, password:{1}, Path:{2}, exe:{3}, argument:{4}",
                    userName, "***", startFolder, exeName, argument));
                try
                {
                    process.Start();
                    // After a successful start the pointer is moved according to the layout:
                    // LayoutA and Debug put it at (960, 540), LayoutB at (680, 384), and any other
                    // layout leaves it where it is; the match ignores case.
                    string curLayoutTheme = ResourceManager.AppSettings("Layouts_Themes", "Layout", "LayoutA");
                    if (string.Equals(curLayoutTheme, "LayoutA", StringComparison.InvariantCultureIgnoreCase))
                    {
                        SetCursorPos(960, 540);
                    }
                    if (string.Equals(curLayoutTheme, "Debug", StringComparison.InvariantCultureIgnoreCase))
                    {
                        SetCursorPos(960, 540);
                    }
                    if (string.Equals(curLayoutTheme, "LayoutB", StringComparison.InvariantCultureIgnoreCase))
                    {
                        SetCursorPos(680, 384);
                    }
                }
                catch (Exception ex)
                {
                    Logger.WriteLineError("Failed to start process {0}. ex:{1}", exeName, ex);
                }
            }
        }
    }
}
