/*
 * Lets the current user pick a secret question and enter an answer, then saves both to a
 * per-account JSON file that RecoverPasswordByQuestionPageViewModel later reads. Submit is enabled
 * only while the answer is non-empty. Saving stores the question's index in the list and the MD5
 * of the answer, then closes the page.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.IUS.Common.Log;
using Alsaren.vCloud.Common.Client.Shared.Managers;

namespace vCloud.Windows.Displayers.CarotidDisplayer.LicenseRegist
{
	/// <summary>
	/// 设置本地用户密保问题页
	/// </summary>
	public class SecretQuestionPageViewModel : BasePageViewModel, ISecretQuestionPageViewModel
	{
		#region Fields

		private string _answer;

		private string _selectedQuestion;

		#endregion

		#region Properties

		/// <summary>
		/// 回答
		/// </summary>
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

		/// <summary>
		/// 用户所选的问题
		/// </summary>
		public string SelectedQuestion
		{
			get => _selectedQuestion;
			set
			{
				if (Equals(_selectedQuestion, value)) return;
				_selectedQuestion = value;
				OnPropertyChanged(() => SelectedQuestion);
			}
		}

		/// <summary>
		/// 可选问题列表
		/// </summary>
		public IList<string> Questions { get; }

		/// <summary>
		/// 提交按钮
		/// </summary>
		public ButtonCommand SubmitCommand { get; }
		#endregion

		#region CTOR

		public SecretQuestionPageViewModel()
		{
			Questions = SecretQuestionConstant.SecretQuestionsList;
			// Defaults to the first question, so the list must not be empty.
			SelectedQuestion = Questions[0];
			this.SubmitCommand = new ButtonCommand(OnSubmitCommand)
			{
				IsEnabled = false,
				Description = "Commit"
			};

			// Creates the storage folder up front so the later write has a directory to go into.
			if (!Directory.Exists(SecretQuestionConstant.Folder))
			{
				Directory.CreateDirectory(SecretQuestionConstant.Folder);
			}

		}

		#endregion
		#region Methods
		private void OnSubmitCommandIsEnable()
		{
			if (string.IsNullOrEmpty(Answer))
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

		private void OnSubmitCommand(object o)
		{
			//新建系统自带的密码备用文件

			var clientConfigManager = AppManager.Instance.GetManager<Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.IClientConfigurationManager>();
			// Uses the same naming as the recovery page: the MD5 of the lower-cased account name
			// taken from the client configuration.
			var path = Path.Combine(SecretQuestionConstant.Folder, MD5EncryptionHelper.Md5Encrypt(clientConfigManager.AccountName.ToLower()));
			// Stores an index rather than the question text, so the file stays meaningful only
			// while the question list keeps its order.
			var content = Newtonsoft.Json.JsonConvert.SerializeObject(new SecretQuestionData(Questions.IndexOf(SelectedQuestion), MD5EncryptionHelper.Md5Encrypt(Answer) ));
			// Passing false overwrites any earlier file for this account, which replaces the
			// previous question and answer.
			using (StreamWriter sw = new StreamWriter(path, false, Encoding.UTF8))
			{
				sw.Write(content);
			}

			this.OnClosedRequest();
		}

		#endregion
	}
}
