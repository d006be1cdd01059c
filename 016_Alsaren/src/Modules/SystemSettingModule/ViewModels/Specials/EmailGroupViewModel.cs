/*
 * A settings group for the email server. It builds editors for account, password, SMTP server,
 * port, secure mode, receiver, subject template and body template into Parameters, plus a button
 * that sends a test message. The test button opens a wizard whose start action launches a task.
 * That task validates the entered values, builds the message and settings, and sends through an
 * EmailFileSender using a timeout from the app settings. The send result chooses the wizard
 * message, and the wizard is then closed. Changing the secure mode fills in a port. The typed
 * properties look up Parameters by key, so CreateParameters must run before any of them is read.
 */
using System;
using System.Net.NetworkInformation;
using UtilityService;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Enums;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Infrastructure.ViewModels.RedefineViewModels;
using Alsaren.Modules.ArchiveModule.Exporters;
using Alsaren.Presentation.ViewModels.SystemSetting.ViewModels;
using Alsaren.Services.MessageService;
using Alsaren.Services.SystemServices;

namespace Alsaren.Modules.SystemSettingModule.ViewModels.Specials
{
    public class EmailGroupViewModel : ServiceGroupViewModel
    {
        private const string ParameterKeyReceiver = "Receiver";

        public SingleStringViewModel EmailAccount
        {
            get { return (SingleStringViewModel)Parameters[EmailHelper.ParameterKeyEmailAccount]; }
        }

        public SingleStringViewModel EmailAccountPassword
        {
            get { return (SingleStringViewModel)Parameters[EmailHelper.ParameterKeyEmailAccountPassword]; }
        }

        public SingleStringViewModel SmtpServer
        {
            get { return (SingleStringViewModel)Parameters[EmailHelper.ParameterKeySMTPServer]; }
        }

        public PortViewModel SmtpServerPort
        {
            get { return (PortViewModel)Parameters[EmailHelper.ParameterKeySMTPServerPort]; }
        }

        public ChoicesViewModel SecureTransportMode 
        {
            get { return (ChoicesViewModel)Parameters[EmailHelper.ParameterKeySecureTransportMode]; }
        }

        public SingleStringViewModel Receiver
        {
            get { return (SingleStringViewModel)Parameters[ParameterKeyReceiver]; }
        }

        public MultiLineStringViewModel EmailSubjectTemplate
        {
            get { return (MultiLineStringViewModel)Parameters[EmailHelper.ParameterKeyEmailSubjectTemplate]; }
        }

        public MultiLineStringViewModel EmailBodyTempalte
        {
            get { return (MultiLineStringViewModel)Parameters[EmailHelper.ParameterKeyEmailBodyTemplate]; }
        }

        /// <summary>
        /// Created before CreateParameters, which appends it to the parameter list.
        /// </summary>
        public SingleButtonViewModel TestCommand { get; protected set; }

        private readonly string _messageTitle, _messageComplete, _messageFailed;

        public EmailGroupViewModel(string name) :
            base(name)
        {
            // Must come before CreateParameters, because that method adds TestCommand to the list.
            TestCommand = new SingleButtonViewModel("TestSMTP", "Test", OnTestCommandExecute);
            CreateParameters();

            // Subscribed after CreateParameters, because SecureTransportMode reads from
            // Parameters.
            SecureTransportMode.SelectItemChanged += OnSecureTransportModeChanged;

            // Translated once at construction. Each text is the translated key with the translated
            // word for Email inserted into its placeholder.
            _messageTitle = FormatMessageTitle("TestServerTitle", "Email");
            _messageComplete = FormatMessageTitle("TestServerSucess", "Email");
            _messageFailed = FormatMessageTitle("TestServerFailed", "Email");
        }

        private EmailSendResultEnum TestConnection()
        {
            // The checks run in this order, and the first one that fails decides the result:
            // network, receiver address format, empty fields, then port parsing.
            if (!NetworkInterface.GetIsNetworkAvailable())
            {
                Logger.WriteLineError(@"Email: Network is not avaliable");
                return EmailSendResultEnum.NetworkDown;
            }
            var account = EmailAccount.Value;
            var accountPassword = EmailAccountPassword.Value;
            var smtp = SmtpServer.Value;
            var port = SmtpServerPort.Value;
            // The selected mode text is read by index before any of the empty checks.
            var secureTransportMode = SecureTransportMode.Values[SecureTransportMode.Index];

            if (!EmailAddressChecker.IsEmailAddressValid(Receiver.Value))
            {
                Logger.WriteLineError(@"Email: Receiver address is invalid");
                return EmailSendResultEnum.InvalidEmailAddress;
            }
            if (string.IsNullOrEmpty(account) || string.IsNullOrEmpty(accountPassword) || string.IsNullOrEmpty(smtp) ||
                string.IsNullOrEmpty(port) || string.IsNullOrEmpty(secureTransportMode) || string.IsNullOrEmpty(Receiver.Value))
            {
                Logger.WriteLineError(@"Email: account or password or smtp or port number is empty");
                return EmailSendResultEnum.DataMessingOrWrong;
            }
            int iPort;
            if (!Int32.TryParse(port, out iPort))
            {
                Logger.WriteLineError(@"Email:port number is not number");
                return EmailSendResultEnum.PortInvalid;
            }
            // Any non-empty text other than Normal, SSL or TLS falls back to Normal.
            var mode = GetMode(secureTransportMode);

            // A null or empty template becomes an empty string, so the message always gets a
            // non-null subject and body.
            var body = string.IsNullOrEmpty(EmailBodyTempalte.MultiLineValue)
                ? string.Empty
                : EmailBodyTempalte.MultiLineValue;
            var title = string.IsNullOrEmpty(EmailSubjectTemplate.MultiLineValue)
                ? string.Empty
                : EmailSubjectTemplate.MultiLineValue;
            EmailMessage message = new EmailMessage(title, body);
            message.To.Add(new EmailAddress(Receiver.Value));
            EmailSettings emailSettings = new EmailSettings(smtp, account, accountPassword, mode, iPort);

            EmailFileSender fileSender = EmailFileSender.CreateSender();
            FullEmailContent emailContent = new FullEmailContent
            {
                Message = message,
                EmailSettings = emailSettings,
                Sender = fileSender
            };

            return SendMail(emailContent);
        }

        private void OnSecureTransportModeChanged(object sender, EventArgs e)
        {
            // GetMode throws when the selected text is null or empty.
            var mode = GetMode(SecureTransportMode.Values[SecureTransportMode.Index]);
            // Fills in the conventional SMTP port for the mode: 25 for Normal, 465 for SSL, 587
            // for TLS. This overwrites any port already entered.
            if (mode == EmailSecureModeEnum.Normal)
            {
                SmtpServerPort.Value = "25";
            }
            else if (mode == EmailSecureModeEnum.SSL)
            {
                SmtpServerPort.Value = "465";
            }
            else if (mode == EmailSecureModeEnum.TLS)
            {
                SmtpServerPort.Value = "587";
            }
        }

        private EmailSecureModeEnum GetMode(string mode)
        {
            // Empty input throws instead of defaulting. Matching ignores case, so "ssl" gives SSL.
            if (string.IsNullOrEmpty(mode))
            {
                throw new Exception("Secure mode");
            }
            if (mode.Equals("Normal", StringComparison.InvariantCultureIgnoreCase))
            {
                return EmailSecureModeEnum.Normal;
            }
            if (mode.Equals("SSL", StringComparison.InvariantCultureIgnoreCase))
            {
                return EmailSecureModeEnum.SSL;
            }
            if (mode.Equals("TLS", StringComparison.InvariantCultureIgnoreCase))
            {
                return EmailSecureModeEnum.TLS;
            }
            return EmailSecureModeEnum.Normal;
        }

        private void CreateParameters()
        {
            // Builds a fresh list and assigns it to Parameters, replacing any earlier contents.
            // Its keys must match the ones the typed properties look up.
            var list = new Infrastructure.Collections.NamedList<NamedViewModelBase>(null, 4);
            list.Add(new SingleStringViewModel(EmailHelper.ParameterKeyEmailAccount, 200));
            list.Add(new SingleStringViewModel(EmailHelper.ParameterKeyEmailAccountPassword, 200));
            list.Add(new SingleStringViewModel(EmailHelper.ParameterKeySMTPServer, 200));

            list.Add(new MultiLineStringViewModel(EmailHelper.ParameterKeyEmailSubjectTemplate, 200));
            list.Add(new MultiLineStringViewModel(EmailHelper.ParameterKeyEmailBodyTemplate, 3000));

            list.Add(new PortViewModel(EmailHelper.ParameterKeySMTPServerPort));
            list.Add(new ChoicesViewModel(EmailHelper.ParameterKeySecureTransportMode, false));
            list.Add(new SingleStringViewModel(ParameterKeyReceiver, 200));

            Parameters = list;

            Parameters.Add(TestCommand);
        }

        private EmailSendResultEnum SendMail(FullEmailContent content)
        {
            FullEmailContent emailContent = content;
            try
            {
                // The timeout is read in seconds, 15 if unset, and converted to milliseconds: 15
                // becomes 15000. A non-numeric setting throws inside the try and is reported as
                // Fail.
                int emailSendTimeout = Convert.ToInt32(ResourceManager.AppSettings("Email", "SmtpCheckerTimeout", "15"));
                emailContent.Sender.Send(emailContent.Message, emailContent.EmailSettings, emailSendTimeout * 1000);
            }
            catch (EmailSendException ex)
            {
                Logger.WriteLineError(@"SendMail InvalidOperationException: {0}", ex);
                return ex.Result;
            }
            catch (Exception ex)
            {
                Logger.WriteLineError(@"SendMail Exception: {0}", ex);
                return EmailSendResultEnum.Fail;
            }

            return EmailSendResultEnum.Success;
        }

        private string FormatMessageTitle(string key, string paramKey)
        {
            return string.Format(TranslateHelper.Translate(key), TranslateHelper.Translate(paramKey));
        }

        private void OnTestCommandExecute(object param)
        {
            var wizardManager = ServiceManager.Instance.GetService<IWizardManager>();
            // StartTestTask is handed to the wizard as its start action, and the test itself runs
            // in a task named ServerTest.
            wizardManager.Startup(_messageTitle, @"ServerTest.Testing", StartTestTask);
        }

        private void StartTestTask()
        {
            var taskManager = ServiceManager.Instance.GetService<ITaskManager>();
            taskManager.StartNewTaskProxy("ServerTest", RunTest);
        }

        /// <summary>
        /// Maps the result to a message. Success shows the completion text and Fail shows the
        /// failed text. Empty fields and a bad port share one translated text. Any other result,
        /// such as NetworkDown or InvalidEmailAddress, shows the translation of its enum name. The
        /// wizard is closed after the message is shown.
        /// </summary>
        private void RunTest(TaskProxy taskProxy)
        {
            var wizardManager = ServiceManager.Instance.GetService<IWizardManager>();
            EmailSendResultEnum result = TestConnection();
            if (result == EmailSendResultEnum.Success)
            {
                wizardManager.ShowMessage(_messageTitle, _messageComplete, WizardButtonEnum.Ok);
            }
            else
            {
                if (result == EmailSendResultEnum.Fail)
                {
                    wizardManager.ShowMessage("Warning", _messageFailed, WizardButtonEnum.Ok);
                }
                else if (result == EmailSendResultEnum.DataMessingOrWrong || result == EmailSendResultEnum.PortInvalid)
                {
                    wizardManager.ShowMessage(@"Warning", TranslateHelper.Translate("TestSMTP.fail"), WizardButtonEnum.Ok);
                }
                else
                {
                    var messageText = TranslateHelper.Translate(result.ToString());
                    wizardManager.ShowMessage(@"Warning", messageText, WizardButtonEnum.Ok);
                }
            }

            wizardManager.Close();
        }

        /// <summary>
        /// Bundles the message, the settings and the sender so that SendMail takes one argument.
        /// </summary>
        private class FullEmailContent
        {
            public EmailMessage Message;
            public EmailSettings EmailSettings;
            public EmailFileSender Sender;
        }
    }
}
