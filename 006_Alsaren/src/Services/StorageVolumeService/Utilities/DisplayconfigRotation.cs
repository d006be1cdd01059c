/*
 * Display rotations 1 to 4, each with a Description equal to its name; ForceUint32 is the maximum
 * uint and is not a rotation.
 */
using System.ComponentModel;

namespace Alsaren.Services.StorageVolumeService.Utilities
{
	public enum DisplayconfigRotation : uint
	{
		[Description("Landscape")]
		Landscape = 1,
		[Description("Portrait")]
		Portrait = 2,
		[Description("InvertedLandscape")]
		InvertedLandscape = 3,
		[Description("InvertedPortrait")]
		InvertedPortrait = 4,
		[Description("ForceUint32")]
		ForceUint32 = 0xFFFFFFFF
	}
}
