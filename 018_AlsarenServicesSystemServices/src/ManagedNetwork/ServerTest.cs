using System;
using System.Collections.Generic;
using System.IO;
using Alsaren.DataManager.Threads;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Infrastructure;
using System.Runtime.InteropServices;
using System.Threading;
using System.Net.NetworkInformation;
using System.Security.Principal;
using Alsaren.Services.MessageService;
using UtilityService;
namespace Alsaren.Services.SystemServices.ManagedNetwork
{
    using Infrastructure.Collections;
    using Infrastructure.Interfaces;
    using Models.Base.Parameters;

    /// <summary>
    /// Server test
    /// </summary>
    public class ServerTest
    {
        /// <summary>
        /// Logs on with given or configured credentials and impersonates the resulting identity on
        /// the current thread until Dispose undoes it. IsLogOn reflects only LogonUser's result, so
        /// it stays true even if duplicating the token or impersonating fails afterwards.
        /// </summary>
        public class ImpersonateUser : IDisposable
        {
            #region LogonType
            /// <summary>
            /// Win32 logon type and provider values for LogonUser; of these, only SERVICE,
            /// NEW_CREDENTIALS and PROVIDER_DEFAULT are passed here.
            /// </summary>
            public const int LOGON32_PROVIDER_DEFAULT = 0;
            public const int LOGON32_PROVIDER_WINNT35 = 1;
            public const int LOGON32_LOGON_INTERACTIVE = 2;
            public const int LOGON32_LOGON_NETWORK = 3;
            public const int LOGON32_LOGON_BATCH = 4;
            public const int LOGON32_LOGON_SERVICE = 5;
            public const int LOGON32_LOGON_UNLOCK = 7;
            public const int LOGON32_LOGON_NETWORK_CLEARTEXT = 8;
            public const int LOGON32_LOGON_NEW_CREDENTIALS = 9;
            [DllImport("advapi32.dll", SetLastError = true)]
            private static extern bool LogonUser(string lpszUsername, string lpszDomain, string lpszPassword, int dwLogonType, int dwLogonProvider, out IntPtr phToken);
            [DllImport("advapi32.dll", CharSet = CharSet.Auto, SetLastError = true)]
            private static extern bool DuplicateToken(IntPtr token, int impersonationLevel, ref IntPtr duplication);
            [DllImport("kernel32.dll", CharSet = CharSet.Auto)]
            private static extern bool CloseHandle(IntPtr hObject);
            #endregion
            public bool IsLogOn { get; private set; }
            /// <summary>
            /// Holds the impersonation context that Dispose reverts; it stays null when no
            /// impersonation took place.
            /// </summary>
            private WindowsImpersonationContext _lastContext = null;
            private IntPtr _lastUserHandle = IntPtr.Zero;

            internal ImpersonateUser(string domainOrComputerName, string username, string password)
            {
                LogOn(domainOrComputerName, username, password);
            }
            
            /// <summary>
            /// Reads IsAuthentication from system settings; when it is missing, is not a
            /// BoolParameter, or is false, no logon happens and IsLogOn stays false.
            /// </summary>
            public ImpersonateUser()
            {
                ISystemSettingManager sysSettingManager = ServiceManager.Instance.GetService<ISystemSettingManager>();
                BoolParameter authenPara = sysSettingManager.Parameters["IsAuthentication"] as BoolParameter;
                if (authenPara != null && authenPara.Value)
                {
                    string domain = null;
                    string username = ParseUserName(sysSettingManager.Parameters["ServerUser"].GetAsString(), out domain);
                    string password = sysSettingManager.Parameters["ServerPwd"].GetAsString();

                    LogOn(domain, username, password);
                }
            }

            public static string ParseUserName(string userName, out string domain)
            {
                if (!string.IsNullOrEmpty(userName))
                {
                    int pos = userName.IndexOf('\\');
                    if (pos != -1)
                    {
                        domain = userName.Substring(0, pos);
                        return userName.Substring(pos + 1);
                    }
                }
                domain = null;
                return userName;
            }

            private void LogOn(string domainOrComputerName, string username, string password)
            {
                IntPtr hToken = IntPtr.Zero;
                IntPtr hTokenDuplicated = IntPtr.Zero;

                IsLogOn = false;
                if (domainOrComputerName == null)
                    domainOrComputerName = Environment.UserDomainName;

                // The domain "nt authority", in any letter case, selects a service logon; every
                // other domain, including the fallback, uses NEW_CREDENTIALS.
                if (domainOrComputerName != null && domainOrComputerName.ToLower() == "nt authority")
                {
                    IsLogOn = LogonUser(username, domainOrComputerName, password, LOGON32_LOGON_SERVICE, LOGON32_PROVIDER_DEFAULT, out hToken);
                }
                else
                {
                    IsLogOn = LogonUser(username, domainOrComputerName, password, LOGON32_LOGON_NEW_CREDENTIALS, LOGON32_PROVIDER_DEFAULT, out hToken);
                }

                WindowsImpersonationContext lastContext = null;
                if (IsLogOn)
                {
                    try
                    {
                        // The logon token is duplicated, and the duplicate is wrapped in a
                        // WindowsIdentity whose Impersonate switches the current thread's identity
                        // and returns the context needed to switch back.
                        if (DuplicateToken(hToken, 2, ref hTokenDuplicated))
                        {
                            WindowsIdentity wi = new WindowsIdentity(hTokenDuplicated);
                            
                            //implement user     
                            lastContext = wi.Impersonate();
                        }
                        else
                        {
                            Logger.WriteLineError("DuplicateToken exception");
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.WriteLineError("User Authenciation exception: {0}", ex.Message);
                    }
                    finally
                    {
                        // Both raw handles are closed on every path through the try, whether
                        // impersonation succeeded, DuplicateToken failed or an exception was
                        // logged.
                        if (!hTokenDuplicated.Equals(IntPtr.Zero))
                        {
                            CloseHandle(hTokenDuplicated);
                            hTokenDuplicated = IntPtr.Zero;
                        }
                        if (!hToken.Equals(IntPtr.Zero))
                        {
                            CloseHandle(hToken);
                            hToken = IntPtr.Zero;
                        }
                        
                    }
                }
                else
                {
                    Logger.WriteLineError("Logon failed");
                }

                Logger.WriteLineInfo("Logon status: {0}", IsLogOn);

                // LogOn runs once per instance from a constructor, so this stores the new context,
                // or null when impersonation did not happen.
                if (_lastContext == null)
                    _lastContext = lastContext;
            }
            /// <summary>
            /// Reverts the thread to the identity it had before impersonation; when no context was
            /// stored, only IsLogOn is cleared.
            /// </summary>
            public void Dispose()
            {
                if (_lastContext != null)
                {
                    _lastContext.Undo();
                    _lastContext.Dispose();
                }
                IsLogOn = false;
            }
        }
        /// <summary>
        /// Carries the path and logon result from StartServerTestTask to the task body through
        /// TaskProxy.Tag.
        /// </summary>
        class TaskContext
        {
            public string Path { get; set; }
            public bool IsAuthSuccess { get; set; }
        }

        #region Const values
        /// <summary>
        /// Timeout in milliseconds that RunTest waits for the worker; 0 and 1 are the result codes
        /// DidRunTest stores and returns.
        /// </summary>
        const int CONST_TIMEOUT = 10000;
        const int CONST_RESULT_SUCESS = 0;
        const int CONST_RESULT_FALIED = 1;
        #endregion

        /// <summary>
        /// Written by the task body and read by OnTaskFinished to pick the closing message; being
        /// static, it holds only the most recent result.
        /// </summary>
        static bool _testSucess = false;

        /// <summary>
        /// Does the run test.
        /// </summary>
        /// <param name="path">The path.</param>
        public static void DoRunAction(string path, bool isAthentication, string userName, string passwrd)
        {
            string domain = null;
            string username = ImpersonateUser.ParseUserName(userName, out domain);

            // Without authentication, the guest account with an empty password is logged on under
            // the current user's domain. In both branches the using block undoes impersonation
            // once DoModalRunTest returns.
            if (isAthentication)
            {
                using (ImpersonateUser user = new ImpersonateUser(domain, username, passwrd))
                {
                    DoModalRunTest(path, user.IsLogOn);
                }
            }
            else
            {
                using (ImpersonateUser user = new ImpersonateUser(null, "guest", string.Empty))
                {
                    DoModalRunTest(path , user.IsLogOn);
                }
            }
            
        }
        private static void DoModalRunTest(string path, bool isAuthSucess)
        {
            var serv = ServiceManager.Instance.GetService<IWizardManager>();
            // The test is handed to the wizard service as a callback rather than run here;
            // isAuthSucess is captured so that a failed logon reaches the task body.
            serv.Startup("ServerTest.Title", "ServerTest.Testing", () => StartServerTestTask(path, isAuthSucess));
        }

        private static void StartServerTestTask(string path, bool isAuthSucess)
        {
            var taskManager = ServiceManager.Instance.GetService<ITaskManager>();
            // RunTest is the task body and OnTaskFinished its completion handler; the TaskContext
            // travels as the proxy's Tag.
            taskManager.StartNewTaskProxy("ServerTest", RunTest, OnTaskFinished, new TaskContext(){Path = path, IsAuthSuccess = isAuthSucess});
        }

        private static void RunTest(TaskProxy taskProxy)
        {
            TaskContext context = (TaskContext)taskProxy.Tag;

            // A failed logon marks the test failed without touching the path at all.
            if (!context.IsAuthSuccess)
            {
                _testSucess = false;
            }
            else
            {
                _testSucess = RunTest(context.Path);
            }
        }

        private static void OnTaskFinished(TaskProxy taskProxy)
        {
            var serv = ServiceManager.Instance.GetService<IWizardManager>();
            using (serv.ClosingWizard())
            {
                // Success shows ServerTest.ValidPath and failure ServerTest.InvalidPath; the same
                // flag is passed to Close as the result.
                serv.Close(_testSucess? "ServerTest.ValidPath" : "ServerTest.InvalidPath", _testSucess);
            }
        }

        public static bool Run(string path)
        {
            return RunTest(path);
        }

        /// <summary>
        /// Returns true only when the worker signals code 0 within 10 seconds. A nonzero code or a
        /// timeout sets the status text to the translated invalid-path message and returns false.
        /// </summary>
        private static bool RunTest(string path)
        {
            // The event starts unset; UpdateTestResult sets it on every outcome DidRunTest
            // reaches, so the wait only times out when a check blocks for longer than
            // CONST_TIMEOUT.
            var context = new ThreadContext() { Path = path, TestRunHandled = new AutoResetEvent(false) };

            Thread didRunThread = ThreadManager.Create("DidRunTest" + DateTime.UtcNow.ToString("yyyyMMddhhmmss"), DidRunTest, context);

            Logger.WriteLineVerbose("ServerTest run - start");
            var statusInfo = ServiceManager.Instance.GetService<IStatusInfoDisplay>();

            // With a single handle, WaitAny returns 0 when it is signalled, or WaitTimeout after
            // 10000 ms.
            int result = WaitHandle.WaitAny(new WaitHandle[] { context.TestRunHandled }, CONST_TIMEOUT);
            if (result != WaitHandle.WaitTimeout)
            {
                Logger.WriteLineVerbose("ServerTest run - not WaitTimeout");
                if (context.ResultCode != CONST_RESULT_SUCESS)
                {
                    statusInfo.StatusText = Alsaren.Infrastructure.Utilities.TranslateHelper.Translate("ServerTest.InvalidPath",true, false);
                    return false;
                }
            }
            else
            {
                try
                {
                    Logger.WriteLineVerbose("ServerTest run - abort");
                    // Aborting stops a worker stuck on a slow network call; any exception from
                    // Abort is only logged, and the result is still false.
                    didRunThread.Abort();
                    Logger.WriteLineVerbose("ServerTest run - after abort");
                    
                }
                catch (Exception ex)
                {
                    Logger.WriteLineWarning("ServerTest run - thread.Abort() exceptioin: {0}", ex.Message);
                }
                statusInfo.StatusText = Alsaren.Infrastructure.Utilities.TranslateHelper.Translate("ServerTest.InvalidPath",true,false);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Runs the checks in order and stops at the first failure: non-empty path, network
        /// available, a ping of the UNC server, directory exists, then copies of an empty file into
        /// the folder. A param that is not a ThreadContext returns 1 without signalling, so RunTest
        /// then waits out the full timeout.
        /// </summary>
        private static uint DidRunTest(object param)
        {
            ThreadContext context = param as ThreadContext;
            if (context == null)
                return 1;
            try
            {
                string path = context.Path;
                if (string.IsNullOrEmpty(path))
                {
                    UpdateTestResult(ref context, CONST_RESULT_FALIED);

                    return CONST_RESULT_FALIED;
                }
                if (!NetworkInterface.GetIsNetworkAvailable())
                {
                    UpdateTestResult(ref context, CONST_RESULT_FALIED);
                    return CONST_RESULT_FALIED;
                }

                // Ping test if the path include server
                string serverName = path.TrimStart('\\');
                // For \\srv\share\dir, TrimStart leaves srv\share\dir and cutting at the first
                // backslash yields srv. A local path such as D:\x yields D:, but it is not pinged
                // because it lacks the leading \\.
                int slash = serverName.IndexOf('\\');
                if (slash != -1)
                {
                    serverName = serverName.Substring(0, slash);
                }
                
                Ping ping = new Ping();
                if (path.StartsWith(@"\\") && !string.IsNullOrEmpty(serverName))
                {
                    // The ping timeout is 50 ms, so a server that answers more slowly, or a null
                    // reply, counts as unreachable.
                    PingReply reply = ping.Send(serverName, 50);
                    Logger.WriteLineVerbose("DidRunTest - Test ping erver Path : {0}, server : {1}, reply : {2}", path, serverName, (reply == null ? "null" : reply.Status.ToString()));
                    if (reply == null || reply.Status != IPStatus.Success)
                    {
                        UpdateTestResult(ref context, CONST_RESULT_FALIED);
                        return CONST_RESULT_FALIED;
                    }
                }
           
                // Test if folder exsits
                bool checkDirResult = Directory.Exists(path) ;
                if (!checkDirResult)
                {
                    UpdateTestResult(ref context, CONST_RESULT_FALIED);
                    return CONST_RESULT_FALIED;
                }
                // Test file copying
                var infoDirectory = ResourceManager.AppSettings("PathManager", "ImageRepository", "d:\\UltrasoundImages"); ;
                // The image repository folder comes from app settings (default
                // d:\UltrasoundImages) and is created when missing, so the source test file can be
                // written there.
                if (!Directory.Exists(infoDirectory))
                {
                    Directory.CreateDirectory(infoDirectory);
                }

                string source = infoDirectory + @"\test.txt";
                
                string dest = path + @"\test.txt.temp";

                var sourceFile = new FileInfo(source);
                var destFile = new FileInfo(dest);

                // Creating and immediately disposing the stream leaves an empty test.txt,
                // truncating any existing one.
                using (sourceFile.Create())
                {

                }

                // Any earlier test.txt.temp is removed first (Delete is a no-op when it is
                // absent), so the non-overwriting CopyTo can succeed. The second copy, with
                // overwrite true, then shows that an existing file in the folder can be replaced.
                destFile.Delete();
                sourceFile.CopyTo(dest);
                Logger.WriteLineVerbose("DidRunTest - {0} was copied to {1}.", source, dest); 
                
                sourceFile.CopyTo(dest, true);
                Logger.WriteLineVerbose("DidRunTest - The second Copy operation succeeded, which is expected.");
                UpdateTestResult(ref context, CONST_RESULT_SUCESS);
            }
            catch (Exception ex)
            {
                // Any ping, IO or permission error counts as failure and still signals the waiting
                // RunTest.
                Logger.WriteLineWarning("DidRunTest - Exception: {0}", ex.Message);
                UpdateTestResult(ref context, CONST_RESULT_FALIED);
                return CONST_RESULT_FALIED;
            }
            return CONST_RESULT_SUCESS;
        }

        /// <summary>
        /// The code is stored before the event is set, so RunTest, which reads ResultCode only
        /// after the wait succeeds, sees this value.
        /// </summary>
        private static void UpdateTestResult(ref ThreadContext context, int code)
        {
            Logger.WriteLineInfo("code {0}", code);
            context.ResultCode = code;
            context.TestRunHandled.Set();
        }

        /// <summary>
        /// Shared by RunTest and its worker thread: Path goes in, ResultCode comes out, and
        /// TestRunHandled is the completion signal.
        /// </summary>
        class ThreadContext
        {
            public string Path { get; set; }
            public AutoResetEvent TestRunHandled { get; set; }
            public int ResultCode { get; set; }
        }
    }
}
