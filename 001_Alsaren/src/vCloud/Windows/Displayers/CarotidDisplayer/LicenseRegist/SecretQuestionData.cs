namespace vCloud.Windows.Displayers.CarotidDisplayer.LicenseRegist
{
	/// <summary>
	/// 密保问题类
	/// </summary>
	public class SecretQuestionData
	{
		/// <summary>
		/// 问题索引，对应问题库中的
		/// </summary>
		public int SecretQuestion { get; }

		/// <summary>
		/// 答案
        /// MD5加密保存（大小写敏感）
		/// </summary>
		public string Answer { get; }

		/// <summary>
		/// 密保问题构造方法
		/// </summary>
		/// <param name="secretQuestion"></param>
		/// <param name="answer"></param>
		public SecretQuestionData(int secretQuestion, string answer)
		{
			// Properties are get-only. Json.NET fills them through this constructor by matching
			// parameter names.
			this.SecretQuestion = secretQuestion;
			Answer = answer;
		}
	}
}
