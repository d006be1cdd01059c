using System;

namespace Alsaren.Services.StorageVolumeService.Utilities
{
	[Serializable]
	public enum HIDP_REPORT_TYPE //指定HID报告的类型
	{
		HidP_Input,		//输入报表类型
		HidP_Output,	//输出报表类型
		HidP_Feature	//功能报表类型
	}
}
