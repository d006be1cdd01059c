/*
 * Keeps a shared FTP uploader in step with the system FTP settings, and checks whether an FTP
 * destination can be reached and written to. PostInitialize must run first: it registers six
 * runtime test parameters, subscribes to the six FTP settings, applies the current settings once,
 * and registers Test(true) with the archive service as the check for saving to the FTP server.
 * Each change to an FTP setting rereads all of them while FTP is enabled. It then rebuilds the
 * uploader through SetConnection only if a connection value differs, and it turns FTPEnable off if
 * this fails. Test runs a folder create-and-delete probe on a separate uploader under a time
 * limit, reading the live settings for manual checks and the test parameters otherwise.
 */
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.Interfaces;
using Alsaren.Models.Base.Parameters;
using Alsaren.Services.SystemServices;
using System;
using Alsaren.Modules.ArchiveModule;
using Alsaren.Modules.ExamInfoModule;
using Alsaren.Models.IO.Utilities;

namespace Alsaren.Modules.FTP
{
    public class FtpServiceImplBase : IFtpService,IPostInitialize
    {
        #region Private Fields

        /// <summary>
        /// These hold the settings last read by OnFtpParameterValueChanged; the parameterless
        /// SetConnection replays them.
        /// </summary>
        private string _host;
        private int _port;
        private string _folder;
        private string _account;
        private string _password;

        /// <summary>
        /// These test parameters are written by Test(host, port, folder, account, password) and
        /// read by Test(false); with the empty default port, Convert.ToInt32 throws, so the test
        /// logs an error and returns false.
        /// </summary>
        private readonly StringParameter _hostTestParameter =
            RuntimeParameters.CreateStringParameter("FTPHostTest", string.Empty);

        private readonly StringParameter _portTestParameter =
            RuntimeParameters.CreateStringParameter("FTPPortTest", string.Empty);

        private readonly StringParameter _folderTestParameter =
            RuntimeParameters.CreateStringParameter("FTPFolderTest", string.Empty);

        private readonly StringParameter _accountTestParameter =
           RuntimeParameters.CreateStringParameter("FTPAccountTest", string.Empty);

        private readonly StringParameter _passwordTestParameter =
            RuntimeParameters.CreateStringParameter("FTPPasswordTest", string.Empty);

        /// <summary>
        /// Setting this to true runs a test, and a failed test sets it back to false, so it stays
        /// true only after a passing test.
        /// </summary>
        private readonly BoolParameter _enableTestParameter = RuntimeParameters.CreateBoolParameter("FTPEnableTest", false);

        #endregion

        #region Protected Fields

        /// <summary>
        /// This is the shared uploader; SetConnection replaces it under UploaderLocker and reuses
        /// it with Reset when the settings are unchanged.
        /// </summary>
        protected FtpUploader FtpUploader;

        /// <summary>
        /// Assigned in PostInitialize; Test(true) and the parameter handlers dereference it, so
        /// they depend on PostInitialize having run.
        /// </summary>
        private ISystemSettingManager _systemSettingService;

        #endregion

        #region IFtpService

        /// <summary>
        /// Set to true only after the settings were read and SetConnection succeeded; any failure
        /// or a disabled FTPEnable leaves it false.
        /// </summary>
        public virtual bool Enable
        {
            get;
            set;
        }
        #endregion

        public bool Test(bool isManualCheck = false)
        {
            // The test action, the timeout delegate and the catch below all write this flag, and
            // the last writer decides the return value.
            bool result = false;
            // The timeout is read from resources, defaulting to 10 seconds like the DICOM SCP tests:
            // this check also runs before each save to FTP.
            int FTPConnectTimeout = ResourceManager.GetValue<int>("FTP", "FTPConnectTimeout", 10 * 1000);

            string host = string.Empty;
            string folder = string.Empty;
            string account = string.Empty;
            string password = string.Empty;
            // 21 stays the port for a manual check when FTPPort is missing; int.TryParse sets port
            // to 0 on bad text, so "abc" gives port 0.
            int port = 21;
            FtpUploader testUploader = null;

            // genrate one task to verify the export destination.
            var task = new UtilityService.TimeoutableExecutor("TestFTP",
                () =>
                {
                    // FolderExists fills these by ref, and CreateFolder then receives them.
                    string currentFolder = null;
                    string serverVariableFolder = null;
                    try
                    {
                        // test from FTP
                        if (isManualCheck == false)
                        {
                            host = _hostTestParameter.Value;
                            port = Convert.ToInt32(_portTestParameter.Value);
                            folder = _folderTestParameter.Value;
                            account = _accountTestParameter.Value;
                            password = _passwordTestParameter.Value;
                        }
                        //test from web
                        else
                        {
                            // TryGetItem followed by "as" means a missing setting, or one of
                            // another parameter type, keeps the empty or default value.
                            var hostParam = _systemSettingService.Parameters.TryGetItem("FTPHost") as StringParameter;
                            if (hostParam != null)
                            {
                                host = hostParam.Value;
                            }
                            var portParam = _systemSettingService.Parameters.TryGetItem("FTPPort") as StringParameter;
                            if (portParam != null)
                            {
                                int.TryParse(portParam.Value, out port);
                            }
                            var folderParam = _systemSettingService.Parameters.TryGetItem("FTPFolder") as StringParameter;
                            if (folderParam != null)
                            {
                                folder = folderParam.Value;
                            }
                            var accountParam = _systemSettingService.Parameters.TryGetItem("FTPAccount") as StringParameter;
                            if (accountParam != null)
                            {
                                account = accountParam.Value;
                            }
                            var passwordParam = _systemSettingService.Parameters.TryGetItem("FTPPassword") as StringParameter;
                            if (passwordParam != null)
                            {
                                password = passwordParam.Value;
                            }
                        }

                        // A separate uploader is used for the test, so the shared uploader and
                        // any upload running on it are left alone.
                        testUploader = new FtpUploader(host, port, folder, account, password);

                        if (testUploader != null)
                        {
                            // Removing a leftover Test folder first ensures that the existence
                            // check after CreateFolder reflects this run and not an older one.
                            if (testUploader.FolderExists("Test", ref currentFolder, ref serverVariableFolder))
                            {
                                testUploader.DeleteFolder("Test");
                            }

                            // create a test folder in current server folder, focus user account can have both the delete 
                            //and create folder priviledge.
                            testUploader.CreateFolder(currentFolder, serverVariableFolder);
                            // The result becomes true only if the folder is seen after creation
                            // and DeleteFolder returns without throwing; a throw there goes to the
                            // catch with result still false.
                            if (testUploader.FolderExists("Test", ref currentFolder, ref serverVariableFolder))
                            {
                                testUploader.DeleteFolder("Test");
                                result = true;
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        // Errors inside the action are logged and swallowed, so they show up only
                        // as a false result.
                        Logger.WriteLineError("Error when test FTP:{0}", e.Message);
                    }
                },
                () =>
                {
                    // This second delegate aborts the test uploader, if one was built, and forces
                    // a false result.
                    if (testUploader != null)
                    {
                        testUploader.Abort();
                    }

                    result = false;
                }
            );

            // FTPConnectTimeout defaults to 10 * 1000 when the resource is absent.
            var ftpConnectTimeout = FTPConnectTimeout;
            try
            {
                task.ExecuteAction(ftpConnectTimeout);
            }
            catch (Exception ex)
            {
                // Any exception from ExecuteAction also yields false instead of propagating to the
                // caller.
                Logger.WriteLineError("Error when test FTP:{0}", ex.Message);
                result = false;
            }

            return result;
        }
        /// <summary>
        /// Tests the given destination: it becomes the FTPxxxTest settings and is tested as Test() does.
        /// </summary>
        public bool Test(string host, int port, string folder, string account, string password)
        {
            // The values are stored in the test parameters and remain there, so a later
            // parameterless Test() probes this same destination.
            _hostTestParameter.Value = host;
            _portTestParameter.Value = port.ToString();
            _folderTestParameter.Value = folder;
            _accountTestParameter.Value = account;
            _passwordTestParameter.Value = password;
            return Test();
        }

        public void SetConnection(string host, int port, string folder, string account, string password)
        {
            // The uploader is rebuilt only if it is missing or any of host, port, folder, account
            // or password differs; identical values just reset the existing uploader.
            bool needUpdateConnection = true;
            if (FtpUploader != null)
            {
                if (FtpUploader.Host == host && FtpUploader.Port == port && FtpUploader.Folder == folder &&
                FtpUploader.Account == account && FtpUploader.Password == password)
                    needUpdateConnection = false;
            }

            if (needUpdateConnection)
            {
                //only cancel ftp upload list when connection would be change
                if (FtpUploader != null)
                {
                    // The old uploader is aborted before it is replaced; for example, a changed
                    // password alone aborts it and creates a new one.
                    FtpUploader.Abort();
                }
                // Only the swap of the shared reference happens under UploaderLocker.
                lock (this.UploaderLocker)
                {
                    FtpUploader = null;
                    FtpUploader = new FtpUploader(host, port, folder, account, password);
                }
            }
            else
            {
                // FtpUploader is non-null here, because needUpdateConnection becomes false only
                // inside the non-null check.
                FtpUploader.Reset();
            }
        }
        protected void SetConnection()
        {
            SetConnection(this._host, this._port, this._folder, this._account, this._password);
        }

        #region ITakePlugin Members

        public virtual void PostInitialize()
        {
            this._systemSettingService = ServiceManager.Instance.GetService<ISystemSettingManager>();

            // The six test parameters are registered with the system settings collection.
            this._systemSettingService.Parameters.Add(this._enableTestParameter);
            this._systemSettingService.Parameters.Add(this._hostTestParameter);
            this._systemSettingService.Parameters.Add(this._portTestParameter);
            this._systemSettingService.Parameters.Add(this._folderTestParameter);
            this._systemSettingService.Parameters.Add(this._accountTestParameter);
            this._systemSettingService.Parameters.Add(this._passwordTestParameter);

            this._enableTestParameter.ValueChanged += OnEnableTestParameterValueChanged;

            // These lookups use GetItem with no null checks, so the six FTP settings must already
            // exist in the collection.
            BoolParameter enableParameter = this._systemSettingService.Parameters.GetItem<BoolParameter>("FTPEnable");
            StringParameter hostParameter = this._systemSettingService.Parameters.GetItem<StringParameter>("FTPHost");
            StringParameter portParameter = this._systemSettingService.Parameters.GetItem<StringParameter>("FTPPort");
            StringParameter folderParameter = this._systemSettingService.Parameters.GetItem<StringParameter>("FTPFolder");
            StringParameter accountParameter = this._systemSettingService.Parameters.GetItem<StringParameter>("FTPAccount");
            StringParameter passwordParameter = this._systemSettingService.Parameters.GetItem<StringParameter>("FTPPassword");
            enableParameter.ValueChanged += OnFtpParameterValueChanged;
            hostParameter.ValueChanged += OnFtpParameterValueChanged;
            portParameter.ValueChanged += OnFtpParameterValueChanged;
            folderParameter.ValueChanged += OnFtpParameterValueChanged;
            accountParameter.ValueChanged += OnFtpParameterValueChanged;
            passwordParameter.ValueChanged += OnFtpParameterValueChanged;

            // A single direct call applies the current settings at startup, without waiting for a
            // change.
            OnFtpParameterValueChanged(enableParameter, EventArgs.Empty);

            IArchiveService archiveService = ServiceManager.Instance.GetService<IArchiveService>();
            // The archive service receives a delegate that runs Test(true), meaning the live
            // settings are probed and not the test parameters.
            archiveService.RegisterCanSaveImageAndVideoChecker(ExportMedia.FtpServer, () => this.Test(true));
        }

        private void OnEnableTestParameterValueChanged(object sender, EventArgs e)
        {
            // Only a change to true starts a test.
            if (this._enableTestParameter.Value)
            {
                // test FTP availabile
                this.RunTest();
            }
        }

        private void RunTest()
        {
            bool result = this.Test();
            if (!result)
            {
                // Writing false here can raise ValueChanged again, but this handler then does
                // nothing, so no loop forms.
                this._enableTestParameter.Value = false;
            }
        }


        private void OnFtpParameterValueChanged(object sender, EventArgs eventArgs)
        {
            // The sender is ignored, so a change to any one of the six settings rereads all of
            // them.
            var enableParameter = this._systemSettingService.Parameters.GetItem<BoolParameter>("FTPEnable");
            if (enableParameter.Value == true)
            {
                try
                {
                    var hostParameter = this._systemSettingService.Parameters.GetItem<StringParameter>("FTPHost");
                    var portParameter = this._systemSettingService.Parameters.GetItem<StringParameter>("FTPPort");
                    var folderParameter = this._systemSettingService.Parameters.GetItem<StringParameter>("FTPFolder");
                    var accountParameter = this._systemSettingService.Parameters.GetItem<StringParameter>("FTPAccount");
                    var passwordParameter = this._systemSettingService.Parameters.GetItem<StringParameter>("FTPPassword");
                    this._host = hostParameter.Value;
                    // Text that is not a number, such as "21a", throws here; the catch sets Enable
                    // to false and nothing is rebuilt.
                    this._port = Convert.ToInt32(portParameter.Value);
                    this._folder = folderParameter.Value;
                    this._account = accountParameter.Value;
                    this._password = passwordParameter.Value;
                    this.SetConnection(this._host, this._port, this._folder, this._account, this._password);
                    Enable = true;
                }
                catch (Exception e)
                {
                    Logger.WriteLineError("Enable FTPService error:{0}", e.Message);
                    Enable = false;
                }

                // After a failure FTPEnable itself is set to false; if that raises ValueChanged,
                // this handler reenters through the else branch and only clears Enable.
                if (!Enable)
                {
                    enableParameter.Value = Enable;
                }
            }
            else
            {
                // Disabling leaves the current uploader in place and clears only the Enable flag.
                Enable = false;
            }

        }
        #endregion

        #region Protected Fields

        /// <summary>
        /// This lock object is protected so that derived classes can lock on the same object that
        /// guards replacing FtpUploader.
        /// </summary>
        protected object UploaderLocker = new object();
        #endregion
    }
}
