/*
 * Reads the selectable secret questions from a JSON resource embedded in the entry assembly. The
 * resource holds a Chinese list and an English list, and the method returns the one matching the
 * current UI language.
 */
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Alsaren.IUS.Common.Utilities;

namespace vCloud.Windows.Displayers.CarotidDisplayer.LicenseRegist
{
	/// <summary>
    /// 密保问题列表静态库,本地从文件中读取
    /// 需要提前修改SecretQuestions.json中的文件，且设置生成操作
	/// </summary>
	public class SecretQuestions
	{
		private class SecretQuestionInfo
		{
			public IList<string> ChineseSource { get; set; }
			public IList<string> EnglishSource { get; set; }
		}

		/// <summary>
		/// 获取密保问题列表
		/// </summary>
		/// <returns></returns>
		public static IList<string> GetSecretQuestions()
		{
			System.Reflection.Assembly asm = System.Reflection.Assembly.GetEntryAssembly();
			// The resource name is the entry assembly's name followed by the folder path of the
			// JSON file.
			string path = $"{asm.GetName().Name}.Displayers.CarotidDisplayer.LicenseRegist.SecretQuestions.json";
			using (Stream stream = asm.GetManifestResourceStream(path) )
			{
				if (stream != null)
				{
					string json = new StreamReader(stream).ReadToEnd();
                    SecretQuestionInfo s =  JsonConvert.DeserializeObject<SecretQuestionInfo>(json);
					// Any language other than Chinese gets the English list.
					return TranslateHelper.CurrentLanguage == "Chinese" ? s.ChineseSource : s.EnglishSource;
				}
			}
			// A missing resource yields an empty list.
			return new List<string>();
		}
	}
}
