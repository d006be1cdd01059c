/*
 * Edits FTP connection settings (host, port, folder, account and password) and offers a Test
 * button. Initialize creates the parameter view models, and the constructor then rebuilds
 * Parameters in display order. TestConnection copies the edited values into separate "...Test"
 * parameters held by the system setting manager. It then sets the test enable flag and reports
 * success only if the flag still reads true. The flag is cleared again afterward in every case.
 */
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Infrastructure.ViewModels.RedefineViewModels;
using Alsaren.Models.Base.Parameters;
using Alsaren.Models.SpecificImpl;
using Alsaren.Presentation.ViewModels.SystemSetting.ViewModels.Network;
using Alsaren.Services.SystemServices;

namespace Alsaren.Modules.SystemSettingModule.ViewModels.FTP
{
    public class FTPGroupViewModel : NetworkServiceGroupViewModel
    {
        public const string GroupTitle = "FTPGroup";
        public const string FTPHost = "FTPHost";
        public const string FTPPort = "FTPPort";
        public const string FTPFolder = "FTPFolder";
        public const string FTPAccount = "FTPAccount";
        public const string FTPPassword = "FTPPassword";
        public const string FTPEnable = "FTPEnable";

        public SingleStringViewModel Host { get; private set; }
        public SingleStringViewModel Folder { get; private set; }
        public SingleStringViewModel Account { get; private set; }
        public SingleStringViewModel Password { get; private set; }

        public FTPGroupViewModel()
            : base(GroupTitle)
        {
            // Initialize is the only place these properties are assigned, so they are non-null
            // here only if it ran before this body; clearing first keeps the list to exactly these
            // six entries in this order.
            Parameters.Clear();
            Parameters.Add(Host);
            Parameters.Add(Port);
            Parameters.Add(Folder);
            Parameters.Add(Account);
            Parameters.Add(Password);
            Parameters.Add(TestCommand);
        }

        protected override void Initialize()
        {
            Host = new SingleStringViewModel(FTPHost);
            Port = new PortViewModel(FTPPort);
            Folder = new SingleStringViewModel(FTPFolder);
            Account = new SingleStringViewModel(FTPAccount);
            Password = new SingleStringViewModel(FTPPassword);
            // The Test button runs the inherited OnTestCommandExecute.
            TestCommand = new SingleButtonViewModel("TestAttention", "Test", OnTestCommandExecute);
        }

        protected override bool TestConnection()
        {
            var manager = ServiceManager.Instance.GetService<ISystemSettingManager>();

            StringParameter ssHost = manager.Parameters.GetItem<StringParameter>("FTPHostTest");
            StringParameter ssPort = manager.Parameters.GetItem<StringParameter>("FTPPortTest");
            StringParameter ssFolder = manager.Parameters.GetItem<StringParameter>("FTPFolderTest");
            StringParameter ssAccount = manager.Parameters.GetItem<StringParameter>("FTPAccountTest");
            StringParameter ssPassword = manager.Parameters.GetItem<StringParameter>("FTPPasswordTest");
            BoolParameter ssEnable = manager.Parameters.GetItem<BoolParameter>("FTPEnableTest");

            // The live settings are left untouched; only the separate test parameters receive the
            // edited values.
            ssHost.Value = Host.Value;
            ssPort.Value = Port.Value;
            ssFolder.Value = Folder.Value;
            ssAccount.Value = Account.Value;
            ssPassword.Value = Password.Value;

            try
            {
                // Success means the enable parameter still reads true right after being set; a
                // false read-back or any exception from either step gives false.
                ssEnable.Value = true;
                if (!ssEnable.Value)
                {
                    return false;
                }
            }
            catch (System.Exception)
            {
                return false;
            }
            finally
            {
                // Runs on every path, including the returns inside try, so the test flag never
                // stays true.
                ssEnable.Value = false;
            }

            return true;
        }


    }
}
