using System.Runtime.InteropServices;

namespace Alsaren.Services.StorageVolumeService.AdvantechController
{
	public static class SusiEcVga
	{
		/// <summary>
		/// EapiIdBacklightF sits at 0x0F, apart from the numbered backlights 0 to 2.
		/// </summary>
		public const uint EapiIdBacklight1 = 0x00000000;	// acknowledge backlight 1
		public const uint EapiIdBacklight2 = 0x00000001; // acknowledge backlight 2
		public const uint EapiIdBacklight3 = 0x00000002;	// acknowledge backlight 3
		public const uint EapiIdBacklightF = 0x0000000F;	// acknowledge backlight F

		//Please see the account to the SUSI Online Help while setting the backlight control value.
		//Backlight control set on/off
		public const uint EapiBacklightSetOn = 0x00000000;
		public const uint EapiBacklightSetOff = 0xFFFFFFFF;

		[DllImport("EAPI_1.dll", SetLastError = true)]
		public static extern uint EApiVgaGetBacklightEnable(uint id, ref uint pEnable); // EnableBacklight

		[DllImport("EAPI_1.dll", SetLastError = true)]
		public static extern uint EApiVgaSetBacklightEnable(uint id, uint enable); // SetBacklightEnable

		[DllImport("EAPI_1.dll", SetLastError = true)]
		public static extern uint EApiVgaSetPolarity(uint id, uint dwSetting);	// SetBacklightPolarityMode

		[DllImport("EAPI_1.dll", SetLastError = true)]
		public static extern uint EApiVgaSetFrequency(uint id, uint level);	// SetBacklightFrequency

		[DllImport("EAPI_1.dll", SetLastError = true)]
		public static extern uint EApiVgaGetBacklightLevel(uint id, ref uint pLevel);	// GetBacklightLevel

		[DllImport("EAPI_1.dll", SetLastError = true)]
		public static extern uint EApiVgaSetBacklightLevel(uint id, uint level); // SetBacklightLevel

		[DllImport("EAPI_1.dll", SetLastError = true)]
		public static extern uint EApiVgaSetBacklightBrightness(uint id, uint bright);	// SetBacklightBrightness

		[DllImport("EAPI_1.dll", SetLastError = true)]
		public static extern uint EApiVgaGetBacklightBrightness(uint id, ref uint pBright);  // GetBacklightBrightness

	}
}
