/*
 * Drives the page that resets a local account's password once the user answers the secret question
 * saved for that account. When LostFocusCommand fires, LoadLocalQuestionAnswer finds the
 * per-account JSON file, loads the stored question index and hashed answer, and shows the
 * question. Submit is enabled only once the answer, both passwords and that file are present.
 * Submitting runs the local ProCheck, compares the MD5 of the typed answer with the stored hash,
 * then asks the register-account manager to reset the password and shows the status it returns.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.IUS.Common.Log;
using Alsaren.IUS.Common.Utilities;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Protocol.Messages.RegisterAccount;

namespace vCloud.Windows.Displayers.CarotidDisplayer.LicenseRegist
{
	public class RecoverPasswordByQuestionPageViewModel : ModalPageViewModel, IRecoverPasswordByQuestionPageViewModel
	{

		#region Prop

		private string _password;
		private string _confirmPassword;
		private bool _isBusy;

		private string _recoverStatus;
	

		private string _answer;
		private string _accountName;

		private string _question;

		private string _questionInfoPath;
		/// <summary>
		/// Filled by LoadLocalQuestionAnswer; OnRecoverPassword reads it, which relies on submit
		/// being enabled only after the file was found.
		/// </summary>
		private SecretQuestionData _localSecretQuestionData;
		
		private readonly IRegisterAccountManager _registerAccountManager;
		private readonly IUIManager _uiManager;

		private readonly ButtonCommand _lostFocusCommand;
		private readonly ButtonCommand _keyDownAnswerCommand;
		
		public bool IsBusy
		{
			get => _isBusy;
			set
			{
				if (_isBusy == value) return;
				_isBusy = value;
				OnPropertyChanged(nameof(IsBusy));
			}
		}

		public string Password
		{
			get => _password;
			set
			{
				if (_password == value) return;
				_password = value;
				OnPropertyChanged(nameof(Password));
				OnSubmitCommandIsEnable();
			}
		}

		public string ConfirmPassword
		{
			get => _confirmPassword;
			set
			{
				if (_confirmPassword == value) return;
				_confirmPassword = value;
				OnPropertyChanged(nameof(ConfirmPassword));
				OnSubmitCommandIsEnable();
			}
		}

		public string RecoverStatus
		{
			get => _recoverStatus;
			set
			{
				if (_recoverStatus == value) return;
				_recoverStatus = value;
				OnPropertyChanged(nameof(RecoverStatus));
			}
		}

		public string Answer
		{
			get => _answer;
			set
			{
				if (_answer == value) return;
				_answer = value;
				OnPropertyChanged(nameof(Answer));
				OnSubmitCommandIsEnable();
			}
		}

		public string Question { get => _question;
			set
			{
				if (value == _question) return;
				_question = value;
				OnPropertyChanged(nameof(Question));
			}

		}
        public string AccountName
        {
            get => _accountName;
            set
            {
                if (value == _accountName) return;
                _accountName = value;
                OnPropertyChanged(nameof(AccountName));
            }

        }

        public ButtonCommand SubmitCommand { get; }

		public ButtonCommand LostFocusCommand => _lostFocusCommand;

		public ButtonCommand KeyDownAnswerCommand => _keyDownAnswerCommand;
		#endregion


		#region CTOR
		public RecoverPasswordByQuestionPageViewModel()
		{
			_questionInfoPath = string.Empty;
			_registerAccountManager = AppManager.Instance.GetManager<IRegisterAccountManager>();

			this.SubmitCommand = new ButtonCommand(OnRecoverPassword)
			{
				IsEnabled = false,
				Description = "Commit"
			};

			_uiManager = AppManager.Instance.GetManager<IUIManager>();
			this._lostFocusCommand = new ButtonCommand(OnLostFocusCommand);
			this._keyDownAnswerCommand = new ButtonCommand(OnKeyDownAnswerCommand);

		}
		#endregion

		private void OnKeyDownAnswerCommand(object obj)
		{
			// Resets the shown status, such as a WrongAnswer message left by the last attempt.
			_recoverStatus = string.Empty;
			OnPropertyChanged(() => RecoverStatus);
		}


		private  void LoadLocalQuestionAnswer()
		{
			// The file name is the MD5 of the lower-cased account name, which matches the path
			// SecretQuestionPageViewModel writes, so account names that differ only in case share
			// one file. A null account name leaves the previous path in place.
			if(_accountName != null) _questionInfoPath =  Path.Combine(SecretQuestionConstant.Folder,MD5EncryptionHelper.Md5Encrypt(_accountName.ToLower()));
			if (File.Exists(_questionInfoPath))
			{
				using (StreamReader streamReader = new StreamReader(_questionInfoPath))
				{
					string json = streamReader.ReadToEnd();
					_localSecretQuestionData = Newtonsoft.Json.JsonConvert.DeserializeObject<SecretQuestionData>(json);
					// The stored index picks the question text from the current question list, so
					// it must fall inside that list.
					_question = SecretQuestionConstant.SecretQuestionsList[_localSecretQuestionData.SecretQuestion];
					OnPropertyChanged(() => Question);
				}
				_recoverStatus = string.Empty;
				OnPropertyChanged(()=>RecoverStatus);
			}
			else
			{
				// Clearing the path keeps submit disabled, because File.Exists is false for an
				// empty path.
				_questionInfoPath = string.Empty;
				_question =  TranslateHelper.Translate("NoSetSecretQuestion");
				OnPropertyChanged(() => Question);

				_recoverStatus = TranslateHelper.Translate("NoSetSecretQuestion2");
				OnPropertyChanged(() => RecoverStatus);
			}

			// Re-evaluates the submit state, since the presence of the file is one of its
			// conditions.
			OnSubmitCommandIsEnable();
		}
	
		private void OnSubmitCommandIsEnable()
		{
			// Submit needs a non-empty Answer, Password and ConfirmPassword plus an existing
			// question file; the inner check only skips setting a flag that is already false.
			if (string.IsNullOrEmpty(Answer) || string.IsNullOrEmpty(Password) || string.IsNullOrEmpty(ConfirmPassword) || !File.Exists(_questionInfoPath))
			{
				if (SubmitCommand.IsEnabled)
				{
					SubmitCommand.IsEnabled = false;
				}
			}
			else
			{
				SubmitCommand.IsEnabled = true;
			}
		}

        protected RecoverPasswordStatus ProCheck()
        {
            // Six to twenty letters or digits, neither all digits nor all letters: abc123 matches,
            // while abcdef and 123456 do not. The pattern is enforced only for the all-in-one
            // version.
            Regex pwdPattern = new Regex("^(?![0-9]+$)(?![a-zA-Z]+$)[0-9A-Za-z]{6,20}$");
            bool failsAllInOnePattern = false;
            if (Password != null)
            {
                failsAllInOnePattern = AppManager.Instance.GetManager<IClientConfigurationManager>().IsAllInOneVersion && !pwdPattern.IsMatch(Password);
            }


            // The checks run in order: length or pattern, then a matching confirmation, then the
            // reserved default password; the first failure is returned.
            if (_password.Length < 6
                || _password.Length > 20
                || failsAllInOnePattern)
            {
                return RecoverPasswordStatus.RegistPasswordErrorCheck;

            }
            if (_password != _confirmPassword)
            {
                return RecoverPasswordStatus.RecoverPasswordSameCity;
            }


            // Rejects setting the password back to the fixed default value.
            if (Password == "alsaren123")
            {
                return RecoverPasswordStatus.CanNotChangePasswordToDefaultOne;
            }

            return RecoverPasswordStatus.OK;
        }

		private async void OnRecoverPassword(object o)
		{
            var btst = ProCheck();
            if (btst == RecoverPasswordStatus.CanNotChangePasswordToDefaultOne)
            {
                RecoverStatus = "CanNotChangePasswordToDefaultOne";
                return;
            }
            if (btst != RecoverPasswordStatus.OK)
            {
                if (btst.ToString() == "PasswordIsInvalid")
                {
                    RecoverStatus =  "NewPasswordFormatError";
                }
                else
                {
                    RecoverStatus = btst.ToString();
                }

                return;
            }

			// The answer is hashed exactly as typed, so the comparison is case-sensitive.
			if (! MD5EncryptionHelper.Md5Encrypt(Answer).Equals(_localSecretQuestionData.Answer))
			{

                RecoverStatus = "WrongAnswer";
				return;
			}

			RecoverPasswordStatus recoverPasswordStatus = RecoverPasswordStatus.Unknown;
			try
			{
				 IsBusy = true;
				// IsBusy stays true for the whole remote call; an exception is logged and leaves
				// the status at Unknown.
				recoverPasswordStatus = await _registerAccountManager.RecoverPassword(_accountName, _password);

				if (recoverPasswordStatus == RecoverPasswordStatus.Success)
				{
					this.OnClosedRequest();
                    _uiManager.ShowHintMessage("AlterPasswordSuccess");

                }


            }
			catch (Exception e)
			{
				Logger.WriteLineError(String.Format("OnRegisterAccount error:{0}", e));
			}

			finally
			{
				IsBusy = false;

                // Runs on every path after the call, so the status shows the enum name: Success
                // after the page has requested closing, or Unknown after an exception.
                RecoverStatus = recoverPasswordStatus.ToString();

            }

			
		}

		private  void OnLostFocusCommand(object o)
		{
			LoadLocalQuestionAnswer();
		}
	}
}
