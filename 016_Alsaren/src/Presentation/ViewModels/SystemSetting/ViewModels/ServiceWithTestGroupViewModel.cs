/*
 * Adds a connection test to a service settings group. Executing the test starts a wizard, and the
 * wizard's callback starts a task named ServerTest. That task calls the subclass's TestConnection,
 * shows a success or failure message, and then closes the wizard. Subclasses supply TestConnection
 * and MessageFailed, and TestCommand has a protected setter that is not assigned here.
 */
using UtilityService;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Modules.SystemSettingModule.ViewModels;
using Alsaren.Services.MessageService;

using MessageBoxResultExtend = Alsaren.Infrastructure.Enums.MessageBoxResultExtend;
using WizardButtonEnum = Alsaren.Infrastructure.Enums.WizardButtonEnum;

namespace Alsaren.Presentation.ViewModels.SystemSetting.ViewModels
{
    /// <summary>
    /// Service view model with test button.
    /// </summary>
    public abstract class ServiceWithTestGroupViewModel : ServiceGroupViewModel
    {
        protected string MessageTitle;
        protected string MessageComplete;
        /// <summary>
        /// Not assigned in this class; RunTest shows it as the failure text, so a subclass has to
        /// set it.
        /// </summary>
        protected string MessageFailed;

        public SingleButtonViewModel TestCommand
        {
            get;
            protected set;
        }

        protected ServiceWithTestGroupViewModel(string name)
            : base(name)
        {
            MessageTitle = TranslateHelper.Translate("Test");
            MessageComplete = TranslateHelper.Translate("TestConnectionOK");
        }

        /// <summary>
        /// Formats the translated message with the translated parameter.
        /// </summary>
        /// <returns></returns>
        protected string FormatMessageTitle(string key, string paramKey)
        {
            // The translated key serves as the format string, and the translated paramKey fills
            // its {0} placeholder.
            return string.Format(TranslateHelper.Translate(key), TranslateHelper.Translate(paramKey));
        }

        /// <summary>
        /// Called when test command execute.
        /// </summary>
        /// <param name="param">The param.</param>
        protected void OnTestCommandExecute(object param)
        {
            IWizardManager wizardManager = ServiceManager.Instance.GetService<IWizardManager>();
            // StartTestTask is passed to the wizard as the callback that launches the test.
            wizardManager.Startup(MessageTitle, "ServerTest.Testing", StartTestTask);
        }

        /// <summary>
        /// Starts the test task.
        /// </summary>
        private void StartTestTask()
        {
            ITaskManager taskManager = ServiceManager.Instance.GetService<ITaskManager>();
            taskManager.StartNewTaskProxy("ServerTest", RunTest, null, null);
        }

        /// <summary>
        /// Runs the test.
        /// </summary>
        /// <param name="taskProxy">The task proxy.</param>
        private void RunTest(TaskProxy taskProxy)
        {
            IWizardManager wizardManager = ServiceManager.Instance.GetService<IWizardManager>();
            if (TestConnection())
            {
                // Success uses the translated test title, while failure uses the literal title
                // Warning; in both cases the wizard is closed only after the message call returns.
                wizardManager.ShowMessage(MessageTitle, MessageComplete, WizardButtonEnum.Ok);
            }
            else
            {
                wizardManager.ShowMessage("Warning", MessageFailed, WizardButtonEnum.Ok);
            }
            wizardManager.Close();
        }

        /// <summary>
        /// Tests the connection.
        /// </summary>
        /// <returns></returns>
        protected abstract bool TestConnection();
    }
}
